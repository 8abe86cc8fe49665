/*
 * Reads and writes settings of an eGalax touch controller, keeps the written values under one HKLM
 * registry key and reapplies them through RestoreSettings. A single instance is created lazily,
 * and creating it already runs RestoreSettings. Every device call goes through
 * ExecuteTouchFunction: it takes a lock with a 500 ms timeout, finds the device with FindTouch,
 * opens a handle, runs the given delegate and closes the handle again. The write methods store a
 * value in the registry before they send it to the device, so it survives even when the device is
 * absent. TouchMonitor calls FindTouch and RestoreSettings after device change events.
 */
using System;
using Microsoft.Win32;
using PFlog4net;
using EGalaxTouchLib.DataTypes;
using System.Management;

namespace EGalaxTouchLib
{
    public class TouchService : IDisposable
    {
        /// <summary>
        /// Lazy creates the instance on first access; its default mode is thread-safe. Because the
        /// constructor runs RestoreSettings, the first access already touches the registry and the
        /// device.
        /// </summary>
        public static TouchService Instance
        {
            get { return lazy.Value; }
        }

        /// <summary>
        /// Locks only the HID calls. The enable and disable path has its own lock, so neither path
        /// waits on the other.
        /// </summary>
        private readonly object syncObjectEgalaxTouch = new object();
        private readonly object syncObjectDisableHardware = new object();
        /// <summary>
        /// Stays null until InitializeMonitor runs, so DeactivateMonitor needs InitializeMonitor to
        /// have been called first.
        /// </summary>
        private TouchMonitor touchMonitor;

        private static readonly Lazy<TouchService> lazy = new Lazy<TouchService>(() => new TouchService());

        private TouchService()
        {
            RestoreSettings();
        }

        public void InitializeMonitor()
        {
            touchMonitor = new TouchMonitor(this);
        }

        public void DeactivateMonitor()
        {
            touchMonitor.Dispose();
        }

        internal const string REG_SETTINGS = "SOFTWARE\\Dordevel+Quadalio\\EGalaxService";
        internal const string REG_HKLM_SETTINGS = @"HKEY_LOCAL_MACHINE\" + REG_SETTINGS;

        #region Readable Config Values

        public bool ReadDeviceInfo(out string touchName, out string touchVersion)
        {
            Log.DebugEnterFunction(this);
            string localTouchName = string.Empty;
            string localTouchVersion = string.Empty;

            // When the lock or the device is unavailable, the delegate never runs: this returns
            // false and both outputs stay empty strings.
            bool result = ExecuteTouchFunction(deviceHandle =>
            {
                // The buffer is all zeros, so whatever the native call leaves unwritten reads as
                // the end of the string.
                byte[] buffers = new byte[512];
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffers.Length);
                System.Runtime.InteropServices.Marshal.Copy(buffers, 0, ptr, buffers.Length);
                if (!NativeMethods.GetDevModelName(deviceHandle, ptr))
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    return false;
                }
                localTouchName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                Log.Debug(this, "Controller Model:" + localTouchName);

                // Zeroes the buffer again, so no tail of a longer model name is left behind the
                // version string.
                System.Runtime.InteropServices.Marshal.Copy(buffers, 0, ptr, buffers.Length);
                if (!NativeMethods.GetDevVersionName(deviceHandle, ptr))
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    return false;
                }
                localTouchVersion = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                Log.Debug(this, "Controller Version:" + localTouchVersion);

                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

                return true;
            });

            touchName = localTouchName;
            touchVersion = localTouchVersion;

            return result;
        }

        public bool ReadDeviceSettings(out MouseMode mouseMode, out GloveMode gloveMode, out bool touchDisable)
        {
            Log.DebugEnterFunction(this);

            MouseMode localMouseMode = MouseMode.Unknown;
            GloveMode localGloveMode = GloveMode.Unknown;

            // GetValue returns 0 when the value is missing but null when the key is missing. The
            // int cast needs the key, which RestoreSettings creates, and a DWORD value.
            int touchDisabled = (int)Registry.GetValue(REG_HKLM_SETTINGS, "TouchDisable", 0);

            touchDisable = touchDisabled > 0;

            bool result = ExecuteTouchFunction(deviceHandle =>
            {
                bool reportSuccess = NativeMethods.GetReportID(deviceHandle, out byte mode);
                // Any report ID other than 1 counts as MultiTouch. That includes the value left in
                // mode when GetReportID fails, so 0 or 6 both give MultiTouch.
                localMouseMode = mode == (byte)MouseMode.MouseMode ? MouseMode.MouseMode : MouseMode.MultiTouch;
                Log.Debug(this, $"{nameof(NativeMethods)}.{nameof(NativeMethods.GetReportID)} {reportSuccess} - mode {localMouseMode}");

                // mode is reused as the in/out buffer, and with set 0 the glove value read
                // overwrites it. Values other than 0 and 1 leave the glove mode Unknown.
                bool gloveModeSuccess = NativeMethods.FingerGloveMode(deviceHandle, 0, ref mode);
                switch (mode)
                {
                    case (byte)GloveMode.DefaultSensitivity:
                        localGloveMode = GloveMode.DefaultSensitivity;
                        break;

                    case (byte)GloveMode.HigherSensitivity:
                        localGloveMode = GloveMode.HigherSensitivity;
                        break;
                }
                Log.Debug(this, $"{nameof(NativeMethods)}.{nameof(NativeMethods.FingerGloveMode)} {gloveModeSuccess} - mode {localGloveMode}");

                // Both native calls must succeed for true. The outputs are still filled from
                // whatever was read.
                return reportSuccess && gloveModeSuccess;
            });

            gloveMode = localGloveMode;
            mouseMode = localMouseMode;
            Log.DebugExitFunction(this);

            return result;
        }
        #endregion

        #region Settable Config Values

        public bool WriteMouseMode(byte mode)
        {
            Log.Debug(this, $"Save MouseMode {mode} in Registry {REG_HKLM_SETTINGS}");
            // The value is saved before the device call, so it persists for RestoreSettings even
            // when the device is missing and this returns false.
            Registry.SetValue(REG_HKLM_SETTINGS, "MouseMode", mode, RegistryValueKind.DWord);

            return ExecuteTouchFunction(deviceHandle =>
            {
                Log.Debug(this, $"Call {nameof(NativeMethods)}.{nameof(NativeMethods.SetReportID)}({deviceHandle}, {mode})");
                return NativeMethods.SetReportID(deviceHandle, mode);
            });
        }

        public bool WriteGloveMode(byte mode)
        {
            Log.Debug(this, $"Save GloveMode {mode} in Registry {REG_HKLM_SETTINGS}");
            Registry.SetValue(REG_HKLM_SETTINGS, "GloveMode", mode, RegistryValueKind.DWord);

            return ExecuteTouchFunction(deviceHandle =>
            {
                Log.Debug(this, $"Call {nameof(NativeMethods)}.{nameof(NativeMethods.FingerGloveMode)}({deviceHandle}, {1}, {mode})");
                return NativeMethods.FingerGloveMode(deviceHandle, 1, ref mode);
            });
        }

        public bool SetTouchEnable(bool isEnabled)
        {
            Log.Debug(this, $"Save TouchDisable {!isEnabled} in Registry {REG_HKLM_SETTINGS}");
            // The flag is stored inverted as TouchDisable. ReadDeviceSettings treats a value above
            // 0 as disabled, and RestoreSettings enables only when it reads exactly 0.
            Registry.SetValue(REG_HKLM_SETTINGS, "TouchDisable", !isEnabled, RegistryValueKind.DWord);

            return ExecuteEnableHardware(isEnabled);
        }

        /// <summary>
        /// Restores the settings- reaply stored settings after replugging the cable.
        /// </summary>
        public bool RestoreSettings()
        {
            bool gloveModeSuccess = true;
            bool mouseModeSuccess = true;
            bool touchEnableSuccess = true;
            try
            {
                // Creates the key first, so the GetValue calls below return their defaults and not
                // null.
                EnsureSettingsRegistryKeyExists();

                int touchDisableValue = (int)Registry.GetValue(REG_HKLM_SETTINGS, "TouchDisable", 0);
                // The default of -1 means nothing was ever stored, and that setting is then
                // skipped during restore.
                int gloveModeValue = (int)Registry.GetValue(REG_HKLM_SETTINGS, "GloveMode", -1);
                int mouseModeValue = (int)Registry.GetValue(REG_HKLM_SETTINGS, "MouseMode", -1);

                // Runs on every restore. A missing TouchDisable reads as 0, which enables touch.
                touchEnableSuccess = SetTouchEnable(touchDisableValue == 0);

                if (gloveModeValue >= 0)
                {
                    // For example, a stored GloveMode of 1 calls WriteGloveMode(1), which writes
                    // the same 1 back to the registry before sending it to the device.
                    gloveModeSuccess = WriteGloveMode((byte)gloveModeValue);
                    Log.Info(this, $"Restoring Settings: {nameof(WriteGloveMode)}({gloveModeValue}) returned {gloveModeSuccess}");
                }

                if (mouseModeValue >= 0)
                {
                    mouseModeSuccess = WriteMouseMode((byte)mouseModeValue);
                    Log.Info(this, $"Restoring Settings: {nameof(WriteMouseMode)}({mouseModeValue}) returned {mouseModeSuccess}");
                }
            }
            catch (Exception e)
            {
                Log.Error(this, "Exception restoring settings", e);
                return false;
            }

            // The result is true only if every attempted step succeeded. A skipped step keeps its
            // initial true.
            return touchEnableSuccess && gloveModeSuccess && mouseModeSuccess;
        }

        private bool ExecuteEnableHardware(bool isEnabled)
        {
            // Waits at most 500 ms. If another enable or disable still holds the lock, this
            // returns false without touching any device.
            if (System.Threading.Monitor.TryEnter(syncObjectDisableHardware, TimeSpan.FromMilliseconds(500)))
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select DeviceID From Win32_PnpEntity Where Description='HID-compliant touch screen' "))
                    using (var devices = searcher.Get())
                    foreach (var device in devices)
                    {
                        // Takes the first two backslash-separated parts of the device ID: "A\B\C"
                        // gives "A\B". The predicate matches device names whose upper-case form
                        // contains this text.
                        var parts = ((string)device.GetPropertyValue("DeviceID")).Split('\\');
                        var hardwareId = $@"{parts[0]}\{parts[1]}";
                        if (!DisableHardware.DisableDevice(
                            name => name.ToUpperInvariant().Contains(hardwareId),
                            !isEnabled))
                        {
                            Log.Error(this, $"Could not {(isEnabled ? "enable" : "disable")} touch screen {hardwareId}");
                        }
                    }
                    // Returns true even if some device could not change state, because such a
                    // failure is only logged. False comes only from an exception or a lock
                    // timeout.
                    return true;
                }
                catch (Exception e)
                {
                    Log.Error(this, "Exception in disable Touchscreen", e);
                    return false;
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncObjectDisableHardware);
                }
            }

            return false;
        }


        #endregion

        /// <summary>
        /// The handle is opened per call and closed in a finally, even when the delegate throws.
        /// The outer finally releases the lock after the handle is closed.
        /// </summary>
        private bool ExecuteTouchFunction(Func<IntPtr, bool> action)
        {
            if (System.Threading.Monitor.TryEnter(syncObjectEgalaxTouch, TimeSpan.FromMilliseconds(500)))
            {
                try
                {
                    // Gives IntPtr.Zero both when FindTouch finds nothing and when OpenHIDDevice
                    // cannot open the device.
                    IntPtr deviceHandle = Open();
                    if (deviceHandle == IntPtr.Zero)
                    {
                        Log.Info(this, "Couldn't find a Touch device");
                        return false;
                    }

                    try
                    {
                        return action(deviceHandle);
                    }
                    finally
                    {
                        Close(deviceHandle);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncObjectEgalaxTouch);
                }
            }

            return false;
        }

        private IntPtr Open()
        {
            Log.Debug(this, $"{nameof(Open)}()");
            var found = FindTouch(out tagHIDDeviceInfo info);
            if (!found)
                return IntPtr.Zero;

            return NativeMethods.OpenHIDDevice(info);
        }

        private void Close(IntPtr deviceHandle)
        {
            Log.DebugEnterFunction(this);

            if (deviceHandle != IntPtr.Zero)
            {
                Log.Debug(this, $"CloseHIDDevice with handle: {deviceHandle}");
                NativeMethods.CloseHIDDevice(deviceHandle);
            }

            Log.DebugExitFunction(this);
        }

        private void EnsureSettingsRegistryKeyExists()
        {
            Log.DebugEnterFunction(this);
            using (RegistryKey existingKey = Registry.LocalMachine.OpenSubKey(REG_SETTINGS, true))
            {
                if (existingKey != null) return;

                using (RegistryKey rKey = Registry.LocalMachine.CreateSubKey(REG_SETTINGS))
                {
                    Log.Debug(this, rKey != null
                        ? $@"Successfully created {rKey}"
                        : $@"Error creating SOFTWARE\Dordevel+Quadalio\EGalaxService...");
                }
            }
        }

        internal bool FindTouch(out tagHIDDeviceInfo info)
        {
            Log.Debug(this, $"{nameof(FindTouch)}()");
            // Starts from an empty struct. A non-empty strDeviceName after enumeration is the only
            // sign that a device was found.
            info = new tagHIDDeviceInfo();
            try
            {
                // Copies the struct into unmanaged memory, which serves as the pContext that
                // EnumerateHidDevices hands to every EnumCallback call.
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(info));
                System.Runtime.InteropServices.Marshal.StructureToPtr(info, ptr, true);

                // Each reported device overwrites the shared context, so with several devices the
                // last one reported is the one that is kept.
                NativeMethods.EnumerateHidDevices(ptr, EnumCallback);

                // Reads back whatever the callbacks last wrote. If the callback never ran, the
                // struct is still empty.
                info = (tagHIDDeviceInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(tagHIDDeviceInfo));

                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

                Log.Debug(this, "Found touch: " + info.strDeviceName);

                // An empty name means no device was found. Exceptions are logged and also give
                // false.
                return !string.IsNullOrEmpty(info.strDeviceName);
            }
            catch (Exception e)
            {
                Log.Error(this, "Exception searching EGalax Touch", e);
            }

            return false;
        }

        /// <summary>
        /// Loads the current context, sets the symbolic name and the report lengths, and writes the
        /// struct back. The VID and PID fields are left unchanged. It always returns 1.
        /// </summary>
        private int EnumCallback(IntPtr pContext, string szSymbolicName, string szProduct, uint ulInLength, uint ulOutLength)
        {
            tagHIDDeviceInfo info = (tagHIDDeviceInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(pContext, typeof(tagHIDDeviceInfo));
            info.m_ulInLength = ulInLength;
            info.m_ulOutLength = ulOutLength;
            info.strDeviceName = szSymbolicName;

            System.Runtime.InteropServices.Marshal.StructureToPtr(info, pContext, true);
            return 1;
        }

        #region Dispose
        public void Dispose()
        {
            // Stops and disposes the WMI watcher if InitializeMonitor created one. The singleton
            // itself stays usable for direct calls.
            touchMonitor?.Dispose();
        }
        #endregion
    }
}
