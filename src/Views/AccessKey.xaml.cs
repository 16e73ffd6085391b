/*
 * Dialog that unlocks channel 2 with an access key. On hardware, it writes the key to the supplied
 * serial port, then reads the result back through MainWindow.GetCh2UnlockStatus. In simulation
 * mode, it compares the text with a fixed literal instead. The caller reads AccessGranted or
 * SimulationAccessGranted after the window closes. Both stay false unless a matching key closes
 * the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using System.Timers;
using System.Threading;

namespace _5580_Signal_Conditioner.Views
{
    public partial class AccessKey : Window
    {
        /// <summary>
        /// The port comes from the caller. This dialog writes to it but never opens or closes it.
        /// </summary>
        public SerialPort CurrentPort { get; set; }
        private bool UnitUnlocked = false;
        private readonly bool SimulationMode;
        public bool AccessGranted { get; set; }
        private bool SimulationAccessDeny = false;
        public bool SimulationAccessGranted { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public AccessKey(SerialPort SerialPort)
        {
            InitializeComponent();

            CurrentPort = SerialPort;
            // Simulation mode is captured once here, so changing ChangeConfig later does not
            // affect an already open dialog.
            SimulationMode = ChangeConfig.SimulationMode;

            Keyboard.Focus(accessKey);
        }

        private void AccessBtn_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return runs the same logic as the Enter button.
            if (e.Key == Key.Return)
                EnterBtn_Click(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Click Set to apply the changes to the hardware and software.
        /// </summary>
        private void EnterBtn_Click(object sender, RoutedEventArgs e)
        {
            UnitUnlocked = false; // Initialize for each set click.

            if (!SimulationMode)
            {
                // Only a key of exactly 15 characters is sent to the unit. Any other length is
                // rejected locally.
                if (accessKey.Text.ToCharArray().Length == 15)
                {
                    try
                    {
                        // The key is sent as part of the "ch2u p" command. A 100 ms pause and an
                        // extra carriage return follow it before the unit's status is queried.
                        CurrentPort.Write("ch2u p " + accessKey.Text + "\r");
                        Thread.Sleep(100);   // Default 100ms
                        CurrentPort.Write("\r");
                        Thread.Sleep(100);

                        // Success is judged by the status read back from the unit, not by whether
                        // the write succeeded.
                        UnitUnlocked = MainWindow.GetCh2UnlockStatus();

                        if (UnitUnlocked)
                        {
                            AccessGranted = true;
                            Close();
                        }
                        else
                        {
                            MessageBox.Show("Access Key Error:\nPlease check that all inputs are correct", "Invalid Access Key", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    catch
                    {
                        // Any exception from the port write or the status query shows the same
                        // message as a wrong key and leaves the dialog open.
                        MessageBox.Show("Access Key Error:\nPlease check that all inputs are correct", "Invalid Access Key", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("Access Key should be 15 characters long.\n\nPlease check that all inputs are correct", "Invalid Access Key", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Returning keeps the window open so the user can correct the key.
                    return;
                }
            }
            else // Software Simulation
            {
                for (int i = 0; i < 9; i++)
                {
                    // The deny flag is set when the text differs from the fixed simulation key.
                    if (accessKey.Text != "password")
                        SimulationAccessDeny = true;
                }

                if (!SimulationAccessDeny)
                {
                    SimulationAccessGranted = true;
                    Close();
                }
                else
                {
                    MessageBox.Show("Access Key Not Recognized\nPlease check that all inputs are correct", "Access Key", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // The flag is a field, so it is cleared here to give the next attempt a fresh
                    // comparison.
                    SimulationAccessDeny = false;
                }
            }
        }

        /// <summary>
        /// Close button
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves AccessGranted unset, so the caller sees false.
            Close();
        }
    }
}
