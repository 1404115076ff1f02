/*
 * Lets the user edit six stage limits, MultilimitsStageLimitL1 to L6, through six text boxes, and
 * keeps those boxes in step with the shared edit parameter set. The constructor binds the control
 * to the CommonSettingViewModel singleton. Loaded and the combo box handler copy the stored limits
 * into the boxes as formatted text. When a box loses focus, its text is checked, parsed to a
 * decimal, stored and written back in normalised form. Validity flags on other boxes and on the
 * ordering of adjacent limits are then cleared where a box is empty or a lower limit is not below
 * the next one. GotFocus and the combo box handler set those flags back to true. All of this state
 * lives on CurrentLSMVM.EditParameterSet.Value, and the control itself holds only the reference to
 * the singleton.
 */
using LSMPAK.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlPassFailMethod2.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlPassFailMethod2 : UserControl
    {
        /// <summary>
        /// Reference to the singleton view model. Every handler reaches the limits through
        /// CurrentLSMVM.EditParameterSet.Value at the moment the event fires, so edits go to
        /// whichever parameter set is current at that time, not the one that was current at
        /// construction.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// Builds the visual tree from the markup first, so the named boxes tbMultiLimitL1 to
        /// tbMultiLimitL6 exist before any handler can touch them.
        /// </summary>
        public UserControlPassFailMethod2()
        {
            InitializeComponent();

            // The same shared instance that other views get from Instance, so values written here
            // are visible to them.
            _commonSetting = CommonSettingViewModel.Instance;
            // Bindings in the markup resolve against the object the handlers write to, so flags
            // changed in code reach any element bound to them.
            this.DataContext = _commonSetting;
        }

        /// <summary>
        /// Runs for each of the six boxes when it loses focus. It either resets the whole set, if
        /// all six boxes are empty, or validates and stores the box that was left. It then marks
        /// related boxes and orderings as invalid. Flags are only ever cleared on this path, apart
        /// from the all-empty reset; turning them back on is left to GotFocus and
        /// ComboBox_SelectionChanged.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sender must be a TextBox, or the cast throws InvalidCastException. The switch
            // dispatches on the element name, so a box wired to this handler under any other name
            // is ignored.
            var name = ((TextBox)sender).Name.ToString();
            // The six cases repeat the same first half, which is the all-empty reset, own
            // validation, parse, store and rewrite. They differ only in which other boxes and
            // which adjacent orderings they check afterwards.
            switch (name)
            {
                // For L1 the checks that follow cover L2 unconditionally, L3 to L6 according to
                // the stage setting, and only the L1/L2 ordering.
                case "tbMultiLimitL1":

                    // Reads the Text of all six boxes, not only the one left. Emptying the last
                    // non-empty box therefore clears the whole set, whichever box it was.
                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        // With no text anywhere, every own-value flag and every ordering flag is
                        // set back to true, so no earlier error state survives a full clear.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        // All six stored limits become null to match the empty boxes. Execution
                        // then falls through to the code below with L1Valid true and empty text.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // Only the box that lost focus is judged here, by IsMatchRealNumberValue
                        // with false as passed. The other boxes keep whatever flags they had.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL1.Text, false);
                    }

                    // Parsing and storing only happen for text that passed the check, or after the
                    // all-empty reset. Otherwise the box keeps the text the user typed.
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid)
                    {
                        // A comma is replaced by a dot before parsing with the invariant culture,
                        // so both are accepted as the decimal separator. For example, "1,5"
                        // becomes "1.5" and parses to 1.5m. Text that still fails TryParse after
                        // the swap, such as "1.000.5" from "1,000.5", takes the else branch.
                        if (decimal.TryParse(tbMultiLimitL1.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                            // The stored value is whatever DecimalToDigitTruncate returns for the
                            // parsed number and the current DecimalDigitLSM.Value, so the stored
                            // limit and the digit setting stay tied together.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            // If parsing fails the limit is cleared rather than left at its old
                            // value, so the stored value never lags behind text that passed the
                            // check.
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        }

                        // The box is rewritten from the stored value, so the checks below compare
                        // the normalised text, not what was typed. After the all-empty reset this
                        // writes the formatted null back.
                        tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1);

                        // Checks on other boxes run only when L1 now shows a value. An emptied L1
                        // with other boxes still filled does not trigger them.
                        if (tbMultiLimitL1.Text != "")
                        {
                            // L2 is flagged whenever L1 has a value and L2 is empty, with no
                            // stage-count condition.
                            if (tbMultiLimitL2.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = false;
                            }

                            // The ordering is checked on the stored decimals, not the text, and
                            // only when both are non-null. A neighbour whose text failed
                            // validation still holds whatever value was last stored for it.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 != null))
                            {
                                // Adjacent limits must strictly increase. For example, L1 = 5 and
                                // L2 = 5 gives 5 >= 5, so the L1/L2 flag goes false. L1 = 3 and L2
                                // = 5 leaves the flag as it was, because this code never sets it
                                // to true.
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = false;
                                }
                            }

                            // L3 is only required when MultilimitsNumberOfStageSet compares
                            // greater than N3. The comparison uses the enum's underlying values,
                            // so its ordering depends on how the enum is declared.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N3) && (tbMultiLimitL3.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = false;
                            }

                            // The same rule continues for L4, L5 and L6 with thresholds N4, N5 and
                            // N6, and it checks only whether those boxes are empty, not their
                            // ordering.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N4) && (tbMultiLimitL4.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N5) && (tbMultiLimitL5.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N6) && (tbMultiLimitL6.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // Failed text leaves the stored limit untouched unless the box is empty,
                        // in which case it is nulled. The rejected text stays in the box because
                        // nothing rewrites it on this path.
                        if (tbMultiLimitL1.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        }
                    }
                    break;

                // For L2 the checks that follow cover L1 unconditionally, the L1/L2 ordering, and
                // L3 with the L2/L3 ordering only above N3.
                case "tbMultiLimitL2":

                    // The same all-empty reset as in every case, so clearing any last box resets
                    // the whole set.
                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // The check for L2 alone. A failure here leaves the L1 and L3 flags as
                        // they were.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL2.Text, false);
                    }

                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid)
                    {
                        // The same comma-to-dot parse with the invariant culture as for L1, so
                        // both separators work here too.
                        if (decimal.TryParse(tbMultiLimitL2.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        }

                        // Writes the normalised form back, as in the L1 case, before the checks on
                        // other boxes read Text.
                        tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2);

                        if (tbMultiLimitL2.Text != "")
                        {
                            // L1 is always required once any later limit has a value, so an empty
                            // L1 is flagged here with no stage condition.
                            if (tbMultiLimitL1.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = false;
                            }

                            // Repeats the L1/L2 ordering test from the L1 case, so the pair is
                            // checked whichever of the two boxes is left last.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 != null))
                            {
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = false;
                                }
                            }

                            // Both the L3 emptiness test and the L2/L3 ordering test sit under
                            // this stage check, so with the stage setting at or below N3 neither
                            // one runs from here.
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N3)
                            {
                                if (tbMultiLimitL3.Text == "")
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = false;
                                }

                                // For example, L2 = 7 and L3 = 4 gives 7 >= 4, so the L2/L3 flag
                                // goes false. A null on either side skips the comparison.
                                if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 != null))
                                {
                                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3)
                                    {
                                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = false;
                                    }
                                }
                            }

                            // Beyond L3 only emptiness is checked, gated on N4, N5 and N6 in turn.
                            // Orderings further up are left to the cases for those boxes.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N4) && (tbMultiLimitL4.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N5) && (tbMultiLimitL5.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N6) && (tbMultiLimitL6.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // A rejected L2 keeps its previously stored value, which the ordering
                        // checks of L1 and L3 will still compare against.
                        if (tbMultiLimitL2.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        }
                    }

                    break;

                // For L3 the checks that follow cover L1 and L2 unconditionally, the L2/L3
                // ordering, L4 with the L3/L4 ordering above N4, and L5 and L6 by their
                // thresholds.
                case "tbMultiLimitL3":

                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // L3's own check runs regardless of the stage setting. The stage count
                        // only decides which other boxes are required.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL3.Text, false);
                    }

                    // A valid or empty-after-reset L3 continues to the parse. Rejected text drops
                    // to the else branch near the end of this case.
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid)
                    {
                        // Same parse as the other boxes. For example, "2,25" becomes "2.25", which
                        // parses to 2.25m before being passed to DecimalToDigitTruncate.
                        if (decimal.TryParse(tbMultiLimitL3.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        }

                        // The normalised text replaces the typed text, so a value altered by
                        // DecimalToDigitTruncate becomes visible at once.
                        tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3);

                        // The checks on other boxes need L3 to show a value after the rewrite.
                        if (tbMultiLimitL3.Text != "")
                        {
                            // L2 sits below L3 and is flagged when empty, with no stage condition.
                            if (tbMultiLimitL2.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 != null))
                            {
                                // The same strict rule as for the other pairs: L3 must be greater
                                // than L2, so equal values fail.
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = false;
                                }
                            }

                            // L4 is required, and the L3/L4 ordering checked, only above N4.
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N4)
                            {
                                if (tbMultiLimitL4.Text == "")
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = false;
                                }

                                // For example, L3 = 10 and L4 = 12 leaves the flag untouched,
                                // while L3 = 12 and L4 = 10 clears it. A null on either side skips
                                // the test.
                                if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 != null))
                                {
                                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4)
                                    {
                                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = false;
                                    }
                                }
                            }

                            // L1 is checked after the L4 block. Each step writes a different flag,
                            // so the order of these checks does not change the result.
                            if (tbMultiLimitL1.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = false;
                            }

                            // L5 and L6 are only tested for emptiness, each gated on its own
                            // threshold.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N5) && (tbMultiLimitL5.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N6) && (tbMultiLimitL6.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // Only an empty L3 clears its stored value. Other rejected text keeps the
                        // old value in the model.
                        if (tbMultiLimitL3.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        }
                    }

                    break;

                // For L4 the checks that follow cover L1 to L3 unconditionally, the L3/L4
                // ordering, L5 with the L4/L5 ordering above N5, and L6 above N6.
                case "tbMultiLimitL4":

                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // Judges only L4's text. Flags for the other boxes keep their current
                        // state until the checks below.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL4.Text, false);
                    }

                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid)
                    {
                        // Same comma-tolerant invariant parse. A failure clears L4 in the else
                        // branch.
                        if (decimal.TryParse(tbMultiLimitL4.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                             _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        }

                        // Written back from the stored value so the Text test just below sees the
                        // normalised form.
                        tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4);

                        if (tbMultiLimitL4.Text != "")
                        {
                            // In this case L3 is flagged when empty without a stage check, whereas
                            // the L1 and L2 cases flag L3 only above N3.
                            if (tbMultiLimitL3.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 != null))
                            {
                                // L4 must be strictly greater than L3 for the pair to pass.
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = false;
                                }
                            }

                            // The L5 emptiness test and the L4/L5 ordering test both apply only
                            // above N5.
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N5)
                            {
                                if (tbMultiLimitL5.Text == "")
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = false;
                                }

                                // For example, L4 = 8 and L5 = 8 gives 8 >= 8, so the L4/L5 flag
                                // goes false.
                                if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 != null))
                                {
                                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5)
                                    {
                                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = false;
                                    }
                                }
                            }

                            // L1 and L2 are both flagged when empty, with no stage condition, once
                            // L4 has a value.
                            if (tbMultiLimitL1.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = false;
                            }

                            if (tbMultiLimitL2.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = false;
                            }

                            // L6 is tested for emptiness only above N6. No L5/L6 ordering is
                            // checked from this box.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N6) && (tbMultiLimitL6.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // Same handling of rejected text: empty clears the stored limit, and
                        // anything else keeps it.
                        if (tbMultiLimitL4.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        }
                    }

                    break;

                // For L5 the checks that follow cover L1, L2 and L4 unconditionally, L3 above N3,
                // the L4/L5 ordering, and L6 with the L5/L6 ordering above N6.
                case "tbMultiLimitL5":

                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // The check for L5 alone. It runs regardless of whether the stage setting
                        // makes L5 required.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL5.Text, false);
                    }

                    // Valid L5 text goes on to be parsed and stored. Rejected text skips to the
                    // else branch.
                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid)
                    {
                        if (decimal.TryParse(tbMultiLimitL5.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        }

                        // The normalised text replaces what was typed, matching what Loaded would
                        // show for the stored value.
                        tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5);

                        // The checks on other boxes only run when L5 now shows a value.
                        if (tbMultiLimitL5.Text != "")
                        {
                            // L4 is flagged when empty here without a stage check, whereas the L1
                            // to L3 cases flag L4 only above N4.
                            if (tbMultiLimitL4.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 != null))
                            {
                                // Strict ordering: L5 must exceed L4. Equal or lower values clear
                                // the L4/L5 flag.
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = false;
                                }
                            }

                            // L6 is required, and the L5/L6 ordering checked, only above N6.
                            if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N6)
                            {
                                if (tbMultiLimitL6.Text == "")
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = false;
                                }

                                // For example, L5 = 20 and L6 = 15 gives 20 >= 15, so the L5/L6
                                // flag goes false. Either value being null skips the test.
                                if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 != null))
                                {
                                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6)
                                    {
                                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = false;
                                    }
                                }
                            }

                            // L1 and L2 are flagged when empty regardless of the stage setting.
                            if (tbMultiLimitL1.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = false;
                            }

                            if (tbMultiLimitL2.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = false;
                            }

                            // L3 is only required above N3, the same threshold the L1 and L2 cases
                            // use for it.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N3) && (tbMultiLimitL3.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // An emptied L5 clears its stored value. Other rejected text leaves the
                        // old value for the ordering checks to read.
                        if (tbMultiLimitL5.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        }
                    }

                    break;

                // For L6 the checks that follow cover L1, L2 and L5 unconditionally, L3 above N3,
                // L4 above N4, and only the L5/L6 ordering.
                case "tbMultiLimitL6":

                    if ((tbMultiLimitL1.Text == "")
                        && (tbMultiLimitL2.Text == "")
                        && (tbMultiLimitL3.Text == "")
                        && (tbMultiLimitL4.Text == "")
                        && (tbMultiLimitL5.Text == "")
                        && (tbMultiLimitL6.Text == ""))
                    {
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 = null;
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                    }
                    else
                    {
                        // Only L6's own text is judged here. It is checked even when the stage
                        // setting leaves L6 unused.
                        _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = _commonSetting.IsMatchRealNumberValue(tbMultiLimitL6.Text, false);
                    }

                    if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid)
                    {
                        // Same comma-to-dot invariant parse as every other box.
                        if (decimal.TryParse(tbMultiLimitL6.Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal tmp))
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = _commonSetting.DecimalToDigitTruncate(tmp, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
                        }
                        else
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                        }

                        // The normalised text is written back before the checks on other boxes
                        // read it.
                        tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6);

                        // Everything below needs L6 to show a value after the rewrite.
                        if (tbMultiLimitL6.Text != "")
                        {
                            // L5 is flagged when empty with no stage condition.
                            if (tbMultiLimitL5.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = false;
                            }

                            // The last pair. L6 must be strictly greater than L5, compared on
                            // stored values only when both are non-null.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 != null) && (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 != null))
                            {
                                if (_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5 >= _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6)
                                {
                                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = false;
                                }
                            }

                            // L1 and L2 are flagged when empty whenever L6 has a value.
                            if (tbMultiLimitL1.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = false;
                            }

                            if (tbMultiLimitL2.Text == "")
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = false;
                            }

                            // L3 and L4 are required only above N3 and N4 respectively, matching
                            // the thresholds the lower boxes use.
                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N3) && (tbMultiLimitL3.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = false;
                            }

                            if ((_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsNumberOfStageSet > ComLib.enumMultilimitsNumberOfStages.N4) && (tbMultiLimitL4.Text == ""))
                            {
                                _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = false;
                            }
                        }
                    }
                    else
                    {
                        // Only an empty L6 clears its stored limit. Other rejected text keeps the
                        // previous value.
                        if (tbMultiLimitL6.Text == "")
                        {
                            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6 = null;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// When a box gains focus, its own flag and the ordering flags of the pairs it belongs to
        /// are set back to true, so the box starts editing with no error state of its own. Flags
        /// that this box's LostFocus set on other boxes are not touched here, so they stay until
        /// those boxes receive focus or a full reset runs.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // As in LostFocus, the sender must be a TextBox, and names not listed fall through
            // with no effect.
            var name = ((TextBox)sender).Name.ToString();
            switch (name)
            {
                // L1 belongs only to the L1/L2 pair, so only that ordering flag is reset.
                case "tbMultiLimitL1":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                    break;

                // L2 sits in two pairs, L1/L2 and L2/L3, so both ordering flags are reset along
                // with its own flag.
                case "tbMultiLimitL2":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                    break;

                // The middle boxes L3, L4 and L5 follow the same pattern: their own flag plus the
                // pair below and the pair above.
                case "tbMultiLimitL3":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                    break;

                case "tbMultiLimitL4":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                    break;

                case "tbMultiLimitL5":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                    break;

                // L6 belongs only to the L5/L6 pair, mirroring L1 at the other end.
                case "tbMultiLimitL6":
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;
                    break;
            }
        }

        /// <summary>
        /// Fills the boxes from the stored limits. LostFocus tests Text for emptiness and so
        /// depends on the boxes showing the stored values. WPF can raise Loaded more than once, for
        /// example when the control is re-added to the tree, and each time the text is refreshed
        /// from the model.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ConvertDecimalToDigitString is the same formatter LostFocus uses, so loaded text and
            // text normalised after editing look the same.
            tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1);
            tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2);
            tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3);
            tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4);
            tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5);
            tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6);
        }

        /// <summary>
        /// When the combo box wired to this handler changes, the boxes are refreshed from the
        /// stored limits and all error state is cleared. The stored limits themselves are not
        /// changed here.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rewrites every box from the model, which discards any rejected text still shown,
            // since rejected text never reached the stored value.
            tbMultiLimitL1.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1);
            tbMultiLimitL2.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2);
            tbMultiLimitL3.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3);
            tbMultiLimitL4.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4);
            tbMultiLimitL5.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5);
            tbMultiLimitL6.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6);

            // All six own-value flags go back to true, whatever LostFocus had cleared before.
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
            // All five ordering flags are reset too. No check is rerun here, so any ordering or
            // empty-box problem is flagged again only when a box next loses focus.
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;

            // Moves keyboard focus to L1 and, if that succeeds, raises L1's GotFocus. Leaving L1
            // afterwards runs the LostFocus checks against the current stage setting.
            tbMultiLimitL1.Focus();
        }
    }
}
