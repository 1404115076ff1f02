/*
 * Builds a checkbox for each measurement item in Calculation.TargetMeasurementItemsCurrent and
 * keeps each item's IsSelected and Calculation.Arguments in step with the boxes. On load, the
 * boxes are recreated and ticked from the labels already in Arguments. Each click updates the
 * matching item, rebuilds the list of selected LSMReferredLabel values and stores it in Arguments.
 * Both paths set IsValidCalcMethod to true only when more than one item is selected; in that case
 * they also set IsValidCalcTargetItems to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

using LSMPAK.Model;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlEditCalcSettingTargetMeas_1.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlEditCalcSettingTargetMeas_1 : UserControl
    {
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// One CheckBox per measurement item, in list order; recreated on every Loaded.
        /// </summary>
        private CheckBox[] chkBoxButtons = null;

        /// <summary>
        /// LSMReferredLabel values of the selected items; the same instance is cleared and refilled
        /// on every click.
        /// </summary>
        List<string> calcItems = new List<string>();

        public UserControlEditCalcSettingTargetMeas_1()
        {
            InitializeComponent();

            //CommonSettingの取得(singleton)
            this._commonSetting = CommonSettingViewModel.Instance;
            //DataContext設定(Binding先)
            this.DataContext = this._commonSetting;

            this.calcItems = new List<string>();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //演算対象チェック
            this._commonSetting.IsValidCalcMethod = false;

            //計測値データを取得
            List<classCalculationModel.MeasurementLSMItem> mlsItem = new List<classCalculationModel.MeasurementLSMItem>();
            // These are the shared item objects, so the IsSelected writes below change them for
            // every reader of TargetMeasurementItemsCurrent.
            mlsItem = this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value;

            //計測値データの個数を取得（=Checkbox必要数）
            int chkBoxNumber = mlsItem.Count;

            //CheckBox Draw
            ControlTemplate checkBoxStyle;
            checkBoxStyle = (ControlTemplate)this.TryFindResource("CaCheckboxButton");

            //CheckBox
            if (this.chkBoxButtons != null)
            {
                // Loaded can fire each time the control enters the visual tree. The old boxes are
                // unhooked and removed first, so boxes and Click handlers are not duplicated.
                foreach (CheckBox oldChk in this.chkBoxButtons)
                {
                    oldChk.Click -= ChkBoxButtons_Click;
                    this.wpanelCalcItem1.Children.Remove(oldChk);
                }
            }
            this.chkBoxButtons = new CheckBox[chkBoxNumber];
            for (int i = 0; i < chkBoxNumber; i++)
            {
                this.chkBoxButtons[i] = new CheckBox();
                this.chkBoxButtons[i].Template = checkBoxStyle;
                this.chkBoxButtons[i].Content = mlsItem[i].LSMLabel;

                //selected(Arguments)
                if (this._commonSetting.Calculation.Arguments.Value != null)
                {
                    if (this._commonSetting.Calculation.Arguments.Value.Contains(mlsItem[i].LSMReferredLabel))
                    {
                        this.chkBoxButtons[i].IsChecked = true;
                        mlsItem[i].IsSelected = true;
                    }
                    else
                    {
                        this.chkBoxButtons[i].IsChecked = false;
                        mlsItem[i].IsSelected = false;
                    }
                }
                else
                {
                    mlsItem[i].IsSelected = false;
                }
                // Tag stores the item index that ChkBoxButtons_Click uses to find the item the box
                // belongs to.
                this.chkBoxButtons[i].Tag = i;
                this.wpanelCalcItem1.Children.Add(chkBoxButtons[i]);
                this.chkBoxButtons[i].Click += new RoutedEventHandler(ChkBoxButtons_Click);
            }

            //演算対象チェック
            int cnt = 0;
            for (int i = 0; chkBoxNumber > i; ++i)
            {
                if (mlsItem[i].IsSelected)
                {
                    ++cnt;
                }
            }
            // Example: with items A, B and C and A and B in Arguments, cnt is 2, so both flags
            // become true. With one or no item selected, only IsValidCalcMethod is cleared and
            // IsValidCalcTargetItems keeps its current value.
            if (cnt > 1)
            {
                //２つ以上選択されている場合
                this._commonSetting.IsValidCalcMethod = true;
                //この関数がコールされるタイミングで、演算表示モードがエラーの場合のそれを解除
                this._commonSetting.IsValidCalcTargetItems = true;
            }
            else
            {
                //1つ以下選択されている場合
                this._commonSetting.IsValidCalcMethod = false;
            }
        }

        /// <summary>
        /// 演算対象チェックボックスクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkBoxButtons_Click(object sender, RoutedEventArgs e)
        {
            var chk = (CheckBox)sender;
            // The index refers to the list as it was at the last Loaded, so the item list is
            // expected not to change while the boxes are shown.
            int index = (int)chk.Tag;

            //選択情報更新
            if (chk.IsChecked == true)
            {
                this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[index].IsSelected = true;
            }
            else
            {
                this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[index].IsSelected = false;
            }

            //演算対象チェック
            this.calcItems.Clear();
            // All items are recounted, not only the clicked one, so calcItems comes out in list
            // order.
            int cnt = 0;
            int max = this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value.Count;
            for (int i = 0; max > i; ++i)
            {
                if (this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[i].IsSelected)
                {
                    ++cnt;
                    this.calcItems.Add(this._commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[i].LSMReferredLabel);
                }
            }
            if (cnt > 1)
            {
                //２つ以上選択されている場合
                this._commonSetting.IsValidCalcMethod = true;
                //この関数がコールされるタイミングで、演算表示モードがエラーの場合のそれを解除
                this._commonSetting.IsValidCalcTargetItems = true;
            }
            else
            {
                //1つ以下選択されている場合
                this._commonSetting.IsValidCalcMethod = false;
            }

            if (this.calcItems.Count > 0)
            {
                // calcItems is the same List instance on every click, so assigning it straight
                // away would hand Arguments the reference it already holds. Going through null
                // makes each assignment a new value. Arguments then refers to calcItems itself, so
                // the next click's Clear also empties the list Arguments holds until it is
                // refilled.
                this._commonSetting.Calculation.Arguments.Value = null; //Error防止の為
                this._commonSetting.Calculation.Arguments.Value = calcItems;
            }
            else
            {
                // With nothing selected, Arguments becomes null; the next Loaded then shows every
                // box unchecked.
                this._commonSetting.Calculation.Arguments.Value = null;
            }

        }




    }
}
