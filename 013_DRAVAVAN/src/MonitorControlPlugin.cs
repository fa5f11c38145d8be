/*
 * Lets OPC clients manage monitors. CreateNodeStructure publishes a MonitorControl object with
 * method nodes and a ServerName property, and each method handler unpacks its Variant arguments
 * and calls the public methods. Monitor configurations live in AppSettings.Default and are saved
 * on each change. Running monitors are IDriverDataStore instances registered in m_server.DataStore
 * and matched to their configuration by ID. Adding or reloading a monitor first stores or rereads
 * its configuration, then removes any driver with that ID, builds a new one through DriverFactory
 * and starts its physical connection. Initialize must run first, because it sets m_server and
 * m_memStore for the driver and node methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc;
using Opc.Types;
using Opc.Plugin;
using Opc.Utilities;
using System.Xml;
using DRAVAVAN.ServerSettings;

namespace DRAVAVAN
{
  /// <summary>
  /// Plugin for Monitor control from OPC, i.e. reloading config, adding, removing
  /// </summary>
  public class MonitorControlPlugin : IPlugin, INodeStructureCreateable
  {
    /// <summary>
    /// The built-in memory datastore found under key 1 in Initialize; CreateNodeStructure and
    /// DeleteNodeStructurer are given it.
    /// </summary>
    private DataStoreMemory m_memStore;
    private OpcTcpServer m_server;

    /// <summary>
    /// Called once when the plugin is loaded
    /// </summary>
    public void Initialize(OpcTcpServer server)
    {
      m_server = server;
      // Key 1 must hold a DataStoreMemory; the as-cast gives null for any other type, and the next
      // check turns that into an exception.
      m_memStore = (m_server.DataStore.Datastores[(ushort)1]) as DataStoreMemory;

      if (m_memStore == null)
        throw new Exception("Couldn\'t find built-in memory datastore");

      //create config structure in memory datastore
      CreateNodeStructure( m_memStore, new NodeId( ObjectIds.Server ));

      //load and start the monitors of the config file
      ReloadAllMonitors();
    }
  
    /// <summary>
    /// Called once on server shutdown
    /// </summary>
    public void Deinitialize()
    {
      // Only the plugin's nodes in the memory datastore's namespace are deleted; registered
      // drivers are not removed or disposed here.
      DeleteNodeStructurer(m_memStore );
    }

    /// <summary>
    /// Function to add monitor config to list and write settings to port
    /// </summary>
    public int AddMonitorConfig( string CommunicationType, int ComPort, int Baudrate, string ComProtocol, int MonitorAddress, string tcpUrl = "",
      int responseTimeout = 1000, int retries = 3, string forceCCW = null, string usbMac = null, string username = null, string password = null, string CommunicationTypeOverride = null, string Tag = null, string ExtraOptions = null)
    {
      System.Diagnostics.Trace.WriteLine("AddMonitor " + CommunicationType + " " + ComPort);
      // Builds and stores the configuration only; no driver is created or started, so
      // AddMonitorMethod follows up with ReloadMonitor(id).
      MonitorConfiguration config = new MonitorConfiguration();
      config.ComBaudrate = Baudrate;
      config.ComPort = ComPort;
      config.ComType = CommunicationType;
      config.MonitorAddress = MonitorAddress;
      config.ComProtocol = ComProtocol;
      config.TcpUrl = tcpUrl;
      config.ResponseTimeoutInMilliseconds = responseTimeout;
      config.Retries = retries;
      config.ForceCCW = forceCCW;
      config.UsbMac = usbMac;
      config.Username = username;
      config.Password = password;
      config.ComTypeOverride = CommunicationTypeOverride;
      config.Tag = Tag;
      config.ExtraOptions = ExtraOptions;
      

      // AddMonitor returns the ID of the new entry, and Save persists the list before that ID is
      // returned.
      int id = AppSettings.Default.AddMonitor(config, true);

      AppSettings.Default.Save();

      return id;
    }

    /// <summary>
    /// Remove monitorconfig from list
    /// </summary>
    public void RemoveMonitorConfig(int Id)
    {
      System.Diagnostics.Trace.WriteLine("RemoveMonitor " + Id);
      // An unknown ID gives null and the call does nothing, without an error; only the stored
      // configuration is removed, not a running driver.
      MonitorConfiguration monitor = AppSettings.Default.GetById(Id);
      if (monitor != null)
      {
        AppSettings.Default.RemoveMonitor(monitor);
        AppSettings.Default.Save();
      }
    }

    /// <summary>
    /// Every NodeId created by CreateNodeStructure, kept so DeleteNodeStructurer can remove them
    /// again by namespace.
    /// </summary>
    private List<NodeId> m_createdNodes = new List<NodeId>();

    #region public methods

    /// <summary>
    /// Load a monitor from config
    /// </summary>
    public IDriverDataStore LoadMonitor(MonitorConfiguration config)
    {
      IDriverDataStore driver = null;
      // Writes the default of 3 back into the passed configuration object, so a zero or negative
      // retry count is replaced for every holder of that object.
      if (config.Retries <= 0)
        config.Retries = 3;
      
      try
      {
         
        // Each monitor gets its own namespace after the built-in ones, e.g. ID 3 with
        // MaxBuiltinNamespace 2 gives namespace 5.
        ushort namespaceIndex = (ushort)(config.ID + m_server.DataStore.MaxBuiltinNamespace);

        // DriverFactory returns null for an Unspecified communication type or protocol; that case
        // is traced as a warning below, not thrown.
        driver = DriverFactory.CreateConfigurationConsumer(config, namespaceIndex);
	if( driver != null ) {
	  m_server.DataStore.AddDataStore( driver );
	  return driver;
	} else {
	  Trace.TraceWarning("Monitor config not loaded, ID: " + config.ID);
	  return null;
	}
      }
      catch (Exception e)
      {
        // Any failure while creating or registering the driver is logged and turned into a null
        // return, so LoadAllMonitors goes on with the next monitor.
        OpcTcpServer.LogException("Error in LoadMonitors", e, EventLogEntryType.Error);
        return null;
      }
    }

    /// <summary>
    /// Load all monitors found in config file.
    /// </summary>
    public void LoadAllMonitors()
    {
      if (AppSettings.Default == null || AppSettings.Default.Monitors == null)
      {
        Trace.TraceWarning("No monitors found in config file");
        return;
      }
      // Drivers are only created and registered here; starting their connections is left to the
      // caller, as ReloadAllMonitors does afterwards.
      foreach (MonitorConfiguration monitor in AppSettings.Default.Monitors)
      {
        //Create Monitor
        LoadMonitor(monitor);
      }
    }

    public NodeId ReloadMonitor(int id)
    {
      Trace.WriteLine("ReloadMonitor " + id);
      MonitorConfiguration monitor = null;

      // Rereads this one monitor's configuration; an unknown ID ends the reload with
      // ArgumentException before any driver is touched.
      monitor = AppSettings.ReloadMonitor(id);
      if (monitor == null)
        throw new ArgumentException("Couldn\'t find id", "id");

      
      // Removes at most the first driver with this ID; the break right after RemoveDataStore stops
      // the enumeration of Values once the collection has changed.
      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null && consumer.ID == id)
        {
          m_server.DataStore.RemoveDataStore( driver );
          consumer.Dispose();
          break;
        }
      }
      
      // LoadMonitor returns null both for an unsupported configuration and for a failed load; in
      // either case the old driver is already gone and an exception is thrown.
      IDriverDataStore newDriver = LoadMonitor(monitor);
      if( newDriver == null )
        throw new Exception("Couldn\'t load new monitor config");

      // The new driver's connection is started before its root node is returned to
      // AddMonitorMethod or AddOfflineMonitorMethod.
      newDriver.BeginConnectPhysical();
      return newDriver.RootNodeId;
    }

    /// <summary>
    /// Reload all monitors from config file
    /// </summary>
    public void ReloadAllMonitors()
    {
      Trace.WriteLine("ReloadAllMonitors");
      //Reload config file
      AppSettings.Clear();

      //Remove all drivers and config
      List<IDriverDataStore> removeDrivers = new List<IDriverDataStore>();
      // Drivers are gathered into a list first and removed in a second loop, so the datastore
      // collection is not changed while Values is being enumerated.
      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null)
        {
          removeDrivers.Add( consumer );
        }
      }
      foreach (IDriverDataStore driver in removeDrivers)
      {
        m_server.DataStore.RemoveDataStore( driver );
        driver.Dispose();
      }
      removeDrivers.Clear();
      removeDrivers = null;

      //Do a garbage collect
      GC.Collect();
      // Two collect-and-finalize rounds let finalizers of the disposed drivers run, and objects
      // they release be collected, before LoadAllMonitors creates the new drivers.
      GC.WaitForPendingFinalizers();
      GC.Collect();
      GC.WaitForPendingFinalizers();

      //Create all drivers from config file
      LoadAllMonitors();

      //Start all drivers
      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        // Connections are started only after every configured driver is registered.
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null)
          consumer.BeginConnectPhysical();
      }
      // Clients are told that references under the Objects folder were both added and deleted,
      // since drivers were removed and recreated.
      m_server.DataStore.Events.PostModelChangeEvent( "Monitors reloaded", new NodeId( NodeIds.ObjectsFolder ), new NodeId( ObjectTypeIds.BaseObjectType ), ModelChangeStructureVerbMask.ReferenceAdded | ModelChangeStructureVerbMask.ReferenceDeleted );
    }

    /// <summary>
    /// Disable COM ports for all monitors, service will be busy if forgotten.
    /// </summary>
    public void DisableMonitors()
    {
      Trace.WriteLine("DisableMonitors");

      // Only disconnects; drivers stay registered, and EnableMonitors starts their connections
      // again.
      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null)
          consumer.DisconnectPhysicalConnection();
      }
    }

    /// <summary>
    /// Enable COM Ports for all monitors
    /// </summary>
    public void EnableMonitors()
    {
      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null)
          consumer.BeginConnectPhysical();
      }
    }

    #endregion

    #region Method Calls from OPC
    
    
    /// <summary>
    /// Method handlers return null when the OPC method has no output arguments.
    /// </summary>
    private Variant[] EnableMonitorsMethod(Variant[] args)
    {

      EnableMonitors();

      return null;
    }

    private Variant[] DisableMonitorsMethod(Variant[] args)
    {

      DisableMonitors();

      return null;
    }
    
    
    private Variant[] ReloadMonitorsMethod(Variant[] args)
    {
      // No argument or an empty array reloads everything, including the configuration file;
      // otherwise only the listed IDs are reloaded.
      if (args == null || args.Length == 0 || args[0].ArrayLength <= 0)
        ReloadAllMonitors();
      else
      {
        object data = args[0].ConvertToObject();
        // The type check is exact, so an array of any other element type is rejected with
        // BadInvalidArgument.
        if (data.GetType() != typeof(int[]))
          throw new OpcException("Argument not Int32 array", StatusCodes.BadInvalidArgument);

        foreach (int id in (int[])data)
        {
          try
          {
            // Each ID is reloaded on its own; a failure is logged and the loop goes on, so the
            // client gets no error for it.
            ReloadMonitor( id );
          }
          catch (Exception e)
          {
            OpcTcpServer.LogException("Error during reload monitor id " + id, e, EventLogEntryType.Error);
          }
        }
      }

      return null;
    }

    private Variant[] RemoveMonitorMethod(Variant[] args)
    {
      if (args == null || args.Length != 1)
        throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);

      int id;
      try
      {
        // A conversion failure is reported as BadArgumentsMissing as well, the same code as a
        // wrong argument count.
        id = args[0].ToInt32( null );
      }
      catch
      {
        throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
      }

      // The configuration is removed and saved before the driver is looked up, so an ID without a
      // running driver still loses its stored configuration.
      RemoveMonitorConfig(id);

      foreach (IDataStore driver in m_server.DataStore.Datastores.Values)
      {
        IDriverDataStore consumer = driver as IDriverDataStore;
        if (consumer != null && consumer.ID == id)
        {
          m_server.DataStore.RemoveDataStore( driver );
          consumer.Dispose();
          // The model change event is posted only when a running driver was found and removed.
          m_server.DataStore.Events.PostModelChangeEvent( "Monitor unLoaded", new NodeId( ObjectIds.ObjectsFolder ), new NodeId( ObjectTypeIds.BaseObjectType ), ModelChangeStructureVerbMask.ReferenceAdded );
          break;
        }
      }

      return null;
    }

    private Variant[] AddMonitorMethod(Variant[] args)
    {
      // The first five arguments are required; the rest follow the order declared for AddMonitor
      // in CreateNodeStructure and may be left off from the end.
      if (args == null || args.Length < 5)
        throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);

      string CommunicationType;
      int ComPort;
      int Baudrate;
      string ComProtocol;
      int MonitorAddress;
      // Optional strings that are left off stay empty strings, not null as AddMonitorConfig's own
      // defaults would give.
      string tcpUrl = "";
      string forceCCW = "";
      string usbMac = "";
      string username = "";
      string password = "";
      string comTypeOverride = "";
      string tag = "";
      string extraOptions = "";
      int responseTimeout = 1000;
      int retries = 3;

      try
      {
        CommunicationType = args[0].ToString(null);
        ComPort = args[1].ToInt32(null);
        Baudrate = args[2].ToInt32( null );
        ComProtocol = args[3].ToString(null);
        MonitorAddress = args[4].ToInt32( null );       
        if (args.Length > 5) tcpUrl = args[5].ToString(null);
        if (args.Length > 6) responseTimeout = args[6].ToInt32( null );
        if (args.Length > 7) retries = args[7].ToInt32( null );
        if (args.Length > 8) forceCCW = args[8].ToString(null);
        if (args.Length > 9) usbMac = args[9].ToString(null);
        if (args.Length > 10) username = args[10].ToString(null);
        if (args.Length > 11) password = args[11].ToString(null);
        if (args.Length > 12) comTypeOverride = args[12].ToString(null);
        if (args.Length > 13) tag = args[13].ToString(null);
        if (args.Length > 14) extraOptions = args[14].ToString(null);
        // A timeout of 0 is taken as unset, so ResponseTimeout 0 becomes 1000 ms; negative values
        // pass through unchanged.
        if(responseTimeout == 0) 
          responseTimeout = 1000;
      }
      catch
      {
        throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
      }

      // The configuration is saved here, before the driver is built, so it stays stored even if
      // the reload below fails.
      int id = AddMonitorConfig( CommunicationType, ComPort, Baudrate, ComProtocol, MonitorAddress, tcpUrl,
        responseTimeout, retries, forceCCW, usbMac, username, password, comTypeOverride, tag, extraOptions );

      NodeId rootNode = null;
      try
      {
        rootNode = ReloadMonitor( id );
      }
      catch (OpcException e)
      {
        // A rejected connection still returns the new ID with a null NodeId; any other
        // OpcException is rethrown, and other exception types are not caught at all.
        if( e.Status != StatusCodes.BadConnectionRejected )
          throw e;
      }

      return new Variant[]  { new Variant( id ), new Variant( rootNode ) };
    }

    /// <summary>
    /// Reads a monitor description in XML and returns its CCW, protocol and type; all three stay
    /// empty when no known layout matches, which AddOfflineMonitorMethod rejects.
    /// </summary>
    static private void IdentifyMseType( string mse_content, out string ccw, out string protocol, out string dravavan_type )
    {
      protocol = "";
      ccw = "";
      dravavan_type = "";
      XmlDocument doc = new XmlDocument();
      // With no resolver set, LoadXml does not fetch external resources such as referenced DTDs.
      doc.XmlResolver = null;
      doc.LoadXml( mse_content );
      
      // XPath names are case-sensitive, so the lower-case and upper-case layouts are tried in
      // turn; the response child is looked up in lower case under both.
      XmlNode dataNode = doc.SelectSingleNode("file/data");
      if( dataNode == null ) {
	dataNode = doc.SelectSingleNode("FILE/DATA");
      }

      if( dataNode != null ) {
	// With a ccw attribute on the data node, CCW and type come from attributes, and the protocol
	// is Modbus_RTU only when a response child exists, otherwise FenlaRo.
	if( dataNode.Attributes["ccw"] != null ) {
	  ccw = dataNode.Attributes["ccw"].Value;
	  dravavan_type = dataNode.Attributes["type"].Value;
	  if( doc.SelectSingleNode("file/data/response") != null ) {
            protocol = "Modbus_RTU";
          } else if( doc.SelectSingleNode("FILE/DATA/response") != null ) {
            protocol = "Modbus_RTU";
          } else {
	    protocol = "FenlaRo";
	  }
	} else {
	  dataNode = doc.SelectSingleNode("file/data/response");
	  if( dataNode == null ) {
	    dataNode = doc.SelectSingleNode("FILE/DATA/response");
	  }
	  if( dataNode != null ) {
	    // Without a ccw attribute, the values are cut from the response handle: for "abcdefghijk"
	    // CCW is "ijk" and the type is "defg". A handle shorter than eight characters makes
	    // Substring throw.
	    string handle = dataNode.Attributes["handle"]?.Value;
	    if( handle != null ) {
	      ccw = handle.Substring(8);
	      dravavan_type = handle.Substring(3,4);
	      if( ccw.EndsWith("x") ) {
		// Replace changes every x, not only the last one, e.g. "1x2x" becomes "1020".
		ccw = ccw.Replace('x', '0');
	      }
	      protocol = "Modbus_RTU";
	    }
	  }
	}
      }
    }

    private Variant[] AddOfflineMonitorMethod(Variant[] args)
    {
      if (args == null || args.Length < 1)
        throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);

      // The single argument is the whole MSE XML text; any further arguments are ignored.
      string mseContent = args[0].ToString( null);

      string forceCCW;
      string protocol;
      string dravavan_type;
      IdentifyMseType( mseContent, out forceCCW, out protocol, out dravavan_type );
      if( string.IsNullOrEmpty(protocol) ) {
	throw new OpcException("Couldn't identify mse protocol and type",StatusCodes.BadInvalidArgument );
      }

      int addressMonitor = 1;
      // The monitor is stored as a Simulation on port 0 at address 1, with a 2000 ms timeout and
      // the CCW from the file forced.
      int id = AddMonitorConfig( "Simulation", 0, 38400, protocol, addressMonitor, "",
        2000, 3, forceCCW, null, null, null, null, null, null );

      //make sure opc node are created before setup start to init monitor.
      NodeId rootnode = ReloadMonitor( id );
      // The value read here is discarded.
      m_server.DataStore.ReadNodeAttribute<bool>(m_server.DataStore.TranslatePath(rootnode, "Info/IsResponding"), AttributeIds.Value);

      // Protocol-specific preparation runs before the import: a factory login for Modbus_RTU and a
      // Setup call for FenlaRo.
      if( (protocol=="Modbus_RTU") ) {
	NodeId login = m_server.DataStore.TranslatePath( rootnode, "LoginFactory" );
	m_server.DataStore.Call( null, login, new Variant(true), new Variant("FACTORY_PASSWORD") );
      } else if( (protocol=="FenlaRo") ) {
	NodeId setup = m_server.DataStore.TranslatePath( rootnode, "Setup" );
	m_server.DataStore.Call( null, setup, new Variant(26), new Variant( new int[]{1,0,0,0,0,0,0,0} ));
      }

      NodeId importNode = m_server.DataStore.TranslatePath( rootnode, "ImportMSE" );
      // ImportMSE answers with two parallel arrays, item names and their results, which are read
      // by position below.
      Variant[] out_args = m_server.DataStore.Call( null, importNode, new Variant( mseContent ));
      string[] status_names = (string[]) out_args[0];
      string[] status_results = (string[]) out_args[1];
      string status="";
      // Only results other than "ok" are collected; e.g. names {a, b} with results {ok, bad} give
      // a newline followed by "b: bad".
      for( int i=0; i<status_names.Length; ++i ) {
	if( status_results[i] != "ok" ) {
	  status += "\n" + status_names[i] + ": " + status_results[i];
	}
      }
      // A length above 1 means at least one entry was appended, since each starts with a newline;
      // import problems are only traced, never thrown.
      if( status.Length > 1 ) {
	Trace.TraceWarning( "There were issue during Mse import: " + status );
      }

      // Runs only for FenlaRo when the monitor reports the type string "DRAVAVAN65535" after the
      // import.
      if( protocol == "FenlaRo"
	&& m_server.DataStore.ReadNodeAttribute<string>(m_server.DataStore.TranslatePath( rootnode, "Info/MonitorType"),AttributeIds.Value) == "DRAVAVAN" + 65535 ) {
        //work around to fix invalid monitor type.
        ushort dravavanType =  Convert.ToUInt16( dravavan_type, 16 );
        // The type string from IdentifyMseType is read as hexadecimal, e.g. "00FF" gives 255, and
        // written to dravavan_type, or to dravavan_type_name when the first path does not resolve.
        NodeId dravavanTypeNode = m_server.DataStore.TranslatePath( rootnode, "Flash/factory_sector/dravavan_type" );
        if( dravavanTypeNode == null ) dravavanTypeNode = m_server.DataStore.TranslatePath( rootnode, "Flash/factory_sector/dravavan_type_name" );
        m_server.DataStore.WriteNodeAttribute( dravavanTypeNode, AttributeIds.Value, dravavanType );
      }

      return new Variant[]  { new Variant( id ), new Variant( rootnode ) };
    }

    private DataValue getServerName(Dictionary<string, object> user_args)
    {
      return new DataValue(new Variant(AppSettings.Default.ServerName));
    }

    private void setServerName(Variant serverName, Dictionary<string, object> user_args)
    {
      // The new name is saved at once.
      AppSettings.Default.ServerName = serverName.ToString(null);
      AppSettings.Default.Save();
    }
    #endregion

    #region INodeStructureCreateable Members

    public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
    {
      //Create server name property
      m_createdNodes.Add( NodeStructureCreator.CreateVariableNode( datastore, new NodeId(ObjectIds.VendorServerInfo), "ServerName", DataTypeIds.String, new VariableNodeExecuteable(new GetHandler(getServerName), new SetHandler(setServerName)), null, false, VariableTypeIds.PropertyType, -1, null ) );

      // The ServerName property goes under VendorServerInfo, while MonitorControl goes under
      // parentNode; each returned NodeId is recorded in m_createdNodes for DeleteNodeStructurer.
      NodeId MonitorControlNode = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "MonitorControl", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
      m_createdNodes.Add( MonitorControlNode );
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "EnableMonitors", null, null, new MethodNodeExecuteable( new MethodHandler( EnableMonitorsMethod ) ), null ) );
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "DisableMonitors", null, null, new MethodNodeExecuteable( new MethodHandler( DisableMonitorsMethod ) ), null ) );
      // ReloadMonitors declares an Int32 argument with an extra true flag; ReloadMonitorsMethod
      // accepts no argument, an empty one or an int array in it.
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "ReloadMonitors", new Argument[] { new Argument("id", DataTypeIds.Int32, true) }, null, new MethodNodeExecuteable( new MethodHandler( ReloadMonitorsMethod ) ), null ) );
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "RemoveMonitor", new Argument[] { new Argument("id", DataTypeIds.Int32) }, null, new MethodNodeExecuteable( new MethodHandler( RemoveMonitorMethod ) ), null ) );
      // This order sets the argument indices that AddMonitorMethod reads, so the two must be
      // changed together.
      Argument [] args = new Argument[15] { 
        new Argument("CommunicationType", DataTypeIds.String), 
        new Argument("ComPort", DataTypeIds.Int32), 
        new Argument("Baudrate", DataTypeIds.Int32), 
        new Argument("Protocol", DataTypeIds.String),
        new Argument("MonitorAddress", DataTypeIds.Int32),
        new Argument("TcpUrl", DataTypeIds.String),
        new Argument("ResponseTimeout", DataTypeIds.Int32), 
        new Argument("Retries", DataTypeIds.Int32), 
        new Argument("ForceCCW", DataTypeIds.String), 
        new Argument("UsbMac", DataTypeIds.String), 
        new Argument("Username", DataTypeIds.String), 
        new Argument("Password", DataTypeIds.String), 
        new Argument("CommunicationTypeOverride", DataTypeIds.String), 
        new Argument("Tag", DataTypeIds.String),
        new Argument("ExtraOptions", DataTypeIds.String)
      };
      // AddMonitor and AddOfflineMonitor both return the new ID and the monitor's root NodeId.
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "AddMonitor", args, new Argument[] { new Argument("id", DataTypeIds.Int32), new Argument("NodeId", DataTypeIds.NodeId) }, new MethodNodeExecuteable( new MethodHandler( AddMonitorMethod ) ), null ) );
      m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode( datastore, MonitorControlNode, "AddOfflineMonitor", new Argument[] { new Argument("msecontent", DataTypeIds.String) }, new Argument[] { new Argument("id", DataTypeIds.Int32), new Argument("NodeId", DataTypeIds.NodeId) }, new MethodNodeExecuteable( new MethodHandler( AddOfflineMonitorMethod ) ), null ) );
    }

    public void DeleteNodeStructurer(IDataStore datastore)
    {
      // Only nodes in the given datastore's namespace are deleted and dropped from the list; nodes
      // from other namespaces stay recorded.
      datastore.DeleteNodes( m_createdNodes.FindAll( delegate( NodeId elements ) { return( elements.Namespace == datastore.Namespace );} ), true );
      m_createdNodes.RemoveAll( delegate( NodeId elements ) { return( elements.Namespace == datastore.Namespace );} );

    }

    #endregion


  }
}
