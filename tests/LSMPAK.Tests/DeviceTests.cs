/*
 * Drives a Commander, obtained from DeviceFixture, against the fixture's server. Most tests write
 * settings with S commands and read them back with the matching G commands. Others check that
 * refused or out-of-range commands yield nonzero or -1 codes, and exercise the measurement,
 * statistics, dropped-connection and reset paths. Membership in the "Device" collection makes
 * xUnit run these tests one at a time on the one injected fixture. State such as the selected
 * parameter set therefore carries from test to test, so every test selects its set with SCOND_P
 * before anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ComLib;
using Xunit;

namespace LSMPAK.Tests
{
    /// <summary>
    /// The device communication path against the stand-in: TCPPortsManager search, Port.Open,
    /// PortBuffer, Commander. Each test works on its own parameter sets of the shared device.
    /// </summary>
    [Collection("Device")]
    public class DeviceTests
    {
        /// <summary>
        /// Injected by xUnit and shared by the whole collection; it supplies Search, Connect and
        /// the Server whose command counter and connection drop the tests use.
        /// </summary>
        readonly DeviceFixture device;

        public DeviceTests(DeviceFixture device)
        {
            this.device = device;
        }

        /// <summary>
        /// Compares decimals within 0.00001 rather than exactly, because the expected values come
        /// from float results. Example: 10.000001 against 10.000004 differ by 0.000003 and pass.
        /// </summary>
        static void Near(decimal expected, decimal actual)
        {
            Assert.True(Math.Abs(expected - actual) < 0.00001m, $"expected {expected}, got {actual}");
        }

        [Fact]
        public async Task SearchFindsTheDeviceUnderItsSerialAndGCFReadsItsIdentity()
        {
            // Exactly one key, equal to the serial, means one device was found and registered
            // under the serial that Open parsed from the USBSERIAL reply.
            TCPPortsManager manager = await device.Search();
            Assert.Equal(new[] { DeviceFixture.Serial }, manager.Ports.Keys);
            Assert.Equal(DeviceFixture.Serial, manager.Ports[DeviceFixture.Serial].LSMSerNo);

            Commander c = await device.Connect();
            // Only ModelName is fixed; version, date and time are just checked to be non-empty.
            Commander.classControllerVerInfo info = c.GCF();
            Assert.Equal("SIMCTRL", info.ModelName);
            Assert.All(new[] { info.Version, info.Date, info.Time }, field => Assert.NotEmpty(field));
            Assert.Equal("SIM_1", c.GCOND_S_NAME());
        }

        [Fact]
        public async Task SettingReadsBackOnTheSelectedParameterSetOnly_AndSCOND_PRefusesOutOfRangeWithoutSending()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(4));
            // The value set on parameter set 3 is made to differ from set 4's by 7, so a setting
            // that leaked across sets would show. Example: if set 4 reports 10, set 3 gets 17 and
            // set 4 must still read 10.
            int otherSetValue = c.GCOND_SMPN();
            Assert.Equal(0, c.SCOND_P(3));
            Assert.Equal(0, c.SCOND_SMPN(otherSetValue + 7));

            Assert.Equal(0, c.SCOND_P(4));
            Assert.Equal(otherSetValue, c.GCOND_SMPN());
            Assert.Equal(0, c.SCOND_P(3));
            Assert.Equal(3, c.GCOND_P());
            Assert.Equal(otherSetValue + 7, c.GCOND_SMPN());

            // An unchanged command count after both calls shows that SCOND_P returns -1 for 20 and
            // -1 without sending anything, and GCOND_P confirms set 3 is still selected.
            int commandsSent = device.Server.Device.CommandCount;
            Assert.Equal(-1, c.SCOND_P(20));
            Assert.Equal(-1, c.SCOND_P(-1));
            Assert.Equal(commandsSent, device.Server.Device.CommandCount);
            Assert.Equal(3, c.GCOND_P());
        }

        [Fact]
        public async Task MeasurementStartedWithPMEASComesBackThroughGRING_BWithItsJudgements()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(1));
            Assert.Equal(0, c.SEDG_T("0"));
            Assert.Equal(0, c.SEDG_S(new List<int> { 2 }));     // segment 2: the work's diameter
            Assert.Equal(0, c.SJDG_T(enumJudgeMethod.LowerUpperLimit));
            Assert.Equal(0, c.SJDG_LandH(9.9m, 10.1m));
            // Clears earlier results so that GRING_B below holds only the two measurements taken
            // here.
            Assert.Equal(0, c.PMEAS_CL());
            Assert.Equal(0, c.PRING_C());

            // The first measurement is judged against 9.9 to 10.1 and gives OK. The second, near
            // 10.00, exceeds the lowered upper limit 9.95 and gives +NG, which is the order the
            // judges array checks.
            Assert.Equal(0, c.PMEAS_R());
            Assert.Equal(0, c.SJDG_H(9.95m));
            Assert.Equal(0, c.PMEAS_R());
            class_GRING_B_Response ring = c.GRING_B();

            class_GRING_B_Response_ParameterSet set = Assert.Single(ring.ParameterSets);
            Assert.Equal(1, set.ParameterSetNumber);
            Assert.Equal(2, set.Results.Length);
            Assert.All(set.Results, r => Assert.InRange(r.MeasuredValue, 9.99f, 10.01f));
            // Turns each result's judge code into its text under the LowerUpperLimit method.
            string[] judges = set.Results.Select(r => LSM_Code.JudgeTextFromCode(r.Judge, enumJudgeMethod.LowerUpperLimit, 0, out _)).ToArray();
            Assert.Equal(new[] { "OK", "+NG" }, judges);

            // The 200 ms wait lets this measurement run long enough for MEASURE to appear in the
            // status history with results. The flag must be gone after PMEAS_STOP and PMEAS_CL.
            Assert.Equal(0, c.PMEAS_CR());
            await Task.Delay(200);
            class_GRING_B_Response running = c.GRING_B();
            Assert.True(running.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE));
            Assert.NotEmpty(running.ParameterSets[0].Results);
            Assert.Equal(0, c.PMEAS_STOP());
            Assert.Equal(0, c.PMEAS_CL());
            Assert.False(c.GRING_B().ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE));
        }

        [Fact]
        public async Task RefusedCommandYieldsItsFailureCode()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(5));
            Assert.Equal(0, c.SJDG_LandH(9.9m, 10.1m));

            Assert.NotEqual(0, c.SJDG_L(10.5m));                 // above the upper limit
            // The refused call leaves the lower limit unchanged at 9.9.
            Assert.Equal(9.9m, c.GJDG_L());
            Assert.Equal(0, c.SJDG_LandH(10.5m, 11m));           // clearing both first lets it pass
            Assert.Equal(10.5m, c.GJDG_L());
            Assert.Equal(11m, c.GJDG_H());

            Assert.NotEqual(0, c.SEDG_S(new List<int>()));       // sent as "SEDG,1000,S,"
            Assert.NotEqual(0, c.GFUNC((enumFunctions)12).ReturnCode);
        }

        [Fact]
        public async Task StatisticsAfterMeasurementsReadAsGSTAT_A()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(2));
            // Statistics are enabled and cleared before the ring is cleared, so the count covers
            // exactly the three PMEAS_R calls below.
            Assert.Equal(0, c.PSTAT_E(true));
            Assert.Equal(0, c.PSTAT_C(true));
            Assert.Equal(0, c.PRING_C());
            for (int i = 0; i < 3; i++) Assert.Equal(0, c.PMEAS_R());
            // Each float result goes through double to decimal; Near's tolerance absorbs the
            // difference from the device's own figures.
            decimal[] values = c.GRING_B().ParameterSets[0].Results.Select(r => (decimal)(double)r.MeasuredValue).ToArray();

            Commander.classStatisticsData stat = c.GSTAT_A();
            Assert.Equal(2, stat.ParameterSetNo);
            Assert.Equal(3, stat.NumberOfData);
            Near(values.Max(), stat.Maximum);
            Near(values.Min(), stat.Minimum);
            Near(values.Average(), stat.Average);
            // Range is Maximum minus Minimum. Example: 10.002 and 9.998 give 0.004.
            Near(stat.Maximum - stat.Minimum, stat.Range);
            Assert.True(stat.StdDev >= 0);

            Assert.Equal(0, c.PSTAT_C(true));
            // Clearing again must bring the count back to 0.
            Assert.Equal(0, c.GSTAT_A().NumberOfData);
        }

        [Fact]
        public async Task ParameterSetConditionsAndJudgementLimitsReadBack()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(6));
            Assert.Equal(0, c.SCOND_P_NAME("SHAFT_6"));
            Assert.Equal(0, c.SCOND_SMPA(Commander.enumSampleCalc.Range));
            Assert.Equal(0, c.SCOND_AVEN(16));
            Assert.Equal(0, c.SEDG_T("N"));
            Assert.Equal(0, c.SEDG_E(1, 2));
            Assert.Equal(0, c.SAUT_LandH(9m, 11m));
            Assert.Equal("SHAFT_6", c.GCOND_P_NAME());
            Assert.Equal(Commander.enumSampleCalc.Range, c.GCOND_SMPA());
            Assert.Equal(16, c.GCOND_AVEN());
            Assert.Equal("N", c.GEDG_T());
            Assert.Equal(new List<int> { 1, 2 }, c.GEDG_P());
            Assert.Equal(9m, c.GAUT_L());
            Assert.Equal(11m, c.GAUT_H());

            // Nominal and signed tolerances, multi-limit stages, and a real zero ("0.0") against none ("0").
            Assert.Equal(0, c.SJDG_T(enumJudgeMethod.NominalTolerance));
            // The lower-case S commands carry the signed tolerances and the nominal value that
            // NominalTolerance judging uses.
            Assert.Equal(0, c.SJDG_landh(-0.02m, 0.03m));
            Assert.Equal(0, c.SJDG_t(10m));
            Assert.Equal(0, c.SJDG_nn(new Commander.classStageLimits(4, 9.9m, 10m, 10.1m)));
            // Sets the upper limit to a real zero, which GJDG_H reads back as 0m rather than null.
            // SJDG_H(null) then unsets it, and GJDG_H returns null.
            Assert.Equal(0, c.SJDG_LandH(-1m, 0m));
            Assert.Equal(enumJudgeMethod.NominalTolerance, c.GJDG_T());
            Assert.Equal(-0.02m, c.GJDG_l());
            Assert.Equal(0.03m, c.GJDG_h());
            Assert.Equal(10m, c.GJDG_t());
            Commander.classStageLimits stages = c.GJDG_nn();
            Assert.Equal(4, stages.NumberOfStages);
            // The three limits passed to the constructor are read back at Limit indexes 1 to 3;
            // index 0 is left out of the comparison.
            Assert.Equal(new decimal?[] { 9.9m, 10m, 10.1m }, stages.Limit.Skip(1).Take(3));
            Assert.Equal(0m, c.GJDG_H());
            Assert.Equal(0, c.SJDG_H(null));
            Assert.Null(c.GJDG_H());
        }

        [Fact]
        public async Task PresetAndOffsetOfAParameterSetReadBack()
        {
            Commander c = await device.Connect();
            Assert.Equal(0, c.SCOND_P(8));
            // In the order of LSMModel.Send_PresetOn / Send_OffsetOn: value, then on, then store.
            Assert.Equal(0, c.SPST(Commander.enumPresetDirection.Minus, 1.25m));
            Assert.Equal(0, c.PPST_T(true));
            Assert.Equal(0, c.SOST_V(-0.05m));
            Assert.Equal(0, c.POST_T(true));
            // Stores the parameter set's conditions after preset and offset have been switched on.
            Assert.Equal(0, await c.PCOND_STR_Async());

            Commander.classPresetSettings preset = c.GPST();
            Assert.Equal(Commander.enumPresetDirection.Minus, preset.PresetDirection);
            Assert.True(preset.IsEnabled);
            Assert.Equal(1.25m, preset.PresetValue);
            Commander.classOffsetSettings offset = c.GOST_V();
            Assert.True(offset.IsEnabled);
            Assert.Equal(-0.05m, offset.OffsetValue);

            // Set 9 shows neither preset nor offset enabled, so these settings belong to set 8
            // alone.
            Assert.Equal(0, c.SCOND_P(9));
            Assert.False(c.GPST().IsEnabled);
            Assert.False(c.GOST_V().IsEnabled);

            Assert.Equal(0, c.SCOND_P(8));
            // Switching the offset off keeps its value: -0.05 still reads back.
            Assert.Equal(0, c.PPST_T(false));
            Assert.Equal(0, c.POST_T(false));
            Assert.False(c.GPST().IsEnabled);
            Assert.Equal(-0.05m, c.GOST_V().OffsetValue);
        }

        [Fact]
        public async Task NetworkSettingsReadBackAndTheLEDCommandIsAccepted()
        {
            Commander c = await device.Connect();
            IPAddress mask = IPAddress.Parse("255.255.255.0");
            Assert.Equal(0, c.SIFBD_DV_NAME("LINE_A"));
            Assert.Equal(0, c.SIFBD_IP(IPAddress.Loopback));
            Assert.Equal(0, c.SIFBD_NETMASK(mask));
            Assert.Equal(0, c.SIFBD_GATEWAY(IPAddress.Loopback));
            Assert.Equal("LINE_A", c.GIFBD_DV_NAME());
            Assert.Equal(IPAddress.Loopback, c.GIFBD_IP());
            Assert.Equal(mask, c.GIFBD_NETMASK());
            Assert.Equal(IPAddress.Loopback, c.GIFBD_GATEWAY());

            // LSMModel.Send_LEDBlinkingOn / Send_LEDBlinkingOff
            Assert.Equal(0, c.SDEBUG_LED(Commander.enumLEDs.Power, 500));
            Assert.Equal(0, c.SDEBUG_LED(Commander.enumLEDs.Power, -2));
        }

        [Fact]
        public async Task AConnectionTheDeviceDropsYieldsNoBytes()
        {
            Commander c = await device.Connect();
            // The raw port under Commander's PortBuffer is used, so the checks bypass command
            // parsing.
            BasePort port = c.thePortBuffer.thePort;
            device.Server.DropConnections();
            // This expects the dropped connection to complete the pending one-byte read with zero
            // bytes. SleepUntilReceivedEvent then returns false without the timeout branch that
            // disposes the stream. GetExistingBytes then finds no peek byte and no available data,
            // and returns 0.
            Assert.False(port.SleepUntilReceivedEvent());
            Assert.Equal(0, port.GetExistingBytes(new byte[8], 0, 8));
        }

        [Fact]
        public async Task SystemResetReconnectsWhenTheDeviceNeverStopsAnsweringPing()
        {
            Commander c = await device.Connect();
            // The reset goes through Reconnect: ping keeps answering, so its first loop ends after
            // 15 s, and it then reopens once per second. The 30 s race bounds the wait, and
            // Assert.Same shows the reset finished first.
            Task<int> reset = c.PSYS_RESET(Commander.enumResetOption.System);
            Assert.Same(reset, await Task.WhenAny(reset, Task.Delay(30000)));
            Assert.Equal(0, await reset);
            // A normal reply proves the reopened port carries commands again.
            Assert.Equal("SIM_1", c.GCOND_S_NAME());
        }

        [Fact]
        public async Task AutomaticLightAdjustmentCommandsAreAccepted()
        {
            Commander c = await device.Connect();
            // LSMModel.Send_LightAmountMemoryEnabled: memory off, take the light amount, memory on, store.
            Assert.Equal(0, c.SLIGHT_E(false));
            Assert.Equal(0, c.PLIGHT_P());
            Assert.Equal(0, c.SLIGHT_E(true));
            Assert.Equal(0, await c.PCOND_STR_Async());
            // With memory on and stored, GLIGHT_E reads true; the second sequence must turn it
            // back to false.
            Assert.True(c.GLIGHT_E());

            // LSMModel.Send_LightAmountAuto: memory off, store.
            Assert.Equal(0, c.SLIGHT_E(false));
            Assert.Equal(0, await c.PCOND_STR_Async());
            Assert.False(c.GLIGHT_E());
        }
    }
}
