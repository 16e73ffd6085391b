/*
 * Finds the signal conditioner's serial port through a WMI query of Plug and Play devices, then
 * opens it. GetCOMPortsInfo scans devices that report no Configuration Manager error. It picks the
 * first one whose caption holds a "(COM" port name and whose device ID holds a fixed
 * vendor/product string, and stores that port name in the shared static signalCOMPort. OpenPort
 * runs the search only while no name is stored, then opens that port at 115200 baud with 8 data
 * bits, no parity and one stop bit. RemoveFromComPortList clears the stored name and the list so
 * that the next OpenPort searches again.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Windows;

namespace _5580_Signal_Conditioner.Unit
{
    class ConnectPort
    {
        /// <summary>
        /// Opens the port.
        /// </summary>
        /// <returns>The port.</returns>
        public static SerialPort OpenPort()
        {
            // The search runs on the first call or after RemoveFromComPortList has cleared the
            // name; otherwise the port name found earlier is reused.
            if (signalCOMPort == null)
            {
                COMPortInfo.GetCOMPortsInfo();
            }
            // A new SerialPort object is made on every call and stored in the static serialPort
            // field, replacing any earlier one.
            serialPort = new SerialPort(signalCOMPort, 115200, Parity.None, 8, StopBits.One);
            try
            {
                serialPort.Open();
            }
            catch
            {
                // The open failure is shown to the user and swallowed, so the returned port may
                // still be closed; callers must check IsOpen before using it.
                MessageBox.Show("Port could not be opened.", "Error");
            }
            return serialPort;
        }

        public static void RemoveFromList()
        {
            // Runs a fresh device search, which sets signalCOMPort again when a matching device is
            // present, and then empties the list that search returned.
            ConnectPort.COMPortInfo.GetCOMPortsInfo().Clear();
        }

        public static void RemoveFromComPortList()
        {
            // Clearing the name makes the next OpenPort call query the devices again instead of
            // reusing the old port.
            signalCOMPort = null;
            ConnectPort.COMPortInfo.ClearcomPortInfoList();
        }
        internal class ProcessConnection
        {
            public static ConnectionOptions ProcessConnectionOptions()
            {
                ConnectionOptions options = new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Authentication = AuthenticationLevel.Default,
                    EnablePrivileges = true
                };
                return options;
            }

            public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
            {
                ManagementScope connectScope = new ManagementScope();
                // The path is the machine name after two backslashes followed by the namespace,
                // e.g. \\PC1\root\CIMV2 for a machine named PC1.
                connectScope.Path = new ManagementPath(@"\\" + machineName + path);
                connectScope.Options = options;
                // Connect throws if the namespace can't be reached; nothing here catches it, so
                // the exception reaches the caller of GetCOMPortsInfo.
                connectScope.Connect();
                return connectScope;
            }
        }

        public class COMPortInfo
        {

            public string Name { get; set; }

            public string Description { get; set; }


            /// <summary>
            /// Replaced with a new list at the start of each search, so it holds at most the one
            /// port found by the latest search.
            /// </summary>
            public static List<COMPortInfo> comPortInfoList;

            public COMPortInfo()
            { }

            public static void ClearcomPortInfoList()
            {
                comPortInfoList.Clear();
            }

            public static List<COMPortInfo> GetCOMPortsInfo()
            {
                comPortInfoList = new List<COMPortInfo>();
                ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
                ManagementScope connectionScope = ProcessConnection.ConnectionScope(Environment.MachineName, options, @"\root\CIMV2");
                ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
                ManagementObjectSearcher comPortSearcher = new ManagementObjectSearcher(connectionScope, objectQuery);
                using (comPortSearcher)
                {
                    string caption = null;
                    foreach (ManagementObject obj in comPortSearcher.Get())
                    {
                        if (obj != null)
                        {
                            object captionObj = obj["Caption"];
                            if (captionObj != null)
                            {
                                caption = captionObj.ToString();
                                if (caption.Contains("(COM"))
                                {
                                    object deviceIdObject = obj["DeviceID"];
                                    if (deviceIdObject != null)
                                    {
                                        // The first device that passes every check ends the
                                        // search, so at most one port is ever listed.
                                        if (deviceIdObject.ToString().Contains("VID_0403+PID_6015"))
                                        {
                                            COMPortInfo comPortInfo = new COMPortInfo();
                                            // Example: the caption "USB Serial Port (COM5)" gives
                                            // "(COM5)" from the last "(COM", and removing both
                                            // brackets leaves "COM5".
                                            comPortInfo.Name = caption.Substring(caption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
                                            signalCOMPort = comPortInfo.Name;
                                            comPortInfo.Description = "Signal Conditioner " + caption;
                                            comPortInfoList.Add(comPortInfo);
                                            return comPortInfoList;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when no device matched: the list is empty and signalCOMPort keeps
                // whatever value it had before.
                return comPortInfoList;
            }
        }
        /// <summary>
        /// Shared by OpenPort and the search; null means no port has been found since start-up or
        /// since the last clear.
        /// </summary>
        public static String signalCOMPort;
        public static SerialPort serialPort;
    }
}
