/*
 * Code-behind for a WPF page whose constructor only loads its markup; no data context or logic is
 * set here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditMeasSettingCommon2.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditMeasSettingCommon2 : Page
    {
        public PageEditMeasSettingCommon2()
        {
            InitializeComponent();
        }
    }
}
