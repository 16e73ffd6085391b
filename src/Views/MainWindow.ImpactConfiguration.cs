/*
 * Configures impact and accelerometer monitoring on a signal conditioner channel over the serial
 * port, and drives the impact, relay-tab and rod drop controls that go with it.
 * ImpactConfiguration checks RPM and threshold, gates on PasswordHandler, builds the channel model
 * with ChannelConfiguration, and, when impactMode is false, also sends relay commands and resends
 * the other channel's model. It then sends the model and filter commands and reports progress at
 * 0, 15, 25, 50 and 75. Both configuration methods clear the shared _impactSet flag first and set
 * it only once InitiateCommands succeeds. Each successful send in this file ends by writing
 * "fact\r" and pausing 200 ms. The channel strings _CH1 and _CH2 select which set of CH1 or CH2
 * controls, dictionaries and unit objects a method works on.
 */
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Views;
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading;



namespace _5580_Signal_Conditioner.Views
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        // This will be run to reset the impact config dictionaries to the current configuration for actively monitored channels
        private void ImpactConfigDictsReset(Dictionary<string, string> factConfigDict, Dictionary<string, string> modlConfDict, Dictionary<string, string> inputsDict)
        {
            // Assign old values to new impact values
            modlConfDict["inSignal"] = factConfigDict["inSignal"];
            // Input signal, full-scale range and sensor input are copied from factConfigDict, so a
            // missing key there throws KeyNotFoundException. The band-pass ends are forced to "0"
            // rather than copied, so any band-pass in the old configuration is dropped.
            modlConfDict["fsRange"] = factConfigDict["fsRange"];
            modlConfDict["sensIn"] = factConfigDict["sensIn"];
            modlConfDict["bpHigh"] = "0";
            modlConfDict["bpLow"] = "0";

            // Set the impact selected inputs dictionary in the Commands file which will be used to set up the command packets.
            inputsDict["bpLow"] = modlConfDict["bpLow"];
            // The band-pass values are read back from modlConfDict, which was just set to "0", so
            // modlConfDict must be written first. Both target dictionaries end with the same five
            // values. Writing through the indexer adds any key that is not present yet.
            inputsDict["bpHigh"] = modlConfDict["bpHigh"];
            inputsDict["inSignal"] = factConfigDict["inSignal"];
            inputsDict["fsRange"] = factConfigDict["fsRange"];
            inputsDict["sensIn"] = factConfigDict["sensIn"];
        }

        /// <summary>
        /// Uses information from InitImpactModel to set up a command package to send to the attached unit to set up an impact channel. 
        /// Function can also update the channel if only the threshold, rpm, or level 2/level 3 behavior is updated and not the entire config
        /// </summary>
        private void ImpactConfiguration(IProgress<int> impactprogressbarProgress, bool impactMode, UnitConfig ImpactModel)
        {
            // _impactSet is cleared before any check, so every early return, failed send or
            // exception before the success step leaves it false.
            bool validModel = false;
            _impactSet = false;

            // Newer firmware: carry the relay output setting over to the unit model
            if (!VersionManager.LegacyFirmware)
            {
                // Only firmware that is not legacy gets the relay output carried over. Both
                // channels take the value from ConfigDictCH1["relayOut"].
                SignalConditionerCH1.RelayID = ConfigDictCH1["relayOut"];

                // CH2 gets the relay setting only when CH1 reports CH2 compatibility and CH2 is
                // enabled.
                if (SignalConditionerCH1.CH2Compatible() && (SignalConditionerCH2.IsEnabled()))
                {
                    SignalConditionerCH2.RelayID = ConfigDictCH1["relayOut"];
                }
            }
            
            // Perform the configuration in a try-catch block to catch errors in sending commands, etc (ie the Unit has changed after app was started)
            try
            {
                // Only validate RPM and threshold if a new configuration is being set
                if (impactMode)
                {
                    // Validation uses CH1's Impact object for either channel. On failure a message
                    // box is shown and the method returns before the password prompt or any
                    // command.
                    if (!SignalConditionerCH1.Impact.ValidateRPM(ImpactModel.RPM))
                    {
                        MessageBox.Show("RPM must be between 120 and 6000", "Impact " + ImpactModel.DeviceChannelID.ToUpper(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // PeriodValue is round(960 / RPM * 10). For RPM "3000": 960 / 3000 = 0.32,
                    // times 10 = 3.2, which rounds to "3". For RPM "120": 8 times 10 = "80".
                    // Math.Round uses banker's rounding by default, so an exact .5 goes to the
                    // even neighbour. A parse failure throws into the catch at the end.
                    ImpactModel.PeriodValue = $"{Math.Round(960 / double.Parse(ImpactModel.RPM) * 10, 0)}";

                    // This check applies to the ThresholdValue passed in with the model. The input
                    // box value that may replace it is read in the Dispatcher block below.
                    if (!SignalConditionerCH1.Impact.ValidateThreshold(ImpactModel.ThresholdValue))
                    {
                        MessageBox.Show("Threshold must be between 1 and 4095", "Impact " + ImpactModel.DeviceChannelID.ToUpper(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // Take the threshold from the input box when a current threshold is shown
                    Dispatcher.Invoke(() =>
                    {
                        // WPF controls can only be read on their owning thread. Dispatcher.Invoke
                        // runs this block there and blocks until it finishes. Any DeviceChannelID
                        // other than _CH1 or _CH2 leaves the threshold unchanged.
                        if (ImpactModel.DeviceChannelID == _CH1)
                        {
                            // A non-empty current threshold means SetImpactInfoFromUnit has filled
                            // this channel, so the input box value overrides the model's.
                            // ImpactDisableInfoCH1 empties the field, and then the model's value
                            // is kept.
                            if (currentThresholdCH1.Text != "")
                            {
                                ImpactModel.ThresholdValue = thresholdInputTextCH1.Text;
                            }
                        }
                        else if (ImpactModel.DeviceChannelID == _CH2)
                        {
                            if (currentThresholdCH2.Text != "")
                            {
                                ImpactModel.ThresholdValue = thresholdInputTextCH2.Text;
                            }
                        }
                    });
                }
                // The method sets UserSettings.UserPassword only through PasswordHandler and never
                // clears it first. An earlier grant therefore lets the configuration proceed.
                // Without a password the method ends silently after the checks.
                PasswordHandler();     // If no password was previously provided, this will prompt for it
                if (UserSettings.UserPassword)
                {
                    // The "I" suffix marks the range in the form ChannelConfiguration and
                    // FullScaleID take. The dictionaries keep the bare range.
                    string chFSRange = ImpactModel.FullScaleRange + "I";
                    if (chFSRange == "")
                    {
                        return;
                    }
                    // An empty FullScaleRange leaves only the suffix, so the range is taken from
                    // the channel's config dictionary. For example, ConfigDictCH2["fsRange"] =
                    // "102" gives "102I".
                    if (chFSRange == "I")
                    {
                        ImpactModel.FullScaleRange = ((ImpactModel.DeviceChannelID == _CH1)) ? ConfigDictCH1["fsRange"] : ConfigDictCH2["fsRange"];
                        chFSRange = ImpactModel.FullScaleRange + "I";
                    }

                    // For CH1 the legacy ModelPartF is prefixed with the ChannelID, and for CH2 it
                    // is not. With ChannelID 1, chFSRange "102I" and filters "0" and "0", it
                    // becomes "1" + "2" + "102" + "0" + "0". Substring(0, 3) drops the suffix but
                    // needs at least three characters.
                    if (ImpactModel.DeviceChannelID == _CH1)
                    {
                        ImpactSetConfig(ImpactModel);               // Can set the values even for insert probe. It is just info that is not send to the unit
                        // With no braces, the LegacyFirmware test governs only the next
                        // assignment. ChannelConfiguration runs for both firmware kinds.
                        if (VersionManager.LegacyFirmware)
                        ImpactModel.ModelPartF = SignalConditionerCH1.ChannelID.ToString() + "2" + chFSRange.Substring(0, 3) + SignalConditionerCH1.HighPassID + SignalConditionerCH1.LowPassID;
                        // The band is passed in its dashed form, and "0-0" means no band-pass for
                        // an impact channel.
                        validModel = ImpactModel.ChannelConfiguration("2", chFSRange, "0-0", "100A"); 
                        while (!validModel) { }
                    }
                    else
                    {
                        ImpactSetConfig(ImpactModel);               // Can set the values even for insert probe. It is just info that is not send to the unit
                        if (VersionManager.LegacyFirmware)
                        ImpactModel.ModelPartF = "2" + chFSRange.Substring(0, 3) + SignalConditionerCH2.HighPassID + SignalConditionerCH2.LowPassID;
                        validModel = ImpactModel.ChannelConfiguration("2", chFSRange, "0-0", "100A"); 
                        while (!validModel) { }
                    }
                    // The 500 ms pause between reports 0 and 15 only paces the progress bar. No
                    // command is sent in between.
                    impactprogressbarProgress.Report(0);
                    Thread.Sleep(500);
                    impactprogressbarProgress.Report(15);

                    // When impactMode is false, the RPM and threshold checks above were skipped.
                    // This branch rewrites the input signal, range and pulse settings for the
                    // chosen channel and sends relay and companion-channel commands. The else
                    // branch only advances the progress.
                    if (impactMode == false)
                    {
                        bool RelayResp = false;
                        NormevexUnit relayCH;
                       
                        // Set up inserted probe commands - if only updating state of the unit, no need for these commands
                        if (ImpactModel.DeviceChannelID == _CH1)
                        {
                            // The selected-inputs dictionary, the config dictionary and the unit
                            // object get the same input "2", range and pulse "0", so later command
                            // building and screen refresh agree. Only FullScaleID gets the "I"
                            // suffix.
                            Commands.selectedInputsDictCH1["inSignal"] = "2";
                            Commands.selectedInputsDictCH1["fsRange"] = ImpactModel.FullScaleRange;
                            ConfigDictCH1["inSignal"] = "2";
                            ConfigDictCH1["fsRange"] = ImpactModel.FullScaleRange;
                            ConfigDictCH1["pulseRev"] = "0";
                            SignalConditionerCH1.InputID = "2";
                            SignalConditionerCH1.FullScaleID = ImpactModel.FullScaleRange + "I";
                            SignalConditionerCH1.PulseID = "0";
                            Commands.selectedInputsDictCH1["pulseRev"] = "0";
                            // relayCH decides whose Relay object is scaled and sent below.
                            relayCH = SignalConditionerCH1;
                        }
                        else
                        {
                            Commands.selectedInputsDictCH2["inSignal"] = "2";
                            Commands.selectedInputsDictCH2["fsRange"] = ImpactModel.FullScaleRange;
                            ConfigDictCH2["inSignal"] = "2";
                            ConfigDictCH2["fsRange"] = ImpactModel.FullScaleRange;
                            ConfigDictCH2["pulseRev"] = "0";
                            SignalConditionerCH2.InputID = "2";
                            SignalConditionerCH2.FullScaleID = ImpactModel.FullScaleRange + "I";
                            SignalConditionerCH2.PulseID = "0";
                            Commands.selectedInputsDictCH2["pulseRev"] = "0";
                            relayCH = SignalConditionerCH2;
                        }

                        // Set parameters for relay commands
                        Relays scRelay = relayCH.Relay;
                        // Relay support is read from CH1's unit for either channel. A unit without
                        // relays counts as a relay success, so configuration continues.
                        if (SignalConditionerCH1.HasRelays())
                        {
                            // The two levels are half and a quarter of MaxEvents. MaxEvents "10"
                            // gives "5" and "2.5". A non-integer MaxEvents makes int.Parse throw
                            // into the outer catch. A false result from ScaleRelayParameters
                            // returns without a message here.
                            if (!scRelay.ScaleRelayParameters($"{int.Parse(ImpactModel.MaxEvents) * 0.5}", $"{int.Parse(ImpactModel.MaxEvents) * 0.25}", "125", "125"))
                            {
                                return;
                            }
                            // A failed relay send leads to the error box below and ends the method
                            // before any model command.
                            RelayResp = UnitCommands.InitiateRelayCommands(SerialPort, scRelay, "0", VersionManager.NotOkAlarmCompatible);
                        }
                        else
                        {
                            RelayResp = true;
                        }

                        // 25; 50
                        // Send inserted probe model and relay configuration commands to the attached unit
                        if (RelayResp)
                        {
                            // The bar goes from 25 to 50 with a 500 ms pause, matching the 50 the
                            // impactMode branch reaches.
                            impactprogressbarProgress.Report(25);
                            Thread.Sleep(500);
                            impactprogressbarProgress.Report(50);
                        }
                        else
                        {
                            MessageBox.Show("Impact configuration error.\nPlease try again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                        // When DualSensorConfig is 1, the other channel's model is resent
                        // alongside this one. Legacy firmware gets a concatenated configuration
                        // string, and newer firmware gets separate arguments. Either way a
                        // ProcCommand with the other channel's impact range follows.
                        if (ImpactModel.DeviceChannelID == _CH1)
                        {
                            // For CH1 the CH2 resend also needs CH1 to report CH2 compatibility.
                            // It is skipped when CH2's sensor output is already "100A".
                            if (DualSensorConfig == 1 && SignalConditionerCH1.CH2Compatible() && SignalConditionerCH2.SensorOutputID != "100A")
                            {
                                  if (VersionManager.LegacyFirmware)
                                  {
                                      // The CH2 string is input ID + first three characters of
                                      // FullScaleID + high-pass + low-pass. With no ChannelID
                                      // prefix, it matches the CH2 form of ModelPartF.
                                      string ch2Config = SignalConditionerCH2.InputID + SignalConditionerCH2.FullScaleID.Substring(0, 3) + SignalConditionerCH2.HighPassID + SignalConditionerCH2.LowPassID;
                                      UnitCommands.ModlCommand(SerialPort, _CH2, ch2Config, "100", SignalConditionerCH1.HighPassID + SignalConditionerCH1.LowPassID);
                                  }
                                  else if (!VersionManager.LegacyFirmware)
                                  {
                                      UnitCommands.ModlCommand(SerialPort, _CH2, "2", ConfigDictCH2["fsRange"].Substring(0, 3), "0", "0", "100", ConfigDictCH2["pulseRev"]);
                                  }
                                // The ProcCommand runs after either ModlCommand variant.
                                UnitCommands.ProcCommand(SerialPort, "str2", "sa62", SignalConditionerCH2.Impact.Range, "pk");
                            }
                        }
                        else if (ImpactModel.DeviceChannelID == _CH2 )
                        {
                            if (DualSensorConfig == 1 && SignalConditionerCH1.SensorOutputID != "100A")
                            {
                                if (VersionManager.LegacyFirmware) {
                                    // The CH1 string carries the ChannelID prefix, unlike the CH2
                                    // string above.
                                    string ch1Config = SignalConditionerCH1.ChannelID.ToString() + SignalConditionerCH1.InputID + SignalConditionerCH1.FullScaleID.Substring(0, 3) + SignalConditionerCH1.HighPassID + SignalConditionerCH1.LowPassID;
                                    UnitCommands.ModlCommand(SerialPort, _CH1, ch1Config, "100", SignalConditionerCH1.HighPassID.ToString() + SignalConditionerCH1.LowPassID.ToString());
                                }
                                else if (!VersionManager.LegacyFirmware)
                                {
                                    // On newer firmware ConfigDictCH1 is updated before sending,
                                    // so it holds what is sent. For example, FullScaleID "102I" is
                                    // stored as "102".
                                    ConfigDictCH1["fsRange"] = SignalConditionerCH1.FullScaleID.Substring(0, 3);
                                    ConfigDictCH1["chConfig"] = "2";
                                    ConfigDictCH1["sensIn"] = "100";
                                    UnitCommands.ModlCommand(SerialPort, _CH1, "2", SignalConditionerCH1.InputID, ConfigDictCH1["fsRange"], "0", "0", "100", ConfigDictCH1["pulseRev"]);
                                }
                                UnitCommands.ProcCommand(SerialPort, "str1", "sa62", SignalConditionerCH1.Impact.Range, "pk");
                            }
                        }
                    }
                    else
                    {
                        // With impactMode true, no relay or companion commands are sent. The bar
                        // jumps straight to 50 after the pause.
                        Thread.Sleep(500);
                        impactprogressbarProgress.Report(50);
                    }

                    // Send model configuration and impact set commands to unit
                    bool validComms = UnitCommands.InitiateCommands(SerialPort, ImpactModel, true);
                    UnitCommands.InitiateFilterCommands(SerialPort, ImpactModel, true);
                    impactprogressbarProgress.Report(75);

                    if (validComms)
                    {
                        Thread.Sleep(400);      // Allow time for the unit to process the commands

                        // Get the unit configuration to populate on the screen with the new model configuration
                        Dispatcher.Invoke(() =>
                        {
                            // PopulateScreen runs on the UI thread and refreshes the display with
                            // the new model configuration.
                            PopulateScreen();
                            Thread.Sleep(300);
                        });
                        // This is the only place the impact path sets _impactSet. A later
                        // exception, such as from the serial write, leaves it true.
                        _impactSet = true;
                        SerialPort.Write("fact\r");
                        Thread.Sleep(200);
                    }
                    else
                    {
                        // _impactSet stays false after this message.
                        System.Windows.MessageBox.Show("Impact configuration error.\nPlease try again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }
            }
            catch (Exception ex)
            {
                // Parse, substring and serial port exceptions all end here. The exception text is
                // appended to the message.
                System.Windows.MessageBox.Show("ERROR in sending impact configuration" + ex, "Impact", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Sends an accelerometer channel configuration and its relay settings to the attached unit
        /// </summary>
        private void AccelConfiguration(IProgress<int> impactprogressbarProgress, UnitConfig AccelModel)
        {
            // As in ImpactConfiguration, _impactSet is cleared first and set only after
            // InitiateCommands succeeds.
            _impactSet = false;
            bool resp;
            // The full-scale code depends only on MetricUnitsSet: "302" when it is set, "102"
            // otherwise.
            string fsChannel = (MetricUnitsSet) ? "302" : "102";
            // Any DeviceChannelID other than _CH1 selects CH2.
            NormevexUnit accelUnit = (AccelModel.DeviceChannelID == _CH1) ? SignalConditionerCH1 : SignalConditionerCH2;
            // The filter IDs are concatenated without a separator for ModelPartF. High-pass "1"
            // and low-pass "4" give "14" here and "1-4" below.
            string bandpass = accelUnit.HighPassID + accelUnit.LowPassID;
            // ChannelConfiguration takes the band in its dashed form, such as "0-0" or "1-4".
            string bandpassRange = accelUnit.HighPassID + "-" + accelUnit.LowPassID;
            // ModelPartF is set for every firmware kind here, unlike the impact path. With CH1,
            // ChannelID 1, imperial units and filters "0" and "0", it is "1" + "2" + "102" + "00".
            // These lines run before the try, so exceptions from them are not caught by this
            // method.
            AccelModel.ModelPartF = (AccelModel.DeviceChannelID == _CH1) ? SignalConditionerCH1.ChannelID.ToString() + "2" + fsChannel + bandpass : "2" + fsChannel + bandpass;
            // The range carries an "A" suffix here where the impact path uses "I".
            bool validModel = AccelModel.ChannelConfiguration("2", fsChannel + "A", bandpassRange, "100A"); 
            while (!validModel) { }

            try
            {
                impactprogressbarProgress.Report(0);
                Thread.Sleep(500);

                impactprogressbarProgress.Report(15);
                // A switch on _CH1 and _CH2 needs them to be constants. scRelay stays null if the
                // ID matches neither.
                Relays scRelay = null;
                switch (AccelModel.DeviceChannelID)
                {
                    case _CH1:
                        scRelay = SignalConditionerCH1.Relay;
                        break;
                    case _CH2:
                        scRelay = SignalConditionerCH2.Relay;
                        break;
                }

                // Relay commands depend on ConfigDictCH1["relayOut"] for both channels. A
                // non-numeric value throws into the catch.
                if (int.Parse(ConfigDictCH1["relayOut"]) != 0)
                {
                    resp = UnitCommands.InitiateRelayCommands(SerialPort, scRelay, "0", VersionManager.NotOkAlarmCompatible);
                }
                else
                {
                    resp = true;                                // Disabled relays do not need to be sent config commands, just automatically considered good to ensure Accel config works
                }
                // A failed relay send shows an error and returns with _impactSet still false.
                if (resp)
                {
                    impactprogressbarProgress.Report(25);
                    Thread.Sleep(500);
                    impactprogressbarProgress.Report(50);
                }
                else
                {
                    System.Windows.MessageBox.Show("Configuration error.\nPlease try again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Need to set the peak and threshold values as well
                ImpactResetModel(AccelModel);

                // This passes false where the impact path passes true, and no filter commands are
                // sent. If it returns false, no message is shown and the bar stays at 50.
                if (UnitCommands.InitiateCommands(SerialPort, AccelModel, false))
                {
                    _impactSet = true;
                    impactprogressbarProgress.Report(75);
                    Thread.Sleep(500);
                    SerialPort.Write("fact\r");
                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the progress, relay, reset or send steps ends here, and the
                // exception text is shown.
                System.Windows.MessageBox.Show("ERROR: Configuration encountered an error." + ex, "Impact", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Toggles one channel's impact radio button and saves or restores the other channel's.
        /// Disabling first saves the other radio's enabled and checked state into the
        /// BtnImpactEnable fields, then greys it out. Enabling restores it from those fields. Calls
        /// are meant to pair as disable then enable, otherwise the restore uses whatever the fields
        /// last held.
        /// </summary>
        private void EnableImpactRadioButtons(NormevexUnit sigCond, bool enable)
        {
            // In simulation mode no radio button or info block changes.
            if (SimulationMode)
            {
                return;
            }

            Brush enabledColor = (enable) ? (Brush)Brushes.Black : (Brush)Brushes.Gray;
            // The new buttons are placeholders so the variables are never null. A Channel that
            // matches neither case leaves the changes on these unattached controls.
            RadioButton currentRadioButton = new RadioButton();
            RadioButton otherRadioButton = new RadioButton();

            // Store the info for setting the opposite channel back if the one in use is toggled
            bool otherChannelEnabled = false;
            bool otherChannelChecked = false;
            NormevexUnit otherUnit = null;
            switch (sigCond.Channel)
            {
                case _CH1:
                    currentRadioButton = iradioBtnCH1;
                    otherRadioButton = iradioBtnCH2;
                    otherChannelEnabled = BtnImpactEnableCH2;
                    otherChannelChecked = BtnImpactEnableCH2IsChecked;

                    otherUnit = SignalConditionerCH2;
                    break;
                case _CH2:
                    currentRadioButton = iradioBtnCH2;
                    otherRadioButton = iradioBtnCH1;
                    otherChannelEnabled = BtnImpactEnableCH1;
                    otherChannelChecked = BtnImpactEnableCH1IsChecked;

                    otherUnit = SignalConditionerCH1;
                    break;
            }

            // Enable radio buttons
            currentRadioButton.IsEnabled = enable;
            currentRadioButton.Foreground = enabledColor;

            // On enable, the other channel returns to its saved enabled state and colour, and its
            // info block follows its saved checked state.
            if (enable)
            {
                otherRadioButton.IsEnabled = otherChannelEnabled;
                otherRadioButton.Foreground = (otherChannelEnabled) ? Brushes.Black : Brushes.Gray;
                InProgressImpactInfo(otherUnit, otherChannelChecked);
            }
            else
            {
                // The saved state is read before the other radio is disabled. Reading it
                // afterwards would always record IsEnabled as false.
                if (sigCond.Channel == _CH1)
                {
                    BtnImpactEnableCH2 = otherRadioButton.IsEnabled;
                    BtnImpactEnableCH2IsChecked = otherRadioButton.IsChecked.GetValueOrDefault();
                }
                else if (sigCond.Channel == _CH2)
                {
                    BtnImpactEnableCH1 = otherRadioButton.IsEnabled;
                    BtnImpactEnableCH1IsChecked = otherRadioButton.IsChecked.GetValueOrDefault();
                }

                otherRadioButton.IsEnabled = enable;
                otherRadioButton.Foreground = enabledColor;
                // The other channel's info block is greyed out as well.
                InProgressImpactInfo(otherUnit, false);
            }
        }

        // Sets impact units text on the warning and danger blocks of the relay tab
        private void ImpactTextOnRelayTab(string channel)
        {
            // Every warning and danger unit label for the chosen channel gets the same text. Any
            // channel other than _CH1 updates the CH2 labels.
            string unitType = "impacts";

            if (channel == _CH1)
            {
                // Warning
                channel1Alert.Text = unitType;
                // Danger
                channel1Danger.Text = unitType;
                // Warning
                ch1AlertUnits.Text = unitType;
                // Danger
                ch1DangerUnits.Text = unitType;
            }
            else
            {
                // Warning
                channel2Alert.Text = unitType;
                // Danger
                channel2Danger.Text = unitType;
                // Warning
                ch2AlertUnits.Text = unitType;
                // Danger
                ch2DangerUnits.Text = unitType;
            }
        }
        
        /// <summary>
        /// Fills the channel's impact fields from its unit's Impact values. Any channel other than
        /// _CH1 fills CH2.
        /// </summary>
        private void SetImpactInfoFromUnit(string channel)
        {    
            
           if (channel == _CH1)
            {
                cycleTimeCH1.Text = SignalConditionerCH1.Impact.ImpactCycleTime();
                thresholdInputTextCH1.Text = SignalConditionerCH1.Impact.Threshold;
                rpmInputTextCH1.Text = SignalConditionerCH1.Impact.RPM;
                resetTimeCH1.Text = SignalConditionerCH1.Impact.ImpactResetTime();

                // A non-empty current threshold is what ImpactConfiguration later uses to take the
                // threshold from the input box.
                currentThresholdCH1.Text = SignalConditionerCH1.Impact.Threshold;
            }
            else
            {
                cycleTimeCH2.Text = SignalConditionerCH2.Impact.ImpactCycleTime();
                thresholdInputTextCH2.Text = SignalConditionerCH2.Impact.Threshold;
                rpmInputTextCH2.Text = SignalConditionerCH2.Impact.RPM;
                resetTimeCH2.Text = SignalConditionerCH2.Impact.ImpactResetTime();

                currentThresholdCH2.Text = SignalConditionerCH2.Impact.Threshold;
            }
        }

        // Disables impact on both channels
        private void DisableImpact()
        {
            // Both channels are cleared, except in simulation mode, where nothing changes.
            if (!SimulationMode)
            {
                ImpactDisableInfoCH1();
                ImpactDisableInfoCH2();
            }
       }

        /// <summary>
        /// Greys out and empties CH1's impact fields, unchecks its radio button and hides the
        /// shared impact progress bar. The CH2 version leaves the progress bar as it is.
        /// </summary>
        private void ImpactDisableInfoCH1()
        {
            InProgressImpactInfo(SignalConditionerCH1, false);              // Prepare info block for impact

            impactProgressBar.Visibility = Visibility.Hidden;
            actualPkValueCH1.Text = "";
            thresholdInputTextCH1.Text = "";
            rpmInputTextCH1.Text = "";
            cycleTimeCH1.Text = "";
            resetTimeCH1.Text = "";
            // An empty current threshold makes ImpactConfiguration keep the model's threshold
            // rather than the input box value.
            currentThresholdCH1.Text = "";
            currentThresholdCH1.BorderBrush = UISetter.SetColor(UISetter.UIColors.LAVENDER);
            iradioBtnCH1.IsChecked = false;
        }
        private void ImpactDisableInfoCH2()
        {
            InProgressImpactInfo(SignalConditionerCH2, false);              // Prepare info block for impact

            actualPkValueCH2.Text = "";
            thresholdInputTextCH2.Text = "";
            rpmInputTextCH2.Text = "";
            cycleTimeCH2.Text = "";
            resetTimeCH2.Text = "";
            currentThresholdCH2.Text = "";
            currentThresholdCH2.BorderBrush = UISetter.SetColor(UISetter.UIColors.LAVENDER);
            iradioBtnCH2.IsChecked = false;
        }

        /// <summary>
        /// Simulation mode shows fixed sample values. A channel matching neither constant changes
        /// nothing.
        /// </summary>
        private void ImpactPopulateInfoSimulation(string channel)
        {
            if (channel == _CH1)
            {
                thresholdInputTextCH1.Text = "300";
                rpmInputTextCH1.Text = "3000";
            }
            else if (channel == _CH2)
            {
                thresholdInputTextCH2.Text = "300";
                rpmInputTextCH2.Text = "3000";
            }
        }
        /// <summary>
        /// Marks a channel as the active impact channel: enables its info block and radio button,
        /// checks the radio and sets Impact.Checked. The placeholders keep the variables non-null
        /// for an unknown channel.
        /// </summary>
        private void EnableImpactInfo(NormevexUnit sigCond)
        {
            Button peakButton = new Button();
            RadioButton impactRadio = new RadioButton();
            switch (sigCond.Channel)
            {
                case _CH1:
                    peakButton = btnGetPkCH1;
                    impactRadio = iradioBtnCH1;
                    break;
                case _CH2:
                    peakButton = btnGetPkCH2;
                    impactRadio = iradioBtnCH2;
                    break;
            }
            peakButton.Background = Brushes.Gainsboro;
            // The info block is enabled before the radio button is checked.
            InProgressImpactInfo(sigCond, true);

            impactRadio.IsEnabled = true;
            impactRadio.Foreground = Brushes.Black;
            impactRadio.IsChecked = true;

            // Unit is used in funtionality to determine which ison is active (so radio buttons can be toggled)
            sigCond.Impact.Checked = true;

        }
        /// <summary>
        /// Enables or greys out every impact control of one channel. Labels switch between black
        /// and gray, input boxes between white and light gray, and the inputs and the three buttons
        /// follow enable. The new controls are placeholders for a channel that matches neither
        /// case.
        /// </summary>
        private void InProgressImpactInfo(NormevexUnit sigCond, bool enable)
        {
            Brush enabledForeground = (enable) ? Brushes.Black : Brushes.Gray;
            Brush enabledBackground = (enable) ? Brushes.White : Brushes.LightGray;

            TextBlock currentValueLabel = new TextBlock();
            TextBlock actualThresholdLabel = new TextBlock();
            TextBlock thresholdLabel = new TextBlock();
            TextBlock actualThresholdUnits = new TextBlock();
            TextBlock thresholdInputUnits = new TextBlock();
            TextBox thresholdInputText = new TextBox();
            TextBlock currentThresholdLabel = new TextBlock();
            TextBlock currentThresholdUnits = new TextBlock();
            TextBlock rpmLabel = new TextBlock();
            TextBlock rpmValue = new TextBlock();
            TextBox rpmInputText = new TextBox();
            TextBlock cycleTimeLabel = new TextBlock();
            TextBlock cycleTimeUnits = new TextBlock();
            TextBlock resetTimeUnits = new TextBlock();
            TextBlock resetTimeLabel = new TextBlock();
            Button getPkButton = new Button();
            Button sendImpactBtn = new Button();
            Button impactResetBtn = new Button();
            switch (sigCond.Channel)
            {
                case _CH1:
                    currentValueLabel = currentValuesLabelCH1;
                    actualThresholdLabel = actualThresholdLabelCH1;
                    actualThresholdUnits = actualThresholdUnitsCH1;
                    thresholdInputUnits = thresholdInputUnitsCH1;
                    thresholdInputText = thresholdInputTextCH1;
                    thresholdLabel = thresholdInputLabelCH1;
                    currentThresholdLabel = currentThresholdLabelCH1;
                    currentThresholdUnits = currentThresholdUnitsCH1;
                    rpmLabel = rpmLabelCH1;
                    rpmValue = rpmCH1;
                    rpmInputText = rpmInputTextCH1;
                    cycleTimeLabel = cycleTimeLabelCH1;
                    cycleTimeUnits = cycleTimeUnitsCH1;
                    resetTimeUnits = resetTimeUnitsCH1;
                    resetTimeLabel = resetTimeLabelCH1;
                    getPkButton = btnGetPkCH1;
                    sendImpactBtn = btnImpactSendCH1;
                    impactResetBtn = btnImpactResetCH1;
                    break;
                case _CH2:
                    currentValueLabel = currentValuesLabelCH2;
                    actualThresholdLabel = actualThresholdLabelCH2;
                    actualThresholdUnits = actualThresholdUnitsCH2;
                    thresholdInputUnits = thresholdInputUnitsCH2;
                    thresholdInputText = thresholdInputTextCH2;
                    thresholdLabel = thresholdInputLabelCH2;
                    currentThresholdLabel = currentThresholdLabelCH2;
                    currentThresholdUnits = currentThresholdUnitsCH2;
                    rpmLabel = rpmLabelCH2;
                    rpmValue = rpmCH2;
                    rpmInputText = rpmInputTextCH2;
                    cycleTimeLabel = cycleTimeLabelCH2;
                    cycleTimeUnits = cycleTimeUnitsCH2;
                    resetTimeUnits = resetTimeUnitsCH2;
                    resetTimeLabel = resetTimeLabelCH2;
                    getPkButton = btnGetPkCH2;
                    sendImpactBtn = btnImpactSendCH2;
                    impactResetBtn = btnImpactResetCH2;
                    break;
            }
            currentValueLabel.Foreground = enabledForeground;
            actualThresholdLabel.Foreground = enabledForeground;
            thresholdLabel.Foreground = enabledForeground;
            actualThresholdUnits.Foreground = enabledForeground;
            thresholdInputUnits.Foreground = enabledForeground;
            thresholdInputText.Background = enabledBackground;
            currentThresholdLabel.Foreground = enabledForeground;
            currentThresholdUnits.Foreground = enabledForeground;
            thresholdInputText.IsEnabled = enable;

            rpmLabel.Foreground = enabledForeground;
            rpmValue.Foreground = enabledForeground;
            rpmInputText.Background = enabledBackground;
            rpmInputText.IsEnabled = enable;

            cycleTimeLabel.Foreground = enabledForeground;
            cycleTimeUnits.Foreground = enabledForeground;
            resetTimeUnits.Foreground = enabledForeground;
            resetTimeLabel.Foreground = enabledForeground;
            getPkButton.IsEnabled = enable;
            sendImpactBtn.IsEnabled = enable;
            impactResetBtn.IsEnabled = enable;
        }

        /// <summary>
        /// Requests the peak value for a channel and shows it. The peak button is disabled and
        /// turns gainsboro while the request runs, then turns green and is re-enabled in both
        /// modes.
        /// </summary>
        private void GetImpactPeakHelper(string channel)
        {
            Button peakButton = new Button();
            TextBox peakValueText = new TextBox();
            switch (channel)
            {
                case _CH1:
                    peakButton = btnGetPkCH1;
                    peakValueText = actualPkValueCH1;
                    break;
                case _CH2:
                    peakButton = btnGetPkCH2;
                    peakValueText = actualPkValueCH2;
                    break;
            }
            peakButton.IsEnabled = false;
            peakButton.Background = Brushes.Gainsboro;

            // Simulation mode shows a fixed value and a notice instead of querying the unit.
            if (SimulationMode)
            {
                peakValueText.Text = "3.22";
                MessageBox.Show("Peak value displayed is arbitrary to demonstrate functionality. Real operation would display the actual peak value., ", "Impact - Simulation", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // The channel string goes into the command as given. For example, _CH1 produces
                // "gepk c " + _CH1 + "\r".
                SerialPort.Write("gepk c " + channel + "\r");                   // Send peak command to get peak value
                Thread.Sleep(200);                                              // Wait for device to send the information back (Getting pk value can take a couple of cyles to get information --> because the unit has tor reset to 0)
                // A PeakValue of -1 means no reply has arrived yet. DataReceivedHandler replaces
                // it when the unit answers. The wait ends after 2 s without a reply.
                SetTimer(2000);
                // The loop spins until DataReceivedHandler changes PeakValue or WaitFlag is
                // cleared.
                do {} while (PeakValue == -1 && WaitFlag);                      // Wait for change; PeakValue is updated on DataReceivedHandler
                // The timer is stopped and disposed after each wait, so each request creates a new
                // one through SetTimer.
                aTimer.Stop();
                aTimer.Dispose();
                // A PeakValue that is still -1 means the timer ended the wait without a reply.
                if (PeakValue == -1)
                    MessageBox.Show("No peak value received from the unit.", "Impact", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    peakValueText.Text = $"{PeakValue}";
                PeakValue = -1;                                                 // Reset to -1 so that next time the get pk button is clicked this loop will execute
            }
            peakButton.Background = UISetter.SetColor(UISetter.UIColors.GREEN);
            peakButton.IsEnabled = true;
        }

        /// <summary>
        /// Both click handlers differ only in the channel constant they pass.
        /// </summary>
        private void GetImpactPeakCH1_Click(object sender, RoutedEventArgs e)
        {
            GetImpactPeakHelper(_CH1);
        }
        private void GetImpactPeakCH2_Click(object sender, RoutedEventArgs e)
        {
            GetImpactPeakHelper(_CH2);
        }

        /// <summary>
        /// Enables or disables the home, switch, rod drop and advanced settings tabs
        /// </summary>
        private void EnableTabsExceptImpact(bool mode)
        {
            // The same flag is applied to all four tabs; the impact tab is not touched.
            if (mode)
            {
                homeTab.IsEnabled = true;
                switchTab.IsEnabled = true;
                rodDropTab.IsEnabled = true;
                advancedSettings.IsEnabled = true;
            }
            else
            {
                homeTab.IsEnabled = false;
                switchTab.IsEnabled = false;
                rodDropTab.IsEnabled = false;
                advancedSettings.IsEnabled = false;
            }
        }
        /// <summary>
        /// Validates the rod drop inputs for a channel, shows the calculated rod drop and sends the
        /// rod drop commands. It returns true only when the password is granted and the commands
        /// and "fact\r" are written without an exception. Simulation mode shows a notice and
        /// returns false.
        /// </summary>
        public bool RodDropUpdateSend(NormevexUnit sigCond, bool UpdateValues)
        {
            if (SimulationMode)
            {
                System.Windows.MessageBox.Show("Configuration would be sent to a connected unit", "Rod Drop - Simulation Mode", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // UserPassword is cleared first, so the send depends on what PasswordHandler sets
            // during this call.
            UserSettings.UserPassword = false;
            string L1InputValue = "";
            string L2InputValue = "";
            string RPInputValue = "";
            TextBlock calculatedRD = null;

            // The L1, L2 and RP values are read from the channel's text boxes. calculatedRD
            // receives the result.
            switch (sigCond.Channel)
            {
                case _CH1:
                    L1InputValue = ch1L1InputTB.Text;
                    L2InputValue = ch1L2InputTB.Text;
                    RPInputValue = ch1RPInputTB.Text;
                    calculatedRD = calculatedCh1RD;

                    break;
                case _CH2:
                    L1InputValue = ch2L1InputTB.Text;
                    L2InputValue = ch2L2InputTB.Text;
                    RPInputValue = ch2RPInputTB.Text;
                    calculatedRD = calculatedCh2RD;
                    break;
            }

            // On an invalid L1/L2 or RP value the screen is repopulated and nothing is sent.
            if (!sigCond.RodDrop.ValidateL1L2Input(L1InputValue, L2InputValue))
            {
                PopulateScreen();
                return false;
            }

            if (!sigCond.RodDrop.ValidateRPInput(RPInputValue))
            {
                PopulateScreen();
                return false;
            }

            // An empty calculated result stops the send and returns false.
            calculatedRD.Text = sigCond.RodDrop.RDCalculated(L1InputValue, L2InputValue, RPInputValue, sigCond.RodDrop.MidRangeFSVolts);
            if (calculatedRD.Text == "")
            {
                return false;
            }

            if (!SimulationMode)
            {
                // The explanatory message appears only when UpdateValues is false, before the
                // password prompt.
                if (!UpdateValues)
                {
                    MessageBox.Show("This -Vdc value is subtracted from the actual Gap Voltage, and then divided by the appropriate Scale Factor, and then multiplied by the Rod Drop Ratio of (L2/L1) using similar triangles, as in the graphic, to generate the RD (Rod Drop) value.", "Rod Drop", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                try 
                {
                    PasswordHandler();
                    Thread.Sleep(100);
                    if (UserSettings.UserPassword)
                    {
                        // The commands use the inputs as entered, with "e" and the channel's
                        // SetRelays value.
                        UnitCommands.InitiateRodDropCommands(SerialPort, sigCond, L1InputValue, L2InputValue, RPInputValue, "e", sigCond.RodDrop.SetRelays);
                        SerialPort.Write("fact\r");
                        Thread.Sleep(200);
                        return true;
                    }
                }
                catch
                {
                    // Any exception shows this message and falls through to return false.
                    MessageBox.Show("Error: Rod Drop configuration error.\nPlease send settings again", "Rod Drop", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            return false;
        }

        /// <summary>
        /// Disables rod drop on a channel and returns true only when the password is granted and
        /// both writes succeed. For RDChannel "1" the first write is "rode c 1 s d\r". Simulation
        /// mode returns true after a notice.
        /// </summary>
        public bool RodDropDisabledSend(string RDChannel)
        {
            if (SimulationMode)
            {
                System.Windows.MessageBox.Show("Rod Drop disabled.", "Rod Drop - Simulation Mode", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return true;
            }
            // As in RodDropUpdateSend, clearing UserPassword makes the result depend on
            // PasswordHandler in this call.
            UserSettings.UserPassword = false;
            try
            {
                PasswordHandler();       // If no password was previously provided, this will prompt for it
                if (UserSettings.UserPassword)
                {
                    Thread.Sleep(100);
                    SerialPort.Write("rode c " + RDChannel + " s d\r");                // Send Rod Drop command to 5580
                    Thread.Sleep(200);
                    SerialPort.Write("fact\r");
                    Thread.Sleep(200);
                    return true;
                }
            }
            catch
            {
                MessageBox.Show("Error: Rod Drop configuration error.\nPlease send settings again", "Rod Drop", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }

        /// <summary>
        /// Same sequence as RodDropDisabledSend, but ends the command with "e" instead of "d". For
        /// RDChannel "1" the first write is "rode c 1 s e\r".
        /// </summary>
        public bool RodDropEnableSend(string RDChannel)
        {
            if (SimulationMode)
            {
                System.Windows.MessageBox.Show("Rod Drop enabled.", "Rod Drop - Simulation Mode", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return true;
            }
            UserSettings.UserPassword = false;
            try
            {
                PasswordHandler();       // If no password was previously provided, this will prompt for it
                if (UserSettings.UserPassword)
                {
                    Thread.Sleep(100);
                    SerialPort.Write("rode c " + RDChannel + " s e\r");                // Send Rod Drop command to 5580
                    Thread.Sleep(200);
                    SerialPort.Write("fact\r");
                    Thread.Sleep(200);
                    return true;
                }
            }
            catch
            {
                // Any exception shows this message and leads to returning false.
                MessageBox.Show("Error: Rod Drop configuration error.\nPlease send settings again", "Rod Drop", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }
    }
}
