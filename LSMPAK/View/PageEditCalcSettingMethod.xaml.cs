/*
 * Code-behind for a WPF page that loads its markup and binds it to the shared
 * CommonSettingViewModel.Instance, the same settings object the other pages here use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditCalcSettingMethod.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditCalcSettingMethod : Page
    {
        CommonSettingViewModel _commonSetting;

        public PageEditCalcSettingMethod()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

        }
    }
}
