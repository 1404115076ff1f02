/*
 * Validates and normalises the text boxes of a settings panel with three groups of fields:
 * abnormal-value removal (lower limit, upper limit, count), auto detection (count, stop time,
 * lower limit, upper limit) and an analog output reference. Parsed values and per-field Valid
 * flags are written into CurrentLSMVM.EditParameterSet.Value on the shared CommonSettingViewModel
 * singleton, so any other code reading that instance sees the same edits. UserControl_Loaded
 * copies the stored values into the boxes. TextBox_GotFocus sets a field's flags back to true, and
 * TextBox_LostFocus recomputes them. Within a group the fields are all-or-nothing: leaving every
 * field empty is valid, but filling any one makes the empty ones invalid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ComLib;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlEditParamSetCondtion2.xaml の相互作用ロジック
    /// 分類(2)の追加・編集画面
    /// </summary>
    public partial class UserControlEditParamSetCondtion2 : UserControl
    {
        // 共通設定ViewModel
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public UserControlEditParamSetCondtion2()
        {
            // InitializeComponent creates the named text boxes, so it has to run before their
            // MaxLength is set. The DataContext is the singleton, so bindings in the markup
            // resolve against the same instance that these handlers write to.
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
            // MaxLength only limits what can be typed. Three characters allow up to "999", which
            // matches the 1–999 range accepted for the processing count. Four characters allow up
            // to "9999", which matches the stop-time range.
            tbAutoDetectionNum.MaxLength = 3;
            tbAutoDetectInvalidTime.MaxLength = 4;
            // Three characters still allow values such as "150" or "999", so the 1–100 range check
            // in the count case is still needed.
            tbAbnorCount.MaxLength = 3;     // 異常値除去-【回数】=1～100(整数のみ入力)
        }

        /// <summary>
        /// フォーカスが失われた時の処理
        /// 入力チェックを行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The dispatch compares against control names, so each string must match the name of a
            // text box exactly. A renamed box matches no case and is not validated, with no error
            // raised. The cast throws InvalidCastException if this handler is attached to
            // something other than a TextBox.
            switch(((TextBox)sender).Name.ToString())
            {
                // The two limits are optional as a pair. When both are empty, nothing is removed
                // and nothing is checked. Once either limit is filled, both limits and a count of
                // 1–100 are required.
                case "tbAbnorLowerLimit":   // 異常値除去-【下限】
                    // 【下限】【上限】ともに空の場合は入力チェックをしない。
                    if (tbAbnorLowerLimit.Text == "" && tbAbnorUpperLimit.Text == "")
                    {
                        // The count flag is reset along with the limit flags because the count
                        // only matters when a limit is set. Clearing both stored limits means an
                        // emptied pair is saved as null rather than as old numbers.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid
                            = _commonSetting.IsMatchRealNumberValue(tbAbnorLowerLimit.Text, false);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid == true)
                    {
                        // 数値へ変換
                        decimal d;
                        // Commas become periods and the text is parsed with the invariant culture,
                        // so "12,5" and "12.5" both give 12.5 whatever the system locale. As a
                        // consequence, "1,000" becomes "1.000" and parses as 1, not one thousand.
                        if (decimal.TryParse(tbAbnorLowerLimit.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            // The parsed value and DecimalDigitLSM are passed to
                            // DecimalToDigitTruncate, and its result is stored. The relation check
                            // below and the text rewritten into the box both use this stored
                            // result, not the typed text.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);      //小数点以下桁数で切捨て
                        }
                        else
                        {
                            // Parsing can fail here even after the flag is true. The all-empty
                            // branch sets the flag to true while the text is empty, and then null
                            // is stored.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit = null;
                        }
                        // 数値へ変換したら、文字列に変換して表示する（仕様書P9下記更新：</KU>は小数点以下2桁以下0埋め不要）
                        tbAbnorLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit);

                        // 【下限】を入力したとき
                        if (tbAbnorLowerLimit.Text != "")
                        {
                            // 【上限】が空
                            if (tbAbnorUpperLimit.Text == "")
                            {
                                // Filling the lower limit while the upper is empty marks the upper
                                // invalid. That flag stays false until the upper box gains focus
                                // or both limits are emptied.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid = false;
                            }

                            // 【下限】【上限】両方入力したら大小関係チェック
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit != null)
                            {
                                // 【下限】＞＝【上限】なら異常値除去設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit)
                                {
                                    // Equal limits count as an error. Lower 10 with upper 10 sets
                                    // the flag false, while lower 5 with upper 10 leaves it
                                    // unchanged. This code only ever sets the flag to false. It
                                    // becomes true again through GotFocus on either limit or the
                                    // all-empty reset.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = false;
                                }
                            }

                            // 【回数】入力チェック
                            if (tbAbnorCount.Text == "" || _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount < 1
                                || _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount > 100)
                            {
                                // The count is judged by whether its box is empty and by the
                                // stored count, not by its text. The stored count only changes
                                // when the count box accepts a value from 1 to 100.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = false;
                            }
                        }
                    }
                    // 【下限】から入力を削除したとき
                    else if (tbAbnorLowerLimit.Text == "")
                    {
                        // This branch runs when the format check failed. An empty box clears the
                        // stored lower limit, while other rejected text leaves the previously
                        // stored value in place.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit = null;
                    }
                    break;
                // Mirrors the lower-limit case with the roles of the two limits swapped. A change
                // to one case usually needs the same change in the other.
                case "tbAbnorUpperLimit":   // 異常値除去-【上限】
                    // 【下限】【上限】ともに空の場合は入力チェックをしない。
                    if (tbAbnorLowerLimit.Text == "" && tbAbnorUpperLimit.Text == "")
                    {
                        // Same reset as in the lower-limit case, so the result does not depend on
                        // which limit box was left last.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid
                            = _commonSetting.IsMatchRealNumberValue(tbAbnorUpperLimit.Text, false);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid == true)
                    {
                        // 数値へ変換
                        decimal d;
                        // Same comma-to-period, invariant-culture parse as the lower limit. For
                        // example, "0,75" is read as 0.75.
                        if (decimal.TryParse(tbAbnorUpperLimit.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            // Storing before the relation check means the comparison below uses
                            // the value just entered, not the previous upper limit.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);      //小数点以下桁数で切捨て
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit = null;
                        }
                        // 数値へ変換したら、文字列に変換して表示する（仕様書P9下記更新：</KU>は小数点以下2桁以下0埋め不要）
                        tbAbnorUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit);

                        // 【上限】を入力したとき
                        if (tbAbnorUpperLimit.Text != "")
                        {
                            // 【下限】が空
                            if (tbAbnorLowerLimit.Text == "")
                            {
                                // Filling the upper limit while the lower is empty marks the lower
                                // invalid. The lower box's GotFocus clears that flag when the user
                                // moves there to fill it.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid = false;
                            }

                            // 【下限】【上限】両方入力したら大小関係チェック
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit != null)
                            {
                                // 【下限】＞＝【上限】なら異常値除去設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit)
                                {
                                    // The relation is checked whichever limit loses focus, so a
                                    // bad pair is caught whether the user entered the lower or the
                                    // upper limit last.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = false;
                                }
                            }

                            // 【回数】入力チェック
                            if (tbAbnorCount.Text == "" || _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount < 1
                                || _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount > 100)
                            {
                                // Same count rule as the lower-limit case: an empty count box or a
                                // stored count outside 1–100 marks the count invalid.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = false;
                            }
                        }
                    }
                    // 【上限】から入力を削除したとき
                    else if (tbAbnorUpperLimit.Text == "")
                    {
                        // An empty upper box clears the stored upper limit, while other rejected
                        // text leaves the previously stored upper limit as it was.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit = null;
                    }
                    break;
                // The count must be an integer from 1 to 100. It is validated here without looking
                // at the limits.
                case "tbAbnorCount":        // 異常値除去-【回数】
                    if (tbAbnorCount.Text != "")
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid
                            = _commonSetting.IsMatchRegularNumberValue(tbAbnorCount.Text);
                        // Only text that passes IsMatchRegularNumberValue reaches the integer
                        // conversion. Otherwise the flag stays false and the stored count is not
                        // touched.
                        if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid == true)
                        {
                            // 数値へ変換
                            int i;
                            // Values from 1 to 100 are stored. For example, "0" or "101" marks the
                            // flag invalid and leaves the stored count unchanged.
                            if (int.TryParse(tbAbnorCount.Text, out i) == false)
                            {
                                // 数値へ変換できず
                            }
                            else if (i >= 1 && i <= 100)
                            {
                                // 数値へ変換
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount = Convert.ToInt32(tbAbnorCount.Text);
                            }
                            // 範囲外のとき
                            else
                            {
                                // Out-of-range input keeps the earlier stored count, which the
                                // limit cases then read in their count check.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = false;
                            }
                        }
                        // 書式NGのとき
                        else
                        {
                            // Text rejected by the format check is invalid, and the stored count
                            // keeps its previous value.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = false;
                        }
                    }
                    // 【回数】から入力を削除したとき
                    else if (tbAbnorCount.Text == "")
                    {
                        // An empty count is marked invalid here even when both limits are empty.
                        // It becomes valid again only when a limit box loses focus with both
                        // limits empty, or when the count box gains focus.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = false;
                    }
                    break;
                // The four auto-detection fields form one all-or-nothing group. Each of the four
                // cases begins with the same all-empty reset, then checks its own field and marks
                // any empty sibling invalid.
                case "tbAutoDetectionNum":  // 自動検知-【処理】回数
                    // 【処理回数】～【上限】の入力がすべて空
                    if (tbAutoDetectionNum.Text == "" && tbAutoDetectInvalidTime.Text == "" && tbAutoDetectLowerLimit.Text == "" && tbAutoDetectUpperLimit.Text == "")
                    {
                        // All five auto-detection flags are set to true and all four values are
                        // cleared, so an empty group is stored as nulls.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid
                            = _commonSetting.IsMatchRegularNumberValue(tbAutoDetectionNum.Text);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid == true)
                    {
                        // 【自動検知-処理回数】数値へ変換
                        int i;
                        // Zero is rejected explicitly. Values from 1 to 999 are stored, and
                        // anything else stores null, with the flag left as the format check set
                        // it.
                        if (int.TryParse(tbAutoDetectionNum.Text, out i) == true)
                        {
                            if (i == 0)
                            {
                                // A zero count sets the flag false and leaves the previously
                                // stored count in place.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = false;
                            }
                            else if (i >= 1 && i <= 999)
                            {
                                // Convert.ToInt32 reads the same text that TryParse just accepted,
                                // so it stores the same value as i.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = Convert.ToInt32(tbAutoDetectionNum.Text);
                            }
                            else
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                            }
                        }
                        else
                        {
                            // Text that cannot be read as an int leaves no stored count, including
                            // the empty text reached through the all-empty reset.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                        }
                        // 【処理回数】を入力したとき
                        if (tbAutoDetectionNum.Text != "")
                        {
                            // 【タグ停止時間】が空
                            if (tbAutoDetectInvalidTime.Text == "")
                            {
                                // The stop-time box's own GotFocus sets this flag back to true
                                // when the user moves there.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = false;
                            }

                            // 【縦軸上限】が空
                            if (tbAutoDetectUpperLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = false;
                            }

                            // 【縦軸下限】が空
                            if (tbAutoDetectLowerLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = false;
                            }

                            // 【縦軸下限】【縦軸上限】が両方入力があるとき
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit != null)
                            {
                                // 【縦軸下限】＞＝【縦軸上限】なら自動検知設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit)
                                {
                                    // The limit relation is rechecked from the stored limits even
                                    // though this case is for the count. A pair already stored as
                                    // lower >= upper is therefore flagged again whenever a group
                                    // field loses focus.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = false;
                                }
                            }
                        }
                    }
                    // 【処理回数】から入力を削除したとき
                    else if (tbAutoDetectionNum.Text == "")
                    {
                        // An empty count box clears the stored count, while other rejected text
                        // leaves the old count in place.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                    }
                    break;
                // The stop time accepts integers from 1 to 9999, matching the four-character
                // MaxLength. Otherwise it follows the same group rules as the count.
                case "tbAutoDetectInvalidTime":  // 自動検知-【タグ停止】時間
                    // 【処理回数】～【上限】の入力がすべて空
                    if (tbAutoDetectionNum.Text == "" && tbAutoDetectInvalidTime.Text == "" && tbAutoDetectLowerLimit.Text == "" && tbAutoDetectUpperLimit.Text == "")
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid
                            = _commonSetting.IsMatchRegularNumberValue(tbAutoDetectInvalidTime.Text);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid == true)
                    {
                        // 【自動検知-タグ停止時間】数値へ変換
                        int i;
                        // The pattern is the same as for the count: zero is invalid, 1–9999 is
                        // stored, and other parsed values store null.
                        if (int.TryParse(tbAutoDetectInvalidTime.Text, out i) == true)
                        {
                            if (i == 0)
                            {
                                // A zero stop time sets the flag false and keeps the previously
                                // stored stop time.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = false;
                            }
                            else if (i >= 1 && i <= 9999)
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = Convert.ToInt32(tbAutoDetectInvalidTime.Text);
                            }
                            else
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                            }
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                        }
                        // 【タグ停止時間】を入力したとき
                        if (tbAutoDetectInvalidTime.Text != "")
                        {
                            // 【処理回数】が空
                            if (tbAutoDetectionNum.Text == "")
                            {
                                // An empty count is flagged because a stop time was entered
                                // without one.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = false;
                            }

                            // 【縦軸上限】が空
                            if (tbAutoDetectUpperLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = false;
                            }

                            // 【縦軸下限】が空
                            if (tbAutoDetectLowerLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = false;
                            }

                            // 【縦軸下限】【縦軸上限】が両方入力があるとき
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit != null)
                            {
                                // 【縦軸下限】＞＝【縦軸上限】なら自動検知設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit)
                                {
                                    // For example, a stored lower limit of 20 with an upper limit
                                    // of 5 sets the relation flag false.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = false;
                                }
                            }
                        }
                    }
                    // 【タグ停止時間】から入力を削除したとき
                    else if (tbAutoDetectInvalidTime.Text == "")
                    {
                        // An empty stop-time box clears the stored time, while other rejected text
                        // keeps the old time.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                    }
                    break;
                // The auto-detection lower limit is a real number. It is parsed, stored and
                // redisplayed the same way as the abnormal-value limits, and it also requires the
                // other three group fields.
                case "tbAutoDetectLowerLimit":   // 自動検知-【縦軸下限】
                    // 【処理回数】～【上限】の入力がすべて空
                    if (tbAutoDetectionNum.Text == "" && tbAutoDetectInvalidTime.Text == "" && tbAutoDetectLowerLimit.Text == "" && tbAutoDetectUpperLimit.Text == "")
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid
                            = _commonSetting.IsMatchRealNumberValue(tbAutoDetectLowerLimit.Text, false);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid == true)
                    {
                        // 数値へ変換
                        decimal d;
                        // Commas become periods before the invariant-culture parse, so "-3,5" is
                        // read as -3.5.
                        if (decimal.TryParse(tbAutoDetectLowerLimit.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            // Storing first lets the relation check below compare against the
                            // value just typed.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);      //小数点以下桁数で切捨て
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                        }
                        // 数値へ変換したら、文字列に変換して表示する（仕様書P9下記更新：</KU>は小数点以下2桁以下0埋め不要）
                        tbAutoDetectLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit);

                        // 【下限】を入力したとき
                        if (tbAutoDetectLowerLimit.Text != "")
                        {
                            // 【自動検知-処理回数】が空
                            if (tbAutoDetectionNum.Text == "")
                            {
                                // Each empty sibling field is marked invalid on its own, so the
                                // user can see which of the group's fields are still missing.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = false;
                            }

                            // 【タグ停止時間】が空
                            if (tbAutoDetectInvalidTime.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = false;
                            }

                            // 【縦軸上限】が空
                            if (tbAutoDetectUpperLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = false;
                            }

                            // 【縦軸下限】【縦軸上限】が両方入力があるとき
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit != null)
                            {
                                // 【縦軸下限】＞＝【縦軸上限】なら自動検知設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit)
                                {
                                    // Equal limits are an error here too: 5 and 5 set the relation
                                    // flag false.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = false;
                                }
                            }
                        }
                    }
                    // 【下限】から入力を削除したとき
                    else if (tbAutoDetectLowerLimit.Text == "")
                    {
                        // An empty lower box clears the stored lower limit, while other rejected
                        // text leaves the old one.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                    }
                    break;
                // Mirrors the auto-detection lower-limit case with the two limits swapped.
                case "tbAutoDetectUpperLimit":   // 自動検知-【縦軸上限】
                    // 【処理回数】～【上限】の入力がすべて空
                    if (tbAutoDetectionNum.Text == "" && tbAutoDetectInvalidTime.Text == "" && tbAutoDetectLowerLimit.Text == "" && tbAutoDetectUpperLimit.Text == "")
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid
                            = _commonSetting.IsMatchRealNumberValue(tbAutoDetectUpperLimit.Text, false);
                    }
                    // 次の項目の入力チェック
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid == true)
                    {
                        // 数値へ変換
                        decimal d;
                        // Same comma-tolerant, invariant-culture parse as the other real-number
                        // fields.
                        if (decimal.TryParse(tbAutoDetectUpperLimit.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            // The truncated result is stored, and it is also what the box shows
                            // after the rewrite below.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);      //小数点以下桁数で切捨て
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                        }
                        // 数値へ変換したら、文字列に変換して表示する（仕様書P9下記更新：</KU>は小数点以下2桁以下0埋め不要）
                        tbAutoDetectUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit);

                        // 【上限】を入力したとき
                        if (tbAutoDetectUpperLimit.Text != "")
                        {
                            // 【自動検知-処理回数】が空
                            if (tbAutoDetectionNum.Text == "")
                            {
                                // An upper limit alone makes the count, stop time and lower limit
                                // all required.
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = false;
                            }

                            // 【タグ停止時間】が空
                            if (tbAutoDetectInvalidTime.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = false;
                            }

                            // 【縦軸下限】が空
                            if (tbAutoDetectLowerLimit.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = false;
                            }

                            // 【縦軸下限】【縦軸上限】が両方入力があるとき
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit != null
                                && _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit != null)
                            {
                                // 【縦軸下限】＞＝【縦軸上限】なら自動検知設定NG
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit
                                    >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit)
                                {
                                    // The order check uses the stored lower limit, which may come
                                    // from an earlier edit of the lower box.
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = false;
                                }
                            }
                        }
                    }
                    // 【上限】から入力を削除したとき
                    else if (tbAutoDetectUpperLimit.Text == "")
                    {
                        // An empty upper box clears the stored upper limit, while other rejected
                        // text keeps the old one.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit = null;
                    }
                    break;
                // The reference value stands alone. It is optional, has no partner fields, and
                // only its format is checked.
                case "tbAnalogOutputRef":     // アナログ出力_【基準】
                    // 【基準】が空
                    if (tbAnalogOutputRef.Text == "")
                    {
                        // Empty is valid and means no reference, so null is stored.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReference = null;
                    }
                    else
                    {
                        // 数値書式チェック
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid
                            = _commonSetting.IsMatchRealNumberValue(tbAnalogOutputRef.Text, false);
                    }
                    // 【基準】を入力したとき
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid == true)
                    {
                        // 数値へ変換
                        decimal d;
                        // After the empty branch the flag is true, so this block also runs for
                        // empty text. The parse then fails, null is stored, and the box is
                        // rewritten from null.
                        if (decimal.TryParse(tbAnalogOutputRef.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReference = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);      //小数点以下桁数で切捨て
                        }
                        else
                        {
                            // Text that passes the format check but fails the parse stores null.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReference = null;
                        }
                        // 数値へ変換したら、文字列に変換して表示する（仕様書P9下記更新：</KU>は小数点以下2桁以下0埋め不要）
                        tbAnalogOutputRef.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReference);
                    }
                    // Text rejected by the format check has no clearing branch here, so the
                    // previously stored reference stays as it was.
                    break;

            }

        }

        /// <summary>
        /// フォーカスを得たとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Getting focus sets the field's flags back to true while the user edits, and
            // LostFocus recomputes them afterwards. For example, moving from a lower limit that
            // has just flagged an empty upper limit into the upper box clears the upper box's
            // flag.
            switch (((TextBox)sender).Name.ToString())
            {
                // The relation flag is also reset here, so a lower >= upper error disappears as
                // soon as either limit box is entered.
                case "tbAbnorLowerLimit":   // 異常値除去-【下限】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = true;
                    break;
                case "tbAbnorUpperLimit":   // 異常値除去-【上限】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = true;
                    break;
                // Only the count's own flag is reset. The count has no partner relation.
                case "tbAbnorCount":        // 異常値除去-【回数】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = true;
                    break;
                // Auto-detection count and stop time reset only their own flags. The limit
                // relation is left for the limit boxes.
                case "tbAutoDetectionNum":  // 自動検知-【処理】回数：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
                    break;
                case "tbAutoDetectInvalidTime":  // 自動検知-【タグ停止】時間：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
                    break;
                // Like the abnormal-value limits, each auto-detection limit also resets the shared
                // relation flag.
                case "tbAutoDetectLowerLimit":   // 自動検知-【縦軸下限】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                    break;
                case "tbAutoDetectUpperLimit":   // 自動検知-【縦軸上限】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;
                    break;
                // The reference has a single flag, and this resets it.
                case "tbAnalogOutputRef":     // アナログ出力_【基準】：フォーカスを得たとき
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid = true;
                    break;

            }
        }

        /// <summary>
        /// ロードしたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills every box from the stored edit set, using the same decimal-to-text conversion
            // as LostFocus, so the text looks the same before and after editing.
            tbAbnorLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimit);
            tbAbnorUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimit);
            // The integer fields use ToString. For the auto-detection values, which can be null, a
            // null nullable gives "", which is the empty text that the group checks compare
            // against.
            tbAbnorCount.Text = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCount.ToString();
            tbAutoDetectionNum.Text = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurement.ToString();
            tbAutoDetectInvalidTime.Text = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTime.ToString();
            // The decimal limits are converted to text by ConvertDecimalToDigitString rather than
            // ToString, the same way LostFocus rewrites the boxes.
            tbAutoDetectLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimit);
            tbAutoDetectUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimit);
            // The reference box is filled last, with the same conversion as when it loses focus.
            tbAnalogOutputRef.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReference);
        }
    }
}
