/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemA2doubleStop.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemA2doubleStop : UserControl
    {
        public ItemA2doubleStop()
        {
            InitializeComponent();
        }
    }
}
