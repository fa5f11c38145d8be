/*
 * Finds Windows devices through the SetupAPI device-information functions, enables, disables or
 * restarts the ones that match, and registers window or service handles for device-change
 * notifications. GetAll and SetDeviceState each open a list of present devices of all classes,
 * walk it by index with SetupDiEnumDeviceInfo, and destroy the list in a finally block.
 * SetDeviceState picks devices by description text, by device-ID prefix, or by vendor and product
 * IDs parsed from the device ID. It passes each match to ChangeIt or ResetDevice, which send a
 * DIF_PROPERTYCHANGE request through the class installer. Notification handles are kept per
 * instance in a dictionary keyed by the caller's handle, so unhooking must go through the instance
 * that hooked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Management;

namespace HardwareHelperLib
{
    public class HH_Lib
    {
        /// <summary>
        /// Exist performs no change: SetDeviceState then only reports whether any device matched.
        /// </summary>
        public enum HardwareActions
        {
            Exist,
            Enable,
            Disable,
            Reset
        }

        /// <summary>
        /// Returns the device instance ID string, or null when CM_Get_Device_ID reports a nonzero
        /// result.
        /// </summary>
        static string GetDeviceId(Native.SP_DEVINFO_DATA DeviceInfoData)
        {
            int MAX_DEVICE_ID_LEN = 0x103;
            // The '0' characters only size the string; the unmanaged copy made from it is the
            // buffer CM_Get_Device_ID writes into.
            String s = new String('0', MAX_DEVICE_ID_LEN);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.StringToHGlobalAuto(s);
                if (Native.CM_Get_Device_ID(DeviceInfoData.DevInst, buffer, MAX_DEVICE_ID_LEN, 0) != 0)
                    return null;
                s = Marshal.PtrToStringAuto(buffer, MAX_DEVICE_ID_LEN);
                // PtrToStringAuto with a length reads the whole buffer, including the terminator
                // and leftover '0' characters, so the text is cut at the first NUL.
                s = s.Substring(0, s.IndexOf('\0'));
                return s;
            }
            finally { if (buffer != IntPtr.Zero) Marshal.FreeHGlobal(buffer); }
        }
        /// <summary>
        /// Takes the four characters after "VID_" and "PID_" as hex: for an ID such as
        /// USB\VID_1234&amp;PID_ABCD\5 this gives VID 0x1234 (4660) and PID 0xABCD (43981). Returns
        /// false with both outputs zero when the ID is null or lacks either marker.
        /// </summary>
        static bool GetVID_PID(Native.SP_DEVINFO_DATA DeviceInfoData, out uint VID, out uint PID)
        {
            VID = 0;
            PID = 0;
            String s = GetDeviceId(DeviceInfoData);
            if (s == null) return false;
            int i1 = s.IndexOf("VID_");
            int i2 = s.IndexOf("PID_");
            if (i1 < 0 || i2 < 0) return false;
            // Convert.ToUInt16 with base 16 accepts the "0x" prefix; the 16-bit result widens into
            // the uint output.
            VID = Convert.ToUInt16("0x" + s.Substring(i1 + 4, 4), 16);
            PID = Convert.ToUInt16("0x" + s.Substring(i2 + 4, 4), 16);
            return true;
        }
        
        /// <summary>
        /// Returns one description per enumerated device, in enumeration order, so entry n belongs
        /// to device index n. Any failure, including an invalid list handle, surfaces as the
        /// wrapping "Failed to enumerate device tree!" exception.
        /// </summary>
        public string[] GetAll()
        {
            List<string> ret = new List<string>();

            IntPtr hDevInfo = Native.INVALID_HANDLE_VALUE;
            try
            {
                System.Guid guid = System.Guid.Empty;
                // An empty class GUID together with the all-classes flag means no class filter is
                // applied.
                hDevInfo = Native.SetupDiGetClassDevs(ref guid, 0, IntPtr.Zero, 0x6); //DIGCF_PRESENT | DIGCF_ALLCLASSES

                if (hDevInfo == Native.INVALID_HANDLE_VALUE)
                {
                    throw new Exception("Invalid Handle");
                }

                Native.SP_DEVINFO_DATA devInfoData;

                devInfoData = new Native.SP_DEVINFO_DATA();
                // SetupAPI requires cbSize to hold the structure size before SP_DEVINFO_DATA is
                // passed to the enumeration call.
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                devInfoData.DevInst = 0;
                devInfoData.ClassGuid = System.Guid.Empty;
                devInfoData.Reserved = IntPtr.Zero;

                uint i;
                StringBuilder sb = new StringBuilder("");
                sb.Capacity = 1000;


                i = 0;
                // The loop stops at the first index for which enumeration returns false, normally
                // one past the last device.
                while (Native.SetupDiEnumDeviceInfo(hDevInfo, i, ref devInfoData))
                {
                    Native.SetupDiGetDeviceRegistryProperty(hDevInfo, ref devInfoData,
                                                     Native.SPDRP_DEVICEDESC, IntPtr.Zero,
                                                     sb, Convert.ToUInt32(sb.Capacity), IntPtr.Zero);
                    
                    ret.Add(sb.ToString());
                    i++;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Failed to enumerate device tree!", e);
            }
            finally
            {
                if (hDevInfo != Native.INVALID_HANDLE_VALUE)
                    Native.SetupDiDestroyDeviceInfoList(hDevInfo);

            }

            return ret.ToArray();
        }

        /// <summary>
        /// Matches by description substring or by device-ID prefix; when both are given only
        /// driver_name is used.
        /// </summary>
        public static bool SetDeviceState(string driver_name, string device_id, HardwareActions action)
        {
            return SetDeviceState(driver_name, device_id, 0, 0, action);
        }

        /// <summary>
        /// With vid and pid both zero no device can match, so the result is false.
        /// </summary>
        public static bool SetDeviceState(UInt32 vid, UInt32 pid, HardwareActions action)
        {
            return SetDeviceState(null, null, vid, pid, action);
        }

        /// <summary>
        /// Returns true only if at least one device matched and every requested action on the
        /// matches succeeded.
        /// </summary>
        private static bool SetDeviceState(string driver_name, string device_id, UInt32 vid, UInt32 pid, HardwareActions action)
        {
            bool ret = true;
            bool found = false;

            System.IntPtr hDevInfo = Native.INVALID_HANDLE_VALUE;
            try
            {
                System.Guid guid = System.Guid.Empty;
                hDevInfo = Native.SetupDiGetClassDevs(ref guid, 0, IntPtr.Zero, 0x6); //DIGCF_PRESENT | DIGCF_ALLCLASSES

                if (hDevInfo == Native.INVALID_HANDLE_VALUE)
                {
                    // Unlike GetAll, an invalid list handle gives false instead of an exception;
                    // the finally block skips the destroy call for that handle.
                    return false;
                }

                Native.SP_DEVINFO_DATA devInfoData;

                devInfoData =new Native.SP_DEVINFO_DATA();
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                devInfoData.DevInst = 0;
                devInfoData.ClassGuid = System.Guid.Empty;
                devInfoData.Reserved = IntPtr.Zero;

                uint i;
                StringBuilder sb = new StringBuilder("");
                sb.Capacity = 1000;

                i = 0;
                while (Native.SetupDiEnumDeviceInfo(hDevInfo, i, ref devInfoData))
                {
                    bool matches = false;
                    // Only the first non-empty criterion is checked, in the order description,
                    // device ID, vendor/product.
                    if (!String.IsNullOrEmpty(driver_name))
                    {
                        // The builder is emptied so each device's description is read into an
                        // empty buffer.
                        sb.Length = 0;
                        Native.SetupDiGetDeviceRegistryProperty(hDevInfo, ref devInfoData,
                                                         Native.SPDRP_DEVICEDESC, IntPtr.Zero,
                                                         sb, Convert.ToUInt32(sb.Capacity), IntPtr.Zero);
                        // Case-insensitive substring test: "serial" matches "USB Serial Port".
                        if (sb.ToString().ToLower().Contains(driver_name.ToLower())) matches = true;
                    }
                    else if (!String.IsNullOrEmpty(device_id))
                    {
                        string s = GetDeviceId(devInfoData);
                        if (s != null)
                        {
                            // StartsWith(string) compares case-sensitively, so the prefix must
                            // match the device ID's letter case.
                            matches = s.StartsWith(device_id);
                        }
                    }
                    else if(vid!=0 || pid!=0)
                    {
                        uint dev_vid, dev_pid;
                        if (GetVID_PID(devInfoData, out dev_vid, out dev_pid))
                        {
                            matches = dev_vid == vid && dev_pid == pid;
                        }
                    }

                    // The action is applied to every matching device, not only the first.
                    if (matches)
                    {
                        found = true;
                        switch (action)
                        {
                            case HardwareActions.Disable:
                                ret &= ChangeIt(hDevInfo, devInfoData, false);
                                break;
                            case HardwareActions.Enable:
                                ret &= ChangeIt(hDevInfo, devInfoData, true);
                                break;
                            case HardwareActions.Reset:
                                ret &= ResetDevice(hDevInfo, devInfoData);
                                break;
                        }
                        
                    }

                    i++;
                }
            }
            catch (Exception e)
            {

                throw new Exception("Failed to enumerate device tree!", e);
            }
            finally
            {
                if (hDevInfo != Native.INVALID_HANDLE_VALUE)
                {
                    Native.SetupDiDestroyDeviceInfoList(hDevInfo);
                }
            }

            

            // Example: two devices match, the first disables and the second fails; ret becomes
            // false and the call returns false although one device changed.
            return ret&found;
        }

        /// <summary>
        /// Registers the given window or service handle for arrival and removal events on all
        /// device interface classes and stores the returned notification handle under that callback
        /// handle.
        /// </summary>
        public bool HookHardwareNotifications(IntPtr callback, bool UseWindowHandle)
        {
            try
            {
                Native.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new Native.DEV_BROADCAST_DEVICEINTERFACE();
                devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);
                devBroadcastDeviceInterface.dbcc_reserved = 0; // Reserved says not to use...

                //For all devices.
                devBroadcastDeviceInterface.dbcc_devicetype = Native.DBT_DEVTYP_DEVICEINTERFACE;

                if (UseWindowHandle)
                {
                    // The indexer replaces any earlier entry for the same callback, so only the
                    // newest registration stays reachable for unhooking.
                    m_Notifications[callback] = Native.RegisterDeviceNotification(callback, ref devBroadcastDeviceInterface, Native.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES|Native.DEVICE_NOTIFY_WINDOW_HANDLE);
                }
                else
                {
                    m_Notifications[callback] = Native.RegisterDeviceNotification(callback, ref devBroadcastDeviceInterface, Native.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES|Native.DEVICE_NOTIFY_SERVICE_HANDLE);
                }

                // True means only that no exception was thrown; the handle returned by
                // RegisterDeviceNotification is stored without a check.
                return true;
            }
            catch (Exception e)
            {
                String s = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Does nothing for a callback that was never hooked on this instance; exceptions are
        /// swallowed.
        /// </summary>
        public void CutLooseHardwareNotifications(IntPtr callback)
        {
            try
            {
                IntPtr handle;
                if (m_Notifications.TryGetValue(callback, out handle))
                {
                    // The entry is removed before unregistering, so it is gone even if
                    // UnregisterDeviceNotification throws.
                    m_Notifications.Remove(callback);
                    Native.UnregisterDeviceNotification(handle);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the class installer to restart the device through a property-change request.
        /// </summary>
        private static bool ResetDevice(IntPtr hDevInfo, Native.SP_DEVINFO_DATA devInfoData)
        {
            int size;
            IntPtr ptrToPcp = IntPtr.Zero;

            Native.SP_PROPCHANGE_PARAMS pcp = new Native.SP_PROPCHANGE_PARAMS();
            pcp.ClassInstallHeader.cbSize = Marshal.SizeOf(typeof(Native.SP_CLASSINSTALL_HEADER));
            pcp.ClassInstallHeader.InstallFunction = Native.DIF_PROPERTYCHANGE;

            pcp.StateChange = Native.DICS_PROPCHANGE;
            // Scope 2 is the configuration-specific flag and HwProfile 0 selects the current
            // hardware profile.
            pcp.Scope = 2;
            pcp.HwProfile = 0;

            try
            {
                size = Marshal.SizeOf(pcp);
                ptrToPcp = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(pcp, ptrToPcp, true);

                // The structure is copied to unmanaged memory because SetupDiSetClassInstallParams
                // takes it by pointer.
                Boolean b1 = Native.SetupDiSetClassInstallParams(
                    hDevInfo,
                    ref devInfoData,
                    ptrToPcp,
                    Marshal.SizeOf(typeof(Native.SP_PROPCHANGE_PARAMS))
                );

                // The installer is called even if setting the parameters failed; the result is
                // true only when both calls succeed.
                Boolean b2 = Native.SetupDiCallClassInstaller(
                    Native.DIF_PROPERTYCHANGE,
                    hDevInfo,
                    ref devInfoData
                );

                if (b1 && b2)
                {
                    return true;
                }
            }
            finally
            {
                if (ptrToPcp != IntPtr.Zero) Marshal.FreeHGlobal(ptrToPcp);
            }

            return false; //We failed...
        }
        /// <summary>
        /// Enables or disables one device; returns false on any failed SetupAPI call or on any
        /// exception.
        /// </summary>
        private static bool ChangeIt(IntPtr hDevInfo, Native.SP_DEVINFO_DATA devInfoData, bool bEnable)
        {
            try
            {
                int size;
                IntPtr ptrToPcp;

                Native.SP_PROPCHANGE_PARAMS pcp = new Native.SP_PROPCHANGE_PARAMS();

                if (bEnable)
                {
                    pcp.ClassInstallHeader.cbSize = Marshal.SizeOf(typeof(Native.SP_CLASSINSTALL_HEADER));
                    pcp.ClassInstallHeader.InstallFunction = Native.DIF_PROPERTYCHANGE;

                    pcp.StateChange = Native.DICS_ENABLE;
                    // Scope 1 is the global flag, so enabling first applies the change across all
                    // hardware profiles.
                    pcp.Scope = 1;
                    pcp.HwProfile = 0;

                    ptrToPcp = IntPtr.Zero;
                    try
                    {
                        size = Marshal.SizeOf(pcp);
                        ptrToPcp = Marshal.AllocHGlobal(size);
                        Marshal.StructureToPtr(pcp, ptrToPcp, true);

                        // This global pass calls the installer only when the parameters were
                        // accepted, and its outcome does not affect the return value.
                        if (Native.SetupDiSetClassInstallParams(
                                hDevInfo,
                                ref devInfoData,
                                ptrToPcp,
                                Marshal.SizeOf(typeof(Native.SP_PROPCHANGE_PARAMS))
                            )
                        )
                        {
                            Native.SetupDiCallClassInstaller(
                                Native.DIF_PROPERTYCHANGE,
                                hDevInfo, ref devInfoData
                            );
                        }

                        // The structure is prepared for a second, configuration-specific enable,
                        // which the shared block below sends.
                        pcp.ClassInstallHeader.cbSize = Marshal.SizeOf(typeof(Native.SP_CLASSINSTALL_HEADER));
                        pcp.ClassInstallHeader.InstallFunction = Native.DIF_PROPERTYCHANGE;
                        pcp.StateChange = Native.DICS_ENABLE;
                        pcp.Scope = 2;
                        pcp.HwProfile = 0;
                    }
                    finally
                    {
                        if (ptrToPcp != IntPtr.Zero) Marshal.FreeHGlobal(ptrToPcp);
                    }

                }
                else
                {
                    // Disabling uses only the configuration-specific scope of the current profile.
                    pcp.ClassInstallHeader.cbSize = Marshal.SizeOf(typeof(Native.SP_CLASSINSTALL_HEADER));
                    pcp.ClassInstallHeader.InstallFunction = Native.DIF_PROPERTYCHANGE;
                    pcp.StateChange = Native.DICS_DISABLE;
                    pcp.Scope = 2;
                    pcp.HwProfile = 0;
                }

                // Shared by both branches: this pass alone decides the return value.
                ptrToPcp = IntPtr.Zero;
                try
                {
                    ptrToPcp = Marshal.AllocHGlobal(Marshal.SizeOf(pcp));
                    Marshal.StructureToPtr(pcp, ptrToPcp, true);

                    Boolean b1 = Native.SetupDiSetClassInstallParams(
                        hDevInfo,
                        ref devInfoData,
                        ptrToPcp,
                        Marshal.SizeOf(typeof(Native.SP_PROPCHANGE_PARAMS))
                    );

                    Boolean b2 = Native.SetupDiCallClassInstaller(
                        Native.DIF_PROPERTYCHANGE,
                        hDevInfo,
                        ref devInfoData
                    );

                    if (!b1 || !b2)
                    {
                        Exception win32_error = new Win32Exception(Marshal.GetLastWin32Error());
                        return false;
                    }

                    return true;
                }
                finally
                {
                    if (ptrToPcp != IntPtr.Zero) Marshal.FreeHGlobal(ptrToPcp);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public HH_Lib()
        {
        }

        private Version m_Version = new Version(1, 0, 0);

        /// <summary>
        /// Maps each callback handle given to HookHardwareNotifications to its notification handle;
        /// per instance, whereas the device-state methods are static.
        /// </summary>
        private Dictionary<IntPtr, IntPtr> m_Notifications = new Dictionary<IntPtr, IntPtr>();
    }
}
