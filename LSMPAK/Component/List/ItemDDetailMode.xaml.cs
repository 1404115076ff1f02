/*
 * Code-behind for a user control that does nothing beyond loading its markup.
 * ListItemDetailModeCalc creates a new one on each refresh, places it in grid column 2 and gives
 * it the row's DataContext.
 */
using LSMPAK.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using LSMPAK.Properties;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemDDetailMode.xaml 的交互逻辑
    /// </summary>
    public partial class ItemDDetailMode : UserControl
    {
        public ItemDDetailMode()
        {
            InitializeComponent();
        }
    }
}
