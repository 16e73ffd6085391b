/*
 * Shows the two measurement channels in the main window and converts their full-scale ranges
 * between unit systems. ChannelTwoConfig fills the CH2 signal conditioner from one of two sources:
 * fixed character positions of the CH2 model string on legacy firmware outside Simulation, or the
 * CH2 config dictionary otherwise. ToggleUnitsPrompt and ToggleMetricUnits write converted ranges
 * back into those same sources and then call PopulateScreen to redraw from them, so the read
 * positions and the write positions must stay aligned. The remaining methods set label text,
 * enabled state, colours and visibility of channel, relay and SIL controls, chosen by the channel
 * strings _CH1 and _CH2. They also depend on call order: ButtonForeColor reads IsEnabled, so it
 * runs after the buttons are toggled, and UpdateSILCheckboxes runs last so that its settings
 * override the ones made before it.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Unit;
using System.Management;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;


namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes configuration objects for Channel 2
        /// </summary>
        private void ChannelTwoConfig()
        {
            // The two branches below test exact opposites, so exactly one runs for a given state.
            // The model string is read at fixed offsets: 0 for input, 2–4 for full scale, 6 and 8
            // for the filters, 10–12 for sensor output and 14–15 for pulses. The string therefore
            // needs at least 16 characters, or Substring throws ArgumentOutOfRangeException.
            if (VersionManager.LegacyFirmware && !SimulationMode)
            {
                SignalConditionerCH2.InputID = Modelno5580Ch2.Substring(0, 1);
                SignalConditionerCH2.InputType = DataSettings.GetInputSignalTypeDescrip(SignalConditionerCH2.InputID);
                // With backwards compatibility, each filter description is looked up on its own
                // from the input and filter IDs. Otherwise both IDs are handed to
                // GetFilterDBDescrip together with FilterRangeList and the conditioner.
                if(VersionManager.BackwardsCompatibility)
                {
                    // The chained assignment stores the same one-character ID both on the
                    // conditioner and on its Filter object, so the two never differ after this
                    // method runs.
                    SignalConditionerCH2.HighPassID = SignalConditionerCH2.Filter.HighPassID = Modelno5580Ch2.Substring(6, 1);
                    SignalConditionerCH2.HighPassFilter = SignalConditionerCH2.Filter.HighPassFilter = DataSettings.GetHighPassFilterDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.HighPassID);
                    SignalConditionerCH2.LowPassID = SignalConditionerCH2.Filter.LowPassID = Modelno5580Ch2.Substring(8, 1);
                    SignalConditionerCH2.LowPassFilter = SignalConditionerCH2.Filter.LowPassFilter = DataSettings.GetLowPassFilterDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.LowPassID);
                }
                else
                {
                    SignalConditionerCH2.HighPassID = SignalConditionerCH2.Filter.HighPassID = Modelno5580Ch2.Substring(6, 1);
                    SignalConditionerCH2.LowPassID = SignalConditionerCH2.Filter.LowPassID = Modelno5580Ch2.Substring(8, 1);
                    DataSettings.GetFilterDBDescrip(FilterRangeList, SignalConditionerCH2, SignalConditionerCH2.HighPassID, SignalConditionerCH2.LowPassID);
                }
                // The ID is the three range digits plus the first character of the InputType
                // description. For example, digits "010" with a description starting with "X" give
                // "010X".
                SignalConditionerCH2.FullScaleID = Modelno5580Ch2.Substring(2,3) + SignalConditionerCH2.InputType.Substring(0,1); // high range inputs like 500ips need this...
                // Int32.Parse throws FormatException if the three range characters are not
                // numeric. For example, "003" parses to 3, passes the test, and the ID becomes
                // "003I". "010" parses to 10, fails, and keeps its type suffix.
                if (SignalConditionerCH2.InputID == "2" && Int32.Parse((Modelno5580Ch2.Substring(2, 3))) <= 3)
                { // low range inputs like 0.5ips need the 'I'
                    SignalConditionerCH2.FullScaleID = Modelno5580Ch2.Substring(2, 3) + "I";
                }

                // The full-scale and sensor-output lookups both need the suffixed IDs built above,
                // so those IDs must be complete before these calls.
                SignalConditionerCH2.FullScaleDescription = DataSettings.GetFSRValRange(SignalConditionerCH2.InputID, SignalConditionerCH2.FullScaleID);
                SignalConditionerCH2.SensorOutputID = Modelno5580Ch2.Substring(10, 3) + SignalConditionerCH2.InputType.Substring(0, 1);
                SignalConditionerCH2.SensorOutputDescription = DataSettings.GetSensorOutputDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.SensorOutputID);
                SignalConditionerCH2.PulseID = Modelno5580Ch2.Substring(14, 2);
                SignalConditionerCH2.PulseDescription = DataSettings.GetPulsesPerRevDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.PulseID);
                // Returning here stops the dictionary branch from running afterwards, even if the
                // flags change during the lookups.
                return;
            }

            if (!VersionManager.LegacyFirmware || SimulationMode)
            {
                // The keys "inSignal", "fsRange", "bpHigh", "bpLow", "sensIn" and "pulseRev" must
                // all be present in ConfigDictCH2. ToggleMetricUnits writes "fsRange" back as
                // exactly three characters.
                SignalConditionerCH2.InputID = ConfigDictCH2["inSignal"];
                SignalConditionerCH2.InputType = DataSettings.GetInputSignalTypeDescrip(SignalConditionerCH2.InputID);
                SignalConditionerCH2.FullScaleID = ConfigDictCH2["fsRange"] + SignalConditionerCH2.InputType[0].ToString();
                // This branch uses AccelerometerInput() and a limit of 4 to choose the 'I' suffix.
                // The legacy branch compares InputID with "2" and uses a limit of 3. For example,
                // fsRange "004" on an accelerometer input becomes "004I".
                if (SignalConditionerCH2.AccelerometerInput() && Int32.Parse((ConfigDictCH2["fsRange"])) <= 4)
                { // low range inputs like 0.5ips need the 'I'
                    SignalConditionerCH2.FullScaleID = ConfigDictCH2["fsRange"] + "I";
                }

                // With impact enabled, the description joins the range and the measurement type
                // with ", ". For example, "A" and "B" give "A, B". Without impact it is the range
                // alone.
                if(SignalConditionerCH2.Impact.Enabled)
                {
                    string val = DataSettings.GetFSRValRange(SignalConditionerCH2.InputID, SignalConditionerCH2.FullScaleID);
                    string measurement = DataSettings.GetFSRMeasurementType(SignalConditionerCH2.InputID, SignalConditionerCH2.FullScaleID);
                    SignalConditionerCH2.FullScaleDescription = val + ", " + measurement;
                }
                else
                {
                    SignalConditionerCH2.FullScaleDescription = DataSettings.GetFSRValRange(SignalConditionerCH2.InputID, SignalConditionerCH2.FullScaleID);
                }

                SignalConditionerCH2.HighPassID = SignalConditionerCH2.Filter.HighPassID = ConfigDictCH2["bpHigh"];
                SignalConditionerCH2.LowPassID = SignalConditionerCH2.Filter.LowPassID = ConfigDictCH2["bpLow"];
                DataSettings.GetFilterDBDescrip(FilterRangeList, SignalConditionerCH2, SignalConditionerCH2.HighPassID, SignalConditionerCH2.LowPassID);
            
                // Built like FullScaleID: the sensIn value plus the first character of InputType.
                // This needs a non-empty InputType, because indexing [0] on an empty string
                // throws.
                SignalConditionerCH2.SensorOutputID = ConfigDictCH2["sensIn"] + SignalConditionerCH2.InputType[0].ToString();
                SignalConditionerCH2.SensorOutputDescription = DataSettings.GetSensorOutputDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.SensorOutputID);
                SignalConditionerCH2.PulseID = ConfigDictCH2["pulseRev"];
                SignalConditionerCH2.PulseDescription = DataSettings.GetPulsesPerRevDescrip(SignalConditionerCH2.InputID, SignalConditionerCH2.PulseID);
            }
        }

        /// <summary>
        /// Writes "N/A" into the display labels of one channel. CH1 covers nine labels, including
        /// the firmware version, serial number and hazards, which only CH1 shows. CH2 covers six.
        /// Any other channel string changes nothing.
        /// </summary>
        private void SetNAChannelText(string channel)
        {
            if (channel == _CH1)
            {
                setTextBlockText("N/A",
                        LblFWVersionVal,
                        LblSerialNoVal,
                        LblModelVal,
                        LblInputSignalTypeVal,
                        LblFSRCH1,
                        LblHighPassFilterVal,
                        LblSensorOutputVal,
                        LblEventsVal,
                        LblHazardsVal);
            }
            else if (channel == _CH2)
            {
                setTextBlockText("N/A",
                        LblModelVal2,
                        LblInputSignalTypeVal2,
                        LblFSRCH2,
                        LblHighPassFilterVal2,
                        LblSensorOutputVal2,
                        LblEventsVal2);
            }
        }

        /// <summary>
        /// Blanks the same label sets that SetNAChannelText fills with "N/A". The CH1/CH2 split and
        /// the no-op for unknown channel strings are the same.
        /// </summary>
        private void ClearChannel(string channel)
        {
            if (channel == _CH1)
            {
                setTextBlockText("",
                    LblFWVersionVal,
                    LblSerialNoVal,
                    LblModelVal,
                    LblInputSignalTypeVal,
                    LblFSRCH1,
                    LblHighPassFilterVal,
                    LblSensorOutputVal,
                    LblEventsVal,
                    LblHazardsVal);
            }
            else if (channel == _CH2)
            {
                setTextBlockText("",
                    LblModelVal2,
                    LblInputSignalTypeVal2,
                    LblFSRCH2,
                    LblHighPassFilterVal2,
                    LblSensorOutputVal2,
                    LblEventsVal2);

            }
        }

        /// <summary>
        /// Sets eight channel captions across the home, relay, impact and direction areas. With
        /// display true, each caption uses unit.DisplayedNumeral. Otherwise it uses the plain chNum
        /// passed in. For example, chNum "2" gives "CH 2 - Alert Level:".
        /// </summary>
        private void ChannelLabels(bool display, NormevexUnit unit,
                                   string chNum,
                                   RadioButton radBtn,
                                   TextBlock chConfigLblHomeTab,
                                   TextBlock chConfigRelayTab,
                                   TextBlock chAText,
                                   TextBlock chDText,
                                   TextBlock impactCHLabel,
                                   TextBlock rdCHLabel,
                                   TextBlock dirCHLabel)
        {
            if (display)
            {
                chConfigLblHomeTab.Text = String.Format("Channel {0} Configuration", unit.DisplayedNumeral);
                chConfigRelayTab.Text = String.Format("Channel {0}", unit.DisplayedNumeral);
                chAText.Text = String.Format("CH {0} - Alert Level:", unit.DisplayedNumeral);
                chDText.Text = String.Format("CH {0} - Danger Level:", unit.DisplayedNumeral);
                impactCHLabel.Text = String.Format("Channel {0} - Impact Measurement", unit.DisplayedNumeral);
                radBtn.Content = String.Format("Channel {0} - Impact Enabled", unit.DisplayedNumeral);
                
                rdCHLabel.Text = String.Format("Channel {0}", unit.DisplayedNumeral);
                dirCHLabel.Text = String.Format("Channel {0}: 4-20mA Direction", unit.DisplayedNumeral);
            }
            else
            {
                chConfigLblHomeTab.Text = "Channel " + chNum + " Configuration";
                chConfigRelayTab.Text = "Channel " + chNum;
                chAText.Text = "CH " + chNum + " - Alert Level:";
                chDText.Text = "CH " + chNum + " - Danger Level:";
                impactCHLabel.Text = "Channel " + chNum + " - Impact Measurement";
                radBtn.Content = "Channel " + chNum + " - Impact Enabled";
                rdCHLabel.Text = "Channel " + chNum;
                dirCHLabel.Text = "Channel " + chNum + ": 4-20mA Direction"; 
            }
            
        }

        /// <summary>
        /// Passes CH1's conditioner, the literal "1" and the CH1 set of controls. The argument
        /// order must match the parameter order of ChannelLabels, because all the controls share
        /// the same types.
        /// </summary>
        private void LabelChannelOne(bool display)
        {
            ChannelLabels(display, SignalConditionerCH1, "1", iradioBtnCH1, Channel1ConfigurationLabel, 
                                                                           Channel1ConfigLabelRelayTab, 
                                                                           channel1AText, 
                                                                           channel1DText, 
                                                                           ImpactChannel1Label,
                                                                           RodDropChannel1Label,
                                                                           directionCH1Text);
        }

        /// <summary>
        /// Same as LabelChannelOne, but with the CH2 conditioner, the literal "2" and the CH2
        /// controls.
        /// </summary>
        private void LabelChannelTwo(bool display)
        {
            ChannelLabels(display, SignalConditionerCH2, "2", iradioBtnCH2, Channel2ConfigurationLabel,
                                                                           Channel2ConfigLabelRelayTab,
                                                                           channel2AText,
                                                                           channel2DText,
                                                                           ImpactChannel2Label,
                                                                           RodDropChannel2Label,
                                                                           directionCH2Text);
        }

        /// <summary>
        /// Enables the six configuration controls and then recolours the buttons. The recolour must
        /// come second, because ButtonForeColor reads the IsEnabled values just set.
        /// </summary>
        private void EnableButtons()
        {
            setUIEnabledStatus(true, 
                                btnChangeConfig, 
                                btnRefresh, 
                                btnRFConfig, 
                                btnCh1SetSCale, 
                                btnCh2SetSCale, 
                                checkBoxUnits);
            ButtonForeColor();
        }

        /// <summary>
        /// Mirror of EnableButtons: it disables the same six controls, then recolours them.
        /// </summary>
        private void DisableButtons()
        {
            setUIEnabledStatus(false, 
                                btnChangeConfig, 
                                btnRefresh, 
                                btnRFConfig, 
                                btnCh1SetSCale, 
                                btnCh2SetSCale, 
                                checkBoxUnits);
            ButtonForeColor();
        }

        /// <summary>
        /// Colours btnChangeConfig, btnRefresh, btnRFConfig and btnConnect black when enabled and
        /// gray when disabled. btnConnect is recoloured here even though the Enable/Disable methods
        /// do not toggle it. btnSimulation is always set to black.
        /// </summary>
        private void ButtonForeColor()
        {
            foreach (var btn in new[] { btnChangeConfig, btnRefresh, btnRFConfig, btnConnect })
            {
                btn.Foreground = btn.IsEnabled ? Brushes.Black : Brushes.Gray;
            }

            btnSimulation.Foreground = Brushes.Black;
        }

        /// <summary>
        /// In Simulation mode the units are converted on screen only, with no checks, prompt or
        /// send. Otherwise the new checkbox state is checked against both channels, converted, and
        /// then either sent to the unit or reverted.
        /// </summary>
        private void ToggleUnitsPrompt(Object sender, RoutedEventArgs e)
        {
            if (SimulationMode)
            {
                ToggleMetricUnits(this, new RoutedEventArgs());
                return;
            }
            else if (!SimulationMode)
            {

                // The cast needs IsChecked to be non-null, which a two-state checkbox provides.
                // The setting is stored before the checks, so every rejection path below must
                // reset it.
                UserSettings.MetricUnits = (bool)checkBoxUnits.IsChecked;

                if (UserSettings.MetricUnits)
                {
                    // Two reasons block a switch to metric, tested in order: an incompatible
                    // full-scale range on either channel, then impact on either channel. CH1 is
                    // tested first in each case, so its ID is reported when both channels match.
                    if ((SignalConditionerCH1.FSRNotMetricCompatible()) ||
                        (SignalConditionerCH2.FSRNotMetricCompatible()))
                    {
                        int channel = (SignalConditionerCH1.FSRNotMetricCompatible())
                            ? SignalConditionerCH1.CustomChannelID
                            : SignalConditionerCH2.CustomChannelID;

                        MessageBox.Show("0-3.0 ips is not available in metric units.",
                                        $"CH{channel} - Velocity Sensor Configuration",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Information);

                        // Resets the stored setting and the checkbox together, so they agree again
                        // before returning without any conversion.
                        UserSettings.MetricUnits = false;
                        checkBoxUnits.IsChecked = false;
                        return;
                    }
                    else if ((SignalConditionerCH1.Impact.Enabled) ||
                        (SignalConditionerCH2.Impact.Enabled))
                    {
                        int channel = (SignalConditionerCH1.Impact.Enabled)
                            ? SignalConditionerCH1.CustomChannelID
                            : SignalConditionerCH2.CustomChannelID;

                        MessageBox.Show("Impact is not compatible with metric units.",
                                        $"CH{channel} - Impact Configuration",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Information);

                        UserSettings.MetricUnits = false;
                        checkBoxUnits.IsChecked = false;
                        return;
                    }
                }

                // The conversion runs before the question, so the screen already shows converted
                // values while the user decides.
                ToggleMetricUnits(this, new RoutedEventArgs());

                MessageBoxResult result = MessageBox.Show("Toggling units requires the converted configuration to be sent to the unit. Would you like to continue and send updates to the unit?",
                    "Units",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        {
                            // Yes passes the converted configuration to the existing change-config
                            // handler and leaves the new units in place.
                            BtnChangeConfig_Click(this, new RoutedEventArgs());
                            return;
                        }
                    // Declining flips the checkbox and the unit setting back and runs the
                    // conversion again to undo it. Closing the dialog returns No, since
                    // MessageBoxResult.No is the default result.
                    case MessageBoxResult.No:
                        {
                            // The ! on a bool? flips true and false, so IsChecked stays non-null
                            // for the cast on the next line.
                            checkBoxUnits.IsChecked = !checkBoxUnits.IsChecked;
                            UserSettings.MetricUnits = (bool)checkBoxUnits.IsChecked;
                            Thread.Sleep(100);
                            ToggleMetricUnits(this, new RoutedEventArgs());
                            Thread.Sleep(100);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// While RestoreFactoryMode is set, nothing is converted and the screen is not repopulated.
        /// Otherwise each convertible channel's range label and stored range are updated, and
        /// PopulateScreen redraws from the stored values.
        /// </summary>
        private void ToggleMetricUnits(Object sender, RoutedEventArgs e)
        {
            //while Impact is enabled, don't toggle units since 4-20 levels get configured off calc = inSig * (13/FSR)
            if(!RestoreFactoryMode)
            {
                if (!SignalConditionerCH1.Impact.Enabled)
                {
                    // CH1 is converted on a CH1-only or two-channel unit. CH2 is only ever
                    // converted inside this CH1 branch, when it is enabled and not in impact mode.
                    if (SignalConditionerCH1.CH1Only() || SignalConditionerCH1.CH2Compatible())
                    {
                        string fsr = ConfigUtils.FindConversionFSR(SignalConditionerCH1);
                        // An empty result from FindConversionFSR means there is no conversion
                        // target, so the label and the stored range stay as they were.
                        if (fsr != "")
                        {
                            LblFSRCH1.Text = DataSettings.GetFSRValRange(SignalConditionerCH1.InputID, fsr);
                            // Only the first three characters are stored, which drops the
                            // input-type suffix. For example, "500V" is stored as "500". Legacy
                            // firmware outside Simulation reads the range from the model strings.
                            if (VersionManager.LegacyFirmware && !SimulationMode)
                                Modelno5580Ch1 = Modelno5580Ch1.Substring(0, 4) + fsr.Substring(0, 3) + Modelno5580Ch1.Substring(7);
                            else
                                ConfigDictCH1["fsRange"] = fsr.Substring(0, 3);
                        }

                        if (SignalConditionerCH2.IsEnabled() && !SignalConditionerCH2.Impact.Enabled)
                        {
                            string fsr2 = ConfigUtils.FindConversionFSR(SignalConditionerCH2);
                            if (fsr2 != "")
                            {
                                LblFSRCH2.Text = DataSettings.GetFSRValRange(SignalConditionerCH2.InputID, fsr2);
                                // CH2 replaces model characters 2–4, the same positions
                                // ChannelTwoConfig reads with Substring(2, 3). fsr2 must have at
                                // least three characters, and the string keeps its length.
                                if (VersionManager.LegacyFirmware && !SimulationMode)
                                    Modelno5580Ch2 = Modelno5580Ch2.Substring(0, 2) + fsr2.Substring(0, 3) + Modelno5580Ch2.Substring(5);
                                else
                                    ConfigDictCH2["fsRange"] = fsr2.Substring(0, 3);
                            }
                        }
                    }
                }
                else
                {
                    // With CH1 in impact mode nothing is converted. The CH2 relay values are
                    // cleared instead, and the screen is still repopulated below.
                    RelayClearValues(_CH2);
                }

                Thread.Sleep(100);
                PopulateScreen();
            }
        }

        /// <summary>
        /// Puts the relay tab back in its default state: it hides the under-level and position
        /// controls of both channels, including the shared over/under headers, and blanks the
        /// position unit labels and all eight level and delay boxes.
        /// </summary>
        private void RelayDefaultScreen()
        {
            setUIVisibility(Visibility.Hidden, 
                            ch1AlertUnderTbx, 
                            ch1DangerUnderTbx, 
                            ch2AlertUnderTbx, 
                            ch2DangerUnderTbx, 
                            ch1APositionUnits, 
                            ch1DPositionUnits, 
                            ch2APositionUnits, 
                            ch2DPositionUnits, 
                            overText, 
                            underText,
                            channel1AlertUnder,
                            channel1DangerUnder,
                            channel2AlertUnder,
                            channel2DangerUnder);

            setTextBlockText("", 
                             ch1APositionUnits, 
                             ch1DPositionUnits, 
                             ch2APositionUnits, 
                             ch2DPositionUnits);
            setTextBoxText("", 
                           ch1AlertLevelTbx, 
                           ch1DangerLevelTbx, 
                           ch1AlertTimeDelay, 
                           ch1DangerTimeDelay, 
                           ch2AlertLevelTbx, 
                           ch2DangerLevelTbx, 
                           ch2AlertTimeDelay, 
                           ch2DangerTimeDelay);

        }

        /// <summary>
        /// The note is visible in black when enabled and hidden in gray otherwise, so the colour
        /// only matters when the note is shown.
        /// </summary>
        private void NotOkRelaySensor(bool enabled)
        {
            if (enabled)
            {
                notokNote.Visibility = Visibility.Visible;
                notokNote.Foreground = Brushes.Black;
            }
            else
            {
                notokNote.Visibility = Visibility.Hidden;
                notokNote.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// For a SIL device, it forces the latch and not-ok options on and locks those checkboxes.
        /// On legacy firmware CH1 gets latch and sensor not-ok. On newer firmware CH1 gets only the
        /// two FSR not-ok boxes, while its latch and sensor boxes keep their current check state
        /// but are still disabled.
        /// </summary>
        private void UpdateSILCheckboxes(bool isSILApproved)
        {
            if(isSILApproved)
            {
                if (VersionManager.LegacyFirmware)
                {
                    setCheckboxCheckStatus(true, ch1AlertLatch, ch1DangerLatch, ch1AlertSensNotOk, ch1DangerSensNotOk);
                }

                if (!VersionManager.LegacyFirmware)
                {
                    ch1AlertFSRNotOk.IsChecked = true;
                    ch1DangerFSRNotOk.IsChecked = true;
                }

                setUIEnabledStatus(false, ch1AlertSensNotOk, 
                                          ch1AlertFSRNotOk, 
                                          ch1DangerSensNotOk, 
                                          ch1DangerFSRNotOk, 
                                          ch1AlertLatch, 
                                          ch1DangerLatch);

                // The selector is disabled but kept at full opacity, while the FailSafe and
                // NotFailSafe options are dimmed to half.
                NormallyOpenCloseSelect.IsEnabled = false;
                NormallyOpenCloseSelect.Opacity = 1;
                FailSafe.Opacity = 0.5;
                NotFailSafe.Opacity = 0.5;
                SILInfoTxt.Text = $"SIL devices are latching and have non-toggleable not ok sensors";

                // For the DeviceType tested here, the SIL text is set but hidden.
                if (SignalConditionerCH1.DeviceType == "5580")
                {
                    SILInfoTxt.Visibility = Visibility.Hidden;
                }

                // CH2 is only locked when its ChannelIsEnabled flag is "e". Its latch and sensor
                // boxes are checked on any firmware, and its FSR boxes too on newer firmware.
                if (SignalConditionerCH2.ChannelIsEnabled == "e")
                {
                    setCheckboxCheckStatus(true, ch2AlertLatch, ch2DangerLatch, ch2AlertSensNotOk, ch2DangerSensNotOk);

                    if (!VersionManager.LegacyFirmware)
                    {
                        ch2AlertFSRNotOk.IsChecked = true;
                        ch2DangerFSRNotOk.IsChecked = true;
                    }

                    setUIEnabledStatus(false, ch2AlertSensNotOk, 
                                              ch2AlertFSRNotOk, 
                                              ch2DangerSensNotOk, 
                                              ch2DangerFSRNotOk, 
                                              ch2AlertLatch, 
                                              ch2DangerLatch);
                }
            } else {
                // The non-SIL path restores the text, the selector and the opacities, but does not
                // re-enable or uncheck any latch or not-ok checkbox.
                SILInfoTxt.Text = "";
                NormallyOpenCloseSelect.IsEnabled = true;
                NormallyOpenCloseSelect.Opacity = 1;
                FailSafe.Opacity = 1;
                NotFailSafe.Opacity = 1;
            }
        }

        /// <summary>
        /// Sends the channel string to the CH1 or CH2 version. Any other value does nothing.
        /// </summary>
        private void AlertInputsEnabled(string channel, bool enabled)
        {
            if(channel == _CH1)
            {
                Ch1AlertInputsEnabled(enabled);
            } 
            else if(channel == _CH2)
            {
                Ch2AlertInputsEnabled(enabled);
            }
        }

        /// <summary>
        /// Besides the CH1 inputs, this also sets the shared relay controls: the send button, the
        /// FailSafe options, the startup delay button and the open/close selector.
        /// </summary>
        private void Ch1AlertInputsEnabled(bool channOneON)
        {
            ch1AlertLevelTbx.IsEnabled = channOneON;
            ch1DangerLevelTbx.IsEnabled = channOneON;
            ch1AlertTimeDelay.IsEnabled = channOneON;
            ch1DangerTimeDelay.IsEnabled = channOneON;
            ch1AlertLatch.IsEnabled = channOneON;
            ch1DangerLatch.IsEnabled = channOneON;
            channel1AText.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            channel1DText.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            ch1AlertUnits.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            ch1DangerUnits.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            channel1AsecText.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            channel1DsecText.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
            ch1AlertLevelTbx.Background = channOneON ? Brushes.White : Brushes.LightGray;
            ch1DangerLevelTbx.Background = channOneON ? Brushes.White : Brushes.LightGray;
            ch1AlertTimeDelay.Background = channOneON ? Brushes.White : Brushes.LightGray;
            ch1DangerTimeDelay.Background = channOneON ? Brushes.White : Brushes.LightGray;
            btnSendRelaySettings.IsEnabled = channOneON;
            FailSafe.IsEnabled = channOneON;
            NotFailSafe.IsEnabled = channOneON;
            btnStartupDelay.IsEnabled = channOneON;
            NormallyOpenCloseSelect.IsEnabled = channOneON;
            NormallyOpenCloseSelect.Opacity = (channOneON) ? 1 : 0.5;

            // The SIL call comes after the generic assignments so that it wins. Its checkboxes and
            // selector stay disabled even when channOneON is true.
            if (SignalConditionerCH1.UnitSettings.SILDevice)
            {
                UpdateSILCheckboxes(SignalConditionerCH1.UnitSettings.SILDevice);
            } else {
                ch1AlertSensNotOk.IsEnabled = channOneON;
                ch1AlertFSRNotOk.IsEnabled = channOneON;
                ch1DangerSensNotOk.IsEnabled = channOneON;
                ch1DangerFSRNotOk.IsEnabled = channOneON;
                ch1AlertLatch.IsEnabled = channOneON;
                ch1DangerLatch.IsEnabled = channOneON;
                ch1AlertLatch.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
                ch1DangerLatch.Foreground = channOneON ? Brushes.Black : Brushes.Gray;
                NormallyOpenCloseSelect.IsEnabled = channOneON;
                NormallyOpenCloseSelect.Opacity = (channOneON) ? 1 : 0.5;
            }

        }

        /// <summary>
        /// Only the CH2 inputs are set here. The shared relay controls are left to
        /// Ch1AlertInputsEnabled, and the not-ok checkboxes are enabled without consulting SIL
        /// state.
        /// </summary>
        private void Ch2AlertInputsEnabled(bool channTwoON)
        {
            setUIEnabledStatus(channTwoON, ch2AlertLevelTbx,
                                           ch2DangerLevelTbx,
                                           ch2AlertTimeDelay,
                                           ch2DangerTimeDelay,
                                           ch2AlertLatch,
                                           ch2DangerLatch);

            Brush foreColor = channTwoON ? Brushes.Black : Brushes.Gray;
            setTextBlockForeground(foreColor, channel2AText, channel2DText, ch2AlertUnits, ch2DangerUnits, channel2AsecText, channel2DsecText);

            Brush backColor = channTwoON ? Brushes.White : Brushes.LightGray;
            setUIBackground(backColor, ch2AlertLevelTbx,
                                       ch2DangerLevelTbx,
                                       ch2AlertTimeDelay,
                                       ch2DangerTimeDelay);
            setUIForeground(foreColor, ch2AlertLatch, ch2DangerLatch);

            setUIEnabledStatus(channTwoON, ch2AlertSensNotOk, ch2AlertFSRNotOk, ch2DangerSensNotOk, ch2DangerFSRNotOk);
        }

        /// <summary>
        /// Shows the position-mode controls of the given channel. Any other channel string does
        /// nothing.
        /// </summary>
        private void PositionVisible(string channel)
        {
            if (channel == _CH1)
            {
                PositionCh1Visible();
            }
            else if (channel == _CH2)
            {
                PositionCh2Visible();
            }
        }

        /// <summary>
        /// Besides the CH1 under-level and position controls, it also shows the shared over/under
        /// headers. The regular CH1 unit labels are blanked, because the position unit labels are
        /// shown in their place.
        /// </summary>
        private void PositionCh1Visible()
        {
            setUIVisibility(Visibility.Visible,
                            overText,
                            underText,
                            ch1APositionUnits,
                            ch1DPositionUnits,
                            channel1AlertUnder,
                            channel1DangerUnder,
                            ch1AlertUnderTbx,
                            ch1DangerUnderTbx);
            setTextBlockText("", ch1AlertUnits, ch1DangerUnits);
        }

        /// <summary>
        /// CH2 counterpart of PositionCh1Visible. It also shows the shared over/under headers and
        /// blanks the regular CH2 unit labels.
        /// </summary>
        private void PositionCh2Visible()
        {
            setUIVisibility(Visibility.Visible,
                            overText,
                            underText,
                            ch2APositionUnits,
                            ch2DPositionUnits,
                            channel2AlertUnder,
                            channel2DangerUnder,
                            ch2AlertUnderTbx,
                            ch2DangerUnderTbx);
            setTextBlockText("", ch2AlertUnits, ch2DangerUnits);
        }

        /// <summary>
        /// Enables the position-mode inputs of the given channel. Any other channel string does
        /// nothing.
        /// </summary>
        private void PositionEnable(string channel)
        {
            if(channel == _CH1)
            {
                Channel1PositionEnabled();
            } 
            else if(channel == _CH2)
            {
                Channel2PositionEnabled();
            }
        }

        /// <summary>
        /// Like Ch1AlertInputsEnabled(true), but it colours the position unit labels instead of the
        /// regular unit labels. It does not touch the send, FailSafe or startup delay controls.
        /// </summary>
        private void Channel1PositionEnabled()
        {
            setTextBlockForeground(Brushes.Black, channel1AText,
                                                  channel1DText,
                                                  ch1APositionUnits,
                                                  ch1DPositionUnits,
                                                  channel1AsecText,
                                                  channel1DsecText);
            setUIEnabledStatus(true, ch1AlertLevelTbx,
                                       ch1DangerLevelTbx,
                                       ch1AlertTimeDelay,
                                       ch1DangerTimeDelay);

            setUIBackground(Brushes.White, ch1AlertLevelTbx,
                                           ch1DangerLevelTbx,
                                           ch1AlertTimeDelay,
                                           ch1DangerTimeDelay);


            NormallyOpenCloseSelect.IsEnabled = true;
            NormallyOpenCloseSelect.Opacity = 1;

            // For a SIL device, UpdateSILCheckboxes runs after the selector was enabled above, so
            // it leaves the selector disabled and the checkboxes locked.
            if (SignalConditionerCH1.UnitSettings.SILDevice)
            {
                UpdateSILCheckboxes(SignalConditionerCH1.UnitSettings.SILDevice);
            } else {
                setUIEnabledStatus(true, ch1AlertLatch, 
                                         ch1DangerLatch, 
                                         ch1AlertSensNotOk, 
                                         ch1AlertFSRNotOk,
                                         ch1DangerSensNotOk,
                                         ch1DangerFSRNotOk);

                setUIForeground(Brushes.Black, ch1AlertLatch, ch1DangerLatch);
            }
        }

        /// <summary>
        /// Enables the CH2 position inputs. Unlike the CH1 version, it does not set the open/close
        /// selector.
        /// </summary>
        private void Channel2PositionEnabled()
        {
            setTextBlockForeground(Brushes.Black, channel2AText,
                                                  channel2DText,
                                                  ch2APositionUnits,
                                                  ch2DPositionUnits,
                                                  channel2AsecText,
                                                  channel2DsecText);

            setUIEnabledStatus(true, ch2AlertLevelTbx,
                                       ch2DangerLevelTbx,
                                       ch2AlertTimeDelay,
                                       ch2DangerTimeDelay);

            setUIBackground(Brushes.White, ch2AlertLevelTbx,
                                           ch2DangerLevelTbx,
                                           ch2AlertTimeDelay,
                                           ch2DangerTimeDelay);

            // SIL status is read from the CH1 conditioner's unit settings here as well.
            // UpdateSILCheckboxes then handles both channels' checkboxes.
            if (SignalConditionerCH1.UnitSettings.SILDevice)
            {
                UpdateSILCheckboxes(SignalConditionerCH1.UnitSettings.SILDevice);
            } else {

                setUIEnabledStatus(true, ch2AlertLatch, 
                                         ch2DangerLatch,
                                         ch2AlertSensNotOk, 
                                         ch2AlertFSRNotOk, 
                                         ch2DangerSensNotOk, 
                                         ch2DangerFSRNotOk);
                setUIForeground(Brushes.Black, ch2AlertLatch, ch2DangerLatch);
            }
        }
    }
}
