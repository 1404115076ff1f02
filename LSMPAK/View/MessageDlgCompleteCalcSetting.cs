/*
 * Completion dialog with only an OK button, built from resource strings. The empty right caption
 * and the false flag hide the second button, so the one button returns true.
 */
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// 演算設定の完了ダイアログ
    /// </summary>
    public class MessageDlgCompleteCalcSetting : MessageDlgNoneIcon
    {
        public MessageDlgCompleteCalcSetting()
            : base((string)Application.Current.FindResource("CRDKS_Confirmation"),
                   (string)Application.Current.FindResource("CRDKS_CompleteCalcSettingMsg"),
                   (string)Application.Current.FindResource("CRDKS_OK"), "", false)
        {
        }
    }
}
