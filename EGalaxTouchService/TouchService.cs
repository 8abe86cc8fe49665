using EGalaxTouchLib;
using PFlog4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using WelvoNia.EgalaxTouch;
using DataTypes = EGalaxTouchLib.DataTypes;

#pragma warning disable S112 // General exceptions should never be thrown
namespace EGalaxTouchService
{
    /// <summary>
    /// A single instance serves every call and calls are handled one at a time, so device accesses
    /// never overlap through this endpoint.
    /// </summary>
    [ServiceBehavior( InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single )]
    public class TouchService: IEGalaxTouchService
    {
        public string GetVersion()
        {
            // The entry assembly can be null when the code is loaded from unmanaged code or by a
            // test host; the executing assembly stands in then.
            Assembly assembly = Assembly.GetEntryAssembly();
            if(assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }

            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Asynchronously read the device information of the touch device.
        /// </summary>
        /// <returns>Device information read from the touch device or else null.</returns>
        public async Task<DeviceInformation> ReadDeviceInfoAsync()
        {
            var touchName    = string.Empty;
            var touchVersion = string.Empty;
            try
            {
                // The device call blocks, so it runs on a pool thread to keep the WCF call
                // asynchronous.
                var success = await Task.Run(() =>
                {
                    Log.Debug( this, "ReadDeviceInfo()", memberName: "ReadDeviceInfoAsync" );
                    return EGalaxTouchLib.TouchService.Instance.ReadDeviceInfo( out touchName, out touchVersion );
                } );
                Log.Debug( this, $"ReadDeviceInfo() returned with {success}", memberName: "ReadDeviceInfoAsync" );
                if(success)
                {
                    return new DeviceInformation
                    {
                        TouchName    = touchName,
                        TouchVersion = touchVersion,
                    };
                }
            }
            catch(Exception ex)
            {
                Log.Error( this, "Exception", ex );
            }

            // Callers get null both when the device reports failure and when an exception was
            // thrown, and cannot tell the two apart.
            return null;
        }

        /// <summary>
        /// Asynchronously read the device settings of the touch device.
        /// </summary>
        /// <returns>Device settings read from the touch device or else null.</returns>
        public async Task<DeviceSettings> ReadDeviceSettingsAsync()
        {
            // These start values are returned only if the device read succeeds and overwrites
            // them; on failure the method returns null instead.
            var mouseMode    = DataTypes.MouseMode.Unknown;
            var gloveMode    = DataTypes.GloveMode.Unknown;
            var touchDisable = false;

            try
            {
                var success = await Task.Run( () =>
                {
                    Log.Debug( this, "ReadDeviceSettings()", memberName: "ReadDeviceSettingsAsync" );
                    return EGalaxTouchLib.TouchService.Instance.ReadDeviceSettings( out mouseMode, out gloveMode, out touchDisable );
                } );
                Log.Debug( this, $"ReadDeviceSettings() returned with {success}", memberName: "ReadDeviceSettingsAsync" );
                if(success)
                {
                    // The enum values are sent as plain bytes so that clients do not need the
                    // device library's enum types.
                    return new DeviceSettings
                    {
                        GloveMode    = (byte)gloveMode,
                        MouseMode    = (byte)mouseMode,
                        TouchDisable = touchDisable,
                    };
                }
            }
            catch(Exception ex)
            {
                Log.Error( this, "Exception", ex );
            }

            return null;
        }

        /// <summary>
        /// Asynchronously write the device settings to the touch device.
        /// </summary>
        /// <param name="deviceSettings">The device settings to write.</param>
        /// <returns>true on success or else false.</returns>
        public async Task<bool> WriteDeviceSettingsAsync( DeviceSettings deviceSettings )
        {
            try
            {
                // All three writes are always attempted, even when an earlier one fails, so a
                // partial update can be left on the device.
                var success = await Task.Run( () =>
                {
                    Log.Debug( this, $"WriteTouchDisable({deviceSettings.TouchDisable})", memberName: "WriteDeviceSettingsAsync" );
                    // The device takes an enable flag while the contract carries a disable flag,
                    // so the value is inverted here.
                    var successTouch = EGalaxTouchLib.TouchService.Instance.SetTouchEnable( !deviceSettings.TouchDisable ); // note: as we use the term "TouchDisable", we must invert it to "TouchEnable"
                    Log.Debug( this, $"WriteTouchDisable() returned with {successTouch}", memberName: "WriteDeviceSettingsAsync" );

                    Log.Debug( this, $"WriteGloveMode({deviceSettings.GloveMode})", memberName: "WriteDeviceSettingsAsync" );
                    var successGlove = EGalaxTouchLib.TouchService.Instance.WriteGloveMode( deviceSettings.GloveMode );
                    Log.Debug( this, $"WriteGloveMode() returned with {successGlove}", memberName: "WriteDeviceSettingsAsync" );

                    Log.Debug( this, $"WriteMouseMode({deviceSettings.MouseMode})", memberName: "WriteDeviceSettingsAsync" );
                    var successMouse = EGalaxTouchLib.TouchService.Instance.WriteMouseMode( deviceSettings.MouseMode );
                    Log.Debug( this, $"WriteMouseMode() returned with {successMouse}", memberName: "WriteDeviceSettingsAsync" );

                    // True only if all three writes succeeded; a single failure makes the whole
                    // call report false.
                    return successTouch && successMouse && successGlove;
                } );
                Log.Debug( this, $"WriteDeviceSettingsAsync() returned with {success}", memberName: "WriteDeviceSettingsAsync" );
                return success;
            }
            catch(Exception ex)
            {
                Log.Error( this, "Exception", ex );
            }

            return false;
        }

        /// <summary>
        /// The operating modes of the touch device.
        /// </summary>
        /// <returns>List of operating modes.</returns>
        public List<ByteModeEnum> GetAvailableMouseModes()
        {
            // Lists every mode the enum defines except Unknown, with its byte value and name, so
            // that clients can fill a selection list.
            var result = new List<ByteModeEnum>();
            foreach(DataTypes.MouseMode mode in Enum.GetValues( typeof( DataTypes.MouseMode ) ))
            {
                // Unknown is only the placeholder for a read that has not happened, so it is
                // never offered to clients.
                if(mode == DataTypes.MouseMode.Unknown)
                {
                    continue;
                }

                var modeByte = new ByteModeEnum
                {
                    Value = (byte)mode,
                    Name  = Enum.GetName( typeof( DataTypes.MouseMode ), mode ),
                };
                result.Add( modeByte );
            }
            return result;
        }

        /// <summary>
        /// The glove modes of the touch device.
        /// </summary>
        /// <returns>List of glove modes.</returns>
        public List<ByteModeEnum> GetAvailableGloveModes()
        {
            var result = new List<ByteModeEnum>();
            // Built the same way as the mouse mode list, with Unknown left out.
            foreach(DataTypes.GloveMode mode in Enum.GetValues( typeof( DataTypes.GloveMode ) ))
            {
                if(mode == DataTypes.GloveMode.Unknown)
                {
                    continue;
                }

                var modeByte = new ByteModeEnum
                {
                    Value = (byte)mode,
                    Name  = Enum.GetName( typeof( DataTypes.GloveMode ), mode ),
                };
                result.Add( modeByte );
            }
            return result;
        }

    }
}
