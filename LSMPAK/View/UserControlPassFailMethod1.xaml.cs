/*
 * Keeps the lower and upper threshold text boxes in step with the edit parameter set of the
 * current view model, reached through CommonSettingViewModel.Instance, which is also the control's
 * DataContext. On load, the stored limits are formatted into the boxes. When a box gains focus,
 * its own validity flag and the relation flag are reset to true. When it loses focus, the text is
 * checked, parsed, truncated to the configured digit count, stored in the model and shown again in
 * its formatted form. The relation flag is cleared only on focus loss and set back to true only on
 * focus gain or when both boxes are empty, so its state depends on that order of events.
 */
using LSMPAK.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlPassFailMethod1.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlPassFailMethod1 : UserControl
    {
        /// <summary>
        /// Shared settings view model; every handler reads and writes the limits and flags through
        /// its CurrentLSMVM.EditParameterSet.Value.
        /// </summary>
        private CommonSettingViewModel _commonSetting;
        
        // 合否判定方式1コントロールの初期化
        public UserControlPassFailMethod1()
        {
            // Must run first so the named text boxes exist before any handler touches them.
            InitializeComponent();

            // 共通設定ViewModelのインスタンスを生成する。
            _commonSetting = CommonSettingViewModel.Instance;

            // コンテキストの指定（共通設定ViewModel）
            DataContext = _commonSetting;
        }
        /// <summary>
        /// 「合否判定方式(閾値)」 下限値、上限値テキストボックスのフォーカス喪失イベントハンドラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Both boxes share this handler, and the sender's Name picks the branch; a name
            // matching neither case does nothing.
            switch (((TextBox)sender).Name.ToString())
            {
                case "tbJudgeLowerLimit":
                    // Both boxes empty is the only case that makes all three flags true and clears
                    // both limits at once.
                    if ((tbJudgeLowerLimit.Text == "") && (tbJudgeUpperLimit.Text == ""))
                    {
                        // 下限値と上限値が未入力のため、正常とする
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit = null;
                    }
                    else {
                        // 下限値および上限値の正常チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = _commonSetting.IsMatchRealNumberValue(tbJudgeLowerLimit.Text, false);
                    }
                    // Reached after a passed check or the both-empty case; in the latter, parsing
                    // the empty text fails and the limit stays null.
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid)
                    {
                        decimal outValue;
                        // Commas become dots so either decimal mark parses under the invariant
                        // culture, e.g. "1,5" becomes "1.5" and parses to 1.5.
                        if (decimal.TryParse(tbJudgeLowerLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out outValue))
                        {
                            // Cuts the value to DecimalDigitLSM digits, so what is stored is what
                            // the box will show.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit = _commonSetting.DecimalToDigitTruncate(outValue, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit = null;
                        }
                        // Writes the stored value back into the box, so the user sees the
                        // truncated form, and a null limit shows as empty text.
                        tbJudgeLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit);

                        // The upper-empty and relation checks below run only when a lower value is
                        // shown.
                        if (tbJudgeLowerLimit.Text != "")
                        {
                            // 下限値が値ありで、上限値が未入力の場合チェック
                            if (tbJudgeUpperLimit.Text == "")
                            {
                                // A lower limit without an upper limit is incomplete, so the other
                                // box is flagged rather than this one.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = false;
                            }

                            // 下限値と上限値がともに値ありの場合、大小関係をチェック
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit != null) &&
                                (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit)
                            )
                            {
                                // Equal limits also fail, e.g. lower 10 and upper 10 or lower 10
                                // and upper 5; nothing here sets the flag back to true, which is
                                // left to focus gain or the both-empty case.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = false;
                            }
                        }
                        // Leaves the case early, so the empty-text branch below runs only when the
                        // check failed.
                        break;
                    }
                    else if (tbJudgeLowerLimit.Text == "")
                    {
                        // 下限値が空欄の場合、下限値にNULL値をセット
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit = null;
                    }
                    // Text that fails the check and is not empty leaves the previously stored
                    // lower limit untouched.
                    break;
                // Mirrors the lower-limit branch for the upper box, with the roles of the two
                // boxes swapped.
                case "tbJudgeUpperLimit":
                    if ((tbJudgeLowerLimit.Text == "") && (tbJudgeUpperLimit.Text == ""))
                    {
                        // 下限値と上限値が未入力のため、正常とする
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit = null;
                    }
                    else
                    {
                        // 下限値および上限値の正常チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = _commonSetting.IsMatchRealNumberValue(tbJudgeUpperLimit.Text, false);
                    }
                    // Only a value that passed the check, or the both-empty case, is parsed and
                    // stored.
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid)
                    {
                        decimal outValue;
                        // Uses the same comma-to-dot handling as the lower branch, so both limits
                        // parse alike.
                        if (decimal.TryParse(tbJudgeUpperLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out outValue))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit = _commonSetting.DecimalToDigitTruncate(outValue, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit = null;
                        }
                        // Reformats the box from the stored value, so an unparsable entry appears
                        // empty afterwards.
                        tbJudgeUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit);

                        // 上限値が値ありで、下限値が未入力の場合チェック
                        if (tbJudgeUpperLimit.Text != "" && tbJudgeLowerLimit.Text == "")
                        {
                            // An upper limit without a lower limit flags the lower box as invalid.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = false;
                        }

                        // 下限値と上限値がともに値ありの場合、大小関係をチェック
                        if (tbJudgeUpperLimit.Text != "")
                        {
                            // Uses the same rule as the lower branch, failing when lower >= upper,
                            // e.g. lower 3 and upper 2.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit != null) &&
                                (_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit)
                            )
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = false;
                                // Exits early; this ends the case the same way the break at the
                                // end of the case does.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A non-empty entry that failed the check keeps the previously stored
                        // upper limit.
                        if (tbJudgeUpperLimit.Text == "")
                        {
                            // 上限値が空欄の場合、上限値にNULL値をセット
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit = null;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 「合否判定方式(閾値)」 下限値、上限値テキストボックスのフォーカス取得イベントハンドラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears error state for the box being edited, so flags are recomputed fresh when it
            // loses focus again.
            switch (((TextBox)sender).Name.ToString())
            {
                case "tbJudgeLowerLimit":
                    // Only this box's own flag is reset; the upper flag, if set false by a
                    // lower-box check, stays false.
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = true;
                    // The relation is reset on entry to either box, since editing either limit can
                    // change it.
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = true;
                    break;
                case "tbJudgeUpperLimit":
                    // The lower flag is left as is, so an earlier missing-lower error remains
                    // shown.
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = true;
                    break;
            }
        }

        /// <summary>
        /// 「合否判定方式(閾値)」コントロール ロード完了直後イベントハンドラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // テストパラメータ設定画面遷移の際、LSM設定値をコントロールに初期表示する
            tbJudgeLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimit);
            // A null limit displays as empty text, so an unset range appears as two blank boxes.
            tbJudgeUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimit);
        }
    }
}
