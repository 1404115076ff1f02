using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditParamSetCheck.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditParamSetCheck : Page
    {
        public PageEditParamSetCheck()
        {
            InitializeComponent();
        }
    }
}
