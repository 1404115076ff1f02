/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemB1double.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemB1double : UserControl
    {
        public ItemB1double()
        {
            InitializeComponent();
        }
    }
}
