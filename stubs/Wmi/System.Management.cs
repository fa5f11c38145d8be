// Stand-in for System.Management (WMI), whose ManagementObjectSearcher.Get throws
// NotImplementedException under Mono. It answers "SELECT * FROM Win32_PnPEntity WHERE DeviceID
// LIKE '...' [OR DeviceID LIKE '...']" from the device list the SetupAPI stand-in keeps
// (setupapi-devices.txt beside the program). Mono loads it in place of its own when MONO_PATH
// names this assembly's folder.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementObjectSearcher
    {
        private string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!Regex.IsMatch(m_query, @"^\s*SELECT\s+\*\s+FROM\s+Win32_PnPEntity\b", RegexOptions.IgnoreCase))
                throw new NotSupportedException("query not supported by the stand-in: " + m_query);
            // WQL LIKE: % is any run of characters, _ any one character, case-insensitive
            List<Regex> patterns = new List<Regex>();
            foreach (Match m in Regex.Matches(m_query, @"DeviceID\s+LIKE\s+'([^']*)'", RegexOptions.IgnoreCase))
                patterns.Add(new Regex("^" + Regex.Escape(m.Groups[1].Value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase));

            ManagementObjectCollection result = new ManagementObjectCollection();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setupapi-devices.txt")))
            {
                string[] fields = line.Split(new char[] { ' ' }, 4);
                if (fields.Length >= 3 && (patterns.Count == 0 || patterns.Exists(p => p.IsMatch(fields[2]))))
                    result.m_objects.Add(new ManagementObject());
            }
            return result;
        }
    }

    public class ManagementObjectCollection
    {
        internal List<ManagementObject> m_objects = new List<ManagementObject>();

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(m_objects.GetEnumerator());
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private IEnumerator<ManagementObject> m_inner;

            internal ManagementObjectEnumerator(IEnumerator<ManagementObject> inner)
            {
                m_inner = inner;
            }

            public ManagementBaseObject Current { get { return m_inner.Current; } }
            object IEnumerator.Current { get { return m_inner.Current; } }
            public bool MoveNext() { return m_inner.MoveNext(); }
            public void Reset() { m_inner.Reset(); }
            public void Dispose() { m_inner.Dispose(); }
        }
    }
}
