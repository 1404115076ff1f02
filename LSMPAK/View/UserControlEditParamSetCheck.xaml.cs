/*
 * Makes the shared CommonSettingViewModel instance the DataContext of this view; the code-behind
 * has no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlEditParamSetCheck.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlEditParamSetCheck : UserControl
    {
       /// <summary>
       /// The same singleton that backs the other settings views.
       /// </summary>
       private CommonSettingViewModel _commonSetting = null;
        public UserControlEditParamSetCheck()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;
        }
    }
}
