/*
 * Code-behind for an error information window that only loads its XAML-defined content when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// ErrorInfomationDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorInfomationDlg : Window
    {
        public ErrorInfomationDlg()
        {
            InitializeComponent();
        }
    }
}
