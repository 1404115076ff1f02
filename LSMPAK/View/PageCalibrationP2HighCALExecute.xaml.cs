/*
 * Code-behind for a calibration execute page; the constructor loads its XAML and binds the page to
 * the shared CommonSettingViewModel singleton instance.
 */
using LSMPAK.ViewModels;

using System.Windows.Controls;

namespace LSMPAK.View
{

    /// <summary>
    /// PageCalibrationP2HighCALExecute.xaml の相互作用ロジック
    /// </summary>
    public partial class PageCalibrationP2HighCALExecute : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP2HighCALExecute()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }
    }

}
