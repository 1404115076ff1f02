/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemA1play.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemA1play : UserControl
    {
        public ItemA1play()
        {
            InitializeComponent();
        }
    }
}
