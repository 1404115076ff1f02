/*
 * Builds one set of simultaneous values from the LSMs that a calculation refers to. Each
 * TryCollecting call drops pending values older than IdleInterval_ms and reads one fresh value
 * from the FIFO of each referred LSM that has none pending. It publishes Channels when every
 * referred LSM has a value. When none has a value, it publishes an idle set, at most once per
 * IdleInterval_ms. Otherwise it returns false and keeps the partial set in Pending.
 * ChannelsDataFromNames reads the last published set, and Clear resets all of it.
 */
using System.Collections.Generic;
using System.Linq;
using LSMPAK;
using LSMPAK.Model;

namespace ComLib
{
	/// <summary>
	/// 演算の引数1つ分（"LSM001[A]" のような LSM ラベル＋[A]/[B]）の同時測定データ
	/// </summary>
	public class classChannel
	{
		public double Value;
		public bool IsMeasuring;
		public bool IsError;
		public bool IsIdle;
	}

	/// <summary>
	/// 演算に参照されている各 LSM の FIFO から1件ずつ測定値を集め、全 LSM の値が揃ったら
	/// 1組の同時測定データ（Channels）にする。どの LSM にも測定値が無い間は、
	/// IdleInterval_ms ごとに静止値（またはエラー）の組を作る。
	/// </summary>
	public class classSimultaniousData
	{
		/// <summary>
		/// 静止値の組を作る間隔（LSM 側の静止値表示のラッチ時間と同じ）
		/// </summary>
		const long IdleInterval_ms = 300;

		/// <summary>
		/// 最後に集めた同時測定データ。キーは "LSM001[A]" のようなチャンネル名
		/// </summary>
		public Dictionary<string, classChannel> Channels = new Dictionary<string, classChannel>();

		/// <summary>
		/// 他の LSM の値が揃うのを待っている測定値（LSM ごとに1件）
		/// </summary>
		private Dictionary<LSMclass, classPairData> Pending = new Dictionary<LSMclass, classPairData>();

		/// <summary>
		/// Stopwatch time of the last published set. Clear sets it back to 0, so after a Clear the
		/// first idle set waits only until the stopwatch reaches 300 ms.
		/// </summary>
		private long LastCollected_ms = 0;

		public void Clear()
		{
			Channels.Clear();
			Pending.Clear();
			LastCollected_ms = 0;
		}

		/// <summary>
		/// 同時測定データが1組揃えば Channels を更新して true を返す。
		/// </summary>
		public bool TryCollecting()
		{
			List<LSMclass> LSMs = LSMsManager.GetInstance().LSMsList
				.Where(x => x.TheLSMModel.LSMMeasurementModel.IsReferredByCalculation).ToList();
			if (LSMs.Count == 0)
			{
				return false;
			}

			long Now_ms = LSMPAK.GlobalStopWatch.Instance.ElapsedMilliseconds;
			// IdleInterval_ms より古い値は今の周期のものではないので、他の LSM の値と組にせず捨てる
			bool IsOld(classPairData Data) => Now_ms - Data.TimeStamp_ms > IdleInterval_ms;
			// The age test is strict: a value stamped at 1000 ms is still kept at 1300 and dropped
			// at 1301.
			foreach (LSMclass LSM in Pending.Keys.Where(x => IsOld(Pending[x])).ToList())
			{
				Pending.Remove(LSM);
			}

			// まだ値の無い LSM の FIFO から1件取り出す（古い値は読み飛ばす）
			foreach (LSMclass LSM in LSMs.Where(x => !Pending.ContainsKey(x)))
			{
				classPairData PairData = LSM.TheLSMModel.LSMMeasurementModel.GetMeasurement();
				while (!PairData.IsIdle && IsOld(PairData))
				{
					PairData = LSM.TheLSMModel.LSMMeasurementModel.GetMeasurement();
				}
				if (!PairData.IsIdle)
				{
					// Idle data means the FIFO gave nothing fresh, so this LSM stays out of
					// Pending and no full set can form on this call.
					Pending[LSM] = PairData;
				}
			}

			if (LSMs.All(x => Pending.ContainsKey(x)))
			{
				// 全 LSM の測定値が揃った
				SetChannels(LSMs.ToDictionary(x => x, x => Pending[x]));
			}
			else if (Pending.Count == 0 && Now_ms - LastCollected_ms >= IdleInterval_ms)
			{
				// どの LSM も測定値が無いので静止値（停止中ならエラー）の組にする
				SetChannels(LSMs.ToDictionary(x => x, x => x.TheLSMModel.LSMMeasurementModel.GetMeasurementOrIdle()));
			}
			else
			{
				return false;
			}
			Pending.Clear();
			LastCollected_ms = Now_ms;
			return true;
		}

		private void SetChannels(Dictionary<LSMclass, classPairData> Data)
		{
			Channels.Clear();
			foreach (KeyValuePair<LSMclass, classPairData> KV in Data)
			{
				string Label = KV.Key.TheLSMModel.LSMLabel;
				classPairData PairData = KV.Value;
				// Channels was cleared first, so labels from an earlier set that are not in Data
				// are gone. Single-value data adds only the [A] entry.
				Channels[Label + "[A]"] = new classChannel() { Value = PairData.AValue, IsMeasuring = PairData.IsMeasuring, IsError = PairData.IsError, IsIdle = PairData.IsIdle };
				if (PairData.IsPair)
				{
					Channels[Label + "[B]"] = new classChannel() { Value = PairData.BValue, IsMeasuring = PairData.IsMeasuring, IsError = PairData.IsError, IsIdle = PairData.IsIdle };
				}
			}
		}

		/// <summary>
		/// 引数名の順に同時測定データを返す。引数が無いか、1つでもデータが無ければ null
		/// </summary>
		public List<classChannel> ChannelsDataFromNames(List<string> Names)
		{
			if (Names == null || Names.Count == 0 || Names.Any(x => !Channels.ContainsKey(x)))
			{
				return null;
			}
			return Names.Select(x => Channels[x]).ToList();
		}
	}
}
