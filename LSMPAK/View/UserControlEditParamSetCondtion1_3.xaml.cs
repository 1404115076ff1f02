/*
 * Edits a start edge, an end edge and the sample count of the parameter set in EditParameterSet on
 * the shared view model. All three boxes accept at most three typed characters and refuse paste.
 * Loaded clears every validity flag and fills the boxes from the stored values. Lost focus
 * dispatches on the box name. The sample count follows the 0 to 999 rules of the other condition
 * panels, while the edge boxes check ranges, require both edges or neither, and require start
 * below end. Gaining focus clears the flags of the box entered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LSMPAK.ViewModels;

//-------------------------------------------------------------------------
// -- * Change History ---(Date:yyyy/mm/dd)/-(Version)/-(Name)
//   * [Initial] 2017/06/10/0.0.0.1/-
//   * [Remark ] 
//-------------------------------------------------------------------------
namespace LSMPAK.View
{
	/// <summary>
	/// 計測設定画面ユーザーコントロール_条件タブ_1を制御するクラス
	/// </summary>
	public partial class UserControlEditParamSetCondtion1_3 : UserControl
	{
		/// <summary>
		/// Shared singleton, also set as DataContext, so XAML bindings read the same parameter set
		/// the handlers change.
		/// </summary>
		private CommonSettingViewModel _commonSetting;

		
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public UserControlEditParamSetCondtion1_3()
		{
			this.InitializeComponent();
			this._commonSetting = CommonSettingViewModel.Instance;
			this.DataContext = this._commonSetting;
            // Three characters keep typed edges below 1000; the lost-focus checks narrow them
            // further.
            tbStartEdge.MaxLength = 3;
            tbEndEdge.MaxLength = 3;
            tbNumberOfSamples.MaxLength = 3;
		}
		
		
		/// <summary>
        /// テキストボックスにペースト対策時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            
            // Shared by all three boxes; cancelling Paste here keeps clipboard text out of each
            // one.
            if (e.Command == ApplicationCommands.Paste) {
                e.Handled = true;
            }
        }


		/// <summary>
        /// テキストボックスフォーカスロスト時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {

            // Dispatch is by the x:Name of the box that lost focus. A sender whose name matches no
            // case is ignored, and a sender that is not a TextBox would fail the cast.
            switch (((TextBox)sender).Name.ToString()) {
                case "tbNumberOfSamples":               //Sample

                    // Same rule as the single-count panels. Empty text is invalid, and matching
                    // text from 0 to 999 is stored. Anything else leaves the stored count
                    // unchanged and marks the flag false.
                    if (tbNumberOfSamples.Text != "") {

                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = this._commonSetting.IsMatchRegularNumberValue(this.tbNumberOfSamples.Text);
                            if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid == true) {
                                if (Convert.ToInt32(this.tbNumberOfSamples.Text) >= 0 && Convert.ToInt32(this.tbNumberOfSamples.Text) <= 999) {
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamples = Convert.ToInt32(this.tbNumberOfSamples.Text);
                                } else {
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = false;
                                }
                            }

                    } else {
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = false;
                    }

                break;
                case "tbStartEdge":                     //StartEdge

                    // Both edge boxes empty means the edge function is off, so all three edge
                    // flags become true. If either box has text, only the pattern check sets
                    // StartEdgeValid here.
                    if (tbStartEdge.Text == "" && tbEndEdge.Text == "") {   //startの"" & endの""で機能無効
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = true;
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = true;
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
                    }
                    else {
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = this._commonSetting.IsMatchRegularNumberValue(this.tbStartEdge.Text);
                    }

                    if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid == true) {

                        int result_start;
                        // TryParse guards against text that passed the pattern but does not fit an
                        // int. A start from 1 to 254 is stored. For example, "300" fails the range
                        // and leaves StartEdge unchanged with the flag false. Empty text is
                        // skipped.
                        if (int.TryParse(this.tbStartEdge.Text, out result_start)) {

                            if (result_start >= 1 && result_start <= 254) {
    
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdge = Convert.ToInt32(this.tbStartEdge.Text);

                            } else {

                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = false;
                            }
                        } else if (this.tbStartEdge.Text != "") {

                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = false;                            
                        }

                        // This step runs even when the range check just failed. A filled start
                        // with an empty end marks the end invalid, because one edge alone is not
                        // allowed. The order test uses the stored StartEdge and EndEdge, so after
                        // a rejected entry it compares the previous stored value. For example, a
                        // stored start of 10 and end of 5 make the relation invalid.
                        if (this.tbStartEdge.Text != "") {
                                
                            if (this.tbEndEdge.Text == "") {
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = false;
                            }

                            if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdge >= this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdge) {
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = false;
                            }
                        }
                    }
                    else {
                        if (this.tbStartEdge.Text == "") {
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = false;
                        }
                    }

                break;
                case "tbEndEdge":                     //EndEdge

                    // Mirror of the start-edge case for the end box, with the two boxes' roles
                    // swapped.
                    if (tbStartEdge.Text == "" && tbEndEdge.Text == "") {   //startの"" & endの""で機能無効

                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = true;
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = true;
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
                    }
                    else {
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = this._commonSetting.IsMatchRegularNumberValue(this.tbEndEdge.Text);
                    }

                    // Same structure as the start block: TryParse guards the conversion, an empty
                    // box is skipped, and an out-of-range value keeps the stored EndEdge.
                    if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid == true) {

                        int result_start;
                        if (int.TryParse(this.tbEndEdge.Text, out result_start)) {

                            // End edges run from 2 to 255, one above the start range of 1 to 254,
                            // so each bound of the end range sits above the matching bound of the
                            // start range.
                            if (result_start >= 2 && result_start <= 255) {
    
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdge = Convert.ToInt32(this.tbEndEdge.Text);
                            
                            } else {

                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = false;
                            }
                        } else if (this.tbEndEdge.Text != "") {

                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = false;                            
                        }

                        if (this.tbEndEdge.Text != "") {
                                
                            // A filled end with an empty start marks the start invalid. This is
                            // the same both-or-neither rule the start box enforces.
                            if (this.tbStartEdge.Text == "") {
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = false;
                            }

                            // Equal edges also fail: a start of 40 and an end of 40 set
                            // EdgeValueRelationValid false. Within this handler, only the
                            // both-empty case sets the relation flag back to true.
                            if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdge >= this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdge) {
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = false;
                            }
                        }
                    }
                    else {
                        if (this.tbEndEdge.Text == "") {
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = false;
                        }
                    }
                break;
            }
		}
		
		
		/// <summary>
        /// テキストボックスフォーカスゲット時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {

            // Entering an edge box clears its own flag and the shared relation flag, since either
            // edge can change the order. The other edge's flag keeps its state until that box is
            // entered or both boxes are emptied.
            switch (((TextBox)sender).Name.ToString()) {
                case "tbStartEdge":                     //StartEdge
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = true;
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
                break;
                case "tbEndEdge":                       //EndEdge
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = true;               
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
                break;
                case "tbNumberOfSamples":               //Sample
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = true;
                break;
            }

		}
		
		
		/// <summary>
        /// ページロード時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {

            // All four flags are reset before the boxes are filled, so errors from an earlier edit
            // do not carry into this one.
            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = true;
            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = true;
            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = true;

            this.tbStartEdge.Text = this._commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdge.ToString();
            this.tbEndEdge.Text = this._commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdge.ToString();
            this.tbNumberOfSamples.Text = this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamples.ToString();

			// Focus goes to the start box after filling. When that succeeds, it raises the box's
			// GotFocus, which clears the start and relation flags again.
			this.tbStartEdge.Focus();
        }
		
		
		/// <summary>
        /// テキストボックス文字列変更時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void textChangedEventHandler(object sender, TextChangedEventArgs e) {

            // Reads only the sample box, whichever box raised the event. A valid count of 1 turns
            // SampleCalc_Allowed off and any other number turns it on. The count itself is stored
            // only on lost focus.
            if (tbNumberOfSamples.Text != "") {

                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = this._commonSetting.IsMatchRegularNumberValue(this.tbNumberOfSamples.Text);
                if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid == true) {
                    if (Convert.ToInt32(this.tbNumberOfSamples.Text) == 1) {
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.SampleCalc_Allowed = false;
                    } else {
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.SampleCalc_Allowed = true;
                    }
                }
            }
        }
	}
}
