/*
 * Declares P/Invoke bindings to the native sqlite3 library, each bound by entry-point name with
 * the C calling convention, so the runtime resolves an entry point only when it is first called.
 * Most members pass handles straight through as nint: a connection handle from sqlite3_open_v2 or
 * sqlite3_open16 feeds the prepare calls, and the resulting statement handle is bound, stepped,
 * read column by column, reset and finally finalized before sqlite3_close. A few managed wrappers
 * convert .NET strings to UTF-8 byte arrays on the way in and copy SQLite-owned memory into
 * managed arrays or strings on the way out. Delegates declared here are callbacks that native code
 * invokes for user functions, collations and hooks.
 */
using System;
using System.Runtime.InteropServices;

namespace System.Data.SQLite
{
    // API IMPORTS ====================================================
    /// <summary>
    /// Native SQLite API imports.
    /// </summary>
    public static class SQLite3Api
    {
        /// <summary>
        /// Native code holds these delegates as function pointers, so the caller has to keep each
        /// delegate instance reachable for as long as SQLite may call it, or the garbage collector
        /// can reclaim it; argsptr points to an array of nArgs value pointers, each read with the
        /// sqlite3_value_* functions below.
        /// </summary>
        public delegate void SQLiteCallback(nint context, int nArgs, nint argsptr);
        /// <summary>
        /// Compares len1 bytes at pv1 with len2 bytes at pv2 and returns a negative, zero or
        /// positive result for less, equal or greater.
        /// </summary>
        public delegate int SQLiteCollation(nint puser, int len1, nint pv1, int len2, nint pv2);
        public delegate int SQLiteCommitCallback(nint puser);
        public delegate void SQLiteFinalCallback(nint context);
        public delegate void SQLiteRollbackCallback(nint puser);
        /// <summary>
        /// type carries SQLite's insert, delete or update operation code, and database and table
        /// point to null-terminated names owned by SQLite for the duration of the call.
        /// </summary>
        public delegate void SQLiteUpdateCallback(nint puser, int type, nint database, nint table, long rowid);

        /// <summary>
        /// Returns the same zeroed block of nBytes for every call made within one aggregate group,
        /// which lets a step callback keep running totals between rows.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_aggregate_context")]
        public static extern nint sqlite3_aggregate_context(nint context, int nBytes);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_aggregate_count")]
        public static extern int sqlite3_aggregate_count(nint context);

        /// <summary>
        /// Parameter indices start at 1. The byte array is marshalled only for the duration of the
        /// call, so nTransient, the SQLite destructor argument, decides whether SQLite takes its
        /// own copy of the nSize bytes.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_blob")]
        public static extern SqliteErrors sqlite3_bind_blob(nint stmt, int index, byte[] value, int nSize, nint nTransient);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_double")]
        public static extern SqliteErrors sqlite3_bind_double(nint stmt, int index, double value);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_int")]
        public static extern SqliteErrors sqlite3_bind_int(nint stmt, int index, int value);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_int64")]
        public static extern SqliteErrors sqlite3_bind_int64(nint stmt, int index, long value);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_null")]
        public static extern SqliteErrors sqlite3_bind_null(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_parameter_count")]
        public static extern int sqlite3_bind_parameter_count(nint stmt);

        /// <summary>
        /// strName is handed over as a C string, so the caller must include the terminating zero
        /// byte in the array.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_parameter_index")]
        public static extern int sqlite3_bind_parameter_index(nint stmt, byte[] strName);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_parameter_name")]
        public static extern nint sqlite3_bind_parameter_name(nint stmt, int index);

        /// <summary>
        /// The same destructor rule applies as for blobs. SQLite reads the text as UTF-8: the first
        /// nlen characters of value are passed as their UTF-8 bytes.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_text")]
        private static extern SqliteErrors sqlite3_bind_text_utf8(nint stmt, int index, byte[] value, int nlen, nint pvReserved);

        /// <summary>
        /// Because Substring is applied first, an nlen larger than value.Length throws
        /// ArgumentOutOfRangeException and a null value throws NullReferenceException; the byte
        /// count handed on can exceed nlen, for example "né" with nlen 2 becomes 3 UTF-8 bytes.
        /// </summary>
        public static SqliteErrors sqlite3_bind_text(nint stmt, int index, string value, int nlen, nint pvReserved) { byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(value.Substring(0, nlen)); return sqlite3_bind_text_utf8(stmt, index, utf8, utf8.Length, pvReserved); }

        /// <summary>
        /// CharSet.Unicode passes value as UTF-16, so here nlen counts bytes of that text as SQLite
        /// reads it, not characters.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_bind_text16", CharSet = CharSet.Unicode)]
        public static extern SqliteErrors sqlite3_bind_text16(nint stmt, int index, string value, int nlen, nint pvReserved);

        /// <summary>
        /// Sets how long, in milliseconds, SQLite retries a locked database before reporting busy;
        /// zero or less removes the busy handler.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_busy_timeout")]
        public static extern int sqlite3_busy_timeout(nint db, int ms);

        /// <summary>
        /// Counts rows changed by the most recent INSERT, UPDATE or DELETE on this connection.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_changes")]
        public static extern int sqlite3_changes(nint db);

        /// <summary>
        /// Returns a busy code instead of closing while statements remain unfinalized;
        /// sqlite3_next_stmt can enumerate them.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_close")]
        public static extern SqliteErrors sqlite3_close(nint db);

        /// <summary>
        /// Private: the returned pointer is only valid until the statement moves on, so
        /// sqlite3_column_blob below copies it into a managed array.
        /// </summary>
        [DllImport("sqlite3", EntryPoint = "sqlite3_column_blob", CallingConvention = CallingConvention.Cdecl)]
        static extern nint _sqlite3_column_blob(nint stmt, int index);

        /// <summary>
        /// Column indices start at 0, unlike bind indices.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_bytes")]
        public static extern int sqlite3_column_bytes(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_count")]
        public static extern int sqlite3_column_count(nint stmt);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_database_name")]
        public static extern nint sqlite3_column_database_name(nint stmt, int index);

        /// <summary>
        /// The *16 variants return pointers to UTF-16 text owned by SQLite, readable with
        /// Marshal.PtrToStringUni; the plain variants return UTF-8 text.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_database_name16")]
        public static extern nint sqlite3_column_database_name16(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_decltype")]
        public static extern nint sqlite3_column_decltype(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_decltype16")]
        public static extern nint sqlite3_column_decltype16(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_double")]
        public static extern double sqlite3_column_double(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_int")]
        public static extern int sqlite3_column_int(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_int64")]
        public static extern long sqlite3_column_int64(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_name")]
        public static extern nint sqlite3_column_name(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_name16")]
        public static extern nint sqlite3_column_name16(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_origin_name")]
        private static extern nint sqlite3_column_origin_name_ptr(nint stmt, int index);

        // SQLite owns the returned text: marshalling it as string would make Mono free it.
        public static string sqlite3_column_origin_name(nint stmt, int index) { return Marshal.PtrToStringAnsi(sqlite3_column_origin_name_ptr(stmt, index)); }

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_origin_name16")]
        public static extern nint sqlite3_column_origin_name16(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_table_name")]
        public static extern nint sqlite3_column_table_name(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_table_name16")]
        public static extern nint sqlite3_column_table_name16(nint stmt, int index);

        /// <summary>
        /// Private: wrapped by sqlite3_column_text below, which decodes the bytes as UTF-8 into a
        /// managed string.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_text")]
        static extern nint _sqlite3_column_text(nint stmt, int index);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_text16")]
        public static extern nint sqlite3_column_text16(nint stmt, int index);

        /// <summary>
        /// The native integer type code is marshalled directly into the TypeAffinity enum.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_type")]
        public static extern TypeAffinity sqlite3_column_type(nint stmt, int index);

        /// <summary>
        /// Returns the pvUser of the previously registered hook; a nonzero result from the callback
        /// turns the commit into a rollback.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_commit_hook")]
        public static extern nint sqlite3_commit_hook(nint db, SQLiteCommitCallback func, nint pvUser);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_create_collation")]
        public static extern int sqlite3_create_collation(nint db, byte[] strName, int nType, nint pvUser, SQLiteCollation func);

        /// <summary>
        /// For a scalar function only func is set and fstep and ffinal are null; for an aggregate
        /// func is null and fstep and ffinal are set; nType selects the text encoding.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_create_function")]
        public static extern int sqlite3_create_function(nint db, byte[] strName, int nArgs, int nType,
          nint pvUser, SQLiteCallback func, SQLiteCallback fstep,
          SQLiteFinalCallback ffinal);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_db_handle")]
        public static extern nint sqlite3_db_handle(nint stmt);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_errmsg")]
        private static extern nint sqlite3_errmsg_ptr(nint db);

        // SQLite owns the returned text: marshalling it as string would make Mono free it.
        public static string sqlite3_errmsg(nint db) { return Marshal.PtrToStringAnsi(sqlite3_errmsg_ptr(db)); }

        /// <summary>
        /// strSql must be a zero-terminated byte array; errMsg receives a pointer to an error
        /// message allocated by SQLite, or zero.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_exec")]
        public static extern SqliteErrors sqlite3_exec(nint db, byte[] strSql, nint pvCallback, nint pvParam, out nint errMsg);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_finalize")]
        public static extern SqliteErrors sqlite3_finalize(nint stmt);

        /// <summary>
        /// Can be called from another thread to stop a running statement on this connection.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_interrupt")]
        public static extern void sqlite3_interrupt(nint db);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_key")]
        public static extern int sqlite3_key(nint db, byte[] key, int keylen);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_libversion")]
        public static extern nint sqlite3_libversion();

        /// <summary>
        /// Passing zero for stmt returns the first statement of the connection; repeating with each
        /// result walks all of them until zero comes back.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_next_stmt")]
        public static extern nint sqlite3_next_stmt(nint db, nint stmt);

        /// <summary>
        /// fileName uses the default string marshalling, while sqlite3_open16 passes UTF-16 because
        /// of CharSet.Unicode.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_open_v2")]
        public static extern SqliteErrors sqlite3_open_v2(string fileName, out nint db, SQLITE_OPEN flags, nint vfs);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_open16", CharSet = CharSet.Unicode)]
        public static extern SqliteErrors sqlite3_open16(string fileName, out nint db);

        /// <summary>
        /// ptrRemain receives a pointer to the first byte after the compiled statement, where any
        /// following statement starts.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_prepare")]
        public static extern SqliteErrors sqlite3_prepare(nint db, nint pSql, int nBytes, out nint stmt, out nint ptrRemain);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_prepare_v2")]
        private static extern SqliteErrors sqlite3_prepare_v2_utf8(nint db, byte[] zSql, int nByte, out nint ppStmpt, nint pzTail);

        // SQLite reads the SQL as UTF-8: the first nByte characters of zSql are passed as their UTF-8 bytes.
        public static SqliteErrors sqlite3_prepare_v2(nint db, string zSql, int nByte, out nint ppStmpt, nint pzTail) { byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(zSql.Substring(0, nByte)); return sqlite3_prepare_v2_utf8(db, utf8, utf8.Length, out ppStmpt, pzTail); }

        /// <summary>
        /// Like sqlite3_key, it takes keylen bytes of key and returns an SQLite result code as a
        /// plain int.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_rekey")]
        public static extern int sqlite3_rekey(nint db, byte[] key, int keylen);

        /// <summary>
        /// Resets the statement so it can be stepped again; bindings keep their values until
        /// sqlite3_clear_bindings is called.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_reset")]
        public static extern SqliteErrors sqlite3_reset(nint stmt);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_clear_bindings")]
        public static extern SqliteErrors sqlite3_clear_bindings(nint stmt);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_blob")]
        public static extern void sqlite3_result_blob(nint context, byte[] value, int nSize, nint pvReserved);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_double")]
        public static extern void sqlite3_result_double(nint context, double value);

        /// <summary>
        /// A negative nLen makes SQLite read strErr up to its terminating zero byte.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_error")]
        public static extern void sqlite3_result_error(nint context, byte[] strErr, int nLen);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_error16", CharSet = CharSet.Unicode)]
        public static extern void sqlite3_result_error16(nint context, string strName, int nLen);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_int")]
        public static extern void sqlite3_result_int(nint context, int value);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_int64")]
        public static extern void sqlite3_result_int64(nint context, long value);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_null")]
        public static extern void sqlite3_result_null(nint context);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_text")]
        public static extern void sqlite3_result_text(nint context, byte[] value, int nLen, nint pvReserved);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_result_text16", CharSet = CharSet.Unicode)]
        public static extern void sqlite3_result_text16(nint context, string strName, int nLen, nint pvReserved);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_rollback_hook")]
        public static extern nint sqlite3_rollback_hook(nint db, SQLiteRollbackCallback func, nint pvUser);

        /// <summary>
        /// Returns a row code while rows remain and a done code once the statement finishes; column
        /// readers are only meaningful after a row code.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_step")]
        public static extern SqliteErrors sqlite3_step(nint stmt);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_table_column_metadata")]
        public static extern int sqlite3_table_column_metadata(nint db, byte[] dbName, byte[] tblName, byte[] colName, out nint ptrDataType, out nint ptrCollSeq, out int notNull, out int primaryKey, out int autoInc);

        /// <summary>
        /// Returns zero when the library was built without thread-safety support.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_threadsafe")]
        public static extern int sqlite3_threadsafe();

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_update_hook")]
        public static extern nint sqlite3_update_hook(nint db, SQLiteUpdateCallback func, nint pvUser);

        /// <summary>
        /// The value functions read one argument pointer from the argsptr array that SQLiteCallback
        /// receives.
        /// </summary>
        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_blob")]
        public static extern nint sqlite3_value_blob(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_bytes")]
        public static extern int sqlite3_value_bytes(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_double")]
        public static extern double sqlite3_value_double(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_int")]
        public static extern int sqlite3_value_int(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_int64")]
        public static extern long sqlite3_value_int64(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_text")]
        public static extern nint sqlite3_value_text(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_text16")]
        public static extern nint sqlite3_value_text16(nint p);

        [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_value_type")]
        public static extern TypeAffinity sqlite3_value_type(nint p);

        /// <summary>
        /// Reads the blob pointer before the byte count, the order SQLite expects, since asking for
        /// the pointer can change the stored representation and so the size.
        /// </summary>
        public static byte[] sqlite3_column_blob(nint stmt, int index)
        {
            nint ptr = _sqlite3_column_blob(stmt, index);
            var size = sqlite3_column_bytes(stmt, index);
            // A zero size covers both an SQL NULL and an empty blob, and both yield null rather
            // than an empty array.
            if (size == 0)
            {
                return null;
            }
            // Copying matters because SQLite may free or reuse ptr on the next step, reset or
            // finalize; a 5-byte blob becomes a new 5-element array.
            var ret = new byte[size];
            Marshal.Copy(ptr, ret, 0, size);
            return ret;
        }

        /// <summary>
        /// Uses the same pointer-then-size order as sqlite3_column_blob, so size reflects the text
        /// form SQLite produced.
        /// </summary>
        public static string sqlite3_column_text(nint stmt, int index)
        {
            nint ptr = _sqlite3_column_text(stmt, index);
            var size = sqlite3_column_bytes(stmt, index);
            // NULL and empty text both come back as "", so callers cannot tell them apart from
            // this result.
            if (size == 0) return "";
            // SQLite gives the text as UTF-8; size counts its bytes.
            byte[] utf8 = new byte[size];
            Marshal.Copy(ptr, utf8, 0, size);
            // The decoded string can be shorter than size: "héllo" is 6 bytes but 5 characters.
            return System.Text.Encoding.UTF8.GetString(utf8);
        }
    }
}
