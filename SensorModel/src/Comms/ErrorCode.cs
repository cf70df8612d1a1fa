/*
 * Names device open, configure, write, read and script failure kinds as enum values.
 */
using System.Collections.Concurrent;

namespace Comms
{
    enum ErrorCode
    {
        DeviceOpenFail,
        DeviceConfigFail,
        WriteFail,
        WriteOffsetFail,
        ReadFail,
        ScriptFail,
        St7FwRevIdFail
    }
}
