// Stand-in for WMI (System.Management) where the Windows host is missing. Not the framework's code.
// WMI objects are the rows of a text file named by the environment variable WMI_DEVICE_FILE, one row
// a line: "Class|Prop=Value|Prop=Value". Searchers answer "SELECT ... FROM Class [WHERE Prop='value']",
// InvokeMethod does to a row what the real method does to the object and saves the file, and the event
// watcher polls the file and raises Win32_DeviceChangeEvent for Win32_PnPEntity rows that come or go.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    internal static class DeviceFile
    {
        internal static readonly object Sync = new object();

        internal static string Path => Environment.GetEnvironmentVariable("WMI_DEVICE_FILE");

        internal static List<Dictionary<string, string>> Read()
        {
            lock (Sync)
            {
                var rows = new List<Dictionary<string, string>>();
                if (string.IsNullOrEmpty(Path) || !File.Exists(Path)) return rows;
                foreach (var line in File.ReadAllLines(Path).Where(l => l.Trim().Length > 0))
                {
                    var parts = line.Split('|');
                    var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["__CLASS"] = parts[0].Trim() };
                    foreach (var part in parts.Skip(1))
                    {
                        int eq = part.IndexOf('=');
                        if (eq > 0) row[part.Substring(0, eq)] = part.Substring(eq + 1);
                    }
                    rows.Add(row);
                }
                return rows;
            }
        }

        /// <summary>Writes the changed row back in place of the row with the same class and key.</summary>
        internal static void Update(Dictionary<string, string> changed, string keyProperty)
        {
            lock (Sync)
            {
                var rows = Read();
                int index = rows.FindIndex(r => r["__CLASS"] == changed["__CLASS"] && Get(r, keyProperty) == Get(changed, keyProperty));
                if (index < 0) throw new ManagementException("Not found");
                rows[index] = changed;
                // Written beside and moved in place, so that a reader never sees a half-written file.
                File.WriteAllLines(Path + ".new", rows.Select(r => string.Join("|", new[] { r["__CLASS"] }.Concat(r.Where(p => p.Key != "__CLASS").Select(p => p.Key + "=" + p.Value)))));
                File.Replace(Path + ".new", Path, null);
            }
        }

        internal static string Get(Dictionary<string, string> row, string name) => row.TryGetValue(name, out var v) ? v : null;
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementScope
    {
        /// <summary>
        /// The path is ignored. The real scope connects to the named WMI namespace, while here
        /// every query reads the device file.
        /// </summary>
        public ManagementScope(string path) { }
    }

    public class ManagementQuery
    {
        public string QueryString { get; set; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className) : base("SELECT * FROM " + className) { }
    }

    public class EventQuery : ManagementQuery { }

    public class WqlEventQuery : EventQuery
    {
        public WqlEventQuery(string query) { QueryString = query; }
        public TimeSpan WithinInterval { get; set; }
    }

    public class PropertyData
    {
        internal PropertyData(object value) { Value = value; }
        public object Value { get; }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;
        internal PropertyDataCollection(ManagementBaseObject owner) { this.owner = owner; }
        public PropertyData this[string name] => new PropertyData(owner.GetPropertyValue(name));
    }

    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, string> Row;
        private readonly Dictionary<string, object> typed = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(Dictionary<string, string> row) { Row = row; }
        internal ManagementBaseObject(Dictionary<string, object> values) { Row = new Dictionary<string, string>(); typed = values; }

        public PropertyDataCollection Properties => new PropertyDataCollection(this);

        /// <summary>
        /// File rows give their values back as strings. Real WMI gives typed values such as uint or
        /// bool.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            if (typed.TryGetValue(propertyName, out var value)) return value;
            if (Row.TryGetValue(propertyName, out var text)) return text;
            throw new ManagementException("Not found");
        }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, string> row) : base(row) { }

        /// <summary>Does to the row what the WMI method does to the object, saves the file and returns 0 (success).</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            string key;
            // Only these three methods exist here, and for WmiSetBrightness only args[1] is read.
            // The real call runs any method the WMI class defines.
            switch (methodName)
            {
                case "WmiSetBrightness":
                    Row["CurrentBrightness"] = Convert.ToInt32(args[1]).ToString();
                    key = "InstanceName";
                    break;
                case "Disable":
                case "Enable":
                    Row["ConfigManagerErrorCode"] = methodName == "Disable" ? "22" : "0";
                    key = "DeviceID";
                    break;
                default:
                    throw new ManagementException("Invalid method " + methodName);
            }
            DeviceFile.Update(Row, key);
            return 0u;
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;
        internal ManagementObjectCollection(IEnumerable<ManagementObject> items) { this.items = items.ToList(); }
        public IEnumerator<ManagementBaseObject> GetEnumerator() => items.Cast<ManagementBaseObject>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Select = new Regex(@"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }
        /// <summary>
        /// The scope argument is dropped; only the query text is kept.
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.query = query.QueryString; }

        public ManagementObjectCollection Get()
        {
            var match = Select.Match(query);
            if (!match.Success) throw new ManagementException("Invalid query");
            var rows = DeviceFile.Read().Where(r => string.Equals(r["__CLASS"], match.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            if (match.Groups[2].Success)
                rows = rows.Where(r => DeviceFile.Get(r, match.Groups[2].Value) == match.Groups[3].Value);
            return new ManagementObjectCollection(rows.Select(r => new ManagementObject(r)));
        }

        public void Dispose() { }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent) { NewEvent = newEvent; }
        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>Polls the device file every WithinInterval: EventType 2 when a Win32_PnPEntity row appears, 3 when one goes.</summary>
    public class ManagementEventWatcher : IDisposable
    {
        private Timer timer;
        private HashSet<string> known;

        public event EventArrivedEventHandler EventArrived;
        public EventQuery Query { get; set; }

        public void Start()
        {
            known = Devices();
            // Only WithinInterval is read, and the cast throws unless Query is a WqlEventQuery.
            // Real WMI evaluates the WQL text and gives events more properties than EventType.
            var interval = ((WqlEventQuery)Query).WithinInterval;
            timer = new Timer(_ => Poll(), null, interval, interval);
        }

        public void Stop() { timer?.Dispose(); timer = null; }

        public void Dispose() => Stop();

        private static HashSet<string> Devices() => new HashSet<string>(DeviceFile.Read()
            .Where(r => string.Equals(r["__CLASS"], "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            .Select(r => DeviceFile.Get(r, "DeviceID")));

        private void Poll()
        {
            HashSet<string> now;
            try { now = Devices(); } catch (IOException) { return; }
            if (now.Except(known).Any()) Raise(2);
            if (known.Except(now).Any()) Raise(3);
            known = now;
        }

        private void Raise(ushort eventType)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["EventType"] = eventType };
            EventArrived?.Invoke(this, new EventArrivedEventArgs(new ManagementBaseObject(values)));
        }
    }
}
