using System;

namespace System.Data.SQLite
{
    /// <summary>
    /// SQLite's result codes, as the sqlite3_* calls return them.
    /// </summary>
    public enum SqliteErrors
    {
        OK                = 0,
        ROW               = 100,
        DONE              = 101
    }

    /// <summary>
    /// SQLite's fundamental column datatypes (1 integer, 2 float, 3 text, 4 blob, 5 null), as
    /// sqlite3_column_type and sqlite3_value_type return them.
    /// </summary>
    public enum TypeAffinity
    {
    }
}
