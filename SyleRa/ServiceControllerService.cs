/*
 * Gives every WCF client session shared access to one serial-connected controller, whose port,
 * reader thread and client list are static. Open starts the port and its reader and registers the
 * session's callback; Close unregisters it and stops the port when the last session leaves.
 * Request sends one command at a time and waits for the reader to queue the answer naming its
 * variable. Every Read and Write operation is built from Get and Set on top of Request, so all of
 * them fail when no port is open.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace SyleRa
{
    /// <summary>
    /// Talks to the TORRARIO service controller over its serial port. The port is shared by every
    /// client session, so its state is static: a reader thread turns the bytes into lines, hands each
    /// line to the registered clients and answers the one request that waits for it.
    /// </summary>
    public class ServiceControllerService : IServiceControllerService
    {
        /// <summary>
        /// Passed to PowerStateChanged to choose between closing the port and reopening the one
        /// closed at suspend.
        /// </summary>
        public enum PowerStatus
        {
            Suspend,
            Resume
        }

        /// <summary>
        /// Bounds the wait for one answer in Request and Probe; StopPort waits twice as long for
        /// the reader thread to end.
        /// </summary>
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Range keys of the temperature histogram, coldest first; ReadTemperatureData works out each
        /// range's limits from its place in this list.
        /// </summary>
        private static readonly string[] TemperatureRangeKeys =
            { "negative_20", "negative_10", "0", "10", "20", "30", "40", "50", "60", "70", "80", "90", "100", "over_100" };

        /// <summary>
        /// Names the logger of the static code: Log names loggers after the caller's type.
        /// </summary>
        private static readonly ServiceControllerService Shared = new ServiceControllerService();
        /// <summary>
        /// Held while the port is started, stopped or swapped, and while Close decides whether
        /// other sessions still need it, so two sessions cannot open or close it at once.
        /// </summary>
        private static readonly object portLock = new object();
        /// <summary>
        /// Lets only one request be in flight, so the queued answers and the event belong to the
        /// request that is waiting.
        /// </summary>
        private static readonly object requestLock = new object();
        /// <summary>
        /// WCF callback channels keyed by session id; a session that opens twice keeps only its
        /// latest callback. It has its own lock because the reader thread's Notify also reads and
        /// edits it.
        /// </summary>
        private static readonly Dictionary<string, IServiceControllerCallback> clients = new Dictionary<string, IServiceControllerCallback>();
        /// <summary>
        /// Filled by the reader thread with get and set answers and drained by Request, which
        /// clears it before sending so an earlier answer is not taken for the new one.
        /// </summary>
        private static readonly ConcurrentQueue<string> responses = new ConcurrentQueue<string>();
        /// <summary>
        /// Signalled after each queued answer; as an auto-reset event one wait consumes one signal,
        /// and a left-over signal only makes Request drain an empty queue and wait again.
        /// </summary>
        private static readonly AutoResetEvent responseArrived = new AutoResetEvent(false);

        /// <summary>
        /// Null while no port is open; Request and SendRAWCommand copy it to a local first because
        /// StopPort may set it to null meanwhile.
        /// </summary>
        private static STM32Port port;
        private static Thread reader;
        /// <summary>
        /// Cleared by StopPort and polled by the reader thread; volatile so the reader sees the
        /// change without taking a lock.
        /// </summary>
        private static volatile bool reading;
        /// <summary>
        /// Name of the port closed at suspend, or null; kept so that resume reopens the same port.
        /// </summary>
        private static string suspendedPortName;
        /// <summary>
        /// Kept only here, starting at 100 and held within 0 to 100 by StepBrightness.
        /// </summary>
        private static byte brightness = 100;

        #region Port handling

        public string[] GetPorts()
        {
            return STM32Port.GetPorts();
        }

        /// <summary>
        /// Returns the open port's name while the controller on it still answers; otherwise probes
        /// the other ports and returns the first that answers the version query, or an empty string
        /// when none does.
        /// </summary>
        public string GetComPortOfServiceController()
        {
            lock (portLock)
            {
                if (port != null && IsAlive())
                    return port.PortName;

                foreach (var name in STM32Port.GetPorts())
                {
                    // The shared port's bytes go to its reader thread, so only the other ports are
                    // probed by reading them directly.
                    if (port?.PortName != name && Probe(name))
                        return name;
                }
            }

            Log.Info(this, "No TORRARIO service controller found");
            return string.Empty;
        }

        public string GetServiceVersion()
        {
            // The version of the assembly running the service, not of the controller firmware.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public bool IsAlive()
        {
            // Alive means a SYS_Version request got its answer within ResponseTimeout; with no
            // port open this is false at once.
            return Get("SYS_Version", out _);
        }

        public bool Open(string portName)
        {
            try
            {
                lock (portLock)
                {
                    // Only one port is held at a time: asking for another name closes the current
                    // one first, even while other sessions are registered.
                    if (port != null && port.PortName != portName)
                        StopPort();

                    // For the same name the running port and reader are reused.
                    if (port == null && !StartPort(portName))
                        return false;

                    // Without an operation context the port still opens, but no callback is
                    // registered.
                    var context = OperationContext.Current;
                    if (context != null)
                    {
                        lock (clients)
                            clients[context.SessionId] = context.GetCallbackChannel<IServiceControllerCallback>();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(this, $"Open({portName}): {ex}");
                // The WCF client receives the failure as a fault carrying the exception message.
                throw new FaultException<string>(ex.Message);
            }
        }

        public bool Close()
        {
            var sessionId = OperationContext.Current?.SessionId;
            lock (portLock)
            {
                lock (clients)
                {
                    // Without a session nothing is removed, so the port closes only when no
                    // clients are registered at all.
                    if (sessionId != null)
                        clients.Remove(sessionId);
                    // The port stays open while any other session is registered; the last one to
                    // close stops it.
                    if (clients.Count > 0)
                        return true;
                }

                StopPort();
            }

            return true;
        }

        /// <summary>
        /// Closes the port on suspend and opens it again on resume; the clients stay registered.
        /// </summary>
        public static void PowerStateChanged(object sender, PowerStatus status)
        {
            Log.Info(Shared, $"PowerStateChanged({status})");
            lock (portLock)
            {
                // Suspend with no open port, and resume with no port closed at suspend, both do
                // nothing.
                if (status == PowerStatus.Suspend && port != null)
                {
                    suspendedPortName = port.PortName;
                    StopPort();
                }
                else if (status == PowerStatus.Resume && suspendedPortName != null)
                {
                    // If reopening fails the name is still forgotten, so a later resume does not
                    // retry.
                    StartPort(suspendedPortName);
                    suspendedPortName = null;
                }
            }
        }

        private static bool StartPort(string portName)
        {
            var newPort = new STM32Port(portName);
            newPort.Create();
            newPort.Open();
            // The port and reader are recorded only once the port is open; a failed start disposes
            // the new port and leaves the static state as it was.
            if (!newPort.IsOpen)
            {
                Log.Error(Shared, $"Cannot open {portName}");
                newPort.Dispose();
                return false;
            }

            port = newPort;
            reading = true;
            // The reader is given this port rather than the static field, so it keeps reading the
            // port it was started for; being a background thread it does not keep the process
            // alive.
            reader = new Thread(() => ReadLines(newPort)) { IsBackground = true, Name = "STM32Port reader" };
            reader.Start();
            return true;
        }

        private static void StopPort()
        {
            if (port == null)
                return;

            // The reader sees the flag at its next byte or read timeout, before the port goes away.
            reading = false;
            // Waits at most twice ResponseTimeout; the port is disposed even if the reader has not
            // ended by then.
            reader.Join(ResponseTimeout + ResponseTimeout);
            port.Dispose();
            port = null;
        }

        /// <summary>
        /// Asks a port that is not the shared one for the firmware version, reading it directly.
        /// </summary>
        private bool Probe(string portName)
        {
            using (var probe = new STM32Port(portName))
            {
                try
                {
                    probe.Create();
                    probe.Open();
                    if (!probe.IsOpen)
                        return false;

                    probe.Write("Get SYS_Version\n");
                    var line = new StringBuilder();
                    var deadline = DateTime.UtcNow + ResponseTimeout;
                    // Reads until a line starting with the version reply arrives or the time runs
                    // out; any other line is discarded.
                    while (DateTime.UtcNow < deadline)
                    {
                        int b = probe.ReadByte();
                        if (b != '\n')
                        {
                            line.Append((char)b);
                            continue;
                        }

                        if (line.ToString().StartsWith("R_Get SYS_Version="))
                            return true;
                        line.Clear();
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(this, $"Probe {portName}: {ex.Message}");
                }

                return false;
            }
        }

        private static void ReadLines(STM32Port source)
        {
            var line = new StringBuilder();
            // The flag is checked between bytes; a read timeout just loops back to it, which is
            // how StopPort ends this thread.
            while (reading)
            {
                int b;
                try
                {
                    b = source.ReadByte();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other read error ends the thread for good; the port stays recorded as
                    // open until StopPort runs or Open replaces it.
                    Log.Error(Shared, $"Reading {source.PortName} stopped: {ex.Message}");
                    return;
                }

                if (b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }

                // A carriage return before the newline is dropped, so CRLF and LF endings give the
                // same text.
                var text = line.ToString().TrimEnd('\r');
                line.Clear();
                try
                {
                    // A failure while handling one line is logged and reading goes on with the
                    // next line.
                    Dispatch(text);
                }
                catch (Exception ex)
                {
                    Log.Error(Shared, $"Handling '{text}': {ex}");
                }
            }
        }

        /// <summary>
        /// Every line goes to the clients as raw data; answers go to the waiting request, key, I2C and
        /// fibre optic events are parsed.
        /// </summary>
        private static void Dispatch(string line)
        {
            Log.Debug(Shared, $"Read: {line}");
            // Raw lines reach clients before parsing, so clients also see answers and lines no
            // parser case matches.
            Notify(c => c.OnRAWDataReceived(line));

            var parser = new Parser(line);
            if (parser.IsGetResponse() || parser.IsSetResponse())
            {
                // The line is queued before the event is set, so a Request woken by it finds the
                // line.
                responses.Enqueue(line);
                responseArrived.Set();
            }
            else if (parser.IsButtonPress() && parser.GetButton(out var button, out var pressed))
            {
                Notify(c => c.OnButtonPressChanged(button, pressed));
                // Only presses, not releases, of the brightness keys change the brightness, by 10
                // per press.
                if (pressed && (button == SCButton.BrightnessUp || button == SCButton.BrightnessDown))
                    StepBrightness(button == SCButton.BrightnessUp ? 10 : -10);
            }
            else if (parser.IsI2CWatchdogWarning() && parser.GetI2CWatchDogWarning(out var level))
            {
                Notify(c => c.OnI2CWatchDogWarning(level));
            }
            else if (parser.IsFibreOpticEvent() && parser.GetFiberOpticStatus(out var status))
            {
                // Fibre optic events are only logged, not passed to clients.
                Log.Info(Shared, $"Fiber optic status: {status}");
            }
        }

        /// <summary>
        /// A client whose callback throws is dropped.
        /// </summary>
        private static void Notify(Action<IServiceControllerCallback> call)
        {
            // Callbacks run on a snapshot taken under the lock, so a slow client does not hold the
            // lock and the removals below do not disturb the loop.
            KeyValuePair<string, IServiceControllerCallback>[] current;
            lock (clients)
                current = clients.ToArray();

            foreach (var client in current)
            {
                try
                {
                    call(client.Value);
                }
                catch (Exception ex)
                {
                    // A failing callback removes that session; it has to call Open again to get
                    // events.
                    Log.Warn(Shared, $"Dropping client: {ex.Message}");
                    lock (clients)
                        clients.Remove(client.Key);
                }
            }
        }

        private static void StepBrightness(int step)
        {
            // Clamped to 0 to 100: at 95 a step of +10 gives 100, at 5 a step of -10 gives 0.
            brightness = (byte)Math.Max(0, Math.Min(100, brightness + step));
            try
            {
                // A failing SetBrightness is only logged; the stored value keeps the new level.
                Brightness.SetBrightness(brightness);
            }
            catch (Exception ex)
            {
                Log.Error(Shared, $"SetBrightness({brightness}): {ex.Message}");
            }
        }

        #endregion

        #region Requests

        /// <summary>
        /// Sends one request and waits about a second for the answer that names the variable.
        /// </summary>
        private static bool Request(string command, string name, out string value)
        {
            value = null;
            lock (requestLock)
            {
                // With no port the request fails at once without sending or waiting.
                var current = port;
                if (current == null)
                    return false;

                // Leftover answers from an earlier request or from SendRAWCommand are dropped
                // before the new command goes out.
                responses.Clear();
                try
                {
                    current.Write(command + "\n");
                }
                catch (Exception ex)
                {
                    Log.Error(Shared, $"Write '{command}': {ex.Message}");
                    return false;
                }

                var deadline = DateTime.UtcNow + ResponseTimeout;
                while (true)
                {
                    while (responses.TryDequeue(out var line))
                    {
                        // Answers naming other variables are discarded; only the one naming this
                        // variable ends the wait.
                        if (new Parser(line).GetResponse(out var answered, out var answer) && answered == name)
                        {
                            value = answer;
                            return true;
                        }
                    }

                    // The remaining time shrinks with each wakeup, so the whole wait stays about
                    // one ResponseTimeout however many unrelated answers arrive.
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !responseArrived.WaitOne(left))
                    {
                        Log.Warn(Shared, $"No answer to '{command}'");
                        return false;
                    }
                }
            }
        }

        private static bool Get(string name, out string value) => Request("Get " + name, name, out value);

        /// <summary>
        /// Set's answer value is ignored; its arrival alone counts as success.
        /// </summary>
        private static bool Set(string name, string value) => Request($"Set {name}={value}", name, out _);

        private static bool GetInt(string name, out int value)
        {
            // Stays 0 when the read or the parse fails.
            value = 0;
            return Get(name, out var text) && Parser.ConsoleIntToInt(text, out value);
        }

        /// <summary>
        /// CPU selects the Device_ variables; every other EEPROM value selects the Display_ ones.
        /// </summary>
        private static string Prefix(EEPROM eeprom) => eeprom == EEPROM.CPU ? "Device_" : "Display_";

        /// <summary>
        /// The field names are also the controller variable suffixes, so renaming a ProductionData
        /// field changes the variable read and written for it.
        /// </summary>
        private static readonly string[] ProductionFields =
            { nameof(ProductionData.SerialNumber), nameof(ProductionData.PartNumber), nameof(ProductionData.ProductionNumber), nameof(ProductionData.Typecode), nameof(ProductionData.ProductionDate) };

        #endregion

        #region Operations

        public bool ReadFirmwareVersion(out FirmwareVersion firmwareVersion)
        {
            firmwareVersion = new FirmwareVersion();
            // The reads stop at the first failure, leaving the later fields of firmwareVersion
            // unset.
            return Get("SYS_Version", out firmwareVersion.Version)
                && Get("SYS_Revision", out firmwareVersion.Revision)
                && Get("SYS_RevisionDate", out firmwareVersion.RevisionDate)
                && Get("SYS_BuildDate", out firmwareVersion.BuildDate);
        }

        public bool RestartController()
        {
            return Set("SYS_Restart", "1");
        }

        public bool EnterBootloader()
        {
            return Set("SYS_Bootloader", "1");
        }

        public bool ReadProductionData(EEPROM eeprom, out ProductionData productionData)
        {
            productionData = new ProductionData();
            foreach (var field in ProductionFields)
            {
                // Values arrive hex encoded and are decoded before being stored; on a failed read
                // false is returned with the fields read so far already set.
                if (!Get(Prefix(eeprom) + field, out var hex))
                    return false;
                typeof(ProductionData).GetField(field).SetValue(productionData, Parser.HexStringToString(hex));
            }

            return true;
        }

        public bool WriteProductionData(EEPROM eeprom, ProductionData data)
        {
            // All stops at the first failed Set, and fields written before it stay written on the
            // controller; a null field is written as an empty string.
            return ProductionFields.All(field =>
                Set(Prefix(eeprom) + field, Parser.StringToHexString((string)typeof(ProductionData).GetField(field).GetValue(data) ?? string.Empty, 16)));
        }

        public bool ReadFeatureMask(out int features)
        {
            return GetInt("SYS_FeatureMask", out features);
        }

        public bool WriteFeatureMask(int mask)
        {
            // Written as hex with at least four digits: 42 gives 0x002A, while 0x12345 keeps all
            // five digits.
            return Set("SYS_FeatureMask", "0x" + mask.ToString("X4"));
        }

        public bool ReadKeypadSensitivity(out int sensitivity)
        {
            return GetInt("KEY_Sensitivity", out sensitivity);
        }

        public bool WriteKeypadSensitivity(int val)
        {
            return Set("KEY_Sensitivity", val.ToString());
        }

        /// <summary>
        /// Each field of DiagnosticData is read from the controller variable of the same name; the data
        /// is null when one of them cannot be read.
        /// </summary>
        public bool ReadDiagnosticData(out DiagnosticData data)
        {
            var read = new DiagnosticData();
            data = null;
            // Each public field's name is also the controller variable read for it.
            foreach (var field in typeof(DiagnosticData).GetFields())
            {
                if (!Get(field.Name, out var text))
                    return false;

                // Doubles parse with the invariant culture, so a point is the decimal separator
                // whatever the system culture; any other field type, or text that does not parse,
                // fails the whole read.
                if (field.FieldType == typeof(int) && Parser.ConsoleIntToInt(text, out var number))
                    field.SetValue(read, number);
                else if (field.FieldType == typeof(double) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
                    field.SetValue(read, real);
                else
                    return false;
            }

            data = read;
            return true;
        }

        public bool ReadTemperatureData(EEPROM eeprom, out List<TemperatureDataItem> cpu_off, out List<TemperatureDataItem> cpu_on)
        {
            cpu_off = new List<TemperatureDataItem>();
            cpu_on = new List<TemperatureDataItem>();
            double low = double.MinValue;
            // Fourteen keys give fourteen ranges: index 0 runs from double.MinValue to -20, index
            // 1 from -20 to -10, index 12 from 90 to 100 and the last from 100 to double.MaxValue,
            // each upper limit becoming the next lower one.
            for (int i = 0; i < TemperatureRangeKeys.Length; i++)
            {
                double up = i == TemperatureRangeKeys.Length - 1 ? double.MaxValue : -20 + 10 * i;
                foreach (var state in new[] { "Off", "On" })
                {
                    // The Off variable is read before the On one, e.g.
                    // Device_Temp_CPU_Off_negative_20 for the CPU; on a failure the lists keep the
                    // ranges read so far.
                    if (!GetInt($"{Prefix(eeprom)}Temp_CPU_{state}_{TemperatureRangeKeys[i]}", out var minutes))
                        return false;
                    (state == "On" ? cpu_on : cpu_off).Add(new TemperatureDataItem { Temperature_Range_Low = low, Temperature_Range_Up = up, Duration = minutes });
                }

                low = up;
            }

            return true;
        }

        public bool ReadFiberOpticStatus(out int status)
        {
            return GetInt("SYS_FiberOpticStatus", out status);
        }

        public bool ReadKeypadLocked(out bool locked)
        {
            locked = false;
            // True only when both the read and the conversion of the answer succeed.
            return Get("KEY_Locked", out var text) && Parser.ConsoleBoolToBool(text, out locked);
        }

        public bool WriteKeypadLocked(bool locked)
        {
            return Set("KEY_Locked", Parser.BoolToConsoleBool(locked));
        }

        public bool ReadKeypadAutoLockTime(out ushort autoLockTime)
        {
            bool ok = GetInt("KEY_AutoLockTime", out var value);
            // A failed read yields 0 here, since GetInt sets its result to 0 first.
            autoLockTime = (ushort)value;
            return ok;
        }

        public bool WriteKeypadAutoLockTime(ushort autoLockTime)
        {
            return Set("KEY_AutoLockTime", autoLockTime.ToString());
        }

        public void SendRAWCommand(string command)
        {
            // Copied once so that a port closed meanwhile is not dereferenced between the check
            // and the write.
            var current = port;
            if (current == null)
                throw new FaultException<string>("The service controller port is not open");

            try
            {
                // Sent as given: no newline is added, requestLock is not taken and no answer is
                // awaited, so any reply reaches clients only as raw data.
                current.Write(command);
            }
            catch (Exception ex)
            {
                throw new FaultException<string>(ex.Message);
            }
        }

        #endregion
    }
}
