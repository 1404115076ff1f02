/*
 * Completion dialog with only an OK button, built from resource strings. The empty right caption
 * and the false flag hide the second button, so the one button returns true.
 */
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// 測定設定の完了ダイアログ
    /// </summary>
    public class MessageDlgCompleteMeasSetting : MessageDlgNoneIcon
    {
        public MessageDlgCompleteMeasSetting()
            : base((string)Application.Current.FindResource("CRDKS_Confirmation"),
                   (string)Application.Current.FindResource("CRDKS_CompleteMeasSettingMsg"),
                   (string)Application.Current.FindResource("CRDKS_OK"), "", false)
        {
        }
    }
}
