/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemB1single.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemB1single : UserControl
    {
        public ItemB1single()
        {
            InitializeComponent();
        }
    }
}
