/*
 * Sends a reset code typed by the user to the unit over a serial port owned by the caller, then
 * asks MainWindow.GetBackDoorStatus whether the unit accepted it. An accepted code brings a
 * confirmation and closes the dialog. A rejected code, or any exception thrown while writing,
 * brings a message and leaves the dialog open for another try.
 */
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.IO.Ports;

namespace _5580_Signal_Conditioner.Views
{
    public partial class ForgotPassword : Window
    {
        private readonly SerialPort CurrentPort;
        private bool UnitUnlocked;

        public ForgotPassword(SerialPort UnitsCurrPort)
        {
            InitializeComponent();
            CurrentPort = UnitsCurrPort;
        }

        private void BackDoorPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ForgotPasswordEnterBtn_Click(this, new RoutedEventArgs());
        }

        private void ForgotPasswordEnterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so a result from an earlier attempt can't decide this one.
            UnitUnlocked = false;
            try
            {
                CurrentPort.Write("bckd p " + BackDoorPassword.Text + "\r");
                // These pauses, 100 ms and then 150 ms, block the calling thread before the status
                // is read from MainWindow.
                Thread.Sleep(100);
                CurrentPort.Write("\r");
                Thread.Sleep(150);

                UnitUnlocked = MainWindow.GetBackDoorStatus();
                if (UnitUnlocked)
                {
                    MessageBox.Show("Password has been reset to default: 'mtrx'",
                        "Password Reset", MessageBoxButton.OK, MessageBoxImage.Information);
                    Close();
                }
                else
                    MessageBox.Show("Password Not Recognized\nPlease check that all inputs are correct",
                        "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                MessageBox.Show("Password Error:\nPlease check that all inputs are correct", "Invalid Password",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ForgotPasswordCancelBtn_Click(object sender, RoutedEventArgs e) => Close();
    }
}
