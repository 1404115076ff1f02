using System;
using System.Linq;
using System.Windows;

namespace LSMPAK.View
{
    public static class WindowManager
    {
        /// <summary>
        /// Please do not edit this messages.
        /// </summary>
        public static bool ShowInputValueError()
        {
            string title = (string)Application.Current.FindResource("CRDKS_Error");
            string message = (string)Application.Current.FindResource("CRDKS_ErrorMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorMsg2");
            string textOK = (string)Application.Current.FindResource("CRDKS_OK");
            string textCancel = "";
            bool showingCancel = false;
            var dlg = new MessageDlgError(title, message, textOK, textCancel, showingCancel);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            return dlg.ShowDialog().Value;
        }

        public static void ShowOrActivate<TWindow>()
            where TWindow : Window, new()
        {
            var window = Application.Current.Windows.OfType<TWindow>().FirstOrDefault();
            if (window == null)
            {
                window = new TWindow();
                window.Show();
            }
            else
            {
                window.Activate();
            }
        }

        public static void ShowOrActivate<TWindow>(Func<TWindow> factory)
            where TWindow : Window
        {
            var window = Application.Current.Windows.OfType<TWindow>().FirstOrDefault();
            if (window == null)
            {
                window = factory();
                window.Show();
            }
            else
            {
                window.Activate();
            }
        }
    }
}
