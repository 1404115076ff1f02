/*
 * Code-behind for a user control that re-raises GotoDetail_Click as OnDetailButtonClick with the
 * same sender and args. ListItemHomeModeCalc subscribes when it builds its row and forwards the
 * click to its own OnQueryGoHomeView.
 */
using LSMPAK.Properties;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemDHomeModeCalcPlay.xaml 的交互逻辑
    /// </summary>
    public partial class ItemDHomeModeCalcPlay : UserControl
    {
        public ItemDHomeModeCalcPlay()
        {
            InitializeComponent();
        }
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        public event ClickEventHandler OnDetailButtonClick;

        private void GotoDetail_Click(object sender, RoutedEventArgs e)
        {
            // The click is dropped when nothing is subscribed, for example when the control is
            // used outside a row that wires the event.
            if (OnDetailButtonClick != null)
            {
                OnDetailButtonClick.Invoke(sender, e);
            }
        }
    }
}
