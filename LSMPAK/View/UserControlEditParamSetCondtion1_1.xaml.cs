/*
 * Edits the sample count of the parameter set held in EditParameterSet on the shared view model.
 * The box accepts at most three typed characters and refuses paste, and Loaded copies the stored
 * count into it. Each text change updates only NumberOfSamplesValid and SampleCalc_Allowed. The
 * count itself is written back when the box loses focus, after a pattern check and a 0 to 999
 * range check. Getting focus clears any error flag while the user edits.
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
	public partial class UserControlEditParamSetCondtion1_1 : UserControl
	{
		/// <summary>
		/// Shared singleton, also set as DataContext, so XAML bindings read the same parameter set
		/// these handlers change.
		/// </summary>
		private CommonSettingViewModel _commonSetting;

		
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public UserControlEditParamSetCondtion1_1()
		{
			this.InitializeComponent();
			this._commonSetting = CommonSettingViewModel.Instance;
			this.DataContext = this._commonSetting;
            // Three characters cap typed values at 999, the same upper bound the lost-focus check
            // applies.
            tbNumberOfSamples.MaxLength = 3;
		}
		
		
		/// <summary>
        /// Sampleテキストボックスにペースト対策時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            
            // Handling the Paste command in the preview stage keeps clipboard text out of the box.
            // Other commands run normally.
            if (e.Command == ApplicationCommands.Paste) {
                e.Handled = true;
            }
        }


		/// <summary>
        /// Sampleテキストボックスフォーカスロスト時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {

			// Empty text marks the count invalid and keeps the stored value. Otherwise
			// Convert.ToInt32 runs only after IsMatchRegularNumberValue accepts the text. For
			// example, "12" passes both checks and stores 12, while text that fails the pattern
			// leaves the count unchanged and the flag false.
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
		}
		
		
		/// <summary>
        /// Sampleテキストボックスフォーカスゲット時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {

            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = true;
        }

		
		/// <summary>
        /// ページロード時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {

            // The flag is cleared before the box is filled so a stale error is not shown.
            // Assigning Text raises TextChanged just as typing does.
            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = true;
            this.tbNumberOfSamples.Text = this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamples.ToString();
        }
		
		
		/// <summary>
        /// テキストボックス文字列変更時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のコントロール</param>
        /// <param name="value">引数</param>
        private void textChangedEventHandler(object sender, TextChangedEventArgs e) {

            // Runs on every change and never stores the count. Empty text changes nothing. For
            // valid text, "1" turns SampleCalc_Allowed off, and any other number, such as "10" or
            // "0", turns it on.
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
