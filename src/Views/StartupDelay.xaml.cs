/*
 * Shows the relay startup delay held for channel one and sends a new value to the unit. A send
 * checks the entry and unlocks the unit, either through PasswordWindow or with a password kept in
 * UserSettings. It then issues the command through Commands.StudCommand and updates the stored
 * value before closing.
 */
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace _5580_Signal_Conditioner.Views
{
    public partial class StartupDelay
    {
        protected SerialPort serialPort;
        private string DelayTime { get; set; }

        private readonly Commands unitCommands = new Commands();
        
        public StartupDelay(SerialPort unitSerialPort)
        {
            InitializeComponent();
            DataContext = this;
            serialPort = unitSerialPort;
            currentStartupDelayTextBox.Text = MainWindow.GetSigCondCH1().Relay.StartupTimeDelay;
        }

        private void BtnStartupDelaySend_Click(object sender, RoutedEventArgs e)
        {
            if (startupDelayInputBox.Text == string.Empty)
            {
                MessageBox.Show("Input cannot be blank", "Startup Delay", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            DelayTime = startupDelayInputBox.Text;

            if (ValidateStartupDelayInput(DelayTime))
            {
                // The unit is unlocked with the user's password, as for the other settings,
                // before the delay command is sent. Without a password nothing is sent.
                if (!UserSettings.KeepPassword)
                {
                    var authWindow = new PasswordWindow(serialPort);
                    authWindow.ShowDialog();
                    // Copying the dialog's choice into UserSettings lets later sends take the
                    // saved-password branch and skip the dialog.
                    UserSettings.KeepPassword = authWindow.KeepPassword;
                    UserSettings.SavedPassword = authWindow.SavedPassword;
                    if (!authWindow.ReceivedPassword)
                        return;
                }
                else
                {
                    serialPort.Write("unlk " + UserSettings.SavedPassword + "\r");
                    // A 50 ms pause separates the unlock line from the bare carriage return.
                    Thread.Sleep(50);
                    serialPort.Write("\r");
                }

                unitCommands.StudCommand(serialPort, DelayTime);

                // The stored value changes only after the command is written, so a cancelled
                // password dialog leaves it as it was.
                MainWindow.GetSigCondCH1().Relay.StartupTimeDelay = DelayTime;
                currentStartupDelayTextBox.Text = MainWindow.GetSigCondCH1().Relay.StartupTimeDelay;
                MessageBox.Show("Startup Delay Set", "Startup Delay");
                Close();
            }
            else
                MessageBox.Show("Startup Delay must be between 0-600 seconds", "Startup Delay "
                    , MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void NumericInputPreview(object sender, TextCompositionEventArgs e)
        {
            Regex r = new Regex("[^0-9]+");
            // Typed text containing any character other than a digit is rejected, so minus signs
            // and decimal points never reach the box by typing.
            e.Handled = r.IsMatch(e.Text);
        }

        private bool ValidateStartupDelayInput(string delayTime)
        {
            // Accepts 0 to 600 inclusive. "600" passes and "601" fails, and a digit string too
            // long for an int fails TryParse and so gets the range message.
            return int.TryParse(delayTime, out int delay) && delay >= 0 && !(delay > 600);
        }
    }
}
