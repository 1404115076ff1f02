/*
 * Completion dialog with only an OK button, built from resource strings. The empty right caption
 * and the false flag hide the second button, so OK returns true.
 */
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// 測定設定ファイル読み込み完了ダイアログ
    /// </summary>
    public class MessageDlgLoadMeasSetting : MessageDlgNoneIcon
    {
        public MessageDlgLoadMeasSetting()
            : base((string)Application.Current.FindResource("CRDKS_Confirmation"),
                   (string)Application.Current.FindResource("CRDKS_LoadMeasSettingMsg"),
                   (string)Application.Current.FindResource("CRDKS_OK"), "", false)
        {
        }
    }
}
