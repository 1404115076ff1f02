/*
 * Dialog window whose code-behind only loads its XAML layout and adds no behaviour.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// WarningInfomationDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class WarningInfomationDlg : Window
    {
        public WarningInfomationDlg()
        {
            InitializeComponent();
        }
    }

}
