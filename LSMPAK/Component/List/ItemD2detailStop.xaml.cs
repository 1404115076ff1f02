/*
 * Code-behind for a WPF list control; it only loads its XAML layout.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemD2detailStop.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemD2detailStop : UserControl
    {
        public ItemD2detailStop()
        {
            InitializeComponent();
        }
    }
}
