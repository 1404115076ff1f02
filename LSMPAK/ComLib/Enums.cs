/*
 * Fixed-value enumerations for device settings, function selections, device status words and
 * device error words. Because every member has an explicit value, casting to or from the
 * underlying int or uint always gives the same number. The [Flags] types are bit masks that are
 * combined with | and tested with &, while each of the others selects a single option.
 */
using System;

namespace ComLib
{
    /// <summary>
    /// NONE is 0, so a field of this type that was never assigned reads as NONE.
    /// </summary>
    public enum enumAbnormalValueElimination : int
    {
        NONE = 0,
        USE1 = 1,
        USE2 = 2,
    }

    public enum enumAveragingMethod : int
    {
        Simple = 0,
        Moving = 1,
    }

    /// <summary>
    /// Unknown is -1, outside the 0 and 1 used by real connections. A default-initialised value is
    /// still USB (0), not Unknown.
    /// </summary>
    public enum enumConnectionMethod : int
    {
        USB = 0,
        Ethernet = 1,
        Unknown = -1,
    }

    public enum enumDetectionMethod : int
    {
        None = 0,
        Diameter = 1,
        Position = 2,
    }

    /// <summary>
    /// Each function owns one bit, so a set of functions is their OR; for example EdgeAuto |
    /// MovingAverage is 0x102. SegmentPosition is bit 30 and AveraginNumber (int.MinValue) is bit
    /// 31, the sign bit, so any value with it set is negative when read as an int.
    /// </summary>
    [Flags]
    public enum enumFunctionFlags : int
    {
        EdgeManual = 0x00000001,
        EdgeAuto = 0x00000002,
        TransparetWork = 0x00000004,
        UltraFine = 0x00000008,
        WorkDetection = 0x00000010,
        AbnormalValueElimination = 0x00000020,
        SampleMeasurement = 0x00000040,
        OddEdge = 0x00000080,
        MovingAverage = 0x00000100,
        GroupJudge = 0x00000200,
        TwoItem = 0x00000400,
        SegmentPosition = 0x40000000,
        AveraginNumber = int.MinValue,
    }

    /// <summary>
    /// Members 1 to 11 line up with the enumFunctionFlags bits as 1 &lt;&lt; (value - 1); for
    /// example MovingAverage 9 gives 0x100 and TwoItems 11 gives 0x400. Each has a GT_ twin with
    /// the negated value, while Current (0) and LastError (99) have no twin.
    /// </summary>
    public enum enumFunctions : int
    {
        GT_EdgeManual = -1,
        GT_EdgeAuto = -2,
        GT_TransparetWork = -3,
        GT_UltraFine = -4,
        GT_WorkDetection = -5,
        GT_AbnormalValueElimination = -6,
        GT_SampleMeasurement = -7,
        GT_OddEdge = -8,
        GT_MovingAverage = -9,
        GT_GroupJudge = -10,
        GT_TwoItems = -11,
        Current = 0,
        EdgeManual = 1,
        EdgeAuto = 2,
        TransparetWork = 3,
        UltraFine = 4,
        WorkDetection = 5,
        AbnormalValueElimination = 6,
        SampleMeasurement = 7,
        OddEdge = 8,
        MovingAverage = 9,
        GroupJudge = 10,
        TwoItems = 11,
        LastError = 99,
    }

    public enum enumJudgeMethod : int
    {
        LowerUpperLimit = 0,
        MultiLimit = 1,
        NominalTolerance = 2,
    }

    /// <summary>
    /// NoError is 0, so HasFlag(NoError) is true for every value; a set error is found with (value
    /// &amp; flag) != 0. Members with an E_ prefix and a hex suffix hold bits that have no
    /// descriptive name.
    /// </summary>
    [Flags]
    public enum enumLSMError : uint
    {
        NoError = 0x00000000,
        WARNING_ABNORMAL_DATA_OUT = 0x00000001,
        WARNING_ABNORMAL_DATA_OUT_ALL = 0x00000002,
        E_0x00000004 = 0x00000004,
        E_0x00000008 = 0x00000008,
        WARNING_OVER_DATA = 0x00000010,
        ERROR_STAT_OVER = 0x00000020,
        ERROR_CALIBATION = 0x00000040,
        WARNING_ABNORMAL_DATA_CNT = 0x00000080,
        ERROR_NOTHING_WORK = 0x00000100,
        ERROR_RING_OVER = 0x00000200,
        E_0x00000400 = 0x00000400,
        ERROR_NO_SAMPLING = 0x00000800,
        ERROR_NO_EDGE = 0x00001000,
        ERROR_EDGE = 0x00002000,
        E_0x00004000 = 0x00004000,
        E_0x00008000 = 0x00008000,
        ERROR_EEPROM = 0x00010000,
        ERROR_EEPROM_MEAS = 0x00020000,
        ERROR_FPGA = 0x00040000,
        ERROR_LIGHT_INTENSITY = 0x00080000,
        ERROR_LD_ERROR = 0x00100000,
        ERROR_WATCH_DOG = 0x00200000,
        E_0x00400000 = 0x00400000,
        ERROR_DIRTY = 0x00800000,
        ERROR_PWR = 0x01000000,
        E_0x02000000 = 0x02000000,
        E_0x04000000 = 0x04000000,
        E_0x08000000 = 0x08000000,
        E_0x10000000 = 0x10000000,
        E_0x20000000 = 0x20000000,
        E_0x30000000 = 0x40000000,
        E_0x40000000 = 0x80000000,
    }

    /// <summary>
    /// IDOLE is 0, so HasFlag(IDOLE) is always true. Idleness can only be tested with status ==
    /// IDOLE, which means no bit is set.
    /// </summary>
    [Flags]
    public enum enumLSMStatus : uint
    {
        IDOLE = 0x00000000,
        MEASURE = 0x00000001,
        SUBPROGRAM = 0x00000002,
        S_0x00000004 = 0x00000004,
        S_0x00000008 = 0x00000008,
        S_0x00000010 = 0x00000010,
        AUTO_WORK_FIND = 0x00000020,
        S_0x00000040 = 0x00000040,
        S_0x00000080 = 0x00000080,
        PRESET_NOW = 0x00000100,
        OFFSET_NOW = 0x00000200,
        CALIB = 0x00000400,
        S_0x00000800 = 0x00000800,
        S_0x00001000 = 0x00001000,
        S_0x00002000 = 0x00002000,
        S_0x00004000 = 0x00004000,
        S_0x00008000 = 0x00008000,
        S_0x00010000 = 0x00010000,
        S_0x00020000 = 0x00020000,
        S_0x00040000 = 0x00040000,
        S_0x00080000 = 0x00080000,
        S_0x00100000 = 0x00100000,
        S_0x00200000 = 0x00200000,
        S_0x00400000 = 0x00400000,
        S_0x00800000 = 0x00800000,
        S_0x01000000 = 0x01000000,
        S_0x02000000 = 0x02000000,
        S_0x04000000 = 0x04000000,
        S_0x08000000 = 0x08000000,
        S_0x10000000 = 0x10000000,
        S_0x20000000 = 0x20000000,
        S_0x40000000 = 0x40000000,
        S_0x80000000 = 0x80000000,
    }

    /// <summary>
    /// Each value equals its stage count, 3 to 7, so (int)N5 is 5.
    /// </summary>
    public enum enumMultilimitsNumberOfStages : int
    {
        N3 = 3,
        N4 = 4,
        N5 = 5,
        N6 = 6,
        N7 = 7,
    }

    /// <summary>
    /// Each value equals the averaging count, a power of two from 1 to 2048. There is no member for
    /// 0, so a default-initialised field holds no named value.
    /// </summary>
    public enum enumNumberOfAveraging : int
    {
        N1 = 1,
        N2 = 2,
        N4 = 4,
        N8 = 8,
        N16 = 16,
        N32 = 32,
        N64 = 64,
        N128 = 128,
        N256 = 256,
        N512 = 512,
        N1024 = 1024,
        N2048 = 2048,
    }

    /// <summary>
    /// Each value equals the number of scans, 1 or 16.
    /// </summary>
    public enum enumNumberOfScans : int
    {
        N1 = 1,
        N16 = 16,
    }

    /// <summary>
    /// Segment n uses bit n - 1; all seven segments together are 0x7F.
    /// </summary>
    [Flags]
    public enum enumSegmentFlags : uint
    {
        Segment1 = 0x01,
        Segment2 = 0x02,
        Segment3 = 0x04,
        Segment4 = 0x08,
        Segment5 = 0x10,
        Segment6 = 0x20,
        Segment7 = 0x40,
    }

    public enum enumSpecificationMethod : int
    {
        Segment = 0,
        Edge = 1,
    }
}
