using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;

namespace _5580_Signal_Conditioner.Views
{
    public partial class MainWindow
    {
        /// <summary>
        /// Reads the unit's replies from the open port for the life of the connection and hands
        /// them, in order, to the line parser.
        /// </summary>
        private class PortManager
        {
            public byte[] buffer;

            /// <summary>
            /// Returns at once; a background thread reads blocks of at most buffer.Length bytes
            /// until the port is closed.
            /// </summary>
            public void DisplayUnitInfo()
            {
                SerialPort port = SerialPort;
                Stream stream = port.BaseStream;
                byte[] block = new byte[buffer.Length];

                new Thread(() =>
                {
                    while (true)
                    {
                        int count;
                        try
                        {
                            count = stream.Read(block, 0, block.Length);
                        }
                        catch (Exception)
                        {
                            // The port was closed, so this connection is over.
                            return;
                        }

                        byte[] data = new byte[count];
                        Array.Copy(block, data, count);
                        try
                        {
                            RaiseAppSerialDataEvent(data);
                        }
                        catch (IOException ex)
                        {
                            portError = true;
                            MessageBox.Show(ex.Message, "5580/SW5580", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }) { IsBackground = true }.Start();
            }
        }
    }
}
