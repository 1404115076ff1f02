/*
 * Warning dialog that passes all arguments to MessageDlgNoneIcon and then shows a dark orange ⚠.
 * The cancel button appears only when canceldisp is true and cancelname is not empty.
 */
using System.Windows.Media;

namespace LSMPAK.View
{
    /// <summary>
    /// 警告メッセージダイアログ。OK で true、キャンセル（表示時のみ）で false を返す。
    /// </summary>
    public class MessageDlgWarning : MessageDlgNoneIcon
    {
        public MessageDlgWarning(string title, string message, string okname, string cancelname, bool canceldisp)
            : base(title, message, okname, cancelname, canceldisp)
        {
            ShowSymbol("⚠", Brushes.DarkOrange);
        }
    }
}
