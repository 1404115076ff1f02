/*
 * Adds a stored offset to measured values, and the addition can be switched on and off. Setting
 * OffsetValue runs UpdateCoefficients, which copies a non-null value into the added constant and
 * turns processing on, or zeroes the constant and turns it off when the value is null. Convert
 * reads only the constant and the active flag. Configuraition reads and writes all three fields
 * together for saving and restoring state.
 */
using System;

namespace LSMPAK.Model
{
    /// <summary>
    /// クラスOffsetProcessor
    /// </summary>
    internal class classOffsetProcessor : Prism.Mvvm.BindableBase
    {
        #region "メンバー変数領域"
        private bool _IsActive=false;

        /// <summary>
        /// The amount Convert actually adds: a copy of OffsetValue when it is non-null, and 0
        /// otherwise.
        /// </summary>
        private decimal _Constant;

        private decimal? _OffsetValue;
        #endregion "メンバー変数領域"

        #region "初期設定"
        /// <summary>
        /// コンストラクタ：OffsetProcessor
        /// </summary>
        public classOffsetProcessor()
        {
            // A new instance has no offset, a constant of 0 and processing off, so Convert returns
            // its input unchanged.
            Clear();
        }
        #endregion "初期設定"

        #region "関数定義"
        /// <summary>
        /// オフセット処理の有効/無効プロパティ：IsActive
        /// 
        /// オフセット処理が有効（True）の際は、（個別オフセット値＋測定値）を出力する。
        /// オフセット処理を無効（false）にすると現在登録している個別オフセット値が有って
        /// もオフセット処理（加算）を行わない。
        /// </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                // Setting this flag raises no PropertyChanged and leaves the stored offset and
                // constant as they are.
                if (value == true) { _IsActive = true; }
                else { _IsActive = false; }
            }
        }

        /// <summary>
        /// オフセット値加算処理：Conｖert
        /// 
        /// 与えられた値に現在値の個別オフセット値を加算してそれを戻り値とする。
        /// オフセット処理を無効にすればオフセット値は加算せずそのままの値を返す。
        /// 個別オフセット値が設定されていない場合でもオフセット処理を行わず、
        /// 要求された値をそのまま返す。
        /// 
        /// (引数)
        /// InputValue  与えた値にオフセット加算後の値を返す
        /// 
        /// (返り値)
        /// オフセット値を加算した値
        /// </summary>
        public decimal Convert(decimal InputValue)
        {
            decimal outputValue;

            outputValue = new decimal();

            // Example: with OffsetValue 1.5, an input of 10 gives 11.5. After IsActive is set to
            // false it gives 10, but the constant is kept, so setting IsActive back to true gives
            // 11.5 again.
            if (IsActive)
            {
                // オフセット加算処理が有効ならオフセットを加算した値にして返す。
                outputValue = InputValue + _Constant;
            }
            else
            {
                // オフセット加算処理が無効の場合はオフセットを行わず入力値の値で返す
                outputValue = InputValue;
            }
            return outputValue;
        }

        /// <summary>
        /// オフセット値セッター・ゲッタープロパティ：OffsetValue
        /// 
        /// 個別オフセット値を設定する
        /// オフセットされる値をNullにするとオフセット処理を強制無効にする。
        /// </summary>
        public decimal? OffsetValue
        {
            set
            {
                SetProperty(ref _OffsetValue, value, "OffsetValue");   // オフセット値の保存とPropertyChangedイベント発生

                // This runs after SetProperty even when the value is unchanged, so assigning the
                // same offset again still turns IsActive back on after it was switched off by
                // hand.
                UpdateCoefficients();  // 内部状態（オフセット係数）の計算更新
            }
            get { return _OffsetValue; }
        }

        /// <summary>
        /// 内部状態更新処理：UpdateCoefficients
        /// 
        /// オフセットセット値がNullの時呼び出されたときはオフセットモードOffにする。
        /// 非Nullのときはオフセットモードをオンにし、その値を定数に設定する。
        /// </summary>
        private void UpdateCoefficients()
        {
            // オフセット値の設定状態に対しての処理を行う
            if (!_OffsetValue.HasValue)
            {
                // オフセット加算強制無効
                IsActive = false;

                // 定数をリセットする（0にする）
                _Constant = new decimal();
            }
            else
            {
                // オフセットの定数(_Constant)設定
                IsActive = true;
                _Constant = _OffsetValue.Value;
            }
        }

        /// <summary>
        /// 各項内部状態およびパラメータをクリアする処理：clear
        /// 
        /// 現在値の関数の内部状態をすべてクリアし、パラメータ取得は
        /// 未取得、オフセット処理を無効にする
        /// </summary>
        public void Clear()
        {
            // Clear assigns the fields directly, so it raises no PropertyChanged for OffsetValue.
            _OffsetValue = null;

            _Constant = new decimal();

            _IsActive = false;
        }

        /// <summary>
        /// 現在のオフセットの設定状態の取得と設定処理
        /// Getterで現在のオフセットの設定値取得
        /// Setterでオフセットの設定値を設定
        /// 退避時に使用
        /// </summary>
        public OffsetConfig Configuraition
        {
            get
            {
                OffsetConfig config = new OffsetConfig
                {
                    OffsetValue = _OffsetValue,
                    Constant = _Constant,
                    IsActive = _IsActive
                };
                return config;
            }
            set
            {
                // These fields are taken as given without running UpdateCoefficients or raising
                // PropertyChanged, so the flag and constant are restored exactly as they were
                // saved.
                _OffsetValue = value.OffsetValue;
                _Constant = value.Constant;
                _IsActive = value.IsActive;
            }
        }
        #endregion "関数定義"
    }
}
