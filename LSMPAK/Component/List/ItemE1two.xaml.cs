/*
 * On every Loaded event, rebuilds MeasItemGrid with one ItemEgridItem for each selected entry in
 * the shared Calculation.TagertMeasurementItems list. Cells from earlier loads are removed first,
 * and the new cells fill four rows per column, starting at column 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemE1two.xaml の相互作用ロジック
    /// </summary>
    public partial class itemE1two : UserControl
    { 
        private ViewModels.CommonSettingViewModel _commonSetting;
        public itemE1two()
        {
            InitializeComponent();
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
        }
        private void UpdateChildItems()
        {
            var tagNum = _commonSetting.Calculation. TagertMeasurementItems.Value.Count;
            int countUp = 0;
            int mod = 0;
            int col = 0;
            // Loaded runs again when the control is shown again, so the earlier cells are removed;
            // the formula in column 0 stays.
            for ( int i = MeasItemGrid.Children.Count - 1; i >= 0; i-- )
            {
                // The loop runs backwards because RemoveAt shifts the later children down, which
                // keeps the indices still to be visited valid.
                if( MeasItemGrid.Children[ i ] is ItemEgridItem )
                    MeasItemGrid.Children.RemoveAt( i );
            }
            for ( int i = 0; i < tagNum; i++ )
            {
                // countUp counts only selected items, so skipped items leave no gap in the grid.
                if( _commonSetting.Calculation.TagertMeasurementItems.Value[ i ].IsSelected == true )
                {
                    ItemEgridItem newItem = new ItemEgridItem( _commonSetting.Calculation.TagertMeasurementItems.Value[ i ] );
                    // DivRem gives the column and row together; for example countUp 5 is 1
                    // remainder 1, so the cell goes to column 2, row 1.
                    col = Math.DivRem(countUp, 4, out mod) + 1;
                    newItem.SetValue(Grid.RowProperty, mod);
                    newItem.SetValue(Grid.ColumnProperty, col);
                    MeasItemGrid.Children.Add( newItem );
                    countUp++;
                }
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateChildItems();
        }
    }
}
