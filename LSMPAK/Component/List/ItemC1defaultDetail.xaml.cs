/*
 * Code-behind that only loads this detail control's XAML through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemC1defaultDetail.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemC1defaultDetail : UserControl
    {
        public ItemC1defaultDetail()
        {
            InitializeComponent();
        }
    }
}
