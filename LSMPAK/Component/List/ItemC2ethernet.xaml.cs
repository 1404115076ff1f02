/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemC2ethernet.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemC2ethernet : UserControl
    {
        public ItemC2ethernet()
        {
            InitializeComponent();
        }
    }
}
