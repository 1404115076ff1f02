/*
 * Turns an input value into a preset output as Sign × input + Constant. Sign comes from
 * PresetDirection, and Constant is chosen so that the master input lands on the preset value.
 * Setting PresetDirection, OutputMaster or InputMaster runs UpdateCoefficients, which turns
 * IsActive on only when both master values exist. OutputMaster clears InputMaster, so the preset
 * value must be set before the master measurement. Clear and the Configuraition setter write the
 * fields directly, without recomputing or raising change notifications.
 */
using static ComLib.Commander;
using Prism.Mvvm;

namespace LSMPAK.Model
{
    /// <summary>
    /// クラスPresetProcessor
    /// 
    /// マスター測定値（InputMaster）がプリセット値（OutputMaster）となるように、
    /// 出力 = 符号 × 入力 ＋ 定数 に変換する。符号はプリセット方向（Plus=1, Minus=-1）。
    /// </summary>
    internal class classPresetProcessor : BindableBase
    {
        #region "メンバー変数領域"
        private bool _IsActive = false;

        private decimal _Constant;

        /// <summary>
        /// 1 or -1 when derived from PresetDirection. The Configuraition setter stores whatever
        /// saved value it is given.
        /// </summary>
        private decimal _Sign = 1;

        private decimal? _InputMaster;

        private decimal? _OutputMaster;

        private enumPresetDirection _PresetDirection = enumPresetDirection.Plus;
        #endregion "メンバー変数領域"

        #region "初期設定"
        /// <summary>
        /// コンストラクタ：PresetProcessor
        /// </summary>
        public classPresetProcessor()
        {
            Clear();
        }
        #endregion "初期設定"

        #region "関数定義"
        /// <summary>
        /// プリセット処理の有効/無効プロパティ：IsActive
        /// 無効にしてもプリセット値とマスター値は保持する。
        /// </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            // Setting this does not recompute Constant or Sign, so switching it back on reuses the
            // last ones.
            set { _IsActive = value; }
        }

        /// <summary>
        /// プリセット方向：PresetDirection
        /// Minus では入力の増減が出力で逆向きになる。
        /// </summary>
        public enumPresetDirection PresetDirection
        {
            get { return _PresetDirection; }
            set
            {
                SetProperty(ref _PresetDirection, value);
                // With OutputMaster 10 and InputMaster 4, Plus gives Constant 6. Minus gives Sign
                // -1 and Constant 14, so input 4 still gives -4 + 14 = 10.
                UpdateCoefficients();
            }
        }

        /// <summary>
        /// プリセット値（マスター測定時に出力させたい値）：OutputMaster
        /// 新しいプリセット値ではマスター測定値を取り直すので、InputMaster をクリアする。
        /// </summary>
        public decimal? OutputMaster
        {
            get { return _OutputMaster; }
            set
            {
                SetProperty(ref _OutputMaster, value);
                // This is written straight to the field, so clearing it raises no notification.
                // The UpdateCoefficients call below then always deactivates the preset until
                // InputMaster is set again.
                _InputMaster = null;
                UpdateCoefficients();
            }
        }

        /// <summary>
        /// マスター測定値：InputMaster
        /// プリセット値とマスター測定値が揃った時点でプリセット処理が有効になる。
        /// </summary>
        public decimal? InputMaster
        {
            set
            {
                SetProperty(ref _InputMaster, value);
                UpdateCoefficients();
            }
        }

        /// <summary>
        /// プリセット変換処理：Convert
        /// 有効なら 符号 × 入力 ＋ 定数、無効なら入力値をそのまま返す。
        /// </summary>
        public decimal Convert(decimal InputValue)
        {
            if (IsActive)
            {
                return _Sign * InputValue + _Constant;
            }
            return InputValue;
        }

        /// <summary>
        /// 内部状態更新処理：UpdateCoefficients
        /// プリセット値とマスター測定値の両方が有るときだけ有効にし、定数を求める。
        /// </summary>
        private void UpdateCoefficients()
        {
            _Sign = (_PresetDirection == enumPresetDirection.Minus) ? -1 : 1;
            if (_InputMaster.HasValue && _OutputMaster.HasValue)
            {
                // With OutputMaster 100 and InputMaster 98.5 under Plus, Constant is 1.5, so 98.5
                // converts to 100 and 99 to 100.5.
                _Constant = _OutputMaster.Value - _Sign * _InputMaster.Value;
                IsActive = true;
            }
            else
            {
                _Constant = new decimal();
                IsActive = false;
            }
        }

        /// <summary>
        /// 内部状態およびパラメータをクリアする処理：Clear
        /// </summary>
        public void Clear()
        {
            _InputMaster = null;
            _OutputMaster = null;
            _Constant = new decimal();
            _Sign = 1;
            _PresetDirection = enumPresetDirection.Plus;
            _IsActive = false;
        }

        /// <summary>
        /// 現在のプリセットの設定状態の取得と設定処理（退避時に使用）
        /// </summary>
        public PresetConfig Configuraition
        {
            get
            {
                PresetConfig config = new PresetConfig
                {
                    InputMaster = _InputMaster,
                    OutputMaster = _OutputMaster,
                    Constant = _Constant,
                    IsActive = _IsActive,
                    PresetDirection = _PresetDirection,
                    Sign = _Sign
                };
                return config;
            }
            set
            {
                _InputMaster = value.InputMaster;
                _OutputMaster = value.OutputMaster;
                _Constant = value.Constant;
                _IsActive = value.IsActive;
                _PresetDirection = value.PresetDirection;
                _Sign = value.Sign;
            }
        }
        #endregion "関数定義"
    }
}
