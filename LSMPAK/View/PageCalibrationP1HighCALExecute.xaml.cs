/*
 * Code-behind for a calibration execute page whose constructor binds it to the shared
 * CommonSettingViewModel singleton.
 */
using LSMPAK.ViewModels;

using System.Windows.Controls;

namespace LSMPAK.View
{

    public partial class PageCalibrationP1HighCALExecute : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP1HighCALExecute()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

    }

}
