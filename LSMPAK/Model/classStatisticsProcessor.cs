/*
 * Keeps running statistics without storing the values. AddData updates the maximum, the minimum,
 * the mean and the sum of squared deviations for each value, and the read-only properties derive
 * range, average and standard deviation from them. Only DataCount raises a change notification;
 * Count just returns it.
 */
using Prism.Mvvm;
using System;

namespace LSMPAK.Model
{
    /// <summary>
    /// クラスStatisticsProcessor
    /// 
    /// 演算値の統計（データ数、平均、標準偏差、範囲、最大、最小）を逐次計算する。
    /// 標準偏差は CalculateFunction と同じく n-1 で割る標本標準偏差で、2件未満では 0。
    /// </summary>
    internal class classStatisticsProcessor : BindableBase
    {
        private double _Mean;
        // 平均からの偏差の二乗和（Welford 法で逐次更新する）
        private double _SquaredDeviations;

        public classStatisticsProcessor()
        {
            Clear();
        }

        /// <summary>
        /// データ数（変更通知あり）
        /// </summary>
        public int DataCount
        {
            get { return _DataCount; }
            private set { SetProperty(ref _DataCount, value); }
        }
        private int _DataCount;

        public int Count { get { return DataCount; } }

        public double Maximum { get; private set; }

        public double Minimum { get; private set; }

        public double Range { get { return Maximum - Minimum; } }

        public double Average { get { return _Mean; } }

        public double StdDev
        {
            get
            {
                if (DataCount < 2)
                {
                    return 0.0;
                }
                return Math.Sqrt(_SquaredDeviations / (DataCount - 1));
            }
        }

        /// <summary>
        /// データを1件追加する
        /// </summary>
        public void AddData(double Value)
        {
            // The first value seeds both extremes, so the zeros left by Clear are never compared
            // as data.
            if (DataCount == 0)
            {
                Maximum = Value;
                Minimum = Value;
            }
            else
            {
                Maximum = Math.Max(Maximum, Value);
                Minimum = Math.Min(Minimum, Value);
            }
            double delta = Value - _Mean;
            // DataCount is raised only afterwards, so the division uses the new count. For 2, 4, 6
            // the mean goes 2, 3, 4 and the squared deviations 0, 2, 8, giving StdDev √(8/2) = 2.
            _Mean += delta / (DataCount + 1);
            _SquaredDeviations += delta * (Value - _Mean);
            DataCount++;
        }

        /// <summary>
        /// 統計データをクリアする
        /// </summary>
        public void Clear()
        {
            _Mean = 0.0;
            _SquaredDeviations = 0.0;
            Maximum = 0.0;
            Minimum = 0.0;
            DataCount = 0;
        }
    }
}
