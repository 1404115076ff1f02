/*
 * Code-behind for the calculation target measurement settings view. It only sets the shared
 * CommonSettingViewModel singleton as DataContext, so all behaviour comes from the XAML bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

using LSMPAK.Model;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlEditCalcSettingTargetMeas.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlEditCalcSettingTargetMeas : UserControl
    {
        private CommonSettingViewModel _commonSetting;

        public UserControlEditCalcSettingTargetMeas()
        {
            InitializeComponent();

            //CommonSettingの取得(singleton)
            this._commonSetting = CommonSettingViewModel.Instance;
            //DataContext設定(Binding先)
            this.DataContext = this._commonSetting;

        }

    }
}
