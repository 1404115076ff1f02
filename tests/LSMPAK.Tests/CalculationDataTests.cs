/*
 * Checks the statistics accumulator on a fixed series and again after a clear. It also checks how
 * simultaneous data picks channels by name, and that collecting does nothing when no calculation
 * refers to a device.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ComLib;
using LSMPAK.Model;
using Xunit;

namespace LSMPAK.Tests
{
    public class CalculationDataTests
    {
        [Fact]
        public void StatisticsOfAKnownSeries()
        {
            var statistics = new classStatisticsProcessor();
            var changed = new List<string>();
            // Every PropertyChanged name is recorded, so the test can count one DataCount notice
            // for each AddData call.
            statistics.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            foreach (double value in new[] { 10.2, 9.8, 10.4, 9.6 })
            {
                statistics.AddData(value);
            }

            Assert.Equal(4, statistics.Count);
            Assert.Equal(4, changed.FindAll(x => x == nameof(classStatisticsProcessor.DataCount)).Count);
            // The mean of 10.2, 9.8, 10.4 and 9.6 is 40.0 / 4 = 10.0.
            Assert.Equal(10.0, statistics.Average, 10);
            // The deviations are ±0.2 and ±0.4, and their squares sum to 0.4. Dividing by 3 gives
            // 0.1333, whose root is 0.36515.
            Assert.Equal(0.3651483717, statistics.StdDev, 9);     // sample deviation, n - 1
            // The range is 10.4 - 9.6 = 0.8.
            Assert.Equal(0.8, statistics.Range, 10);
            Assert.Equal(10.4, statistics.Maximum);
            Assert.Equal(9.6, statistics.Minimum);

            // After the clear, a single value must give count 1 with nothing left over from the
            // earlier series.
            statistics.Clear();
            statistics.AddData(5.0);
            Assert.Equal(1, statistics.Count);
            Assert.Equal(0.0, statistics.StdDev);                 // fewer than two values
            Assert.Equal(0.0, statistics.Range);
        }

        [Fact]
        public void ChannelsAreTakenInArgumentOrderAndAMissingArgumentGivesNull()
        {
            var data = new classSimultaniousData();
            data.Channels["LSM001[A]"] = new classChannel { Value = 10.5 };
            data.Channels["LSM002[A]"] = new classChannel { Value = 10.1, IsError = true };

            // Names are asked for in the reverse of insertion order, so the result follows the
            // argument list and not the dictionary.
            List<classChannel> channels = data.ChannelsDataFromNames(new List<string> { "LSM002[A]", "LSM001[A]" });
            Assert.Equal(new[] { 10.1, 10.5 }, channels.ConvertAll(x => x.Value));
            Assert.True(channels[0].IsError);

            // One unknown name makes the whole result null rather than a shorter list; an empty
            // list and a null list also give null.
            Assert.Null(data.ChannelsDataFromNames(new List<string> { "LSM001[A]", "LSM001[B]" }));
            Assert.Null(data.ChannelsDataFromNames(new List<string>()));
            Assert.Null(data.ChannelsDataFromNames(null));
        }

        [Fact]
        public void NothingIsCollectedWithoutDevicesReferredByTheCalculation()
        {
            var data = new classSimultaniousData();
            // A fresh object refers to no devices, so TryCollecting returns false and adds no
            // channel.
            Assert.False(data.TryCollecting());
            Assert.Empty(data.Channels);
        }
    }
}
