/*
 * Bit flags mirroring SQLite's SQLITE_OPEN_* constants for opening a database connection; values
 * can be combined with bitwise OR.
 */
using System;
using System.Data.Common;

namespace System.Data.SQLite
{
    /// <summary>
    /// For example, READWRITE | CREATE is 0x6, which opens the database for writing and creates it
    /// if it does not exist.
    /// </summary>
    [Flags]
    public enum SQLITE_OPEN
    {
        READONLY          = 0x00000001,
        READWRITE         = 0x00000002,
        CREATE            = 0x00000004,
        DELETEONCLOSE     = 0x00000008,
        EXCLUSIVE         = 0x00000010,
        AUTOPROXY         = 0x00000020,
        MAIN_DB           = 0x00000100,
        TEMP_DB           = 0x00000200,
        TRANSIENT_DB      = 0x00000400,
        MAIN_JOURNAL      = 0x00000800,
        TEMP_JOURNAL      = 0x00001000,
        SUBJOURNAL        = 0x00002000,
        MASTER_JOURNAL    = 0x00004000,
        NOMUTEX           = 0x00008000,
        FULLMUTEX         = 0x00010000,
        SHAREDCACHE       = 0x00020000,
        PRIVATECACHE      = 0x00040000
    }
}
