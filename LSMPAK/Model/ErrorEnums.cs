/*
 * Application error codes, a 64-bit error mask and severity levels.
 */
using System;

namespace LSMPAK.Model
{
    /// <summary>
    /// Codes are grouped by ten-thousands for each letter prefix: H is 1xxxx, P is 2xxxx, E is
    /// 3xxxx, W is 4xxxx and C is 5xxxx. As a result, code / 10000 gives the group; for example
    /// E0004 is 30004 / 10000 = 3. The members _0, _1 and _2 (0, -1, -2) fall outside every group.
    /// </summary>
    public enum enumErrorCode : int
    {
        H0001 = 10001,
        H0002 = 10002,
        H0003 = 10003,
        H0004 = 10004,
        H0005 = 10005,
        H0006 = 10006,
        H0007 = 10007,
        P0001 = 20001,
        E0001 = 30001,
        E0002 = 30002,
        E0003 = 30003,
        E0004 = 30004,
        E0005 = 30005,
        E0006 = 30006,
        E0007 = 30007,
        E0008 = 30008,
        E0009 = 30009,
        W0001 = 40001,
        _0 = 0,
        _1 = -1,
        _2 = -2,
        C0001 = 50001,
        C0002 = 50002,
    }

    /// <summary>
    /// The low 32 bits use the same bit values as enumLSMError, so a device error uint widened to
    /// ulong and cast keeps its bits. Bit 32 and above hold application errors such as
    /// ERROR_MeasurementNumberOver.
    /// </summary>
    [Flags]
    public enum enumErrorFlags : ulong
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
        E_0x40000000 = 0x40000000,
        E_0x80000000 = 0x80000000,
        ERROR_MeasurementNumberOver = 0x100000000,
        /// <summary>
        /// These masks split a combined value. For example, 0x100001000 &amp; LSMbits is 0x1000
        /// (ERROR_NO_EDGE), and &amp; Appbits is 0x100000000 (ERROR_MeasurementNumberOver).
        /// </summary>
        LSMbits = 0x00000000FFFFFFFF,
        Appbits = 0xFFFFFFFF00000000,
    }

    /// <summary>
    /// A has the largest number, so comparing the int values ranks A above B above C.
    /// </summary>
    public enum enumErrorSeverity : int
    {
        A = 3,
        B = 2,
        C = 1,
    }
}
