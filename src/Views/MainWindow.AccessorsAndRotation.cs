/*
 * Handles the channel 2 scale tuning and startup-delay buttons, exposes static getters and
 * flag-clearing setters over the window's shared static state, and sends reverse-rotation settings
 * to the unit over the serial port. The scale and rotation handlers go through one gate: call
 * PasswordHandler, then act only if UserSettings.UserPassword is true afterwards. Scale tuning
 * writes a calibration command, sends "info" and waits for its reply to refill CH2Scalen2, then
 * shows the read-back, closes the port and returns the window to a disconnected state. Enabling
 * reverse rotation checks both channel units before anything is sent, then refreshes the display
 * and reports a message.
 */
namespace _5580_Signal_Conditioner.Views
{
    using _5580_Signal_Conditioner.DB;
    using _5580_Signal_Conditioner.Unit;
    using _5580_Signal_Conditioner.Utils;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO.Ports;
    using System.Linq;
    using System.Management;
    using System.Windows.Media;

    public partial class MainWindow
    {
        #region Button Clicks

        private void BtnSetScaleCh2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty box, or text that is not a number, is refused with the same message.
            if (!double.TryParse(ch2ScaleInputText.Text, out double scaleInput))
            {
                System.Windows.MessageBox.Show("Input a scale value, then Set Scale", "SA6350 Scale Tunning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            else
            {
                // The button stays disabled on success. It is enabled again on a configuration
                // refusal, a password refusal or an exception.
                btnCh2SetSCale.IsEnabled = false;
                // Cleared first, so a true left over from an earlier check cannot let this write
                // through. Only PasswordHandler setting it again before the check at 47 allows the
                // command.
                UserSettings.UserPassword = false;
                // The box holds the scale in units 100000 times the value sent. For example, 250
                // typed becomes 0.0025.
                double scale = scaleInput / 100000;
                
                // Any other InputID ends the handler here, with no password prompt and nothing
                // sent.
                if (SignalConditionerCH2.InputID != "4")
                {
                    if (System.Windows.MessageBox.Show("Unit not configured for an SA6350 sensor.\n\nPlease change configuration, then tune scale.", "SA6350 Scale Tunning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.OK)
                    {
                        ch2ScaleInputText.Text = "";
                        btnCh2SetSCale.IsEnabled = true;
                    }
                    return;
                }
                
                // Small scales print in exponent form: an input of 1 gives 1E-05, which the
                // default decimal.Parse style does not accept, so NumberStyles.Float is used for
                // it. Plain strings such as "0.0025" go through the default parse.
                decimal newScale = scale.ToString().Contains("E") ? decimal.Parse(scale.ToString(), System.Globalization.NumberStyles.Float) : decimal.Parse(scale.ToString());

                try
                {
                    PasswordHandler();
                    if (UserSettings.UserPassword)
                    {
                        System.Threading.Thread.Sleep(100);
                        // The scale goes out with a point whatever the locale.
                        SerialPort.Write("fcal c ch2 a 5 e " + newScale.ToString(CultureInfo.InvariantCulture) + "\r");

                        System.Threading.Thread.Sleep(200);
                        GetInfoData = true;
                        // Nulled so that the wait below finishes only on a value parsed from this
                        // "info" reply, not on an older one.
                        CH2Scalen2 = null;
                        SerialPort.Write("info\r");

                        System.Threading.Thread.Sleep(100);
                        // Blocks the calling thread until CH2Scalen2 is set again elsewhere, which
                        // is expected to happen while the reply to "info" is parsed, for at most
                        // 2 s. Without a reply the parse below throws, and the catch reports it.
                        SetTimer(2000);
                        while (CH2Scalen2 == null && WaitFlag) { }
                        aTimer.Stop();
                        aTimer.Dispose();
                        // This undoes the division at 30 so the box shows the same units that were
                        // typed. A reply of "0.0025" is shown as 250.
                        double scaleReadBack = double.Parse(CH2Scalen2) * 100000;
                        Ch2ScaleInfo.Text = scaleReadBack.ToString();
                        System.Threading.Thread.Sleep(100);

                        if (System.Windows.MessageBox.Show("Must Power Cycle the unit!", "SA6350 Scale Tunning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.OK)
                        {
                            // After the power-cycle prompt, the connection is torn down and the
                            // tuning controls are reset. Reconnecting has to start again from the
                            // Connect button.
                            SetApptoDefault();
                            DisableTunning();
                            // Disconnected and not tuning, so the next clicks connect and start
                            // tuning.
                            IsConnected = 1;
                            IsTunning = 1;
                            BtnTunningConnect.Visibility = System.Windows.Visibility.Visible;
                            BtnTunningConnect.IsEnabled = true;
                            BtnStartTunning.IsEnabled = false;
                            btnConnectText.Text = "Connect";
                            DisableButtons();
                            ConnectPort.RemoveFromList();
                            SerialPort.Close();
                            SerialPort.Dispose();
                            // Grey marks both scale buttons as inactive until tuning starts again.
                            btnCh1SetSCale.Foreground = System.Windows.Media.Brushes.Gray;
                            btnCh2SetSCale.Foreground = System.Windows.Media.Brushes.Gray;
                            snTunningText.Text = "";
                        }
                    }
                    else
                    {
                        btnCh2SetSCale.IsEnabled = true;
                    }
                }
                catch (Exception error)
                {
                    System.Windows.MessageBox.Show($"Scale could not be set or read back.\n{error.Message}", "SA6350 Scale Tunning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    btnCh2SetSCale.IsEnabled = true;
                }
            }
        }

        private void BtnStartUpDelay_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SimulationMode)
            {
                // In simulation mode no dialog is opened and the serial port is not used.
                System.Windows.MessageBox.Show("Startup delay would accept input and send settings to connected unit.", "Simulation Mode");
            }
            else
            {
                // ShowDialog blocks until the startup-delay window closes. That window is handed
                // this window's open port.
                new StartupDelay(SerialPort).ShowDialog();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// These static members let other windows read the settings and flags that this window
        /// keeps.
        /// </summary>
        public static string GetSavedPassword() => UserSettings.SavedPassword;

        public static bool GetKeepPassword() => UserSettings.KeepPassword;

        public static bool GetLockStatus() => Unlocked;

        public static bool GetBackDoorStatus() => NormevexPassUnlocked;

        public static bool GetCh2UnlockStatus() => Channel2Unlocked;

        public static IList<Signal_FilterRange> GetFilterRangeList() => FilterRangeList;

        public static IList<Signal_FullScaleRange> GetFSRangeList() => FSRList;

        public static bool Get_FIR_Programmed_Status() => FIR_Programmed;

        /// <summary>
        /// Each of the no-argument Set_ methods only clears its flag to false. No caller can set
        /// one of these flags to true through them.
        /// </summary>
        public static void Set_FIR_Programmed_Status() => FIR_Programmed = false;

        public static bool Get_Config_Mode() => FW_Configuration_Mode;

        public static void Set_Config_Mode() => FW_Configuration_Mode = false;

        public static bool Get_MCU_reset__Error() => MCU_Reset_Error;

        public static void Set_MCU_reset_Error() => MCU_Reset_Error = false;

        public static string Get_MCU_reset__PWRD() => MCU_Reset_PWRD;

        public static void Set_MCU_reset__PWRD(string pwrd) => MCU_Reset_PWRD = pwrd;

        public static bool Get_Conditioner_Ready_Flag() => ConditionerReady;

        public static void Set_Conditioner_Ready_Flag() => ConditionerReady = false;

        /// <summary>
        /// An unknown channel string gives "-1" rather than an exception.
        /// </summary>
        public static string Get_ChannelDisplayedNumeral(string channel)
        {
            if (channel == _CH1)
                return SignalConditionerCH1.DisplayedNumeral.ToString();

            if (channel == _CH2)
                return SignalConditionerCH2.DisplayedNumeral.ToString();

            return "-1";
        }

        /// <summary>
        /// Like the other impact getters below, an unknown channel gives an empty string.
        /// Get_IsImpact gives false instead.
        /// </summary>
        public static string Get_iRPM(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.RPM;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.RPM;
            return "";
        }

        public static string Get_iThreshold(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.Threshold;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.Threshold;
            return "";
        }

        public static string Get_iDelta(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.Delta;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.Delta;
            return "";
        }

        public static string Get_iBlankTime(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.BlankTime;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.BlankTime;
            return "";
        }

        public static string Get_iMaxEvents(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.MaxEvents;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.MaxEvents;
            return "";
        }

        public static bool Get_IsImpact(string ch)
        {
            if (ch == _CH1)
                return SignalConditionerCH1.Impact.Enabled;
            if (ch == _CH2)
                return SignalConditionerCH2.Impact.Enabled;
            return false;
        }

        public static bool Get_Backwards_Compatibility() => VersionManager.BackwardsCompatibility;

        public static bool Get_NotOkStatus() => VersionManager.NotOkAlarmCompatible;

        /// <summary>
        /// The not-OK relay settings are read from channel 1 only.
        /// </summary>
        public static string Get_AlertNotOk() => SignalConditionerCH1.Relay.AlertSensorNotOk;

        public static string Get_DangerNotOk() => SignalConditionerCH1.Relay.DangerSensorNotOk;

        public static NormevexUnit GetSigCondCH1() => SignalConditionerCH1;

        public static NormevexUnit GetSigCondCH2() => SignalConditionerCH2;

        #endregion

        #region Rotation

        /// <summary>
        /// The combo text is read through Dispatcher.Invoke, so this can be called from a thread
        /// other than the UI thread. Case is ignored: "CCW" gives 1, while "cw", empty or any other
        /// text gives 0.
        /// </summary>
        private int GetRotationDirection()
        {
            int direction = 0;
            this.Dispatcher.Invoke(() =>
            {
                switch (rrDirectionSelect.Text.ToLower())
                {
                    case "cw":
                        direction = 0;
                        break;
                    case "ccw":
                        direction = 1;
                        break;
                    default:
                        direction = 0;
                        break;
                }
            });
            return direction;
        }

        private void BtnEnableRR_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SimulationMode)
            {
                System.Windows.MessageBox.Show("Reverse Rotation settings would be sent to connected unit.", "Simulation Mode");
            }
            else
            {
                PasswordHandler();

                if (UserSettings.UserPassword)
                {
                    // The message is chosen from the state before the toggle. Disabling keeps it
                    // as is, and on the enabling path any failed check below overwrites it.
                    string message = SignalConditionerCH1.RR.Enabled ? "Reverse rotation disabled" : "Reverse rotation enabled";

                    if (SignalConditionerCH1.RR.Enabled)
                    {
                        // The channel 2 SensorOutputID needs at least three characters, or
                        // Substring throws. The same holds at 305. Disabling sends the "sped"
                        // variant of the command and runs no checks.
                        UnitCommands.ProcCommand(SerialPort, "str2", "mx20-" + SignalConditionerCH2.SensorOutputID.Substring(0, 3), "10-90m", "sped");
                        System.Threading.Thread.Sleep(100);
                        rrEnabledText.Text = "reverse rotation disabled";
                    }
                    else
                    {
                        // Enabling reverse rotation requires both channels to be enabled, both to
                        // have speed probes, the same full-scale ID, a valid RR RPM and pulse ID
                        // "1" on each. These checks run in that order, and the first one that
                        // fails sets the message. If either channel is disabled, nothing is sent
                        // and the message says so.
                        if (SignalConditionerCH1.IsEnabled() && SignalConditionerCH2.IsEnabled())
                        {
                            if (SignalConditionerCH1.HasSpeedProbe() && SignalConditionerCH2.HasSpeedProbe())
                            {
                                if (SignalConditionerCH1.FullScaleID != SignalConditionerCH2.FullScaleID)
                                {
                                    message = "Both channels must be same RPM value";
                                }
                                else
                                {
                                    if (!SignalConditionerCH1.RR.ValidRPM() || !SignalConditionerCH2.RR.ValidRPM())
                                    {
                                        message = "RPM must be 4000 or less for both channels";
                                    }
                                    else
                                    {
                                        if (SignalConditionerCH1.PulseID != "1" || SignalConditionerCH2.PulseID != "1")
                                        {
                                            message = "Both channels must have 1 event per revolution for reverse rotation to be enabled";
                                        }
                                        else
                                        {
                                            // The "rota" command goes first, and then the
                                            // direction from the combo box is sent separately.
                                            UnitCommands.ProcCommand(SerialPort, "str2", "mx20-" + SignalConditionerCH2.SensorOutputID.Substring(0, 3), "10-90m", "rota");
                                            System.Threading.Thread.Sleep(100);
                                            UnitCommands.RotaCommand(SerialPort, GetRotationDirection());
                                            rrEnabledText.Text = "reverse rotation enabled";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                message = "Both channels must be configured for 4000RPM (speed) to enable reverse rotation";
                            }
                        }
                        else
                        {
                            message = "Both channels must be enabled to enable reverse rotation";
                        }
                    }

                    // This runs on every path that passed the password check, whether or not
                    // anything was sent. The refresh reloads the displayed state before the
                    // message appears, and a period is added to each message.
                    System.Threading.Thread.Sleep(100);
                    BtnRefresh_Click(this, new System.Windows.RoutedEventArgs());
                    System.Threading.Thread.Sleep(10);
                    System.Windows.MessageBox.Show(message + ".", "Reverse Rotation");
                }
            }
        }

        /// <summary>
        /// Only the direction is sent here. None of the channel checks used when enabling are
        /// repeated, and the result of RotaCommand is discarded.
        /// </summary>
        private void BtnUpdateRR_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SimulationMode)
            {
                System.Windows.MessageBox.Show("Reverse Rotation settings would be sent to connected unit.", "Simulation Mode");
            }
            else
            {
                PasswordHandler();

                if (UserSettings.UserPassword)
                {
                    _ = UnitCommands.RotaCommand(SerialPort, GetRotationDirection());
                }
            }
        }
        #endregion
    }
}
