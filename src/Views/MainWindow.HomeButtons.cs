/*
 * Code-behind for the home screen's buttons: connect/disconnect, change configuration, password
 * unlock and refresh, plus the reset that returns the window to its unconnected state. The integer
 * IsConnected works as a toggle for the single Connect button. SetApptoDefault leaves it at 1, a
 * click decrements it to 0 and runs the connect path, and success sets it to 2 so the next click
 * lands on 1 and runs the disconnect path. Connect, Change Configuration and Refresh all talk to
 * the unit over the shared SerialPort, sending "fact\r" and then pausing so the reply can be
 * parsed. Afterwards they rebuild the screen through RetrievingModelNumber and PopulateScreen.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using static _5580_Signal_Conditioner.Utils.Dels;

namespace _5580_Signal_Conditioner.Views
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        //clear ports and reset the settings
        private void SetApptoDefault()
        {
            // Channel labels and the read flag are cleared first, so anything reading channel
            // state during the rest of the reset sees an unread unit.
            LabelChannelOne(false);
            LabelChannelTwo(false);
            SignalConditionerCH1.AfterReadFlag = false;

            SimulationMode = false;
            StaticValuestoDefault();
            btnConnectText.Text = "Connect";

            LblSIL.Text = "";
            SignalConditionerCH1.UnitSettings.SILApproved = "No";

            // Leaving the counter at 1 means the next Connect click decrements it to 0 and takes
            // the connect path in BtnConnect_Click.
            IsConnected = 1;
            UserSettings.UserPassword = false;
            SimulatedCH2AccessEnabled = false;
            _impactSet = false;
            _configDone = false;
            _relaySet = false;
            ChangeConfigUserPassword = null;
            SetNAChannelText(_CH1);

            // Channel 2 widgets are only reset when channel 1 reports channel 2 compatibility;
            // otherwise they are left untouched.
            if (SignalConditionerCH1.CH2Compatible())
            {
                SetNAChannelText(_CH2);
                Channel2ConfigurationLabel.Text = "Channel 2 Configuration";
                channel2EnabledBox.Fill = UISetter.SetColor(UISetter.UIColors.DIMGRAY);
            }

            directionShowMsgCh1 = false;
            directionShowMsgCh2 = false;
            DisableDirectionSettings();
            EnableReverseRotationTab(false);

            RelayClearValues(_CH1);
            RelayClearValues(_CH2);
            RelayDefaultScreen();

            Ch1AlertInputsEnabled(false);
            Ch2AlertInputsEnabled(false);
            NotOkRelaySensor(false);

            RelayClearAll();
            ConnectedStatus("Not Connected");

            RodDropClear(SignalConditionerCH1);
            RodDropClear(SignalConditionerCH2);
            RodDropClearAllChannels();
            DisableImpact();

            // The channel radio buttons are both disabled and greyed, because disabling alone does
            // not change their text colour here.
            iradioBtnCH1.IsEnabled = false;
            iradioBtnCH1.Foreground = Brushes.Gray;
            iradioBtnCH2.IsEnabled = false;
            iradioBtnCH2.Foreground = Brushes.Gray;

            // setUIVisibility takes any number of elements and applies the same visibility to each
            // one.
            setUIVisibility(Visibility.Hidden, RelayType, Channel2, relayProgressBar, statusGrid);
            setUIVisibility(Visibility.Hidden, ch2ARRText, ch2DRRText, ch1ARRText, ch1DRRText);
            ProgressGrid.Visibility = Visibility.Hidden;
            SetGUITabVisibility(true);
            checkBoxUnits.IsChecked = false;
        }

        /// <summary>
        /// Resets the static, window-wide state shared with the other parts of MainWindow. Model
        /// strings, direction selections and the factory and configuration dictionaries become
        /// null, so code that runs before the next read has to tolerate nulls. ConfigurationStatus
        /// becomes empty, which BtnConnect_Click later inspects with Contains.
        /// </summary>
        private static void StaticValuestoDefault()
        {
            InfoInProgress = false;

            GetInfoData = true;
            CH1Scalen2 = null;
            CH2Scalen2 = null;
            if (UserSettings.SavedPassword == "")
            {
                UserSettings.SavedPassword = "";
            }
            MCU_Reset_PWRD = "";
            DualSensorConfig = 0;
            PeakValue = -1;
            Unlocked = false;
            portError = false;
            NormevexPassUnlocked = false;
            Channel2Unlocked = false;
            MCU_Reset_Error = false;
            FW_Configuration_Mode = false;
            ConfigurationStatus = "";
            ConditionerReady = false;
            FIR_Programmed = false;
            FirmwareSet = false;
            SerialNumberSet = false;
            modelCh1FactorySet = false;
            modelCh2FactorySet = false;
            UserSettings.MetricUnits = false;
            completeLine = null;
            ModelNoCH1 = null;
            ModelNoCH2 = null;
            Modelno5580Ch1 = null;
            Modelno5580Ch2 = null;
            DirectionSelectedCH1 = null;
            DirectionSelectedCH2 = null;
            FactDictCH1 = null;
            FactDictCH2 = null;
            ConfigDictCH1 = null;
            ConfigDictCH2 = null;
        }

        /// <summary>
        /// Awaiting Task.Delay yields the UI thread, so the progress bar can repaint and serial
        /// replies can be handled during the pause, unlike the blocking Thread.Sleep calls used
        /// elsewhere.
        /// </summary>
        private async Task PutTaskDelay(int msDelay)
        {
            await Task.Delay(msDelay);
        }

        /// <summary>
        /// Switches the switch, impact, rod drop and advanced settings tabs together. The home tab
        /// and the reverse rotation tab are not affected.
        /// </summary>
        private void EnableTabsExceptHome(bool mode)
        {
            if (mode == true)//Enabled
            {
                switchTab.IsEnabled = true;
                impactTab.IsEnabled = true;
                rodDropTab.IsEnabled = true;
                advancedSettings.IsEnabled = true;
            }
            else
            {
                switchTab.IsEnabled = false;
                impactTab.IsEnabled = false;
                rodDropTab.IsEnabled = false;
                advancedSettings.IsEnabled = false;
            }
        }

        // Displays the Channel headers on the home screen of the GUI 
        private void DisplayChannelHeaderText()
        {
            //Display headers if channel is enabled
            Channel1HeaderHome.Visibility = SignalConditionerCH1.SpecialOptionsEnabled() ? Visibility.Visible : Visibility.Hidden;
            // Visibility follows SpecialOptionsEnabled, while the text picks the first enabled
            // option in the order Impact, Rod Drop, Reverse Rotation. A channel with both impact
            // and rod drop enabled shows only "Impact Enabled", and one with none shows an empty
            // string.
            Channel2HeaderHome.Visibility = SignalConditionerCH2.SpecialOptionsEnabled() ? Visibility.Visible : Visibility.Hidden;

            // Channel 1 Header
            Channel1HeaderHome.Text = SignalConditionerCH1.Impact.Enabled ? "Impact Enabled" :
                                      SignalConditionerCH1.RodDrop.Enabled ? "Rod Drop Enabled" :
                                      SignalConditionerCH1.RR.Enabled ? "Reverse Rotation Enabled" : "";

            // Channel 2 Header
            Channel2HeaderHome.Text = SignalConditionerCH2.Impact.Enabled ? "Impact Enabled" :
                                      SignalConditionerCH2.RodDrop.Enabled ? "Rod Drop Enabled" :
                                      SignalConditionerCH2.RR.Enabled ? "Reverse Rotation Enabled" : "";
        }

        #region Click handlers for buttons and menus
        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Example: after a reset IsConnected is 1, this click makes it 0 and connects, and
            // success sets it to 2. The next click makes it 1 and disconnects. The connect branch
            // only sets the counter back to 2 or 1, so any other resulting value matches neither
            // branch.
            IsConnected--;
            if (IsConnected == 0)
            {
                // Detected runs only while the port is still closed. The tabs shown here depend on
                // firmware capabilities read by VersionManager, and the impact tab is also shown
                // in simulation mode.
                if (!SerialPort.IsOpen)
                {
                    Detected();

                    if (VersionManager.ImpactCompatible || SimulationMode)
                        impactTab.Visibility = Visibility.Visible;

                    btnStartupDelay.Visibility = VersionManager.StartupDelayCompatible ? Visibility.Visible : Visibility.Hidden;
                    rrTab.Visibility = VersionManager.ReverseRotationCompatible ? Visibility.Visible : Visibility.Hidden;

                }

                // In restore-factory mode none of the connect follow-up below runs, and the
                // counter is left at the value produced by the decrement.
                if (!RestoreFactoryMode)
                {
                    if (!portError)
                    {
                        EnableButtons();
                        // Setting 2 means the next click decrements to 1 and takes the disconnect
                        // branch.
                        IsConnected = 2;
                        btnConnectText.Text = "Disconnect";

                        BtnTunningConnect.IsEnabled = false;
                        BtnTunningConnect.Visibility = Visibility.Hidden;
                        BtnStartTunning.IsEnabled = true;

                        setUIVisibility(Visibility.Visible, statusGrid);

                        // Updating GUI for new FW version
                        if (!VersionManager.LegacyFirmware)
                        {
                            PopulateScreen();
                        }
                    }
                    else
                    {
                        // On a port error the counter returns to 1 so the next click retries the
                        // connect path. The flag is cleared so that retry is not blocked, and the
                        // port is dropped from the list and released.
                        IsConnected = 1;
                        portError = false;
                        ConnectPort.RemoveFromList();
                        SerialPort.Close();
                        SerialPort.Dispose();
                    }

                    // This check runs whether or not a port error occurred. When the configuration
                    // is bad on firmware without backwards compatibility, the window is reset and
                    // only the RF configuration button is left usable.
                    if (!VersionManager.BackwardsCompatibility && ConfigurationStatus.Contains("Bad"))
                    {
                        SetApptoDefault();
                        btnRFConfig.IsEnabled = true;

                        btnRFConfig.Foreground = btnRFConfig.IsEnabled ? Brushes.Black : Brushes.Gray;

                        ConfigurationStatus = "Bad";// important this is to make sure the relay don't reset after factory settings
                    }
                }
            }
            else if (IsConnected == 1)//disconect
            {
                // SetApptoDefault already sets the counter back to 1, so the next click connects
                // again.
                SetApptoDefault();
                DisableTunning();                

                // The tuning section is hidden only when the tuning button is not in its "Exit
                // Tunning" state.
                if (BtnStartTunningText.Text != "Exit Tunning") HideTunningSection(true);
                snTunningText.Text = "";
                BtnTunningConnect.IsEnabled = false;
                BtnTunningConnect.Visibility = Visibility.Hidden;           
                BtnStartTunning.IsEnabled = false;


                setUIVisibility(Visibility.Hidden, Channel1HeaderHome, Channel2HeaderHome);
                btnConnectText.Text = "Connect";
                DisableButtons();
                // The port is removed from the list before it is closed and disposed, so a fresh
                // SerialPort must be obtained before any later write.
                ConnectPort.RemoveFromList();
                SerialPort.Close();
                SerialPort.Dispose();
            }
        }

        private void BtnChangeConfig_Click(object sender, RoutedEventArgs e)
        {
            // In simulation mode there is no unit to query, so thresholds and channel numerals
            // come straight from the dialog's returned values.
            if (SimulationMode)
            {
                ChangeConfig ccs = new ChangeConfig(SerialPort, SimulationMode, DualSensorConfig, Modelno5580Ch1,
                    Modelno5580Ch2, SignalConditionerCH1.DisplayedNumeral, SignalConditionerCH2.DisplayedNumeral, 
                    SignalConditionerCH1.Impact.Enabled, SignalConditionerCH2.Impact.Enabled);
                ccs.ShowDialog();
                SimulatedCH2AccessEnabled = ccs.Channel2Enabled;
                DualSensorConfig = ccs.Ch2SensorConfigMode;
                bool configSet = ccs.ConfigSet;
                Modelno5580Ch1 = ccs.ModelCh1;
                Modelno5580Ch2 = ccs.ModelCh2;

                // The three characters starting at index 4 of the channel 1 model are read as a
                // number. Example: "060" gives 60, which falls in 50–78 and selects the
                // 75/60/40/25 levels. Substring or Int32.Parse throws if the model is shorter than
                // seven characters or has non-digits there, and nothing in this method catches
                // that.
                if (Int32.Parse(Modelno5580Ch1.Substring(4,3)) >= 50 && Int32.Parse(Modelno5580Ch1.Substring(4, 3)) <= 78)
                {
                    SignalConditionerCH1.Relay.DangerThresholdLevel = "75";
                    SignalConditionerCH1.Relay.AlertThresholdLevel = "60";
                    SignalConditionerCH1.Relay.AlertUnderThresholdLevel = "40";
                    SignalConditionerCH1.Relay.DangerUnderThresholdLevel = "25";
                }
                else
                {
                    // Outside that range only the danger and alert levels change, and the
                    // under-threshold levels keep their previous values.
                    SignalConditionerCH1.Relay.DangerThresholdLevel = "50";
                    SignalConditionerCH1.Relay.AlertThresholdLevel = "25";
                }

                //check if the sensors are 5580s
                if (Int32.Parse(Modelno5580Ch1.Substring(0, 1)) > 1)
                {
                    // Channel 2's range number comes from the three characters starting at index 2
                    // of its own model string, a different offset from channel 1. This runs only
                    // when the first digit of the channel 1 model is greater than 1.
                    if (Int32.Parse(Modelno5580Ch2.Substring(2, 3)) >= 50 && Int32.Parse(Modelno5580Ch2.Substring(2, 3)) <= 78)
                    {
                        SignalConditionerCH2.Relay.DangerThresholdLevel = "75";
                        SignalConditionerCH2.Relay.AlertThresholdLevel = "60";
                        SignalConditionerCH2.Relay.AlertUnderThresholdLevel = "40";
                        SignalConditionerCH2.Relay.DangerUnderThresholdLevel = "25";
                    }
                    else
                    {
                        SignalConditionerCH2.Relay.DangerThresholdLevel = "50";
                        SignalConditionerCH2.Relay.AlertThresholdLevel = "25";
                    }
                }

                // PopulateScreen can run here and again below when the configuration was also set,
                // so the screen may be rebuilt twice in one click.
                if (SimulatedCH2AccessEnabled == true)
                {
                    SignalConditionerCH2.DisplayedNumeral = Int32.Parse(ccs.ChannelID2);
                    Channel2.Visibility = Visibility.Visible;
                    PopulateScreen();
                }
                if (configSet == true)//Returns False if the user cancels the configuration process halfway through
                {
                    SignalConditionerCH1.DisplayedNumeral = Int32.Parse(ccs.ChannelID1);

                    //check if the sensors are 5580s
                    if (Int32.Parse(Modelno5580Ch1.Substring(0, 1)) > 1)
                    {
                        SignalConditionerCH2.DisplayedNumeral = Int32.Parse(ccs.ChannelID2);
                    }

                    PopulateScreen();
                }
            }
            else if (SerialPort.IsOpen)
            {
                // With a live unit the dialog talks over the same SerialPort, and the results are
                // read back from the unit instead of taken from the dialog.
                ChangeConfig ccs = new ChangeConfig(SerialPort, SimulationMode, DualSensorConfig, Modelno5580Ch1, Modelno5580Ch2, 
                    SignalConditionerCH1.DisplayedNumeral, SignalConditionerCH2.DisplayedNumeral, SignalConditionerCH1.Impact.Enabled, 
                    SignalConditionerCH2.Impact.Enabled);
                ccs.ShowDialog();
                // The password entered in the dialog is kept until a configuration has been sent
                // successfully, and is cleared then.
                ChangeConfigUserPassword = ccs.UserPass;
                bool configSet = ccs.ConfigSet;

                if (ccs.Channel2Enabled == true)
                {
                    Channel2.Visibility = Visibility.Visible;
                    // A failed read returns early, so the configSet handling below is skipped for
                    // this click.
                    if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                    {
                        MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Unit Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                if (configSet == true)//Returns False if the user cancels the configuration process halfway through
                {
                    ChangeConfigUserPassword = null;                    
                    // On legacy firmware PopulateScreen is not called before
                    // RetrievingModelNumber.
                    if (!VersionManager.LegacyFirmware)
                    {
                        PopulateScreen();
                    }

                    if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                    {
                        MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Unit Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                else
                {
                    // A dialog exception or MCU reset error is handled like a disconnect.
                    // SetApptoDefault leaves the counter at 1, so the Connect button connects
                    // again next time.
                    if (ccs.Exception_Thrown || Get_MCU_reset__Error())
                    {
                        SetApptoDefault();
                        btnConnectText.Text = "Connect";
                        DisableButtons();
                        ConnectPort.RemoveFromList();
                        SerialPort.Close();
                        SerialPort.Dispose();
                        return;
                    }
                    // After a cancel the factory settings are requested again so the screen
                    // matches what the unit actually holds. The 150 ms blocking sleep gives the
                    // reply time to arrive before the model numbers are read.
                    SerialPort.Write("fact\r");
                    Thread.Sleep(150);
                    Ch2AlertInputsEnabled(false);
                    // On legacy firmware the model strings are rebuilt from the unit's reply, as
                    // after a send, so a range changed on this screen is not kept.
                    if (VersionManager.LegacyFirmware && !RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                    {
                        MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Unit Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    PopulateScreen();
                }
            }
            else
            {
                MessageBox.Show("Device not connected", "Change Configuration", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        } 
        #endregion

        #region password handlers
        /// <summary>
        /// Either shows the password dialog or, if the user chose to keep the password, re-sends
        /// the saved one.
        /// </summary>
        private void PasswordHandler()
        {
            if (!UserSettings.KeepPassword)
            {
                // Dispatcher.Invoke creates and shows the dialog on the UI thread even when the
                // handler is called from another thread, and it blocks the caller until the dialog
                // closes and the three settings are copied.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    PasswordWindow pwd = new PasswordWindow(SerialPort);
                    pwd.ShowDialog();
                    UserSettings.UserPassword = pwd.ReceivedPassword;
                    UserSettings.KeepPassword = pwd.KeepPassword;
                    UserSettings.SavedPassword = pwd.SavedPassword;
                });
            }
            else
            {
                // UserPassword is set to true before the unlock command is sent, and the unit's
                // reply is not checked here. The 150 ms sleep blocks the calling thread while the
                // unit processes "unlk".
                UserSettings.UserPassword = true;
                SerialPort.Write("unlk " + UserSettings.SavedPassword + "\r");
                System.Threading.Thread.Sleep(150);
            }
        } 
        #endregion

        //Simply reads all of the data from the unit.
        private async void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Tabs, Simulation and Connect are disabled as well, because the awaits below return
            // control to the dispatcher and the user could otherwise start another action
            // mid-refresh.
            EnableTabsExceptHome(false);
            btnRefresh.IsEnabled = false;            
            DisableButtons();//disable buttons to prevent sending commands when the app is still updating
            btnSimulation.IsEnabled = false;
            btnConnect.IsEnabled = false;

            if (SimulationMode)
            {
                try
                {
                    progressBar.Value = 0;
                    ProgressGrid.Visibility = Visibility.Visible;
                    
                    // The simulated refresh only animates the bar: 11 steps from 0 to 100 in tens,
                    // each 200 ms apart, so about 2.2 s in total.
                    for (int i = 0; i < 11; i++)
                    {
                        progressBar.Value = i * 10;
                        await PutTaskDelay(200);
                    }
                    //clear graph if is plotting
                    ClearChannel(_CH1);
                    if (SignalConditionerCH1.CH2Compatible())
                        ClearChannel(_CH2);
                    await PutTaskDelay(50);
                    // Firmware version and serial number are always taken from channel 1's unit
                    // info.
                    LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;
                    LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;
                    PopulateScreen();
                    ProgressGrid.Visibility = Visibility.Hidden;
                }
                catch
                {
                    MessageBox.Show("Error reading device configuration", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
            else if (SerialPort.IsOpen)
            {
                try
                {
                    progressBar.Value = 0;
                    ProgressGrid.Visibility = Visibility.Visible;

                    // The read flag and FirmwareSet are cleared before "fact\r" is written, so
                    // only a reply arriving after this write can set the flag again.
                    SignalConditionerCH1.AfterReadFlag = false;
                    FirmwareSet = false;
                    SerialPort.Write("fact\r");
                    progressBar.Value = 15;
                    await PutTaskDelay(200);
                    progressBar.Value = 30;
                    await PutTaskDelay(200);
                    progressBar.Value = 65;
                    ClearChannel(_CH1);
                    if (SignalConditionerCH1.CH2Compatible())
                        ClearChannel(_CH2);
                    // The total wait is 200 + 200 + 50 ms. If the reply has not been processed by
                    // then, AfterReadFlag is still false and the block below is skipped.
                    await PutTaskDelay(50);

                    // The progress overlay is hidden only inside this block, so it stays visible
                    // whenever the flag was not set or an exception was caught.
                    if (SignalConditionerCH1.AfterReadFlag)
                    {
                        LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;
                        LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;

                        // A failed read is reported, and the overlay and controls are still
                        // restored below.
                        if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                        {
                            MessageBox.Show("Error reading device configuration", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                        // Updating GUI for new FW version
                        else if (!VersionManager.LegacyFirmware)
                        {
                            PopulateScreen();
                        }
                        // The short pause lets the bar show 100 before the overlay is hidden.
                        await PutTaskDelay(100);
                        progressBar.Value = 100;
                        ProgressGrid.Visibility = Visibility.Hidden;
                    }
                }
                catch
                {
                    MessageBox.Show("Error reading device configuration", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
            else
            {
                MessageBox.Show("Device not connected", "Refresh", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            // Controls are re-enabled on every path, including errors and the not-connected case.
            // Connect stays disabled in simulation mode.
            btnSimulation.IsEnabled = true;
            btnConnect.IsEnabled = !SimulationMode;

            EnableButtons();
            // Change Configuration stays disabled while channel 1 has reverse rotation enabled,
            // and this overrides whatever EnableButtons set for it.
            btnChangeConfig.IsEnabled = !SignalConditionerCH1.RR.Enabled;
            btnChangeConfig.Foreground = SignalConditionerCH1.RR.Enabled ? Brushes.Gray : Brushes.Black;
            btnRefresh.IsEnabled = true;
            EnableTabsExceptHome(true);
        }
    }
}
