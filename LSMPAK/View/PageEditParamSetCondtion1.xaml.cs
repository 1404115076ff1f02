using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditParamSetCondtion1.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditParamSetCondtion1 : Page
    {
        CommonSettingViewModel _commonSetting;

        public PageEditParamSetCondtion1()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

        }
    }
}
