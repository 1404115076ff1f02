using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LSMPAK.View
{
    /// <summary>
    /// PageEditParamSetCondtion2.xaml の相互作用ロジック
    /// </summary>
    public partial class PageEditParamSetCondtion2 : Page
    {
        public PageEditParamSetCondtion2()
        {
            InitializeComponent();
        }
    }
}
