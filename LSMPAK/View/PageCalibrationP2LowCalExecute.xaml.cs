/*
 * Code-behind for a calibration execute page bound in its constructor to the shared
 * CommonSettingViewModel singleton.
 */
using LSMPAK.ViewModels;

using System.Windows.Controls;

namespace LSMPAK.View
{
    public partial class PageCalibrationP2LowCALExecute : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP2LowCALExecute()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

    }

}
