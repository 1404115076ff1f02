/*
 * Title and message with change notification. Both start as empty strings rather than null, and
 * SetProperty notifies only when a value actually changes.
 */
using Prism.Mvvm;

namespace LSMPAK.ViewModels
{
    /// <summary>
    /// メッセージダイアログ（MessageDlgWait）のタイトルとメッセージ
    /// </summary>
    public class MessageDlgViewModel : BindableBase
    {
        private string _Title = "";
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _Message = "";
        public string Message
        {
            get { return _Message; }
            set { SetProperty(ref _Message, value); }
        }
    }
}
