/*
 * Maps a raw value to a calibrated one with a straight line y = A·x + B, built from up to two
 * reference pairs of measured input and expected output. Each setter of the four pair values
 * recomputes A, B, the point count and the active flag, so the pairs can be set in any order.
 * Clear and the Configuraition setter write the fields directly instead. Pairs whose inputs are
 * too close to zero, or too close to each other, are rejected by an epsilon derived from the
 * application's common decimal-digit setting.
 */
using LSMPAK.ViewModels;
using Prism.Mvvm;
using System;

namespace LSMPAK.Model
{
    internal class classCallibrationProcessor : BindableBase
    {
        private bool _IsActive = false;
        private int _NumberOfPoints = 0;

        /// <summary>
        /// A = 1 and B = 0 is the identity line used whenever calibration is inactive.
        /// </summary>
        private decimal _CoefficientA = 1;
        private decimal _CoefficientB = 0;

        private decimal? _InputHigh = null;
        private decimal? _OutputHigh = null;
        private decimal? _InputLow = null;
        private decimal? _OutputLow = null;

        /// <summary>
        /// Last decimal-digit setting used to compute _Epsilon. The initial -1 makes the first read
        /// of Epsilon recompute, unless the setting itself is -1, in which case the initial
        /// 0.000001 is kept.
        /// </summary>
        private int _CommonDecimalDigit = -1;
        private decimal _Epsilon = (new decimal(1, 0, 0, false, 6));

        public classCallibrationProcessor()
        {
            Clear();
        }

        public bool IsActive
        {
            set
            {
                if (value)
                {
                    _IsActive = true;
                }
                else
                {
                    _IsActive = false;
                }
            }
            get
            {
                return _IsActive;
            }
        }

        /// <summary>
        /// While inactive, the input is returned unchanged and the coefficients are not consulted.
        /// </summary>
        public decimal Convert(decimal InputValue)
        {
            decimal convertedValue = default(decimal);

            if (IsActive)
            {
                convertedValue = _CoefficientA * InputValue + _CoefficientB;
            }
            else
            {
                convertedValue = InputValue;
            }

            return convertedValue;
        }

        public int NumberOfPoints
        {
            set
            {
                _NumberOfPoints = value;
            }
            get
            {
                return _NumberOfPoints;
            }
        }

        public decimal? InputHigh
        {
            set
            {
                // SetProperty notifies listeners, and UpdateCoefficients runs even when the value
                // did not change.
                SetProperty(ref _InputHigh, value);
                UpdateCoefficients();
            }
            get
            {
                return _InputHigh;
            }
        }
        public decimal? OutputHigh

        {
            set
            {
                SetProperty(ref _OutputHigh, value);
                UpdateCoefficients();
            }
            get
            {
                return _OutputHigh;
            }
        }

        public decimal? InputLow
        {
            set
            {
                SetProperty(ref _InputLow, value);
                UpdateCoefficients();
            }
            get
            {
                return _InputLow;
            }
        }

        public decimal? OutputLow
        {
            set
            {
                SetProperty(ref _OutputLow, value);
                UpdateCoefficients();
            }
            get
            {
                return _OutputLow;
            }
        }

        /// <summary>
        /// The threshold is 10 to the power of -(digits + 1), cached until the setting changes. A
        /// setting of 3 digits gives 1/10^4 = 0.0001, and a setting of -1 gives 1.
        /// </summary>
        private decimal Epsilon
        {
            get
            {
                int commonDecimalDigit = CommonSettingViewModel.Instance.CommonDecimalDigit.Value;
                if (_CommonDecimalDigit != commonDecimalDigit)
                {
                    _CommonDecimalDigit = commonDecimalDigit;

                    var modifiedCommonDecimalDigit = _CommonDecimalDigit + 1;
                    var workEpsilon = (decimal)(1.0);

                    for (int i = modifiedCommonDecimalDigit; i > 0; i--)
                    {
                        workEpsilon = workEpsilon * new decimal(10);
                    }

                    _Epsilon = (decimal)(1.0) / workEpsilon;
                }

                return _Epsilon;
            }
        }

        private void UpdateCoefficients()
        {
            // Without a complete high pair nothing can be derived, whatever the low pair holds, so
            // the line resets to identity.
            if (_InputHigh == null || _OutputHigh == null)
            {
                IsActive = false;
                NumberOfPoints = 0;
                _CoefficientA = 1;
                _CoefficientB = 0;
                return;
            }

            if (_InputLow == null || _OutputLow == null)
            {
                // One-point mode scales through the origin with A = OutputHigh / InputHigh; an
                // input within epsilon of zero is rejected instead of being divided by. Example:
                // InputHigh 2 and OutputHigh 10 give A = 5, so Convert(3) = 15.
                if (Math.Abs(_InputHigh.Value) < Epsilon)
                {
                    IsActive = false;
                    NumberOfPoints = 0;
                    _CoefficientA = 1;
                    _CoefficientB = 0;
                    return;
                }

                IsActive = true;
                NumberOfPoints = 1;
                _CoefficientA = _OutputHigh.Value / _InputHigh.Value;
                _CoefficientB = 0;
                return;
            }

            // Two-point mode needs distinct inputs, to avoid dividing by zero or a near-zero
            // difference.
            if (Math.Abs(_InputHigh.Value - _InputLow.Value) < Epsilon)
            {
                IsActive = false;
                NumberOfPoints = 0;
                _CoefficientA = 1;
                _CoefficientB = 0;
                return;
            }

            IsActive = true;
            NumberOfPoints = 2;
            // Line through both pairs. Example with high (10, 20) and low (0, 5): A = (20 - 5) /
            // (10 - 0) = 1.5 and B = -((20·0 - 5·10) / 10) = 5, so Convert(0) = 5 and Convert(10)
            // = 20.
            _CoefficientA = (_OutputHigh.Value - _OutputLow.Value) / (_InputHigh.Value - _InputLow.Value);
            _CoefficientB = -((_OutputHigh.Value * _InputLow.Value - _OutputLow.Value * _InputHigh.Value) / (_InputHigh.Value - _InputLow.Value));
        }
        /// <summary>
        /// Resets the backing fields directly, so no change notifications are raised and no
        /// recompute happens.
        /// </summary>
        public void Clear()
        {
            _InputHigh = null;
            _OutputHigh = null;
            _InputLow = null;
            _OutputLow = null;
            _CoefficientA = 1;
            _CoefficientB = 0;
            _NumberOfPoints = 0;
            _IsActive = false;
        }

        public CalibrationConfig Configuraition
        {
            get
            {
                return new CalibrationConfig()
                {
                    InputHigh = _InputHigh,
                    OutputHigh = _OutputHigh,
                    InputLow = _InputLow,
                    OutputLow = _OutputLow,
                    CoefficientA = _CoefficientA,
                    CoefficientB = _CoefficientB,
                    NumberOfPoints = _NumberOfPoints,
                    IsActive = _IsActive,
                };
            }
            // Restores all values as stored, including A, B, the point count and the active flag,
            // without calling UpdateCoefficients. A null value throws NullReferenceException on
            // the first read.
            set
            {
                _InputHigh = value.InputHigh;
                _OutputHigh = value.OutputHigh;
                _InputLow = value.InputLow;
                _OutputLow = value.OutputLow;

                _CoefficientA = value.CoefficientA;
                _CoefficientB = value.CoefficientB;

                _NumberOfPoints = value.NumberOfPoints;
                _IsActive = value.IsActive;
            }
        }
    }
}
