/*
 * Code-behind that only loads the control's XAML through InitializeComponent and adds no logic of
 * its own.
 */
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemA1playCalc.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemA1playCalc : UserControl
    {
        public ItemA1playCalc()
        {
            InitializeComponent();
        }
    }
}
