/*
 * Lets the user pick two different measurement items, A and B, from two combo boxes, and writes
 * that choice back into the shared calculation settings. Loaded fills both boxes with every
 * current item's LSMLabel, keeps each item's LSMReferredLabel in a parallel list, and preselects
 * the boxes from the items already named in Arguments. After loading, each selection change clears
 * every item's marks and sets LSMItemIndex 1 on A's item and 2 on B's. It then sets the validity
 * flags and replaces Arguments with the two referred labels. The _isLoaded flag keeps the events
 * raised during loading from writing anything back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using LSMPAK.ViewModels;
using LSMPAK.Model;
using static LSMPAK.Model.classCalculationModel;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlEditCalcSettingTargetMeas_2.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlEditCalcSettingTargetMeas_2 : UserControl
    {

        /// <summary>
        /// Shared settings singleton, also used as DataContext, so the bindings and this code read
        /// and write the same Calculation state.
        /// </summary>
        private CommonSettingViewModel _commonSetting = null;

        /// <summary>
        /// Referred labels of the current pair. The same list instance is cleared, refilled and
        /// published to Arguments on every change.
        /// </summary>
        private List<string> calcItems = new List<string>();

        /// <summary>
        /// Parallel to the combo box items: entry i holds the referred label of item i, while the
        /// box shows that item's LSMLabel.
        /// </summary>
        private List<string> listItemA = new List<string>();
        private List<string> listItemB = new List<string>();

        /// <summary>
        /// False while Loaded refills and preselects the boxes, so the SelectionChanged events
        /// those steps raise are ignored.
        /// </summary>
        private Boolean _isLoaded = false;
        public UserControlEditCalcSettingTargetMeas_2()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;

            calcItems = new List<string>();
            listItemA = new List<string>();
            listItemB = new List<string>();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;


            List<MeasurementLSMItem> currentItemList = new List<MeasurementLSMItem>();
            currentItemList = _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value;


            int lsmItems = currentItemList.Count;

            cbItemA.Items.Clear();
            cbItemB.Items.Clear();

            listItemA.Clear();
            listItemB.Clear();

            for (int i = 0; i < lsmItems; i++)
            {
                //計測結果１

                cbItemA.Items.Add(currentItemList[i].LSMLabel);

                listItemA.Add(currentItemList[i].LSMReferredLabel);

                //計測結果２
                cbItemB.Items.Add(currentItemList[i].LSMLabel);
                listItemB.Add(currentItemList[i].LSMReferredLabel);
            }

            int lsmItemIndex = 0;
            int itemIndex = 0;

            //
            // 選択状態の初期化
            //
            if (cbItemA.Items.Count > 0 && cbItemB.Items.Count > 0)
            {
                // Default both boxes to the first item, then override from any item already chosen
                // in Arguments.
                cbItemA.SelectedIndex = 0;
                cbItemB.SelectedIndex = 0;

                for (int i = 0; i < lsmItems; i++)
                {
                    lsmItemIndex = currentItemList[i].LSMItemIndex;

                    // LSMItemIndex records which box an item was chosen in: 1 for A, 2 for B, 0
                    // for none. Only items that are also named in Arguments are restored, and
                    // IndexOf picks the first matching referred label.
                    if (_commonSetting.Calculation.Arguments.Value != null &&
                      _commonSetting.Calculation.Arguments.Value.Contains(currentItemList[i].LSMReferredLabel) && lsmItemIndex!=0)
                    {
                        switch(lsmItemIndex){
                            case 1:
                                itemIndex = listItemA.IndexOf(currentItemList[i].LSMReferredLabel);
                                cbItemA.SelectedIndex = itemIndex;
                            break;
                            case 2:
                                itemIndex = listItemB.IndexOf(currentItemList[i].LSMReferredLabel);
                                cbItemB.SelectedIndex = itemIndex;
                            break;
                         }
                     }
                 }
            }

            _isLoaded = true;

        }

        private void cbItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (!_isLoaded) return;

            // The argument list is rebuilt from scratch on every change, never appended to.
            calcItems.Clear();

            if (cbItemA.Items.Count > 0 && cbItemB.Items.Count > 0)
            {
                string itemA = cbItemA.Items[cbItemA.SelectedIndex].ToString();
                string itemB = cbItemB.Items[cbItemB.SelectedIndex].ToString();

                int itemCount = _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value.Count;

                // Clear every item's marks first, so only the two current choices stay marked.
                for (int i = 0; i < itemCount; i++)
                {
                    _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[i].IsSelected = false;
                    _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[i].LSMItemIndex = 0;
                }

                // The boxes must name different items, compared by displayed label. Equal choices
                // leave every item cleared and Arguments null.
                if (itemA != itemB)
                {
                    _commonSetting.IsValidCalcMethod = true;
                    _commonSetting.IsValidCalcTargetItems = true;

                    int ItemIndex = 0;

                    // ItemIndex becomes 1 for A and 2 for B, the codes that Loaded reads back.
                    // Example: with items X, Y, Z and A on X, B on Z, X gets 1, Z gets 2 and
                    // Arguments becomes [X's referred label, Z's].
                    for (int i = 0; i < itemCount; i++)
                    {
                        if (listItemA[i] == _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemA.SelectedIndex].LSMReferredLabel)
                        {
                            ItemIndex++;

                            _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemA.SelectedIndex].IsSelected = true;
                            _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemA.SelectedIndex].LSMItemIndex = ItemIndex;

                            calcItems.Add(listItemA[i]);
                            break;
                        }
                    }
                    for (int i = 0; i < itemCount; i++)
                    {
                        if (listItemB[i] == _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemB.SelectedIndex].LSMReferredLabel)
                        {
                            ItemIndex++;
                            _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemB.SelectedIndex].IsSelected = true;
                            _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[cbItemB.SelectedIndex].LSMItemIndex = ItemIndex;
                            calcItems.Add(listItemB[i]);
                            break;
                        }
                    }
                }
                else
                {
                    _commonSetting.IsValidCalcTargetItems = false;
                }

            }
            else
            {
                // Empty boxes also mark the target items invalid and leave Arguments null.
                _commonSetting.IsValidCalcTargetItems = false;
            }

            if (calcItems.Count > 0)
            {
                // Assigning null first means the property passes through a different value even
                // when calcItems is the same list instance it already held.
                _commonSetting.Calculation.Arguments.Value = null;
                _commonSetting.Calculation.Arguments.Value = calcItems;
            }
            else
            {
                _commonSetting.Calculation.Arguments.Value = null;

            }
        }
    }
}
