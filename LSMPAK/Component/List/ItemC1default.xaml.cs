/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemC1default.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemC1default : UserControl
    {
        public ItemC1default()
        {
            InitializeComponent();
        }
    }
}
