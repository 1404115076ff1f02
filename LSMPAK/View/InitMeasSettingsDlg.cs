/*
 * Confirmation dialog whose title, message and YES/NO captions come from application resources.
 * The true flag makes MessageDlgNoneIcon show the NO button, which returns false.
 */
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// 測定設定の初期化の確認ダイアログ。YES で true を返す。
    /// </summary>
    public class InitMeasSettingsDlg : MessageDlgNoneIcon
    {
        public InitMeasSettingsDlg()
            : base((string)Application.Current.FindResource("CRDKS_Confirmation"),
                   (string)Application.Current.FindResource("CRDKS_InitMeasSettingsMsg"),
                   (string)Application.Current.FindResource("CRDKS_YES"),
                   (string)Application.Current.FindResource("CRDKS_NO"), true)
        {
        }
    }
}
