/*
 * Shows a title and message, awaits FuncToAwait, and then closes itself. It stays visible for at
 * least 300 ms, and any close request made before the work finishes is cancelled. An exception
 * from the awaited function closes the window and is rethrown.
 */
using LSMPAK.ViewModels;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LSMPAK.View
{
    /// <summary>
    /// MessageDlgWait.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageDlgWait : Window
    {
        /// <summary>
        /// May be null, in which case only the minimum display delay runs.
        /// </summary>
        public Func<Task> FuncToAwait { get; set; }

        /// <summary>
        /// Window_Closing cancels every close while this is false. Both exit paths of Window_Loaded
        /// set it just before calling Close.
        /// </summary>
        private bool ClosingAllowed;
        MessageDlgViewModel vm;

        public MessageDlgWait(string title, string message)
        {
            InitializeComponent();
            vm = new MessageDlgViewModel();
            vm.Title = title;
            vm.Message = message;
            DataContext = vm;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Example: work taking 120 ms leads to a further 180 ms wait, while work taking 500 ms
        /// gives -200, which is clamped to 0.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                if (FuncToAwait != null)   
                    await FuncToAwait?.Invoke();
            }
            catch (Exception)
            {
                // The dialog closes first, so the exception reaches the application's handlers
                // without leaving the window stuck open.
                ClosingAllowed = true;
                Close();
                throw;
            }

            int realElapsedMilliseconds = (int)stopwatch.ElapsedMilliseconds;

            int defaultShowingTime = 300; // ms
            int adjustedWaitTime = defaultShowingTime - realElapsedMilliseconds;

            if (adjustedWaitTime < 0)
                adjustedWaitTime = 0;

            await Task.Delay(adjustedWaitTime);

            ClosingAllowed = true;
            Close();
        }

        /// <summary>
        /// Blocks user-initiated closes, including those triggered by setting DialogResult, until
        /// ClosingAllowed is set.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ClosingAllowed == false)
            {
                e.Cancel = true;
            }
        }
    }
}
