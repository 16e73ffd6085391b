/*
 * Changes the unit's password over the caller's serial port. It checks both text boxes, unlocks
 * the unit with the current password and reads the lock state from MainWindow.GetLockStatus; only
 * if the unit is unlocked does it send the new password. Pressing Return in the new-password box
 * runs the same path as the Enter button. A link offers the reset dialog, which shares the same
 * port.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.IO.Ports;

namespace _5580_Signal_Conditioner.Views
{
    public partial class PasswordChange : Window
    {
        private readonly SerialPort CurrentPort;
        private bool UnitUnlocked;

        public string EnteredPassword { get; set; }

        public PasswordChange(SerialPort UnitsCurrPort)
        {
            InitializeComponent();
            CurrentPort = UnitsCurrPort;
        }

        private void NewPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                PasswordEnterBtn_Click(this, new RoutedEventArgs());
        }

        private void PasswordEnterBtn_Click(object sender, RoutedEventArgs e)
        {
            UnitUnlocked = false;

            // Entries shorter than four characters are refused before anything is sent: "abc"
            // stops here, while "abcd" or "abcde" go on.
            if (PreviousPassword.Text.Length < 4)
            {
                MessageBox.Show("Please check that all inputs are correct", "Invalid Current Password",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (NewPassword.Text.Length < 4)
            {
                MessageBox.Show("New password must be 4 characters long.\nPlease check that all inputs are correct",
                    "Invalid New Password", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The unlock command goes first because the pass command is sent only when
            // GetLockStatus then reports the unit unlocked. A bare carriage return and 100 ms
            // pauses follow it.
            CurrentPort.Write("unlk " + PreviousPassword.Text + "\r");
            Thread.Sleep(100);
            CurrentPort.Write("\r");
            Thread.Sleep(100);

            UnitUnlocked = MainWindow.GetLockStatus();
            if (UnitUnlocked)
            {
                // The new password is sent as typed, and the success message follows without any
                // reply being read.
                CurrentPort.Write("pass " + NewPassword.Text + "\r");
                Thread.Sleep(100);
                MessageBox.Show("Password has changed!", "Success!", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            else
                MessageBox.Show("Existing password was not recognized.\nPlease check that all inputs are correct",
                    "Invalid", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void PasswordCancelBtn_Click(object sender, RoutedEventArgs e) => Close();

        private void ForgotPassword_Click(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult dialogResult = MessageBox.Show(
                "NOTE: This reset option applies only if the default password was changed.\n\n" +
                "To reset your password please contact Normevex for assistance:\n" +
                "+1 555.010.0100\n\n" +
                "Do you have a code to reset the password?", 
                "Forgot Password", MessageBoxButton.YesNo, MessageBoxImage.Information);

            // Any answer but Yes returns without sending anything.
            if (dialogResult != MessageBoxResult.Yes) return;

            ForgotPassword dialog = new ForgotPassword(CurrentPort);
            dialog.ShowDialog();
        }
    }
}
