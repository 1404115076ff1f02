namespace LSMPAK.Model
{
    /// <summary>
    /// 比較データ用データクラス
    /// </summary>
    public class classPairData
    {
        #region 公開メンバー
        /// <summary>
        /// タイムスタンプ（mS）
        /// </summary>
        public long TimeStamp_ms;
        /// <summary>
        /// A側の測定値
        /// </summary>
        public double AValue;
        /// <summary>
        /// B側の測定値
        /// </summary>
        public double BValue;
        /// <summary>
        /// ペアデータ
        /// </summary>
        public bool IsPair;

        /// <summary>
        /// アイドル（休息期間データ）
        /// </summary>
        public bool IsIdle;

        /// <summary>
        /// 比較エラー（Nullのデータなど）
        /// </summary>
        public bool IsError;

        /// <summary>
        /// 比較データ測定中
        /// </summary>
        public bool IsMeasuring;
        #endregion
    }
}
