/*
 * Code-behind for a position-and-signal view that only builds its XAML content, setting no
 * DataContext and handling no events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlPostionAndSignal.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlPostionAndSignal : UserControl
    {
        public UserControlPostionAndSignal()
        {
            InitializeComponent();
        }
    }
}
