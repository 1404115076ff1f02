/*
 * Code-behind for a popup panel that edits judgement limits, reading and writing everything
 * through the shared CommonSettingViewModel singleton, which is also its DataContext. On load it
 * lists the selected measurement items as labels and copies the stored limits of the active judge
 * method into the text boxes. When a limit box loses focus, its text is checked, parsed, stored
 * and written back, and related boxes are flagged when they are empty or out of order. Gaining
 * focus raises that box's flags again. A combo box change reloads the six multi-limit boxes, and a
 * radio button check blanks every box.
 */
using ComLib;
using LSMPAK.ViewModels;
using Reactive.Bindings;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.PopupContainer
{
    /// <summary>
    /// CalcResister3Content.xaml の相互作用ロジック
    /// </summary>
    public partial class CalcResister3Content : UserControl
    {
        /// <summary>
        /// Shared settings object, set in the constructor. Every handler reads the judge method and
        /// stores limits and valid flags through its Calculation member, so the values outlive this
        /// control and the text boxes only mirror them.
        /// </summary>
        CommonSettingViewModel _commonSetting;

        /// <summary>
        /// イニシャライズ
        /// </summary>
        public CalcResister3Content()
        {
            // Must run before anything touches the named elements. The handlers below use
            // spTargetCalcItem and the limit boxes directly, and those fields are set up by this
            // call.
            InitializeComponent();

            // Instance is one shared object, so a panel built later sees the limits entered in an
            // earlier one. Loaded copies them back into the boxes for that reason.
            _commonSetting = CommonSettingViewModel.Instance;
            //データコンテキスト
            DataContext = _commonSetting;
        }

        /// <summary>
        /// パネルロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The count is read once up front, and the loop indexes the same list by position. The
            // list must not change length while the labels are built.
            var itemsCnt = _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value.Count;

            // リストボックススタイルの設定
            var stTextRowBox1 = (Style)this.TryFindResource("CaTextRowBox1");
            // TryFindResource returns null when the key is missing, and casting null to Style
            // succeeds. A missing resource therefore leaves the panel with no explicit style
            // instead of throwing.
            spTargetCalcItem.Style = stTextRowBox1;

            //  コントロールテンプレート取得
            var ctTextRowNoneBorder = (ControlTemplate)this.TryFindResource("CaMethodRowNoneBorder");

            //計算対象測定アイテム初期設定
            // Loaded runs again when the page is shown again, so the earlier labels are removed.
            spTargetCalcItem.Children.Clear();
            // Runs over every entry, selected or not, so i is the position in the full list rather
            // than a count of labels made.
            for (int i = 0; i < itemsCnt; i++)
            {
                var item = _commonSetting.Calculation.TargetMeasurementItemsCurrent.Value[i];

                // Unselected items produce no label but still use up an index, which matters for
                // the i == 0 test below.
                if (item.IsSelected)
                {
                    //計算対象測定アイテム作成
                    var lb = new Label();
                    // The label shows the item's LSMLabel value as its content; nothing else from
                    // the item is copied.
                    lb.Content = item.LSMLabel;
                    // The template also comes from TryFindResource and may be null if its key is
                    // missing. In that case the label keeps its default template.
                    lb.Template = ctTextRowNoneBorder;

                    // Tests position 0 of the whole list, not the first label made. With items [A
                    // unselected, B selected], B's label gets no Tag and no label in the panel is
                    // tagged.
                    if (i == 0)
                    {
                        // Unlike TryFindResource, Application.FindResource throws when the key is
                        // not found. This resource must therefore exist whenever the first list
                        // item is selected, or Loaded fails here.
                        lb.Tag = (string)Application.Current.FindResource("CRDKS_TargetMeasurement");
                    }

                    // Labels are appended in list order, so the panel shows the selected items in
                    // the same order as the settings list.
                    spTargetCalcItem.Children.Add(lb);
                }
            }

            //判定方法のラジオボタン決定
            switch (_commonSetting.Calculation.JudgeMethod.Value)
            {
                // Each case fills only the boxes of the active method, formatted by
                // ConvertDecimalToDigitString, and then focuses the method's first box. Boxes of
                // the other methods keep whatever text they already had.
                case enumJudgeMethod.LowerUpperLimit:
                    // The stored limits are nullable. Whatever ConvertDecimalToDigitString returns
                    // for a missing value is what the box shows.
                    tbJudgeLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.JudgeMethodLowerLimit.Value);
                    tbJudgeUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.JudgeMethodUpperLimit.Value);
                    // Focus goes to the lower box so the first edit of this method starts there.
                    tbJudgeLowerLimit.Focus();
                    break;
                // Nominal tolerance keeps three stored values, and focus goes to the nominal box
                // first.
                case enumJudgeMethod.NominalTolerance:
                    tbNominalTolNominal.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceNominal.Value);
                    tbNominalTolLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceLowerLimit.Value);
                    tbNominalTolUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceUpperLimit.Value);
                    // The nominal box gets focus ahead of the two limit boxes.
                    tbNominalTolNominal.Focus();
                    break;
                // All six multi-limit boxes are filled whatever the stage count, so limits beyond
                // the current count still show their stored values.
                case enumJudgeMethod.MultiLimit:
                    tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL1.Value);
                    tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL2.Value);
                    tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL3.Value);
                    tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL4.Value);
                    tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL5.Value);
                    tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL6.Value);
                    // Focus lands on L1, the lowest stage limit.
                    tbMultiLimitL1.Focus();
                    break;
                // Any other judge method leaves every box untouched and moves no focus.
                default:
                    break;
            }
        }

        /// <summary>
        /// Validates and stores the value of the box that lost focus. The outer switch is on the
        /// active judge method and the inner branches on the box name, so a box of another method
        /// does nothing. Each branch runs in order: reset all when the method's boxes are all
        /// empty, else check the text, then parse and store it, write it back, and lower flags on
        /// neighbours that are empty or out of order. Apart from the reset, flags are only lowered
        /// here; TextBox_GotFocus and the combo box handler raise them.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The box is identified by its Name string, so renaming a box in markup silently skips
            // its branch below. The cast throws if the sender is not a TextBox.
            var tbName = ((TextBox)(sender)).Name.ToString();

            //判定方法のラジオボタン決定
            switch (_commonSetting.Calculation.JudgeMethod.Value)
            {
                // Only the two limit boxes of this method are matched. Any other box name falls
                // through to the break.
                case enumJudgeMethod.LowerUpperLimit:
                    // Lower limit box. The first test looks at both box texts, not at stored
                    // values: both empty means the pair was wiped and everything starts over.
                    if (tbName == "tbJudgeLowerLimit")
                    {
                        //下上限値判定：入力判定
                        if (tbJudgeLowerLimit.Text == "" && tbJudgeUpperLimit.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value = true;
                            // The upper flag is raised here too, although the upper box did not
                            // lose focus, because an empty pair has nothing left to complain
                            // about.
                            _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value = true;
                            // The relation flag is raised with the others, so a wrong order
                            // reported earlier disappears once both boxes are empty.
                            _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = true;
                            // Both stored limits go null, and the lower flag stays true. The parse
                            // step below still runs on the empty text, fails, and leaves the value
                            // null.
                            _commonSetting.Calculation.JudgeMethodLowerLimit.Value = null;
                            _commonSetting.Calculation.JudgeMethodUpperLimit.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value = _commonSetting.IsMatchRealNumberValue(tbJudgeLowerLimit.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.JudgeMethodLowerLimitValid.Value)
                        {
                            // Commas become points before parsing with the invariant culture, so
                            // '-1,25' and '-1.25' both give -1.25. NumberStyles.Number also allows
                            // surrounding spaces and a sign. A text with both separators, such as
                            // '1,234.5', becomes '1.234.5' and fails.
                            if (decimal.TryParse(tbJudgeLowerLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                // The parsed number passes through DecimalToDigitTruncate with the
                                // shared CommonDecimalDigit setting. Whatever that returns is what
                                // gets stored and later compared.
                                _commonSetting.Calculation.JudgeMethodLowerLimit.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.JudgeMethodLowerLimit.Value = null;
                            }

                            // The box is rewritten from the stored value, so the tests below see
                            // the normalized text. The user sees the stored form of what was
                            // typed.
                            tbJudgeLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.JudgeMethodLowerLimit.Value);

                            // Partner checks run only when the box still holds text after the
                            // rewrite, because a lower limit alone is not a complete pair.
                            if (tbJudgeLowerLimit.Text != "")
                            {
                                //下限値は入力されているが、下限値のみの入力の場合はエラー
                                if (tbJudgeUpperLimit.Text == "")
                                {
                                    // Marks the other box, not this one. This handler never raises
                                    // the flag again outside the all-empty reset, so it stays
                                    // false until the upper box gains focus or the pair is
                                    // cleared.
                                    _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value = false;
                                }

                                //下限高上限値高チェック
                                if (_commonSetting.Calculation.JudgeMethodLowerLimit.Value != null &&
                                    _commonSetting.Calculation.JudgeMethodUpperLimit.Value != null &&
                                    _commonSetting.Calculation.JudgeMethodLowerLimit.Value >=
                                    _commonSetting.Calculation.JudgeMethodUpperLimit.Value)
                                {
                                    // Compares stored values, not texts, and only when both exist.
                                    // Lower 5 with upper 3 gives 5 >= 3, so the relation flag
                                    // drops. Equal limits such as 5 and 5 fail too, because the
                                    // lower must be strictly smaller.
                                    _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbJudgeLowerLimit.Text == "")
                            {
                                // An empty box always ends with a null stored value: here when the
                                // check rejected it, above when the check passed and the parse of
                                // empty text failed. Any other rejected text leaves the last
                                // stored value in place and the typed text on screen.
                                _commonSetting.Calculation.JudgeMethodLowerLimit.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbJudgeUpperLimit")
                    {
                        //下上限値判定：入力判定
                        if (tbJudgeLowerLimit.Text == "" && tbJudgeUpperLimit.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value = true;
                            // Same full reset as the lower branch, because the all-empty condition
                            // does not depend on which box was left.
                            _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value = true;
                            _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = true;
                            _commonSetting.Calculation.JudgeMethodLowerLimit.Value = null;
                            _commonSetting.Calculation.JudgeMethodUpperLimit.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value = _commonSetting.IsMatchRealNumberValue(tbJudgeUpperLimit.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.JudgeMethodUpperLimitValid.Value)
                        {
                            // Mirrors the lower branch with the roles swapped. The upper value is
                            // parsed, stored and written back by the same rules.
                            if (decimal.TryParse(tbJudgeUpperLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.JudgeMethodUpperLimit.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.JudgeMethodUpperLimit.Value = null;
                            }

                            // After this rewrite, the upper box shows the stored form, which the
                            // emptiness test below relies on.
                            tbJudgeUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.JudgeMethodUpperLimit.Value);

                            // With upper text present, the lower box is now the required one.
                            if (tbJudgeUpperLimit.Text != "")
                            {
                                //下限値が入力されていない場合はエラー
                                if (tbJudgeLowerLimit.Text == "")
                                {
                                    // The user types 3 into the upper box while the lower one is
                                    // empty. The lower flag drops even though the lower box did
                                    // not lose focus.
                                    _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value = false;
                                }

                                //下限高上限値高チェック
                                if (_commonSetting.Calculation.JudgeMethodLowerLimit.Value != null &&
                                    _commonSetting.Calculation.JudgeMethodUpperLimit.Value != null &&
                                    _commonSetting.Calculation.JudgeMethodLowerLimit.Value >=
                                    _commonSetting.Calculation.JudgeMethodUpperLimit.Value)
                                {
                                    // The same lower >= upper test as in the lower branch.
                                    // Whichever box is left last, the pair is judged on the stored
                                    // values of both.
                                    _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbJudgeUpperLimit.Text == "")
                            {
                                // Same rule as for the lower box: only empty text clears the
                                // stored upper value.
                                _commonSetting.Calculation.JudgeMethodUpperLimit.Value = null;
                            }
                        }
                    }
                    break;
                // Nominal tolerance has three boxes. The all-empty reset here needs all three
                // blank, not just the one that lost focus.
                case enumJudgeMethod.NominalTolerance:
                    // Nominal value box. Its branch requires both limits and compares only the
                    // limits with each other.
                    if (tbName == "tbNominalTolNominal")
                    {
                        //中心許容値判定：入力判定
                        if (tbNominalTolNominal.Text == "" && tbNominalTolLowerLimit.Text == "" && tbNominalTolUpperLimit.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.NominalToleranceNominalValid.Value = true;
                            // The lower flag is raised along with the nominal flag, because an
                            // all-empty set has no missing partner.
                            _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = true;
                            // The reset raises all four flags, including the lower/upper relation
                            // flag, and nulls all three stored values.
                            _commonSetting.Calculation.NominalToleranceNominal.Value = null;
                            _commonSetting.Calculation.NominalToleranceLowerLimit.Value = null;
                            _commonSetting.Calculation.NominalToleranceUpperLimit.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.NominalToleranceNominalValid.Value = _commonSetting.IsMatchRealNumberValue(tbNominalTolNominal.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.NominalToleranceNominalValid.Value)
                        {
                            // Parsed and stored the same way as the lower/upper limits. A failed
                            // parse, such as text with two points after the comma swap, stores
                            // null.
                            if (decimal.TryParse(tbNominalTolNominal.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.NominalToleranceNominal.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.NominalToleranceNominal.Value = null;
                            }

                            // Writing back here means the emptiness checks below compare the
                            // stored form, not the raw typing.
                            tbNominalTolNominal.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceNominal.Value);

                            // A nominal value needs both limits. Each empty limit box is flagged
                            // separately, so with only the nominal filled, both limit flags drop.
                            if (tbNominalTolNominal.Text != "")
                            {
                                //中心値が入力されているが、下下限値と上限値がない場合はエラー
                                if (tbNominalTolLowerLimit.Text == "")
                                {
                                    // Lowers the lower-limit flag from the nominal box. Only
                                    // entering the lower box, a full reset or the combo box
                                    // handler raises it again.
                                    _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = false;
                                }
                                if (tbNominalTolUpperLimit.Text == "")
                                {
                                    // Lowers the upper-limit flag in the same way, independent of
                                    // the lower one.
                                    _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = false;
                                }

                                //下限高上限値高チェック
                                if (_commonSetting.Calculation.NominalToleranceLowerLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceLowerLimit.Value >=
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value)
                                {
                                    // Only lower and upper are compared; the nominal value is not
                                    // checked against them here. Nominal 20 with lower 1 and upper
                                    // 2 passes, while lower 12 with upper 8 drops the relation
                                    // flag.
                                    _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbNominalTolNominal.Text == "")
                            {
                                // Clearing only the nominal box nulls its stored value while the
                                // two limits keep theirs.
                                _commonSetting.Calculation.NominalToleranceNominal.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbNominalTolLowerLimit")
                    {
                        //中心許容値判定：入力判定
                        if (tbNominalTolNominal.Text == "" && tbNominalTolLowerLimit.Text == "" && tbNominalTolUpperLimit.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.NominalToleranceNominalValid.Value = true;
                            // The lower-limit branch opens with the same three-box reset as the
                            // nominal branch.
                            _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = true;
                            // All three stored values are nulled, not only the lower limit.
                            _commonSetting.Calculation.NominalToleranceNominal.Value = null;
                            _commonSetting.Calculation.NominalToleranceLowerLimit.Value = null;
                            _commonSetting.Calculation.NominalToleranceUpperLimit.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = _commonSetting.IsMatchRealNumberValue(tbNominalTolLowerLimit.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.NominalToleranceLowerLimitValid.Value)
                        {
                            // Lower limit of the nominal pair, parsed and stored like the nominal
                            // value.
                            if (decimal.TryParse(tbNominalTolLowerLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.NominalToleranceLowerLimit.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.NominalToleranceLowerLimit.Value = null;
                            }

                            // The stored lower limit is shown back in the box, so a value that
                            // failed to parse reappears in whatever form
                            // ConvertDecimalToDigitString gives a missing value.
                            tbNominalTolLowerLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceLowerLimit.Value);

                            // A lower limit needs both the nominal value and the upper limit, and
                            // each missing one is flagged on its own.
                            if (tbNominalTolLowerLimit.Text != "")
                            {
                                //下限値が入力されているが、中心値と上限値が空欄はエラー
                                if (tbNominalTolNominal.Text == "")
                                {
                                    // With a lower limit but no nominal value, the nominal flag
                                    // drops even though the nominal box was not touched.
                                    _commonSetting.Calculation.NominalToleranceNominalValid.Value = false;
                                }
                                if (tbNominalTolUpperLimit.Text == "")
                                {
                                    // Same for the upper limit. With only the lower limit filled,
                                    // both the nominal and upper flags drop.
                                    _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = false;
                                }

                                //下限高上限値高チェック
                                if (_commonSetting.Calculation.NominalToleranceLowerLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceLowerLimit.Value >=
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value)
                                {
                                    // Same strict lower < upper rule as in the nominal branch. The
                                    // relation flag is raised again when either limit box gains
                                    // focus.
                                    _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = false;
                                }
                            }

                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbNominalTolLowerLimit.Text == "")
                            {
                                // An empty lower box leaves the nominal and upper stored values
                                // untouched.
                                _commonSetting.Calculation.NominalToleranceLowerLimit.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbNominalTolUpperLimit")
                    {
                        //中心許容値判定：入力判定
                        if (tbNominalTolNominal.Text == "" && tbNominalTolLowerLimit.Text == "" && tbNominalTolUpperLimit.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.NominalToleranceNominalValid.Value = true;
                            // Upper-limit branch, starting with the same shared reset for all
                            // three boxes.
                            _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = true;
                            _commonSetting.Calculation.NominalToleranceNominal.Value = null;
                            _commonSetting.Calculation.NominalToleranceLowerLimit.Value = null;
                            _commonSetting.Calculation.NominalToleranceUpperLimit.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = _commonSetting.IsMatchRealNumberValue(tbNominalTolUpperLimit.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.NominalToleranceUpperLimitValid.Value)
                        {
                            // Upper limit of the nominal pair, parsed and stored by the same
                            // rules.
                            if (decimal.TryParse(tbNominalTolUpperLimit.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.NominalToleranceUpperLimit.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.NominalToleranceUpperLimit.Value = null;
                            }

                            // Rewritten from the stored value before the emptiness checks below.
                            tbNominalTolUpperLimit.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.NominalToleranceUpperLimit.Value);

                            // An upper limit needs both the nominal value and the lower limit.
                            if (tbNominalTolUpperLimit.Text != "")
                            {
                                //上限値が入力されているが、中心値と下限値が空欄はエラー
                                if (tbNominalTolNominal.Text == "")
                                {
                                    // Nominal is demanded from here as well, so any filled limit
                                    // box makes an empty nominal invalid.
                                    _commonSetting.Calculation.NominalToleranceNominalValid.Value = false;
                                }
                                if (tbNominalTolLowerLimit.Text == "")
                                {
                                    // The lower limit is demanded by the upper box, matching the
                                    // lower box demanding the upper.
                                    _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = false;
                                }

                                //下限高上限値高チェック
                                if (_commonSetting.Calculation.NominalToleranceLowerLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value != null &&
                                    _commonSetting.Calculation.NominalToleranceLowerLimit.Value >=
                                    _commonSetting.Calculation.NominalToleranceUpperLimit.Value)
                                {
                                    // The pair is compared again from the upper side, so leaving
                                    // either box can lower the relation flag.
                                    _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = false;
                                }

                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbNominalTolUpperLimit.Text == "")
                            {
                                // Only empty text nulls the stored upper limit; other rejected
                                // text keeps the last stored value.
                                _commonSetting.Calculation.NominalToleranceUpperLimit.Value = null;
                            }
                        }
                    }
                    break;
                // Multi-limit: up to six stage limits that must rise strictly from L1 upward. L1
                // and L2 are demanded whenever another box holds text, and every filled box
                // demands the one just below it. Other checks demand Lk (k from 3 to 6) only when
                // the integer value of MultilimitsNumberOfStageSet is greater than k.
                case enumJudgeMethod.MultiLimit:
                    // L1 box. It compares itself only with L2; higher pairs are checked from their
                    // own boxes.
                    if (tbName == "tbMultiLimitL1")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // The reset raises every value flag, L1 to L6, not just the one for
                            // the box that lost focus.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            // All five neighbour relation flags are raised as well, so no ordering
                            // complaint survives a fully empty table.
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            // All six stored limits are nulled, so one all-empty state restarts
                            // the whole table.
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL1.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value)
                        {
                            // Same parse as the other methods: comma as decimal point, invariant
                            // culture, and null on failure.
                            if (decimal.TryParse(tbMultiLimitL1.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                // The stored L1 goes through the same digit setting as every other
                                // limit.
                                _commonSetting.Calculation.MultilimitsStageLimitL1.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            }

                            // Rewriting the box here means the L1 emptiness test below uses the
                            // stored form.
                            tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL1.Value);

                            // With L1 filled, L2 is always required and compared with L1. The
                            // later limits are required according to the stage count.
                            if (tbMultiLimitL1.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL2.Text == "")
                                {
                                    // L2 is demanded regardless of the stage count, so every
                                    // multi-limit setting needs at least L1 and L2 once L1 is
                                    // filled.
                                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = false;
                                }
                                // Strict rise: L1 3 with L2 3, or L1 3 with L2 2, drops the L1/L2
                                // relation flag. L1 2 with L2 3 passes.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL1.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL2.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL1.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL2.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = false;
                                }

                                // Stage count rule: with a value of 4, L3 is required (4 > 3) but
                                // L4 is not (4 > 4 is false), so a four-stage setting needs L1 to
                                // L3.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 3 && tbMultiLimitL3.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = false;
                                }

                                // L4 is required only when the count is 5 or more.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 4 && tbMultiLimitL4.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = false;
                                }

                                // L5 is required only when the count is 6 or more.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 5 && tbMultiLimitL5.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = false;
                                }

                                // Since the cast value is an integer, L6 is demanded only when it
                                // is 7 or more.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 6 && tbMultiLimitL6.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL1.Text == "")
                            {
                                // Clearing L1 alone nulls its stored value, while L2 to L6 keep
                                // theirs.
                                _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbMultiLimitL2")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // L2 branch, opening with the same six-box reset.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL2.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value)
                        {
                            // L2 is parsed and stored exactly like L1.
                            if (decimal.TryParse(tbMultiLimitL2.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.MultilimitsStageLimitL2.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            }

                            // The box is rewritten from the stored value before the neighbour
                            // checks.
                            tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL2.Value);

                            // L2 sits between two neighbours. L1 is always required and compared,
                            // and L3 only when the stage count is above 3.
                            if (tbMultiLimitL2.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL1.Text == "")
                                {
                                    // Entering L2 without L1 drops the L1 flag even though L1 was
                                    // not edited.
                                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = false;
                                }
                                // Same strict L1 < L2 test as in the L1 branch, so the pair is
                                // judged from either side.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL1.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL2.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL1.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL2.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = false;
                                }

                                // The L2/L3 pair is checked from here only when L3 is in use. With
                                // a count of 3, L3 is neither required nor compared from this box.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 3)
                                {
                                    if (tbMultiLimitL3.Text == "")
                                    {
                                        _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = false;
                                    }
                                    if (_commonSetting.Calculation.MultilimitsStageLimitL2.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL3.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL2.Value >=
                                        _commonSetting.Calculation.MultilimitsStageLimitL3.Value)
                                    {
                                        // L2 4 with L3 4 drops this flag even when L1 and L2 are
                                        // in order.
                                        _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = false;
                                    }
                                }

                                // L4 is required under the same count rule as in the L1 branch.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 4 && tbMultiLimitL4.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = false;
                                }

                                // L5 follows the same count rule.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 5 && tbMultiLimitL5.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = false;
                                }

                                // L6 follows the same count rule.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 6 && tbMultiLimitL6.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL2.Text == "")
                            {
                                // An empty L2 box ends with a null stored L2.
                                _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbMultiLimitL3")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // L3 branch, opening with the same six-box reset.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL3.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value)
                        {
                            // L3 is parsed and stored like the lower stages.
                            if (decimal.TryParse(tbMultiLimitL3.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.MultilimitsStageLimitL3.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            }

                            // The rewrite comes before the emptiness test on the next line, which
                            // relies on it.
                            tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL3.Value);
                            // L3's own presence is never checked against the stage count here; the
                            // count only decides whether L4 is required and compared.
                            if (tbMultiLimitL3.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL2.Text == "")
                                {
                                    // The stage just below, L2, is demanded without any count
                                    // test.
                                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = false;
                                }
                                // Checks the L2/L3 pair from above, matching the check made from
                                // the L2 box.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL2.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL3.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL2.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL3.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = false;
                                }

                                // L4 is required, and the L3/L4 pair compared, only when the count
                                // is above 4.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 4)
                                {
                                    if (tbMultiLimitL4.Text == "")
                                    {
                                        _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = false;
                                    }
                                    if (_commonSetting.Calculation.MultilimitsStageLimitL3.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL4.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL3.Value >=
                                        _commonSetting.Calculation.MultilimitsStageLimitL4.Value)
                                    {
                                        // L3 5 with L4 5 or lower drops the L3/L4 flag.
                                        _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = false;
                                    }
                                }

                                // L1 is demanded unconditionally even though L2 was already
                                // tested. A lone L3 therefore flags both L1 and L2.
                                if (tbMultiLimitL1.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = false;
                                }

                                // Higher stages are demanded only under the count rule.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 5 && tbMultiLimitL5.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = false;
                                }

                                // L6 is demanded only when the count is above 6.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 6 && tbMultiLimitL6.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL3.Text == "")
                            {
                                // An empty L3 box ends with a null stored L3.
                                _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbMultiLimitL4")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // L4 branch, opening with the same six-box reset.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL4.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value)
                        {
                            // L4 is parsed and stored like the other stages.
                            if (decimal.TryParse(tbMultiLimitL4.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.MultilimitsStageLimitL4.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            }

                            // The box is rewritten with the stored L4 before the neighbour checks.
                            tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL4.Value);

                            // For L4, the box just below, L3, is required without looking at the
                            // stage count. The L1 and L2 boxes demand L3 only above a count of 3.
                            if (tbMultiLimitL4.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL3.Text == "")
                                {
                                    // Lowers the L3 flag whenever L4 has text and L3 is empty,
                                    // whatever the stage count.
                                    _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = false;
                                }
                                // The L3/L4 pair is compared from above as well as from the L3
                                // box.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL3.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL4.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL3.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL4.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = false;
                                }

                                // The L4/L5 pair is checked only when the count is above 5.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 5)
                                {
                                    if (tbMultiLimitL5.Text == "")
                                    {
                                        _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = false;
                                    }
                                    if (_commonSetting.Calculation.MultilimitsStageLimitL4.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL5.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL4.Value >=
                                        _commonSetting.Calculation.MultilimitsStageLimitL5.Value)
                                    {
                                        // L4 7 with L5 6 drops the L4/L5 flag.
                                        _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = false;
                                    }
                                }

                                // L1 is demanded whenever L4 has text.
                                if (tbMultiLimitL1.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = false;
                                }

                                // L2 is demanded whenever L4 has text, as it is from every other
                                // filled box.
                                if (tbMultiLimitL2.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = false;
                                }

                                // L6 is still gated on the count, so with a count of 6 or less an
                                // empty L6 is not flagged from here.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 6 && tbMultiLimitL6.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL4.Text == "")
                            {
                                // An empty L4 box ends with a null stored L4.
                                _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbMultiLimitL5")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // L5 branch, opening with the same six-box reset.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL5.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value)
                        {
                            // L5 is parsed and stored like the other stages.
                            if (decimal.TryParse(tbMultiLimitL5.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.MultilimitsStageLimitL5.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            }

                            // The box is rewritten with the stored L5 before the checks.
                            tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL5.Value);

                            // L5 mirrors L4: the box just below is required regardless of count,
                            // and the box above only by count.
                            if (tbMultiLimitL5.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL4.Text == "")
                                {
                                    // Lowers the L4 flag whenever L5 has text and L4 is empty.
                                    _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = false;
                                }
                                // The L4/L5 pair is compared from the upper side here.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL4.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL5.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL4.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL5.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = false;
                                }

                                // The L5/L6 pair is checked only when the count is above 6.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 6)
                                {
                                    if (tbMultiLimitL6.Text == "")
                                    {
                                        _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = false;
                                    }
                                    if (_commonSetting.Calculation.MultilimitsStageLimitL5.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL6.Value != null &&
                                        _commonSetting.Calculation.MultilimitsStageLimitL5.Value >=
                                        _commonSetting.Calculation.MultilimitsStageLimitL6.Value)
                                    {
                                        _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = false;
                                    }
                                }

                                // L1 is demanded whenever L5 has text.
                                if (tbMultiLimitL1.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = false;
                                }

                                // L2 is demanded whenever L5 has text.
                                if (tbMultiLimitL2.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = false;
                                }

                                // L3 is still gated on the count here, while L4 above was not.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 3 && tbMultiLimitL3.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL5.Text == "")
                            {
                                // An empty L5 box ends with a null stored L5.
                                _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            }
                        }
                    }
                    else if (tbName == "tbMultiLimitL6")
                    {
                        //多段判定Limit判定：入力判定
                        if (tbMultiLimitL1.Text == "" && tbMultiLimitL2.Text == "" && tbMultiLimitL3.Text == "" &&
                            tbMultiLimitL4.Text == "" && tbMultiLimitL5.Text == "" && tbMultiLimitL6.Text == "")
                        {
                            //クリア後、はじめからやり直します。
                            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                            // L6 branch, opening with the same six-box reset.
                            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;
                            _commonSetting.Calculation.MultilimitsStageLimitL1.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL2.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL3.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL4.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL5.Value = null;
                            _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                        }
                        else
                        {
                            //0～9,-,.,空欄のみ
                            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL6.Text, true);
                        }

                        //未入力時はController、数値変換時はViewModel
                        if (_commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value)
                        {
                            // L6 is parsed and stored like the other stages.
                            if (decimal.TryParse(tbMultiLimitL6.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal val))
                            {
                                _commonSetting.Calculation.MultilimitsStageLimitL6.Value = _commonSetting.DecimalToDigitTruncate(val, _commonSetting.CommonDecimalDigit.Value);
                            }
                            else
                            {
                                //0～9,-,.,空欄以外があった場合Nullをセットされてしまうのでvalidationで対策しましょう。
                                _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                            }

                            // The box is rewritten with the stored L6 before the checks.
                            tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL6.Value);

                            // L6 has no stage above it, so only lower stages are checked.
                            if (tbMultiLimitL6.Text != "")
                            {
                                //高低のチェック(Filteringは低い数値)
                                if (tbMultiLimitL5.Text == "")
                                {
                                    // L5 is required whenever L6 has text, regardless of count.
                                    _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = false;
                                }
                                // The only relation checked from L6 is with L5.
                                if (_commonSetting.Calculation.MultilimitsStageLimitL5.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL6.Value != null &&
                                    _commonSetting.Calculation.MultilimitsStageLimitL5.Value >=
                                    _commonSetting.Calculation.MultilimitsStageLimitL6.Value)
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = false;
                                }

                                // L1 is demanded whenever L6 has text.
                                if (tbMultiLimitL1.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = false;
                                }

                                // L2 is demanded whenever L6 has text.
                                if (tbMultiLimitL2.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = false;
                                }

                                // L3 is demanded only above a count of 3.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 3 && tbMultiLimitL3.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = false;
                                }

                                // With L6 filled and a count of 4, the flags drop for empty boxes
                                // among L5, L1, L2 and L3, but an empty L4 is not flagged.
                                if ((int)_commonSetting.Calculation.MultilimitsNumberOfStageSet.Value > 4 && tbMultiLimitL4.Text == "")
                                {
                                    _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = false;
                                }
                            }
                        }
                        else
                        {
                            //エラーだけど空欄はOK
                            if (tbMultiLimitL6.Text == "")
                            {
                                // An empty L6 box ends with a null stored L6.
                                _commonSetting.Calculation.MultilimitsStageLimitL6.Value = null;
                            }
                        }
                    }
                    break;
                // Other judge methods ignore focus loss entirely.
                default:
                    break;
            }

        }
        /// <summary>
        /// ゴットフォーカス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Raises the flags for the box being entered, so an earlier complaint about it is
            // cleared while the user edits. The matching TextBox_LostFocus check lowers them again
            // if the value is still wrong. Unlike TextBox_LostFocus, this does not look at the
            // active judge method.
            var tbName = ((TextBox)(sender)).Name.ToString();

            // Box names are compared as literal strings, the same names TextBox_LostFocus uses.
            // Unknown names fall to the default and change nothing.
            switch (tbName)
            {
                case "tbJudgeLowerLimit":
                    // Entering either box of the lower/upper pair also raises the shared relation
                    // flag, since either value may be changed to correct the order.
                    _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value = true;
                    _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = true;

                    break;
                case "tbJudgeUpperLimit":
                    // Entering the upper box raises its own flag and the same shared relation
                    // flag.
                    _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value = true;
                    _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value = true;

                    break;
                // Entering the nominal box raises only its own flag. The lower/upper relation flag
                // stays as it was, since the nominal value is not part of that comparison.
                case "tbNominalTolNominal":
                    _commonSetting.Calculation.NominalToleranceNominalValid.Value = true;

                    break;
                case "tbNominalTolLowerLimit":
                    // Lower and upper boxes of the nominal pair each raise their own flag and the
                    // pair's relation flag.
                    _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value = true;
                    _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = true;

                    break;
                case "tbNominalTolUpperLimit":
                    _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value = true;
                    _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value = true;

                    break;
                // L1 and L6 each touch one relation flag. L2 to L5 each raise the two relation
                // flags on either side, matching the pairs that TextBox_LostFocus compares.
                case "tbMultiLimitL1":
                    _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;

                    break;
                case "tbMultiLimitL2":
                    // L2 raises both the L1/L2 and L2/L3 relation flags, because editing L2 can
                    // fix either order.
                    _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;

                    break;
                case "tbMultiLimitL3":
                    // L3 raises its own flag and both relation flags around it.
                    _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;

                    break;
                case "tbMultiLimitL4":
                    // L4 raises its own flag and both relation flags around it.
                    _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;

                    break;
                case "tbMultiLimitL5":
                    // L5 raises its own flag and both relation flags around it.
                    _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;

                    break;
                case "tbMultiLimitL6":
                    // L6 touches only the L5/L6 relation flag, since no stage lies above it.
                    _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
                    _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;

                    break;
                // Other names change no flags.
                default:
                    break;
            }

        }

        /// <summary>
        /// コンボボックスリスト選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            //多段判定にてセットされているデータリストを画面に反映させます。
            tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL1.Value);
            // Stored limits are copied back into all six boxes, overwriting any text not yet
            // stored. The sender and the selection are not read.
            tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL2.Value);
            tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL3.Value);
            tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL4.Value);
            tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL5.Value);
            // All six are reloaded whatever the stage count, as in Loaded.
            tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.Calculation.MultilimitsStageLimitL6.Value);

            //判定方法：多段判定Limitの確認結果をリセット
            _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value = true;
            // All eleven multi-limit flags are raised, the same set the all-empty reset in
            // TextBox_LostFocus raises, but the stored values are kept.
            _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value = true;
            // The five relation flags are raised too, so order complaints made under the old
            // selection disappear.
            _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value = true;
            _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value = true;

            // Focus moves to L1 whatever the active judge method is.
            tbMultiLimitL1.Focus();
        }


        /// <summary>
        /// ラジオボタンセットイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // 編集欄クリア(Bindingは使わないので、クリア)
            tbJudgeLowerLimit.Text = "";
            // Only the texts are blanked. Stored limits and flags in the view model stay as they
            // were, and the sender is not read, so whichever radio button raises this empties all
            // eleven boxes.
            tbJudgeUpperLimit.Text = "";
            tbNominalTolNominal.Text = "";
            tbNominalTolLowerLimit.Text = "";
            tbNominalTolUpperLimit.Text = "";
            // The multi-limit boxes are blanked as well as the pair and nominal boxes.
            tbMultiLimitL1.Text = "";
            tbMultiLimitL2.Text = "";
            tbMultiLimitL3.Text = "";
            tbMultiLimitL4.Text = "";
            tbMultiLimitL5.Text = "";
            // Because the stored values survive, they reappear when Loaded runs for the matching
            // method or when the combo box handler reloads the multi-limit boxes.
            tbMultiLimitL6.Text = "";
        }

    }

}
