/*
 * Edits the three tolerance-type pass/fail values (nominal, lower limit, upper limit) and their
 * validity flags, all kept on the shared CommonSettingViewModel singleton under
 * CurrentLSMVM.EditParameterSet.Value. On load, the stored decimals are formatted into the three
 * text boxes. On focus, the flags for the focused box are reset to true. On leaving a box, its
 * text is checked, parsed, truncated to the LSM digit count, stored, and written back in
 * normalised form; cross-field checks then mark any empty companion box invalid and flag a lower
 * limit that is not below the upper limit. A group with all three boxes blank counts as unset and
 * valid, with all three values cleared to null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlPassFailMethod3
    /// </summary>
    public partial class UserControlPassFailMethod3 : UserControl
    {
        /// <summary>
        /// 共通設定VM
        /// </summary>
        private CommonSettingViewModel _commonSetting;
        /// <summary>
        /// 初期化
        /// </summary>
        public UserControlPassFailMethod3()
        {
            // Builds the named text boxes that every handler below reads, so it must run before
            // any of them can fire.
            InitializeComponent();

            // 共通設定VMを取得
            this._commonSetting = CommonSettingViewModel.Instance;

            // The DataContext is set to the same singleton the handlers write to, so bindings in
            // the markup see the values and flags changed here.
            this.DataContext = this._commonSetting;
        }

        /// <summary>
        /// TextBox入力フィールドからフォーカスが外れ時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // All three text boxes share this handler and are told apart by control name. The
            // three cases run the same steps with the roles of the boxes rotated, and a sender
            // with any other name changes nothing. The cast assumes the handler is attached only
            // to TextBox controls.
            switch (((TextBox)sender).Name.ToString())
            {
                // Nominal box. When all three boxes are blank, every flag, including the
                // lower/upper relation, is forced back to true and all three stored values become
                // null, so clearing the whole group is accepted as not set. Otherwise only this
                // box's flag is recomputed from its own text by IsMatchRealNumberValue.
                case "tbNominalTolNominal":
                    // 全てのItemが入力されていない場合
                    if (this.tbNominalTolNominal.Text == "" && this.tbNominalTolLowerLimit.Text == "" && this.tbNominalTolUpperLimit.Text == "")
                    {
                        // 判定値(公差型）ノミナル
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = true;
                        // 判定値(公差型）下限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = true;
                        // 判定値(公差型）上限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = true;
                        // 判定値(公差型）下限値と上限値の大小関係
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit = null;
                    }
                    else
                    {
                        // Only this box's flag is recomputed here. The other boxes' flags keep
                        // what they held, apart from the companion checks further down, which can
                        // only turn them false.
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = this._commonSetting.IsMatchRealNumberValue((sender as TextBox).Text);
                    }

                    // 検証結果が正しい場合 
                    if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid)
                    {
                        // 文字列のまま数値に変換
                        decimal nominalToleranceNominal;
                        // Commas become dots before parsing with the invariant culture, so "1,5"
                        // and "1.5" both give 1.5; text that still fails to parse, such as an
                        // empty box, stores null. The parsed value is cut to DecimalDigitLSM
                        // places, not rounded, and the box is rewritten from the stored value.
                        // Then, if this box is non-empty, an empty lower or upper box is flagged
                        // invalid. When both limits are stored, a lower limit greater than or
                        // equal to the upper, e.g. 5 and 5, sets the relation flag false.
                        if (decimal.TryParse(this.tbNominalTolNominal.Text.Replace(',', '.'),
                            NumberStyles.Number,
                            CultureInfo.InvariantCulture,
                            out nominalToleranceNominal))
                        {
                            // 入力フィールドに表示する値が、電流値の小数点桁数を超えている場合、切り捨てる
                            // 選択しているパターンNoの編集値に格納
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal =
                                this._commonSetting.DecimalToDigitTruncate(nominalToleranceNominal, this._commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            // 選択しているパターンNoの編集値をnullにする(例外用)
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal = null;
                        }

                        // 判定値(公差型）上下限表示フィールドを桁数編集をして更新
                        this.tbNominalTolNominal.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal);
                        // 判定値(公差型）ノミナルが入力されている場合
                        if (this.tbNominalTolNominal.Text != "")
                        {
                            // 判定値(公差型）下限値が入力されていない場合
                            if (this.tbNominalTolLowerLimit.Text == "")
                            {
                                // 判定値(公差型）下限値
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = false;
                            }
                            // 判定値(公差型）上限値が入力されていない場合
                            if (this.tbNominalTolUpperLimit.Text == "")
                            {
                                // 判定値(公差型）上限値
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = false;
                            }
                            // 判定値(公差型）下限値が入力されていて、判定値(公差型）上限値が入力されている場合
                            if ((this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit != null) &&
                                (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit != null))
                            {
                                // 判定値(公差型）下限値と上限値の大小関係を確認
                                if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit >=
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit)
                                {
                                    // 判定値(公差型）下限値と上限値の大小関係
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 入力されていない場合
                        if (this.tbNominalTolNominal.Text == "")
                        {
                            // 選択しているパターンNoの編集値をnullにする
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal = null;
                        }
                    }
                    // When the flag is false, the stored value is cleared only if the box is
                    // empty. A non-empty invalid entry leaves the last stored number in the model
                    // and the raw text in the box, and the companion and relation checks are
                    // skipped on this pass.
                    break;

                // Lower-limit box: same steps as the nominal case, but after storing, an empty
                // nominal or upper box is flagged invalid. The relation check compares the value
                // just stored with the upper limit held in the model, which is the value last
                // stored from the upper box, not necessarily its current text.
                case "tbNominalTolLowerLimit":
                    // 全てのItemが入力されていない場合
                    if (this.tbNominalTolNominal.Text == "" && this.tbNominalTolLowerLimit.Text == "" && this.tbNominalTolUpperLimit.Text == "")
                    {
                        // 判定値(公差型）ノミナル
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = true;
                        // 判定値(公差型）下限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = true;
                        // 判定値(公差型）上限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = true;
                        // 判定値(公差型）下限値と上限値の大小関係
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit = null;
                    }
                    else
                    {
                        // Recomputes only the lower-limit flag. The relation flag is not touched
                        // here and can only be turned false below, so it returns to true only
                        // through the all-blank branch or by focusing a limit box.
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = this._commonSetting.IsMatchRealNumberValue((sender as TextBox).Text);
                    }

                    // 検証結果が正しい場合 
                    if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid)
                    {
                        // 文字列のまま数値に変換
                        decimal nominalToleranceLowerLimit;
                        // Any text that passes the flag check but still fails TryParse stores null
                        // instead of keeping an older value, and the box is then rewritten from
                        // that null.
                        if (decimal.TryParse(this.tbNominalTolLowerLimit.Text.Replace(',', '.'),
                            NumberStyles.Number,
                            CultureInfo.InvariantCulture,
                            out nominalToleranceLowerLimit))
                        {
                            // 入力フィールドに表示する値が、電流値の小数点桁数を超えている場合、切り捨てる
                            // 選択しているパターンNoの編集値に格納
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit =
                                this._commonSetting.DecimalToDigitTruncate(nominalToleranceLowerLimit, this._commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            // 選択しているパターンNoの編集値をnullにする(例外用)
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit = null;
                        }

                        // 判定値(公差型）上下限表示フィールドを桁数編集をして更新
                        this.tbNominalTolLowerLimit.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit);

                        // 判定値(公差型）下限値が入力されている場合
                        if (this.tbNominalTolLowerLimit.Text != "")
                        {
                            // 判定値(公差型）ノミナルが入力されていない場合
                            if (this.tbNominalTolNominal.Text == "")
                            {
                                // 判定値(公差型）ノミナル
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = false;
                            }
                            // 判定値(公差型）上限値が入力されていない場合
                            if (this.tbNominalTolUpperLimit.Text == "")
                            {
                                // 判定値(公差型）上限値
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = false;
                            }
                            // 判定値(公差型）下限値が入力されていて、判定値(公差型）上限値が入力されている場合
                            if ((this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit != null) &&
                                (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit != null))
                            {
                                // 判定値(公差型）下限値と上限値の大小関係を確認
                                if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit >=
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit)
                                {
                                    // 判定値(公差型）下限値と上限値の大小関係
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 入力されていない場合
                        if (this.tbNominalTolLowerLimit.Text == "")
                        {
                            // 選択しているパターンNoの編集値をnullにする
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit = null;
                        }
                    }
                    // The nominal flag can be set false by this case, but it is only set back to
                    // true when the nominal box gains focus or when all three boxes are blank.
                    break;

                // Upper-limit box: mirrors the lower-limit case with the roles swapped. Once an
                // upper limit is present, an empty nominal or lower box is flagged invalid, and
                // the same lower >= upper test runs on the stored values, so lower 10 with upper 2
                // sets the relation flag false.
                case "tbNominalTolUpperLimit":
                    // 全てのItemが入力されていない場合
                    if (this.tbNominalTolNominal.Text == "" && this.tbNominalTolLowerLimit.Text == "" && this.tbNominalTolUpperLimit.Text == "")
                    {
                        // 判定値(公差型）ノミナル
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = true;
                        // 判定値(公差型）下限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = true;
                        // 判定値(公差型）上限値
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = true;
                        // 判定値(公差型）下限値と上限値の大小関係
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit = null;
                        // 選択しているパターンNoの編集値をnullにする
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit = null;
                    }
                    else
                    {
                        // Recomputes only the upper-limit flag, from this box's own text.
                        this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = this._commonSetting.IsMatchRealNumberValue((sender as TextBox).Text);
                    }

                    // 検証結果が正しい場合 
                    if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid)
                    {
                        // 文字列のまま数値に変換
                        decimal nominalToleranceUpperLimit;
                        // The relation test below compares the stored, truncated numbers rather
                        // than the typed text, so two entries that differ only beyond
                        // DecimalDigitLSM places compare as equal and fail the test.
                        if (decimal.TryParse(this.tbNominalTolUpperLimit.Text.Replace(',', '.'),
                            NumberStyles.Number,
                            CultureInfo.InvariantCulture,
                            out nominalToleranceUpperLimit))
                        {
                            // 入力フィールドに表示する値が、電流値の小数点桁数を超えている場合、切り捨てる
                            // 選択しているパターンNoの編集値に格納
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit =
                                this._commonSetting.DecimalToDigitTruncate(nominalToleranceUpperLimit, this._commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            // 選択しているパターンNoの編集値をnullにする(例外用)
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit = null;
                        }

                        // 判定値(公差型）上下限表示フィールドを桁数編集をして更新
                        this.tbNominalTolUpperLimit.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit);
                        // 判定値(公差型）上限値が入力されている場合
                        if (this.tbNominalTolUpperLimit.Text != "")
                        {
                            // 判定値(公差型）ノミナルが入力されていない場合
                            if (this.tbNominalTolNominal.Text == "")
                            {
                                // 判定値(公差型）ノミナル
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = false;
                            }
                            // 判定値(公差型）下限値が入力されていない場合
                            if (this.tbNominalTolLowerLimit.Text == "")
                            {
                                // 判定値(公差型）下限値
                                this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = false;
                            }
                            // 判定値(公差型）下限値が入力されていて、判定値(公差型）上限値が入力されている場合
                            if ((this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit != null) &&
                                (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit != null))
                            {
                                // 判定値(公差型）下限値と上限値の大小関係を確認
                                if (this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit >=
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit)
                                {
                                    // 判定値(公差型）下限値と上限値の大小関係
                                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 入力されていない場合
                        if (this.tbNominalTolUpperLimit.Text == "")
                        {
                            // 選択しているパターンNoの編集値をnullにする
                            this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit = null;
                        }
                    }
                    // The switch has no default, so only these three names are handled.
                    break;
            }
        }

        /// <summary>
        /// TextBox入力フィールドにフォーカスが当たった時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering a box clears that box's own error flag, so no stale error shows while the
            // user edits. The flag is evaluated again when the box loses focus.
            switch (((TextBox)sender).Name.ToString())
            {
                case "tbNominalTolNominal":
                    // The nominal box leaves the relation flag alone, because only the two limits
                    // take part in that comparison.
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = true;
                    break;
                case "tbNominalTolLowerLimit":
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = true;
                    // The limit boxes also reset the relation flag, because an ordering error can
                    // only be fixed by editing one of them. Leaving the box runs the comparison
                    // again.
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;
                    break;
                case "tbNominalTolUpperLimit":
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = true;
                    this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;
                    break;
            }
        }

        /// <summary>
        /// 判定方法3設定画面がロードされたタイミング
        /// 　画面内の入力項目に編集値を表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ロード時に選択しているパターンNoの編集値を表示フィールドに桁数編集して表示する
            this.tbNominalTolNominal.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominal);
            // Each stored value is shown through ConvertDecimalToDigitString with the same
            // formatting used after editing. Load does not touch the validity flags, so they keep
            // whatever state the edit parameter set already holds.
            this.tbNominalTolLowerLimit.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimit);
            this.tbNominalTolUpperLimit.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimit);
        }
    }
}
