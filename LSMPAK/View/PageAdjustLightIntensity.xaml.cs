/*
 * Three page classes, named for execute, failed and success outcomes, share this file. Each
 * constructor only loads its XAML through InitializeComponent and sets no DataContext in code.
 */
using ComLib;

using LSMPAK.ViewModels;

using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// PageAdjustLightIntensityExecute.xaml の相互作用ロジック
    /// </summary>
    public partial class PageAdjustLightIntensityExecute : Page
    {
        public PageAdjustLightIntensityExecute()
        {
            InitializeComponent();
        }

    }

    public partial class PageAdjustLightIntensityFailed : Page
    {
        public PageAdjustLightIntensityFailed()
        {
            InitializeComponent();
        }
    }
    public partial class PageAdjustLightIntensitySuccess : Page
    {
        public PageAdjustLightIntensitySuccess()
        {
            InitializeComponent();
        }
    }
}
