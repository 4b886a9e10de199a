using System;
using System.Collections.Generic;
using System.IO;// streams etc
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace allaTor
{
/// <summary>
/// Wraps the msports.dll port database calls and the registry device search. The calls return Win32
/// error codes, with ERROR_SUCCESS being 0.
/// </summary>
public class ComDB
{
	#region Constants et al
    // Error codes returned by DB functions
    public const int ERROR_NOT_CONNECTED = 2250;
    public const int ERROR_INVALID_PARAMETER = 87;
    public const int ERROR_CANTWRITE = 1013;
    public const int ERROR_SUCCESS = 0;
    public const int ERROR_ACCESS_DENIED = 5;

    // Report type values returned in CDB_Port_Usage_Entry
    public const uint CDB_REPORT_BITS = 0x00000000;
    /// <summary>
    /// Report type values passed as ReportType to ComDBGetCurrentPortUsage.
    /// </summary>
    public const uint CDB_REPORT_BYTES = 0x00000001;
	#endregion
	#region Win32 functions we want to wrap
	// Open a connection to the ComDB
    [DllImport("msports.dll")]
    public static extern int ComDBOpen(out IntPtr PHComDB);

    // Release a port so that it can be used by applications
    [DllImport("msports.dll")]
    public static extern int ComDBReleasePort(IntPtr PHComDB, int ComNumber);

    // Close the connection to the DB
    [DllImport("msports.dll")]
    public static extern int ComDBClose(IntPtr PHComDB);

    // Enumerate the current state of the ports currently known to the DB
    // If NumPorts does not have enough entries to report all the ports known 
    // the returned value is ERROR_INSUFFICIENT_BUFFER
    [DllImport("msports.dll")]
    public static extern int ComDBGetCurrentPortUsage(
        IntPtr PHComDB,
        byte[] buffer,
        int BufferSize,
        uint ReportType,
        out long MaxPortsReported);
	#endregion

/// <summary>
/// One registry device entry. The string fields start as "", and FindDevices fills them with "" in
/// place of missing values, so they are not null there.
/// </summary>
public class FoundDevice
{
    private const string ralviVoTag = "+ralviVo-";
    public bool IsSerEnum = false;


    #region Accessors
        public bool IseDAQDevice
        {
            get
            {
                // Devices from the old driver are known by Mfg. Others are known by the tag inside
                // ID1. Only SerEnum-style entries get Mfg filled in.
                if (!String.IsNullOrEmpty(Mfg) && Mfg == "ralviVo")
                    return true;
                return ID1.Contains(ralviVoTag);
            }
        }

        public string eDAQWhat
        {
            get
            {
            // Different sense of oddness for the old driver
                if (!String.IsNullOrEmpty(Mfg) && Mfg == "ralviVo")
                {
                    // A description of "ralviVo Foo" gives "Foo". Any other description is
                    // returned whole.
                    if (DeviceDesc.StartsWith("ralviVo "))
                        return DeviceDesc.Substring("ralviVo ".Length);
                    else
                        return DeviceDesc;
                }
            // Old driver uses grander identification!
                string sCut = ID1.Substring(0, ID1.Length -1 );
                int idIndex = sCut.IndexOf(ralviVoTag) + ralviVoTag.Length;
                return sCut.Substring(idIndex);
            }
        }
    #endregion
   #region The device info
        public string FriendlyName = "";
        public string Service = "";
        public string PortName = "";
        public string ID1 = "";
        public string ID2 = "";
        public string Path = "";
        public string Mfg = "";
        public string DeviceDesc = "";
    #endregion
}

	#region Device Lists
/// <summary>
/// The list type returned by FindDevices.
/// </summary>
public class DeviceList: List<FoundDevice>
{
	
}

	// Opens a subkey to read: null where it has gone, or may not be read
	static RegistryKey OpenToRead(RegistryKey parent, string name)
	{
		// A SecurityException gives null, so unreadable keys are skipped and the walk goes on.
		// Other exceptions are not caught.
		try
		{
			return parent.OpenSubKey(name);
		}
		catch (System.Security.SecurityException)
		{
			return null;
		}
	}

	/// <summary>
	/// Searches the registry device enumeration for devices.
	/// Set serialOnly to report only serial (SerEnum style) devices.
	/// </summary>
	static public DeviceList FindDevices(bool serialOnly)
	{
        DeviceList rv = new DeviceList();

            using (RegistryKey rkEnum = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum"))
			{
            	// Callers get null here, not an empty list, and must check for it.
            	if (rkEnum == null)
					return null;	// should be impossible on win32!
				
				// The walk goes Enum\enumerator\ID1\ID2, and each device's Path repeats those
				// three names.
				foreach(string sEnumerator in rkEnum.GetSubKeyNames())
				{
	            	RegistryKey rkEnumerator = OpenToRead(rkEnum, sEnumerator);
	            	if (rkEnumerator == null)
	            		continue;
                    try
                    {
                        foreach (string sID1 in rkEnumerator.GetSubKeyNames())
                        {
                            RegistryKey rkID1 = OpenToRead(rkEnumerator, sID1);
                            if (rkID1 == null)
                                continue;
                            try
                            {
                                foreach (string sID2 in rkID1.GetSubKeyNames())
                                {
                                    RegistryKey rkID2 = OpenToRead(rkID1, sID2);
                                    if (rkID2 == null)
                                        continue;
                                    try
                                    {
                                        // SerEnum has many moving parts
                                        string serv = rkID2.GetValue("Service") as string;
                                        // Only the FTSER2K and usbser services count as SerEnum
                                        // style. A missing or empty Service value is treated as
                                        // not serial.
                                        if (String.IsNullOrEmpty(serv) || ((serv != "FTSER2K") && (serv != "usbser")))
                                        {
                                            // This continue still runs the finally below, so rkID2
                                            // is disposed.
                                            if (serialOnly)
                                                continue;
                                            // not serenum style
                                            rv.Add(new FoundDevice() {
                                                IsSerEnum = false,
                                                FriendlyName = rkID2.GetValue("FriendlyName") as string ?? "",
                                                Service = rkID2.GetValue("Service") as string ?? "",
                                                ID1 = sID1,
                                                ID2 = sID2,
                                                Path = sEnumerator + "\\" + sID1 + "\\" + sID2
                                            });
                                        }
                                        else
                                        {
                                            // SerEnum style
                                            using (RegistryKey key = OpenToRead(rkID2, @"Device Parameters"))
                                            {
                                                // PortName stays "" when "Device Parameters" is
                                                // missing or unreadable.
                                                rv.Add(new FoundDevice()
                                                {
                                                    IsSerEnum = true,
                                                    FriendlyName = rkID2.GetValue("FriendlyName") as string ?? "",
                                                    Service = rkID2.GetValue("Service") as string ?? "",
                                                    ID1 = sID1,
                                                    ID2 = sID2,
                                                    Path = sEnumerator + "\\" + sID1 + "\\" + sID2,
                                                    // Not sure if this is resilient ... could be multiple ... but ive never seen it
                                                    Mfg = rkID2.GetValue("Mfg") as string ?? "",
                                                    DeviceDesc = rkID2.GetValue("DeviceDesc") as string ?? "",
                                                    PortName = key == null ? "": (key.GetValue("PortName") as string ?? "")
                                                });
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (rkID2 != null)
                                            rkID2.Dispose();
                                    }
                                }
                            }
                            finally
                            {
                                if (rkID1 != null)
                                    rkID1.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if (rkEnumerator != null)
                            rkEnumerator.Dispose();
                    }
					
				}
			}
		// This is an empty list, not null, when no device matches.
		return rv;
	}
	#endregion
}
}
