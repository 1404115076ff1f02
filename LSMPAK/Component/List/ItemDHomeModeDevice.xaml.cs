/*
 * Code-behind for a user control that forwards GotoDetail_Click to subscribers of
 * OnDetailButtonClick, unchanged. A parent row has to attach a handler before clicks have any
 * effect.
 */
using LSMPAK.Properties;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemDHomeModeDevice.xaml 的交互逻辑
    /// </summary>
    public partial class ItemDHomeModeDevice : UserControl
    {
        public ItemDHomeModeDevice()
        {
            InitializeComponent();
        }
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        public event ClickEventHandler OnDetailButtonClick;

        private void GotoDetail_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising the event when no handler is attached.
            if (OnDetailButtonClick != null)
            {
                OnDetailButtonClick.Invoke(sender, e);
            }
        }
    }
}
