/*
 * Keeps OPC address-space nodes as rows of a SQLite Nodes table, using native sqlite3 calls, and
 * serves the data-store operations on them. The constructor opens the database and prepares four
 * statements (insert, delete, select by identifier, update). These are reused for the object's
 * life under m_lockObject, each use following the cycle bind, step, clear bindings, reset.
 * BindNodeValuesToSql maps a node onto the 24 columns shared by insert and update, and
 * RetrieveNodes maps a row back into the node class named by its NodeClass column. Value reads and
 * writes go through RetrieveNodes and UpdateNodes, and Dispose finalizes the statements before
 * closing the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using Opc.Types;
using Opc.Serializing;
using System.Diagnostics;

namespace Opc
{
    /// <summary>
    /// Stores nodes in a SQLite DB and provides functions to read and write their values.
    /// </summary>
    public class DataStoreSqlite : DataStoreBase
    {
        /// <summary>
        /// Opens the database named by datastorepath and prepares the four reused statements. Any
        /// failure throws, so a constructed instance holds an open connection and four prepared
        /// handles.
        /// </summary>
        public DataStoreSqlite(string _name, ushort _namespace, string datastorepath) : base(_name, _namespace) 
        {
            m_sqlitefile = datastorepath;

            // READWRITE without a create flag means the file must already exist. FULLMUTEX puts
            // the connection in SQLite's serialized threading mode, which is in addition to the
            // m_lockObject lock the methods take.
            if (SQLite3Api.sqlite3_open_v2(m_sqlitefile, out m_db, SQLITE_OPEN.READWRITE | SQLITE_OPEN.FULLMUTEX, IntPtr.Zero) != 0)
            {
                throw new Exception("Couldn't open db file: " + m_sqlitefile);
            }

            // The 24 placeholders are numbered 1 to 24 in column order, which is the numbering
            // BindNodeValuesToSql relies on: 1 is Identifier, 13 Value, 23 Namespace, 24
            // References. References is bracketed because it is an SQL keyword.
            m_insertSql = PrepareSql("INSERT INTO Nodes (Identifier, NodeClass, BrowseName, DisplayName, Description, WriteMask, UserWriteMask, IsAbstract, Symmetric, InverseName, ContainsNoLoops, EventNotifier, Value, DataType, ValueRank, ArrayDimensions, AccessLevel, UserAccessLevel, MinimumSamplingInterval, Historizing, Executable, UserExecutable, Namespace, [References]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            m_deleteSql = PrepareSql("DELETE FROM Nodes WHERE Identifier = ?");
            m_selectSql = PrepareSql("SELECT * FROM Nodes WHERE Identifier = ?");
            // Uses the same 24 SET placeholders as the insert, so BindNodeValuesToSql serves both.
            // A 25th placeholder for the WHERE Identifier is bound separately by UpdateNodes.
            m_updateSql = PrepareSql("UPDATE Nodes SET Identifier = ?, NodeClass = ?, BrowseName = ?, DisplayName = ?, Description = ?, WriteMask = ?, UserWriteMask = ?, IsAbstract = ?, Symmetric = ?, InverseName = ?, ContainsNoLoops = ?, EventNotifier = ?, Value = ?, DataType = ?, ValueRank = ?, ArrayDimensions = ?, AccessLevel = ?, UserAccessLevel = ?, MinimumSamplingInterval = ?, Historizing = ?, Executable = ?, UserExecutable = ?, Namespace = ?, [References] = ? WHERE Identifier = ?");
            
        }

        #region DataStoreBase Members

        /// <summary>
        /// Nothing to set up: the connection and statements are ready once the constructor returns.
        /// </summary>
        public override void Initialize()
        {
            
        }

        /// <summary>
        /// Returns the identifiers of rows whose Historizing column is 1, which is the value
        /// BindNodeValuesToSql stores for a variable with Historizing set. It uses a one-off
        /// statement that is finalized before the lock is released; an empty table yields an empty
        /// list.
        /// </summary>
        public override ICollection<NodeId> GetHistorizedNodes()
        {
            using (TimedLock.Lock(m_lockObject))
            {
                LinkedList<NodeId> result = new LinkedList<NodeId>();
                IntPtr pSql = PrepareSql("SELECT Identifier FROM Nodes WHERE Historizing = 1");
                // Each ROW result is one matching node; the loop stops on the first status other
                // than ROW, which is DONE once all rows are read.
                while (SQLite3Api.sqlite3_step(pSql) == SqliteErrors.ROW)
                {
                    NodeId s = NodeId.Parse(SQLite3Api.sqlite3_column_text(pSql, 0));
                    result.AddLast(s);
                }

                DisposeSql(ref pSql);

                return result;
            }
        }
        /// <summary>
        /// Compiles one SQL statement on the shared connection and returns its native handle,
        /// throwing with SQLite's error message on failure, for example when the Nodes table does
        /// not exist. The caller owns the handle and must release it with DisposeSql.
        /// </summary>
        IntPtr PrepareSql(string sql)
        {
            IntPtr pSql;
			if (SQLite3Api.sqlite3_prepare_v2(m_db, sql, sql.Length, out pSql, IntPtr.Zero) != SqliteErrors.OK)
            {
                throw new Exception("Couldn't prepare sql: " + SQLite3Api.sqlite3_errmsg(m_db));
            }
			return pSql;
        }

		/// <summary>
		/// Finalizes a prepared statement and zeroes the caller's handle through ref, so the field
		/// or local no longer points at released native memory.
		/// </summary>
		void DisposeSql(ref IntPtr pSql)
		{
			if (SQLite3Api.sqlite3_finalize(pSql) != SqliteErrors.OK)
			{
				throw new Exception("Could not finalize SQL statement.");
			}

			pSql = IntPtr.Zero;
		}

        /// <summary>
        /// Returns one more than the largest numeric identifier of the form i=&lt;number&gt;
        /// already stored. LTRIM strips leading 'i' and '=' characters, so i=12 becomes 12; with
        /// rows i=5 and i=12 the result is 13. With no matching rows MAX yields NULL, which SQLite
        /// reads as integer 0, giving 1.
        /// </summary>
        public override UInt32 GetNewNummericId()
        {
            using (TimedLock.Lock(m_lockObject))
            {
                IntPtr pSql = PrepareSql("select MAX(CAST(LTRIM(identifier, 'i=') AS INTEGER)) from nodes where identifier like 'i=%'");
                UInt32 value = 0;

                if (SQLite3Api.sqlite3_step(pSql) == SqliteErrors.ROW)
                {
                    value = (UInt32)SQLite3Api.sqlite3_column_int(pSql, 0);
                }

                DisposeSql(ref pSql);
                return value + 1;
            }
        }


        /// <summary>
        /// Binds the columns every node class carries, then only the class-specific columns for the
        /// node's concrete type. Parameters not bound stay NULL, because each caller clears
        /// bindings after stepping. Parameter numbers are 1-based and follow the column order of
        /// the insert and update statements.
        /// </summary>
        void BindNodeValuesToSql(IntPtr preparedsql, INode node)
        {
            // One stream serves both blobs: references are encoded first, then the stream is
            // rewound and reused for the value. The -1 destructor argument is SQLite's transient
            // marker, under which SQLite takes its own copy during the bind, so overwriting the
            // stream afterwards does not alter what was bound.
            MemoryStream ms = new MemoryStream();

            SQLite3Api.sqlite3_bind_text(preparedsql, 1, node.NodeId.ToString(), node.NodeId.ToString().Length, (IntPtr)(-1));
            // Namespace defaults to 0 here and is rebound below only for a non-zero namespace; a
            // later bind of the same parameter replaces the earlier value. For example, a NodeId
            // in namespace 2 stores 2.
            SQLite3Api.sqlite3_bind_int(preparedsql, 23, 0);
            SQLite3Api.sqlite3_bind_int(preparedsql, 2, (int)node.NodeClass);
            SQLite3Api.sqlite3_bind_text(preparedsql, 3, (node.BrowseName == null ? "" : node.BrowseName.Name), (node.BrowseName == null || node.BrowseName.Name == null ? 0 : node.BrowseName.Name.Length), (IntPtr)(-1));
            SQLite3Api.sqlite3_bind_text(preparedsql, 4, (node.DisplayName == null ? "" : node.DisplayName.Text), (node.DisplayName == null || node.DisplayName.Text == null ? 0 : node.DisplayName.Text.Length), (IntPtr)(-1));
            SQLite3Api.sqlite3_bind_text(preparedsql, 5, (node.Description == null ? "" : node.Description.Text), (node.Description == null || node.Description.Text == null ? 0 : node.Description.Text.Length), (IntPtr)(-1));
            SQLite3Api.sqlite3_bind_int(preparedsql, 6, (int)node.WriteMask);
            SQLite3Api.sqlite3_bind_int(preparedsql, 7, (int)node.UserWriteMask);

            Serialize.EncodeArray(node.References.Cast<IOpcObject>().ToList(), ms);
            // GetBuffer returns the stream's whole internal array, which can be longer than what
            // was written, so the length passed is Position, the count of bytes encoded.
            SQLite3Api.sqlite3_bind_blob(preparedsql, 24, ms.GetBuffer(), (int)ms.Position, (IntPtr)(-1));

            if (node.NodeId.Namespace > 0)
            {
                SQLite3Api.sqlite3_bind_int(preparedsql, 23, node.NodeId.Namespace);
            }

            // The type checks run in order and stop at the first match, so each node gets the
            // columns of exactly one class branch.
            if (node is DataTypeNode)
            {
                DataTypeNode type = (DataTypeNode)node;
                SQLite3Api.sqlite3_bind_int(preparedsql, 8, (type.IsAbstract ? 1 : 0));
            }
            else if (node is ObjectNode)
            {
                ObjectNode type = (ObjectNode)node;
                SQLite3Api.sqlite3_bind_int(preparedsql, 12, type.EventNotifier);
            }
            else if (node is ObjectTypeNode)
            {
                ObjectTypeNode type = (ObjectTypeNode)node;
                SQLite3Api.sqlite3_bind_int(preparedsql, 8, (type.IsAbstract ? 1 : 0));
            }
            else if (node is VariableNode)
            {
                VariableNode type = (VariableNode)node;
                ms.Position = 0;
                // Value goes into parameter 13 as a blob written by EncodeVariant; RetrieveNodes
                // reads it back with DecodeVariant.
                Serialize.EncodeVariant(type.Value, ms);
                SQLite3Api.sqlite3_bind_blob(preparedsql, 13, ms.GetBuffer(), (int)ms.Position, (IntPtr)(-1));
                SQLite3Api.sqlite3_bind_text(preparedsql, 14, (type.DataType == null ? "" : type.DataType.ToString()), (type.DataType == null || type.DataType.ToString() == "" ? 0 : type.DataType.ToString().Length), (IntPtr)(-1));
                SQLite3Api.sqlite3_bind_int(preparedsql, 15, type.ValueRank);
                // ArrayDimensions becomes a semicolon-separated list: {3, 4} builds 3;4; and the
                // trim leaves 3;4, while null gives the empty string. RetrieveNodes splits this
                // form back into an array.
                string buffer = "";

                if (type.ArrayDimensions != null)
                {
                    for (int x = 0; x < type.ArrayDimensions.Length; x++)
                    {
                        buffer += type.ArrayDimensions[x].ToString() + ";";
                    }
                }
                buffer = buffer.TrimEnd(';');

                SQLite3Api.sqlite3_bind_text(preparedsql, 16, buffer, buffer.Length, (IntPtr)(-1));
                SQLite3Api.sqlite3_bind_int(preparedsql, 17, type.AccessLevel);
                SQLite3Api.sqlite3_bind_int(preparedsql, 18, type.UserAccessLevel);
                SQLite3Api.sqlite3_bind_double(preparedsql, 19, type.MinimumSamplingInterval);
                SQLite3Api.sqlite3_bind_int(preparedsql, 20, (type.Historizing ? 1 : 0));
            }
            else if (node is VariableTypeNode)
            {
                VariableTypeNode type = (VariableTypeNode)node;
                // Rewinding to 0 makes the value encoding overwrite the reference bytes, and
                // Position then marks only the value's length.
                ms.Position = 0;
                Serialize.EncodeVariant(type.Value, ms);
                SQLite3Api.sqlite3_bind_blob(preparedsql, 13, ms.GetBuffer(), (int)ms.Position, (IntPtr)(-1));
                SQLite3Api.sqlite3_bind_text(preparedsql, 14, (type.DataType == null ? "" : type.DataType.ToString()), (type.DataType == null || type.DataType.ToString() == "" ? 0 : type.DataType.ToString().Length), (IntPtr)(-1));
                SQLite3Api.sqlite3_bind_int(preparedsql, 15, type.ValueRank);
                SQLite3Api.sqlite3_bind_int(preparedsql, 8, (type.IsAbstract ? 1 : 0));

                string buffer = "";

                if (type.ArrayDimensions != null)
                {
                    for (int x = 0; x < type.ArrayDimensions.Length; x++)
                    {
                        buffer += type.ArrayDimensions[x].ToString() + ";";
                    }
                }
                buffer = buffer.TrimEnd(';');

                SQLite3Api.sqlite3_bind_text(preparedsql, 16, buffer, buffer.Length, (IntPtr)(-1));
            }
            else if (node is ReferenceTypeNode)
            {
                ReferenceTypeNode type = (ReferenceTypeNode)node;
                SQLite3Api.sqlite3_bind_int(preparedsql, 8, (type.IsAbstract ? 1 : 0));
                SQLite3Api.sqlite3_bind_int(preparedsql, 9, (type.Symmetric ? 1 : 0));
                SQLite3Api.sqlite3_bind_text(preparedsql, 10, (type.InverseName == null ? "" : type.InverseName.Text), (type.InverseName == null || type.InverseName.Text == null ? 0 : type.InverseName.Text.Length), (IntPtr)(-1));
            }
            else if (node is MethodNode)
            {
                MethodNode type = (MethodNode)node;
                // Executable and UserExecutable go to parameters 21 and 22 and are read back as
                // columns 20 and 21. Booleans are stored as 1 or 0 and read as true only for 1.
                SQLite3Api.sqlite3_bind_int(preparedsql, 21, (type.Executable ? 1 : 0));
                SQLite3Api.sqlite3_bind_int(preparedsql, 22, (type.UserExecutable ? 1 : 0));
            }
            else if (node is ViewNode)
            {
                ViewNode type = (ViewNode)node;
                SQLite3Api.sqlite3_bind_int(preparedsql, 11, (type.ContainsNoLoops ? 1 : 0));
                SQLite3Api.sqlite3_bind_int(preparedsql, 12, type.EventNotifier);
            }
        }

        /// <summary>
        /// Inserts each node as a new row with the shared insert statement, inside the lock, so
        /// bind, step and reset on that handle are not interleaved. A failing node throws and ends
        /// the loop, and nodes stepped before it remain in the table.
        /// </summary>
        public override void CreateNodes(ICollection<INode> nodes)
        {
            using (TimedLock.Lock(m_lockObject))
            {
                foreach (INode node in nodes)
                {
                    BindNodeValuesToSql(m_insertSql, node);

                    // An INSERT that succeeds finishes with DONE; any other status is a failure.
                    if (SQLite3Api.sqlite3_step(m_insertSql) != SqliteErrors.DONE)
                    {
                        // The error text is captured first, then the statement is cleared and
                        // reset, so later calls can reuse the shared handle despite this
                        // exception.
                        var error = SQLite3Api.sqlite3_errmsg(m_db);
                        SQLite3Api.sqlite3_clear_bindings(m_insertSql);
                        SQLite3Api.sqlite3_reset(m_insertSql);
                        throw new Exception("Could not execute SQL statement: " + error);
                    }

                    // Clearing sets all parameters back to NULL, so columns bound for one node
                    // class do not carry over to the next node. Reset rewinds the statement so it
                    // can be stepped again.
                    if (SQLite3Api.sqlite3_clear_bindings(m_insertSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_reset(m_insertSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each identifier with the shared select statement and builds the matching node
        /// class from the row. Identifiers with no row are skipped, so the result may be shorter
        /// than the input; it keeps the input order. Column indexes read here are 0-based, one less
        /// than the bind parameter numbers: Value is parameter 13 but column 12.
        /// </summary>
        public override ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds)
        {
            using (TimedLock.Lock(m_lockObject))
            {
                LinkedList<INode> result = new LinkedList<INode>();

                foreach (NodeId id in nodeIds)
                {         
                    SQLite3Api.sqlite3_bind_text(m_selectSql, 1, id.ToString(), id.ToString().Length, (IntPtr)(-1));

                    INode node = null;
                    // The lookup returns ROW when the identifier exists and DONE when it does not;
                    // only the first row is read.
                    SqliteErrors status = SQLite3Api.sqlite3_step(m_selectSql);

                    if (status == SqliteErrors.ROW)
                    {
                        // Column 1 is NodeClass, the integer bound as parameter 2, and it selects
                        // which node type is built.
                        NodeClass nodeClass = (NodeClass)SQLite3Api.sqlite3_column_int(m_selectSql, 1);
                        int pos = 0;

                        // Only class-specific columns are read inside the switch; the columns
                        // shared by all classes are read after it.
                        switch (nodeClass)
                        {
                            case NodeClass.Unspecified:
                                {
                                    throw new Exception("Unspecified node type not supported");
                                }

                            // EventNotifier is read from column 11, the column bound as parameter
                            // 12.
                            case NodeClass.Object:
                                {
                                    node = new ObjectNode();
                                    ((ObjectNode)node).EventNotifier = (byte)SQLite3Api.sqlite3_column_int(m_selectSql, 11);
                                    break;
                                }

                            case NodeClass.Variable:
                                {
                                    // pos is the read offset into the blob and starts at 0 for
                                    // each decode.
                                    pos = 0;
                                    node = new VariableNode();
                                    ((VariableNode)node).Value = Serialize.DecodeVariant(SQLite3Api.sqlite3_column_blob(m_selectSql, 12), ref pos);
                                    ((VariableNode)node).DataType = NodeId.Parse(SQLite3Api.sqlite3_column_text(m_selectSql, 13));
                                            ((VariableNode)node).ValueRank = (int)SQLite3Api.sqlite3_column_int(m_selectSql, 14);
                                    // Reverses the semicolon encoding, so 3;4 yields {3, 4}. An
                                    // empty or NULL column leaves ArrayDimensions at the node's
                                    // default.
                                    string buffer = (SQLite3Api.sqlite3_column_text(m_selectSql, 15) ?? "").TrimEnd(';');
                                    if (buffer != "")
                                    {
                                        string[] arraydim = buffer.Split(';');
                                        uint[] value = new uint[arraydim.Length];
                                        for (int x = 0; x < arraydim.Length; x++)
                                        {
                                            // uint.Parse throws on any part that is not a
                                            // non-negative integer, and that ends the whole
                                            // retrieval.
                                            value[x] = uint.Parse(arraydim[x]);
                                        }

                                        ((VariableNode)node).ArrayDimensions = value;
                                    }                                   
                                    ((VariableNode)node).AccessLevel = (byte)SQLite3Api.sqlite3_column_int(m_selectSql, 16);
                                    ((VariableNode)node).UserAccessLevel = (byte)SQLite3Api.sqlite3_column_int(m_selectSql, 17);
                                    ((VariableNode)node).MinimumSamplingInterval = SQLite3Api.sqlite3_column_double(m_selectSql, 18);
                                    ((VariableNode)node).Historizing = SQLite3Api.sqlite3_column_int(m_selectSql, 19) == 1;
                                    break;
                                }

                            case NodeClass.Method:
                                {

                                    node = new MethodNode();
                                    ((MethodNode)node).Executable = SQLite3Api.sqlite3_column_int(m_selectSql, 20) == 1;
                                    ((MethodNode)node).UserExecutable = SQLite3Api.sqlite3_column_int(m_selectSql, 21) == 1;
                                    break;
                                }

                            case NodeClass.ObjectType:
                                {

                                    node = new ObjectTypeNode();
                                    ((ObjectTypeNode)node).IsAbstract = SQLite3Api.sqlite3_column_int(m_selectSql, 7) == 1;
                                    break;
                                }

                            case NodeClass.VariableType:
                                {
                                    pos = 0;
                                    node = new VariableTypeNode();
                                    ((VariableTypeNode)node).Value = Serialize.DecodeVariant(SQLite3Api.sqlite3_column_blob(m_selectSql, 12), ref pos);
                                    ((VariableTypeNode)node).DataType = NodeId.Parse(SQLite3Api.sqlite3_column_text(m_selectSql, 13));
                                    ((VariableTypeNode)node).ValueRank = (int)SQLite3Api.sqlite3_column_int(m_selectSql, 14);
                                    string buffer = (SQLite3Api.sqlite3_column_text(m_selectSql, 15) ?? "").TrimEnd(';');
                                    if (buffer != "")
                                    {
                                        string[] arraydim = buffer.Split(';');
                                        uint[] value = new uint[arraydim.Length];
                                        for (int x = 0; x < arraydim.Length; x++)
                                        {
                                            value[x] = uint.Parse(arraydim[x]);
                                        }

                                        ((VariableTypeNode)node).ArrayDimensions = value;
                                    }
                                    ((VariableTypeNode)node).IsAbstract = SQLite3Api.sqlite3_column_int(m_selectSql, 7) == 1;
                                    break;
                                }

                            case NodeClass.ReferenceType:
                                {

                                    node = new ReferenceTypeNode();
                                    ((ReferenceTypeNode)node).IsAbstract = SQLite3Api.sqlite3_column_int(m_selectSql, 7) == 1;
                                    ((ReferenceTypeNode)node).Symmetric = SQLite3Api.sqlite3_column_int(m_selectSql, 8) == 1;
                                    ((ReferenceTypeNode)node).InverseName = new LocalizedText(SQLite3Api.sqlite3_column_text(m_selectSql, 9));
                                    break;
                                }

                            case NodeClass.DataType:
                                {

                                    node = new DataTypeNode();
                                    ((DataTypeNode)node).IsAbstract = SQLite3Api.sqlite3_column_int(m_selectSql, 7) == 1;
                                    break;
                                }

                            case NodeClass.View:
                                {

                                    node = new ViewNode();
                                    ((ViewNode)node).ContainsNoLoops = SQLite3Api.sqlite3_column_int(m_selectSql, 10) == 1;
                                    ((ViewNode)node).EventNotifier = (byte)SQLite3Api.sqlite3_column_int(m_selectSql, 11);
                                    break;
                                }

                            default:
                                {
                                    throw new Exception("I don't know this node type");
                                }
                        }

                        // Shared attributes are filled after the switch. Unknown and unspecified
                        // classes have already thrown by this point, so node is set here.
                        node.NodeId = NodeId.Parse(SQLite3Api.sqlite3_column_text(m_selectSql, 0));
                        node.NodeClass = nodeClass;
                        // Only the Name of the browse name is bound on write, so a fresh
                        // QualifiedName receives just that.
                        node.BrowseName = new QualifiedName();
                        node.BrowseName.Name = SQLite3Api.sqlite3_column_text(m_selectSql, 2);
                        node.DisplayName = (LocalizedText)SQLite3Api.sqlite3_column_text(m_selectSql, 3);
                        node.Description = (LocalizedText)SQLite3Api.sqlite3_column_text(m_selectSql, 4);
                        node.WriteMask = (UInt32)SQLite3Api.sqlite3_column_int(m_selectSql, 5);
                        node.UserWriteMask = (UInt32)SQLite3Api.sqlite3_column_int(m_selectSql, 6);

                        pos = 0;
                        // References is the 24th parameter and therefore column 23. Its blob is
                        // decoded as a list of ReferenceNode, the counterpart of the EncodeArray
                        // call in BindNodeValuesToSql.
                        node.References = Serialize.DecodeList<ReferenceNode>(NodeIds.ReferenceNode_Encoding_DefaultBinary, (SQLite3Api.sqlite3_column_blob(m_selectSql, 23)), ref pos);
                    }
                    else if (status != SqliteErrors.DONE)
                    {
                        throw new Exception("Why, oh why didn't it return ROW?");
                    }

                    // Clearing and resetting after each identifier, found or not, frees the shared
                    // select statement for the next lookup and for other methods.
                    if (SQLite3Api.sqlite3_clear_bindings(m_selectSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could not reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_reset(m_selectSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could not reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (node != null)
                    {
                        result.AddLast(node);
                    }
                }
                return result;
            }
        }



        /// <summary>
        /// Rewrites the row of each node in place, keyed by its identifier. An identifier with no
        /// row changes nothing, since an UPDATE whose WHERE matches no row still finishes with
        /// DONE.
        /// </summary>
        public override void UpdateNodes(ICollection<INode> nodes)
        {
            using (TimedLock.Lock(m_lockObject))
            {
                foreach (INode node in nodes)
                {
                    BindNodeValuesToSql(m_updateSql, node);
                    // Parameter 25 is the WHERE Identifier. Parameter 1 already holds the same
                    // identifier, so the key column is set to its current value.
                    SQLite3Api.sqlite3_bind_text(m_updateSql, 25, node.NodeId.ToString(), node.NodeId.ToString().Length, (IntPtr)(-1));

                    if (SQLite3Api.sqlite3_step(m_updateSql) != SqliteErrors.DONE)
                    {
                        throw new Exception("Could not execute SQL statement: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_clear_bindings(m_updateSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_reset(m_updateSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the rows for the given identifiers. With deletereferences set, it first reads
        /// each node and asks the master store to remove the reverse of every reference held on it.
        /// Identifiers without a row are ignored in both steps, since a DELETE matching nothing
        /// still finishes with DONE.
        /// </summary>
        public override void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences)
        {
            using (TimedLock.Lock(m_lockObject))
            {
                if (deletereferences)
                {
                    // Read before deleting, because the references live only in the rows that are
                    // about to be removed.
                    ICollection<INode> nodes = this.RetrieveNodes(nodeIds);
					
                    if (nodes == null)
                    {
                        return;
                    }

                    foreach (INode i in nodes)
                    {
                        foreach (ReferenceNode r in i.References)
                        {
                            // The reference stored on the target node points back to this node in
                            // the opposite direction: it is forward exactly when r is inverse.
                            m_masterstore.RemoveReference((NodeId)r.TargetId, i.NodeId, (ReferenceTypeIds)r.ReferenceTypeId.Numeric, r.IsInverse, false);
                        }
                    }
                }

                foreach (NodeId i in nodeIds)
                {
                    SQLite3Api.sqlite3_bind_text(m_deleteSql, 1, i.ToString(), i.ToString().Length, (IntPtr)(-1));

                    if (SQLite3Api.sqlite3_step(m_deleteSql) != SqliteErrors.DONE)
                    {
                        throw new Exception("Could not execute SQL statement: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_clear_bindings(m_deleteSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }

                    if (SQLite3Api.sqlite3_reset(m_deleteSql) != SqliteErrors.OK)
                    {
                        throw new Exception("Could reset sql values: " + SQLite3Api.sqlite3_errmsg(m_db));
                    }
                }
            }
        }

        /// <summary>
        /// Method calls are not served from this store; the result is always null.
        /// </summary>
        public override Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, Variant[] arguments)
        {
            return null;
        }

        public override void OverrideAttribute(INode node, AttributeIds att)
        {
            //no override required, all attributes come from the DB
        }


        /// <summary>
        /// Fills each requested value from the stored node: Value for variables and variable types,
        /// BadNotSupported for other node classes, and BadNodeIdInvalid for identifiers without a
        /// row. Every entry gets the current UTC time as its source timestamp.
        /// </summary>
        public override void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds)
        {

            if (values == null || values.Count == 0)
            {
                return;
            }

            ICollection<INode> nodes = this.RetrieveNodes(values);

            // Indexes the retrieved nodes by identifier, so each request is matched with one
            // lookup.
            Dictionary<NodeId, INode> dict;
            if (nodes == null)
            {
                foreach (DataValueEx datavalue in values)
                {
                    datavalue.StatusCode = StatusCodes.BadNodeIdUnknown;
                    datavalue.SourceTimestamp = DateTime.UtcNow;
                }
                return;
            }

            dict = new Dictionary<NodeId, INode>();

            foreach (INode node in nodes)
            {
                if (node != null)
                {
                    dict.Add(node.NodeId, node);
                }
            }


            foreach (DataValueEx datavalue in values)
            {
                datavalue.SourceTimestamp = DateTime.UtcNow;
                // Good is set first and is overwritten below for the failure cases.
                datavalue.StatusCode = StatusCodes.Good;

                if (!dict.ContainsKey(datavalue.NodeId))
                {
                    datavalue.StatusCode = StatusCodes.BadNodeIdInvalid;
                    continue;
                }

                INode node = dict[datavalue.NodeId];

                if (node is VariableNode)
                {
                    datavalue.Value = ((VariableNode)node).Value;
                    continue;
                }

                if (node is VariableTypeNode)
                {
                    datavalue.Value = ((VariableTypeNode)node).Value;
                    continue;
                }

                datavalue.StatusCode = StatusCodes.BadNotSupported;
            }
        }

        /// <summary>
        /// Applies each new value to the retrieved node in memory, then writes every retrieved node
        /// back with UpdateNodes, using the same status rules as ReadNodeValues. Nodes whose class
        /// has no value are written back unchanged.
        /// </summary>
        public override void WriteNodeValues(ICollection<DataValueEx> values)
        {

            if (values == null || values.Count == 0)
            {
                return;
            }

            ICollection<INode> nodes = this.RetrieveNodes(values);

            Dictionary<NodeId, INode> dict;
            if (nodes == null)
            {
                foreach (DataValueEx datavalue in values)
                {
                    datavalue.StatusCode = StatusCodes.BadNodeIdUnknown;
                    datavalue.SourceTimestamp = DateTime.UtcNow;
                }
                return;
            }

            dict = new Dictionary<NodeId, INode>();

            foreach (INode node in nodes)
            {
                if (node != null)
                {
                    dict.Add(node.NodeId, node);
                }
            }


            foreach (DataValueEx datavalue in values)
            {
                datavalue.SourceTimestamp = DateTime.UtcNow;
                datavalue.StatusCode = StatusCodes.Good;

                if (!dict.ContainsKey(datavalue.NodeId))
                {
                    datavalue.StatusCode = StatusCodes.BadNodeIdInvalid;
                    continue;
                }

                INode node = dict[datavalue.NodeId];

                if (node is VariableNode)
                {
                    ((VariableNode)node).Value = datavalue.Value;
                    continue;
                }

                if (node is VariableTypeNode)
                {
                    ((VariableTypeNode)node).Value = datavalue.Value;
                    continue;
                }

                datavalue.StatusCode = StatusCodes.BadNotSupported;
            }


            // A single UpdateNodes call after all values are applied stores the changed nodes in
            // one pass.
            this.UpdateNodes(nodes);
        }

        /// <summary>
        /// Always reports that the subscription can be created and sets is_manuel_handled to false.
        /// </summary>
        public override bool CreateSubscribedValue(NodeId nodeId, AttributeIds att, out bool is_manuel_handled)
        {
            is_manuel_handled = false;
            return true;
        }

        /// <summary>
        /// Nothing to release: CreateSubscribedValue keeps no per-subscription state here.
        /// </summary>
        public override void DeleteSubscribedValue(NodeId nodeId)
        {

        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Finalizes the four prepared statements and then closes the connection; SQLite's close
        /// returns BUSY while statements are still unfinalized, so this order matters. Errors from
        /// finalizing and closing are swallowed, and a failed close is only traced.
        /// </summary>
        public override void Dispose()
        {
            using (TimedLock.Lock(m_lockObject))
            {
                try
                {
                    DisposeSql(ref m_deleteSql);
                    DisposeSql(ref m_insertSql);
                    DisposeSql(ref m_selectSql);
                    DisposeSql(ref m_updateSql);
                }
                catch { }
                try
                {
                    if (SQLite3Api.sqlite3_close(m_db) != SqliteErrors.OK)
                    {
                        Trace.TraceWarning("Couldn't close sqlite db");
                    }
					// Zeroed so that the closed connection handle is not kept.
					m_db = IntPtr.Zero;
                }
                catch { }
            }
        }

        #endregion

        /// <summary>
        /// Database path given to the constructor and used in its open error message.
        /// </summary>
        private string m_sqlitefile;
        /// <summary>
        /// Native connection handle shared by all the statements below; it is zeroed once closed.
        /// </summary>
        private IntPtr m_db;
        /// <summary>
        /// Prepared once in the constructor, reused for every node under the lock, and finalized
        /// only in Dispose, as are the three statements below.
        /// </summary>
        private IntPtr m_insertSql;
        private IntPtr m_deleteSql;
        private IntPtr m_selectSql;
        private IntPtr m_updateSql;
    }
}
