/*
 * Splash window whose bindings read from a newly created VersionViewModel.
 */
using LSMPAK.ViewModels;
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// SplashView.xaml の相互作用ロジック
    /// </summary>
    public partial class SplashView : Window
    {
        public SplashView()
        {
            InitializeComponent();

            DataContext = new VersionViewModel();
        }
    }
}
