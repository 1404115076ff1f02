/*
 * Builds one detail-mode row for a calculation item by placing three child controls side by side
 * in DetailCalcItemGrid. UpdateChildListConrol should run after DataContext is set. Each child
 * gets the parent's DataContext as a local value when it is created, so it does not follow a later
 * change unless the method runs again.
 */
using LSMPAK.Component.List;
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ListItemDetailModeCalc.xaml 的交互逻辑
    /// Calc
    /// </summary>
    public partial class ListItemDetailModeCalc : UserControl
    {
        public ListItemDetailModeCalc()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
        }
        private CommonSettingViewModel _commonSetting;
        public void UpdateChildListConrol()
        {
            // Clearing first makes repeated calls rebuild the row instead of stacking duplicate
            // children in the same cells.
            this.DetailCalcItemGrid.Children.Clear();
            var qDeviceInfo = new ItemA1playCalc();
            qDeviceInfo.DataContext = this.DataContext;
            var qCalculation = new itemE1two();
            qCalculation.DataContext = this.DataContext;
            var qDisplayValues = new ItemDDetailMode();
            qDisplayValues.DataContext = this.DataContext;

            // All three children sit in row 0, at columns 0, 1 and 2 from left to right.
            qDeviceInfo.SetValue(Grid.RowProperty, 0);
            qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
            this.DetailCalcItemGrid.Children.Add(qDeviceInfo);

            qCalculation.SetValue(Grid.RowProperty, 0);
            qCalculation.SetValue(Grid.ColumnProperty, 1);
            this.DetailCalcItemGrid.Children.Add(qCalculation);

            qDisplayValues.SetValue(Grid.RowProperty, 0);
            qDisplayValues.SetValue(Grid.ColumnProperty, 2);
            this.DetailCalcItemGrid.Children.Add(qDisplayValues);

        }
    }
}
