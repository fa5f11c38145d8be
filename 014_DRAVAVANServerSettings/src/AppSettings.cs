/*
 * Holds the server's settings and its list of monitor configurations, and saves and loads them as
 * XML through XmlSerializer. Load reads a file and stores the result in the static m_file. Default
 * returns that cached instance, loading it from the common application data folder the first time,
 * and Clear drops it so the next Default reloads. The static path properties build locations under
 * the common application data folder and create missing directories as a side effect.
 * ReloadMonitor re-reads the file and copies one monitor's values into the cached instance.
 * MonitorConfiguration turns its string fields into enum values and an options dictionary, falling
 * back to Unspecified or empty results on bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace DRAVAVAN.ServerSettings
{
    [Serializable]
	public class AppSettings
	{
        public int ServerPort { get; set; }

		public MonitorConfiguration[] Monitors { get; set; }

        public string ServerName { get; set; }

        public string ServerGuid { get; set; }

		public bool NativeFtdiList { get; set; }
					
		public static string FileName
		{
			get
			{
				return "AppSettings.xml";
			}
		}

		/// <summary>
		/// We need to store the path out of the XML
		/// </summary>
		[System.NonSerialized]
		private string m_path;
		/// <summary>
		/// Marked XmlIgnore so the location is never written into the XML itself. Load sets it, and
		/// the parameterless Save writes back to it, so Save() has no target on an instance that
		/// was neither loaded nor given a path.
		/// </summary>
		[XmlIgnore]
		public string FilePath
		{
			get
			{
				return m_path; 
			}
			set
			{
				m_path = value;
			}
		}

		/// <summary>
		/// With auto_assign_id the monitor gets the smallest positive ID not already used: existing
		/// IDs {1, 2, 4} give 3, and an empty list gives 1. Without it, mon.ID is kept as is, even
		/// if another monitor already has it. The array is rebuilt rather than resized, and the
		/// monitor's final ID is returned.
		/// </summary>
		public int AddMonitor(MonitorConfiguration mon, bool auto_assign_id = true)
		{
			if (this.Monitors == null)
			{
				this.Monitors = new MonitorConfiguration[0];
			}
			if (auto_assign_id)
			{
				HashSet<int> id = new HashSet<int>();
				foreach (var m in this.Monitors)
				{
					id.Add(m.ID);
				}
				int freeId = 1;
				while (id.Contains(freeId))
				{
					freeId++;
				}
				mon.ID = freeId;
			}
			List<MonitorConfiguration> mons = new List<MonitorConfiguration>(this.Monitors);
			mons.Add(mon);
			this.Monitors = mons.ToArray();
			return mon.ID;
		}

		/// <summary>
		/// List.Remove uses Equals, and MonitorConfiguration does not override it, so only the same
		/// object instance is removed, at most once. Passing an equal-looking copy, for example one
		/// made by Clone, removes nothing.
		/// </summary>
		public void RemoveMonitor(MonitorConfiguration mon)
		{
			List<MonitorConfiguration> mons = new List<MonitorConfiguration>(this.Monitors);
			mons.Remove(mon);
			this.Monitors = mons.ToArray();
		}

		/// <summary>
		/// Linear scan that returns the first monitor with a matching ID, or null. If IDs were
		/// duplicated through AddMonitor(mon, false), later matches can never be found here.
		/// </summary>
		public MonitorConfiguration GetById(int Id)
		{
			foreach (MonitorConfiguration m in this.Monitors)
			{
				if (m.ID == Id)
				{
					return m;
				}
			}
			return null;
		}

		public void Save()
		{
			Save(FilePath);
		}
		public void Save(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(AppSettings));

			// FileMode.Create truncates an existing file, so the whole file is replaced by the
			// current state.
			using (FileStream fsO = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				serializer.Serialize(fsO, this);
			}
        }

		public static string CurrentFolderFilePath
		{
			get
			{
				// Resolves next to the assembly that defines AppSettings, not the process working
				// directory.
				return Path.Combine(Path.GetDirectoryName(typeof(AppSettings).Assembly.Location), FileName);
			}
		}
		public static string CommonAppDataFilePath
		{
			get
			{
				return Path.Combine(DRAVAVANAppDataOpcServerPath, FileName);
			}
		}

		public static string CurrentFolderSqliteDbPath
		{
			get
			{
				return Path.Combine(Path.GetDirectoryName(typeof(AppSettings).Assembly.Location), "DataStore.sqlite");
			}
		}
        
		public static string CommonAppDataSqliteDbPath
		{
			get
			{
				return Path.Combine(DRAVAVANAppDataOpcServerPath, "DataStore.sqlite");
			}
		}
		public static string CommonAppDataLogsFilePath
		{
			get
			{
				return Path.Combine(DRAVAVANAppDataLogsPath, "PCHOPCServer.log");
			}
		}

	    public static string DRAVAVANAppDataPath
		{
			get
			{
				// Each access checks for the folder and creates it if missing, so reading this
				// property can have a disk side effect. The two sub-folder properties below rely
				// on this.
				string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DRAVAVAN Engineering");
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string DRAVAVANAppDataOpcServerPath
		{
			get
			{
				string dir = DRAVAVANAppDataPath;
				dir = Path.Combine(dir, "OpcServer");
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string DRAVAVANAppDataLogsPath
		{
			get
			{
				string dir = DRAVAVANAppDataPath;
				dir = Path.Combine(dir, "Logs");
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}

		/// <summary>
		/// Opened once on first use and then kept open for the life of the process. Each line is
		/// flushed at once so entries reach disk even if the process ends abruptly. Every
		/// exception, including failure to open the file, is swallowed so logging can never throw
		/// into a caller.
		/// </summary>
		static System.IO.StreamWriter m_fallback_log_file = null;
		public static void LogToFallback(string msg)
		{
			try
			{
				if (m_fallback_log_file == null)
				{
					m_fallback_log_file = File.AppendText(CommonAppDataLogsFilePath);
				}
				m_fallback_log_file.WriteLine(DateTime.Now.ToString() + ": " + msg);
				m_fallback_log_file.Flush();
			}
			catch (Exception) { }
		}

		public static AppSettings Load()
		{
			return Load(CommonAppDataFilePath);
		}

		public static AppSettings Load(string path)
		{
			// A missing file raises a plain Exception rather than returning null, and Default
			// passes it on to its caller.
			if (!File.Exists(path))
			{
				throw new Exception("No AppSettings found");
			}
			XmlSerializer serializer = new XmlSerializer(typeof(AppSettings));

			using (FileStream fsO = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				// Every Load, including one given an explicit path, replaces the cached instance
				// that Default returns.
				m_file = (AppSettings)serializer.Deserialize(fsO);
				m_file.FilePath = path;

				return m_file;
			}
		}

		static AppSettings m_file = null;
		public static void Clear()
		{
			m_file = null;
		}
		/// <summary>
		/// Loads lazily from CommonAppDataFilePath on first access and after Clear; a failed load
		/// leaves the cache null so the next access tries again.
		/// </summary>
		public static AppSettings Default
		{
			get
			{
				if (m_file == null)
				{
					m_file = Load();
				}
				return m_file;
			}
		}

		public static MonitorConfiguration ReloadMonitor(int id)
		{
			// Load overwrites m_file, so the cached instance is saved first and restored
			// afterwards. This keeps existing references to cached monitors valid. If nothing was
			// cached, the freshly loaded instance becomes the cache.
			AppSettings cached = m_file;
			AppSettings loaded = AppSettings.Load();
			m_file = cached;
			MonitorConfiguration cachedMonitor = null;
			MonitorConfiguration file_mo = null;

			if (m_file == null)
			{
				m_file = loaded;
			}

			foreach (MonitorConfiguration _mon in loaded.Monitors)
			{
				if (_mon.ID == id)
				{
					file_mo = _mon;
					break;
				}
			}

			foreach (MonitorConfiguration _mon in m_file.Monitors)
			{
				if (_mon.ID == id)
				{
					cachedMonitor = _mon;
					break;
				}
			}

			// Values are copied field by field into the cached object rather than replacing it, so
			// holders of that reference see the new settings. ID is not copied. When the cache was
			// empty before the call, both lookups find the same object and this copies it onto
			// itself.
			if (file_mo != null && cachedMonitor != null)
			{
				cachedMonitor.ComBaudrate = file_mo.ComBaudrate;
				cachedMonitor.ComPort = file_mo.ComPort;
				cachedMonitor.ComProtocol = file_mo.ComProtocol;
				cachedMonitor.ComType = file_mo.ComType;

				cachedMonitor.MonitorAddress = file_mo.MonitorAddress;

				cachedMonitor.ResponseTimeoutInMilliseconds = file_mo.ResponseTimeoutInMilliseconds;
				cachedMonitor.Retries = file_mo.Retries;

				cachedMonitor.TcpUrl = file_mo.TcpUrl;

				cachedMonitor.ForceCCW = file_mo.ForceCCW;

				cachedMonitor.ComTypeOverride = file_mo.ComTypeOverride;

				cachedMonitor.ExtraOptions = file_mo.ExtraOptions;

				cachedMonitor.Password = file_mo.Password;
				cachedMonitor.Tag = file_mo.Tag;

				cachedMonitor.UsbMac = file_mo.UsbMac;

				cachedMonitor.Username = file_mo.Username;
			}
			else if (cachedMonitor == null && file_mo != null)
			{
				m_file.AddMonitor(file_mo, false);
				cachedMonitor = file_mo;
			}

			return cachedMonitor;
		}
	}

	/// <summary>
	/// Settings for one monitor: how to reach it (COM port, TCP address or USB identity), timeouts
	/// and retries, and free-form options.
	/// </summary>
	[Serializable]
	public class MonitorConfiguration : ICloneable
	{
        /// <summary>
        /// The monitor ID, given by the server persistent database
        /// </summary>
		public int ID { get; set; }

        /// <summary>
        /// The monitor's address to communicate to
        /// </summary>
		public int MonitorAddress { get; set; }
        

        /// <summary>
        /// The monitor COM port number
        /// </summary>
		public int ComPort { get; set; }

        /// <summary>
        /// The monitor COM port's Baudrate
        /// </summary>
		public int ComBaudrate { get; set; }

        /// <summary>
        /// The monitor's communication Protocol, can force the server to look in a certain place for the monitor
        /// </summary>
        public string ComProtocol { get; set; }

		/// <summary>
		/// The monitor's communication type, can be FTDI, TCP, etc.
		/// </summary>
		public string ComType { get; set; }

        /// <summary>
        /// The monitor's IP string
        /// </summary>
		public string TcpUrl { get; set; }

        /// <summary>
        /// Time in milliseconds app will wait for response
        /// </summary>
		public int ResponseTimeoutInMilliseconds { get; set; }

        /// <summary>
        /// Number of communication retries upon failure
        /// </summary>
		public int Retries { get; set; }

		/// <summary>
		/// The Clockwise configuration bits for this monitor
		/// </summary>
		public string ForceCCW { get; set; }
		/// <summary>
		/// Prefixes the text with "0x" and parses it as base-16 unsigned: "1F" gives 31 and is
		/// valid, while "0" is zero and invalid. Text such as "G1", or more than eight hex digits,
		/// throws inside the conversion and counts as invalid. Blank or null text is invalid.
		/// </summary>
		public static bool CCWisValid(string ccw)
		{
			if (string.IsNullOrWhiteSpace(ccw))
			{
				return false;
			}

			try
			{
				return Convert.ToUInt32("0x" + ccw, 16) != 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool isForceCCWValid()
		{
			return CCWisValid(ForceCCW);
		}
		
		public string UsbMac { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }

		/// <summary>
		/// Overrides COM Type, if "None" or blank, uses regular ComType
		/// </summary>
		public string ComTypeOverride { get; set; }

		public string ExtraOptions { get; set; }

		public string Tag { get; set; }

        /// <summary>
        /// Case-insensitive Enum.Parse, so "tcp" and "TCP" match the same member. Blank or unknown
        /// names fall back to Unspecified. Enum.Parse also accepts a numeric string, returning that
        /// value even if no member has it.
        /// </summary>
        public CommunicationProtocols getProtocol()
        {
            try
            {
				if (string.IsNullOrWhiteSpace(this.ComProtocol))
				{
					return CommunicationProtocols.Unspecified;
				}
                return (CommunicationProtocols)Enum.Parse(typeof(CommunicationProtocols), this.ComProtocol, true);
            }
            catch (Exception)
            {
                return CommunicationProtocols.Unspecified;
            }
        }

		/// <summary>
		/// The override wins whenever it parses to anything other than Unspecified. A blank,
		/// unknown or Unspecified override falls through to ComType, which is parsed the same way.
		/// </summary>
		public CommunicationTypes getCommunication()
        {
			try
            {
				var ovrd = this.getCommunicationOverride();
				if (ovrd != CommunicationTypes.Unspecified)
				{
					return ovrd;
				}
				if (string.IsNullOrWhiteSpace(this.ComType))
				{
					return CommunicationTypes.Unspecified;
				}
                return (CommunicationTypes)Enum.Parse(typeof(CommunicationTypes), this.ComType, true);
            }
            catch (Exception)
            {
                return CommunicationTypes.Unspecified;
            }
        }
		public CommunicationTypes getCommunicationOverride()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(this.ComTypeOverride))
				{
					return CommunicationTypes.Unspecified;
				}
				return (CommunicationTypes)Enum.Parse(typeof(CommunicationTypes), this.ComTypeOverride, true);
			}
			catch (Exception)
			{
				return CommunicationTypes.Unspecified;
			}
		}

		/// <summary>
		/// Parses the Expected Device data into a nice, searchable dictionary
		/// </summary>
		public Dictionary<string, string> getExtraOptions()
		{
			// Splits on ';' and then '=', lower-casing and trimming keys and trimming values. "
			// Baud=9600; MODE = fast ;flag" gives {"baud": "9600", "mode": "fast", "flag": ""}.
			// Text after a second '=' is dropped ("a=b=c" gives "b"), and empty entries are
			// skipped. A key repeated in any letter case makes Dictionary.Add throw
			// ArgumentException, which is not caught.
			Dictionary<string, string> expected = new Dictionary<string, string>();

			if (string.IsNullOrWhiteSpace(ExtraOptions))
			{
				return expected;
			}

			string[] opts = ExtraOptions.Split(';');
			if (opts == null || opts.Length == 0)
			{
				return expected;
			}

			foreach (string kvp in opts)
			{
				string[] parsed = kvp.Trim().Split('=');

				if (parsed == null || parsed.Length == 0 || string.IsNullOrWhiteSpace(parsed[0]))
				{
					continue;
				}

				expected.Add(parsed[0].Trim().ToLower(), parsed.Length > 1 ? parsed[1].Trim() : "");
			}

			return expected;
		}

		/// <summary>
		/// Member-wise copy of every property including ID. The strings are shared, which is
		/// harmless because strings are immutable, and the copy is a distinct object for
		/// RemoveMonitor's purposes.
		/// </summary>
		public object Clone()
		{
			return new MonitorConfiguration
			{
				ID = ID,
				MonitorAddress = MonitorAddress,
				ComPort = ComPort,
				ComBaudrate = ComBaudrate,
				ComProtocol = ComProtocol,
				ComType = ComType,
				TcpUrl = TcpUrl,
				ResponseTimeoutInMilliseconds = ResponseTimeoutInMilliseconds,
				Retries = Retries,
				ForceCCW = ForceCCW,
				UsbMac = UsbMac,
				Username = Username,
				Password = Password,
				ComTypeOverride = ComTypeOverride,
				ExtraOptions = ExtraOptions,
				Tag = Tag
			};
		}
	}
					
}
