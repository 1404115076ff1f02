/*
 * Code-behind for a WPF page whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditMeasSettingCheck.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditMeasSettingCheck : Page
    {
        public PageEditMeasSettingCheck()
        {
            InitializeComponent();
        }
    }
}
