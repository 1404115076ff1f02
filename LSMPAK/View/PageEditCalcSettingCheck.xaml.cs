/*
 * Code-behind that only loads the page's XAML-defined content through InitializeComponent in its
 * constructor. It holds no state and handles no events in code.
 */
using System.Windows;
using System.Windows.Controls;

using LSMPAK.View;
using LSMPAK.Component.List;


using LSMPAK.Model;
using System.Windows.Threading;
using LSMPAK.ViewModels;
using System.Reactive.Linq;
using System.Windows.Markup;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditCalcSettingCheck.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditCalcSettingCheck : Page
    {
        public PageEditCalcSettingCheck()
        {
            InitializeComponent();
        }
    }
}
