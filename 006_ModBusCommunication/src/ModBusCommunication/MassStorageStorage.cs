/*
 * Names mass-storage areas; values are implicit and sequential from All = 0, so inserting or
 * reordering members shifts every later value.
 */
namespace ModBusCommunication
{
    public enum MassStorageStorage
    {
        All = 0,
        RequestInstant,
        PrimaryInstantBuffer,
        SecondaryInstantBuffer,
        SystemLog,
        EventLog,
        SpectrumLog,
        RequestSpectrumToLog,
        TimeRecordStatus0,
        TimeRecordStatus1,
        TimeRecordStatus2,
        TimeRecordStatus3,
        /// <summary>
        /// TimeRecordBuffer0 to 3 take the values 12 to 15.
        /// </summary>
        TimeRecordBuffer0,
        TimeRecordBuffer1,
        TimeRecordBuffer2,
        TimeRecordBuffer3,
        SetupTimeRecording0,
        SetupTimeRecording1,
        SetupTimeRecording2,
        SetupTimeRecording3,
        Orbit1234,
        Orbit12,
        Orbit34,
        /// <summary>
        /// SystemLogText is 23, the last value.
        /// </summary>
        SystemLogText                 
    };
}
