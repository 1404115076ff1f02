using C1.WPF.Chart.Interaction;

namespace LSMPAK.View
{
    /// <summary>
    /// Provides static method that allows to set values of a Scrollbar in a proper way.
    /// </summary>
    internal class ScrollbarValuesSetter
    {
        /// <summary>
        /// Sets main properties of given AxisScrollbar in a proper way.
        /// </summary>
        /// <param name="scrollbar">The AxisScrollbar which properties will be changed.</param>
        /// <param name="newMinimum"></param>
        /// <param name="newLowerValue"></param>
        /// <param name="newUpperValue"></param>
        /// <param name="newMaximum"></param>
        public static void SetScrollbarValues(C1AxisScrollbar scrollbar, double newMinimum, double newLowerValue, double newUpperValue, double newMaximum)
        {

            // The order of assignments keeps Minimum <= LowerValue <= UpperValue <= Maximum at
            // every step: bounds that widen are set first and bounds that narrow are set last. For
            // example, going from 0..100 with 10..20 to 200..300 with 210..220 sets Maximum 300,
            // Upper 220, Lower 210, then Minimum 200. Setting Minimum 200 first would put it above
            // Maximum 100.
            if (scrollbar.Minimum.CompareTo(newMinimum) > 0)
            {
                scrollbar.Minimum = newMinimum;
                SetLowUpMax(scrollbar, newLowerValue, newUpperValue, newMaximum);
            }
            else
            {
                SetLowUpMax(scrollbar, newLowerValue, newUpperValue, newMaximum);
                scrollbar.Minimum = newMinimum;                
            }
        }

        private static void SetLowUpMax(C1AxisScrollbar scrollbar, double newLowerValue, double newUpperValue, double newMaximum)
        {
            if (scrollbar.Maximum.CompareTo(newMaximum) < 0)
            {
                scrollbar.Maximum = newMaximum;
                SetLowUp(scrollbar, newLowerValue, newUpperValue);                
            }
            else
            {
                SetLowUp(scrollbar, newLowerValue, newUpperValue);
                scrollbar.Maximum = newMaximum;                
            }
        }

        private static void SetLowUp(C1AxisScrollbar scrollbar, double newLowerValue, double newUpperValue)
        {
            // Moving down sets LowerValue first and moving up sets UpperValue first, so Lower
            // never passes Upper.
            if (scrollbar.LowerValue.CompareTo(newLowerValue) > 0)
            {
                scrollbar.LowerValue = newLowerValue;
                scrollbar.UpperValue = newUpperValue;
            }
            else
            {
                scrollbar.UpperValue = newUpperValue;
                scrollbar.LowerValue = newLowerValue;
            }
        }
    }
}
