/*
 * Code-behind that only builds the page's XAML-defined element tree through InitializeComponent.
 * It adds no logic, state or event handling of its own.
 */
using System.Windows;
using System.Windows.Controls;


using LSMPAK.View;
using LSMPAK.Model;
using LSMPAK.ViewModels;
using System.Windows.Markup;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditCalcSettingAdvanced.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditCalcSettingAdvanced : Page
    {
        public PageEditCalcSettingAdvanced()
        {
            InitializeComponent();
        }
    }
}
