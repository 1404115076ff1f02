/*
 * Error dialog that passes every argument to MessageDlgNoneIcon unchanged and then shows a red ✖
 * beside the message.
 */
using System.Windows.Media;

namespace LSMPAK.View
{
    /// <summary>
    /// エラーメッセージダイアログ。OK で true、NG（表示時のみ）で false を返す。
    /// </summary>
    public class MessageDlgError : MessageDlgNoneIcon
    {
        public MessageDlgError(string title, string message, string OKButton, string NGButton, bool IsNGButtonEnabled)
            : base(title, message, OKButton, NGButton, IsNGButtonEnabled)
        {
            ShowSymbol("✖", Brushes.Red);
        }
    }
}
