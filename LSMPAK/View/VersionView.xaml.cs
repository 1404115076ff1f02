/*
 * Window showing the product name and version through a new VersionViewModel, which reads both
 * from ProductInfo.
 */
using System.Windows;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// VersionView.xaml の相互作用ロジック（製品名とバージョンの表示）
    /// </summary>
    public partial class VersionView : Window
    {
        public VersionView()
        {
            InitializeComponent();
            DataContext = new VersionViewModel();
        }
    }
}
