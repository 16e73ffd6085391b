/*
 * Asks for the unit's password, sends it as an unlock command over the given serial port and reads
 * the result from MainWindow.GetLockStatus. The window is shown modally, and afterwards its caller
 * reads ReceivedPassword, KeepPassword and SavedPassword. These tell it whether the unit was
 * unlocked and whether the password should be kept. A check box sets KeepPassword, and a link
 * opens the password-change dialog on the same port.
 */
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace _5580_Signal_Conditioner.Views
{
    public partial class PasswordWindow
    {
        private bool UnitUnlocked;

        public bool ReceivedPassword { get; set; }
        public string SavedPassword { get; set; }
        public string Password_AK { get; set; }
        private bool Channel2_SW { get; set; }
        public bool KeepPassword { get; set; }
        public string EnteredPassword { get; set; }
        public SerialPort CurrentPort { get; set; }

        public PasswordWindow(SerialPort SerialPort)
        {
            InitializeComponent();

            CurrentPort = SerialPort;
            // KeepPassword has no initializer and nothing sets it before this line, so the box
            // always starts unchecked here.
            passwordCheckBox.IsChecked = KeepPassword;
            // Read once at construction; when set, a successful password is also copied to
            // Password_AK.
            Channel2_SW = ChangeConfig.Chann2_sw;
        }

        private void userPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                PasswordEnterBtn_Click(this, new RoutedEventArgs());
        }

        private void PasswordEnterBtn_Click(object sender, RoutedEventArgs e)
        {
            UnitUnlocked = false;
            try
            {
                Thread.Sleep(200);
                CurrentPort.Write("unlk " + userPassword.Text + "\r");
                Thread.Sleep(100);
                CurrentPort.Write("\r");
                Thread.Sleep(100);
                UnitUnlocked = MainWindow.GetLockStatus();

                // The typed text goes to MainWindow whether or not the unit accepted it.
                MainWindow.Set_MCU_reset__PWRD(userPassword.Text);

                if (UnitUnlocked)
                {
                    // SavedPassword is written only when the keep box is checked; otherwise it
                    // keeps whatever value it had.
                    if (KeepPassword) 
                        SavedPassword = userPassword.Text;
                    if (Channel2_SW)
                        Password_AK = userPassword.Text;
                    ReceivedPassword = true;
                    Close();
                }
                else
                    MessageBox.Show("Password Not Recognized\nPlease check that all inputs are correct",
                        "Invalid Password",
                        MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                MessageBox.Show("Password Error:\nPlease check that all inputs are correct", "Invalid Password",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void PasswordCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both flags are cleared, so a caller reading them after the dialog sees no password
            // and no wish to keep one.
            KeepPassword = false;
            ReceivedPassword = false;
            userPassword.Text = "";
            Close();
        }

        private void DoNotShow_Checked(object sender, RoutedEventArgs e)
        {
            KeepPassword = true;
            userPassword.Focus();
            Keyboard.Focus(userPassword);
        }

        private void DoNotShow_Unchecked(object sender, RoutedEventArgs e)
        {
            KeepPassword = false;
            userPassword.Focus();
            Keyboard.Focus(userPassword);
        }
        
        private void Label_Click(object sender, MouseButtonEventArgs e)
        {
            PasswordChange dialog = new PasswordChange(CurrentPort);
            dialog.ShowDialog();
        }
    }
}
