/*
 * Turns the unit's model-number text, or its configuration dictionaries, into per-channel settings
 * and then fills the main window with them. RetrievingModelNumber and RetrievingModelNumberRF turn
 * the raw channel strings into fixed-width model numbers in Modelno5580Ch1/Ch2. ChannelOneConfig
 * decodes those strings, or ConfigDictCH1 on newer firmware or in simulation, into
 * SignalConditionerCH1. PopulateScreen then drives the panels: model labels, channel 2 visibility,
 * rod drop, reverse rotation, impact and relays. Each step chooses between the legacy and newer
 * paths from Utils.VersionManager.LegacyFirmware and SimulationMode, so all of these methods must
 * see the same flags.
 */
using _5580_Signal_Conditioner.Unit;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace _5580_Signal_Conditioner.Views
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Turns the two raw channel strings into Modelno5580Ch1/Ch2 and, where the configuration
        /// allows, fills the screen. Returns false after showing an error dialog or when
        /// PopulateScreen fails, and true otherwise. This includes newer firmware, where it only
        /// copies ModelNoCH1/CH2 and never populates.
        /// </summary>
        private bool RetrievingModelNumber(string modelNo1, string modelNo2)
        {
            // Legacy firmware on real hardware: the strings arrive without the dashes that the
            // fixed offsets in ChannelOneConfig expect, so they are rebuilt here. A leading "0" is
            // reported as an unreadable configuration.
            if (Utils.VersionManager.LegacyFirmware && !SimulationMode)
            {
                if (modelNo1.Substring(0, 1) != "0")
                {
                    // The four inserts put dashes after raw characters 1, 2, 5 and 6, so
                    // "abcdefgh" becomes "a-b-cde-f-gh". Each insert shifts later indices by one,
                    // so their order matters.
                    modelNo1 = modelNo1.Insert(1, "-");
                    modelNo1 = modelNo1.Insert(3, "-");
                    modelNo1 = modelNo1.Insert(7, "-");
                    modelNo1 = modelNo1.Insert(9, "-");

                    // Index 13 of the dashed string is raw index 9. From there the tail must hold
                    // at least two dashes: modNo is the text before the first, fsr the text
                    // between the first and second, and hazUnits the last character. If a dash is
                    // missing, IndexOf returns -1 and Substring throws.
                    var isoUnits = modelNo1.Substring(13);
                    var hazUnits = isoUnits.Substring(isoUnits.Length - 1, 1);
                    var modNo = isoUnits.Substring(0, isoUnits.IndexOf("-")).Trim();

                    var fsr = isoUnits.Substring(modNo.Length + 1, isoUnits.Substring(modNo.Length + 1).IndexOf("-")).Trim();
                    // Zero-padding gives fixed widths: a tail of "12-5-X" yields modNo "012" and
                    // fsr "05", so the rebuilt string ends "012-05-X". In the result, modNo sits
                    // at indices 12-14 (read by ChannelOneConfig as SensorOutputID), fsr at 16-17
                    // (read as PulseID) and hazUnits at 19 (read as HazardousID).
                    if (modNo.Length < 3)
                        while (modNo.Length < 3)
                            modNo = "0" + modNo;
                    if (fsr.Length < 2)
                        while (fsr.Length < 2)
                            fsr = "0" + fsr;
                    Modelno5580Ch1 = modelNo1.Substring(0, 12) + modNo + "-" + fsr + "-" + hazUnits;
                    // The last character of the channel 2 string is stored as RelayID on
                    // SignalConditionerCH2, whatever channel 1's prefix is. Later relay display
                    // decisions read it from there.
                    string relayCharacter = modelNo2.Substring(modelNo2.Length - 1, 1);
                    SignalConditionerCH2.RelayID = relayCharacter;
                    // Channel 2 is parsed only when channel 1 starts with "2" or "3". Otherwise
                    // the second string is stored unchanged.
                    if (modelNo1.Substring(0, 1) == "2" || modelNo1.Substring(0, 1) == "3")
                    {
                        if (modelNo2.Substring(0, 1) != "0")
                        {
                           
                            // Channel 2 gets three dashes, after raw characters 1, 4 and 5, so
                            // "abcdefg" becomes "a-bcd-e-fg". Index 11 of the result is raw index
                            // 8, and the same modNo/fsr split and zero-padding apply. The rebuilt
                            // string ends with the relay character instead of a hazard character.
                            modelNo2 = modelNo2.Insert(1, "-");
                            modelNo2 = modelNo2.Insert(5, "-");
                            modelNo2 = modelNo2.Insert(7, "-");

                            var unitsCH2 = modelNo2.Substring(11);
                            var modNoCH2 = unitsCH2.Substring(0, unitsCH2.IndexOf("-")).Trim();
                            var fsrCH2 = unitsCH2.Substring(modNoCH2.Length + 1, unitsCH2.Substring(modNoCH2.Length + 1).IndexOf("-")).Trim();
                            if (modNoCH2.Length < 3)
                                while (modNoCH2.Length < 3)
                                    modNoCH2 = "0" + modNoCH2;
                            if (fsrCH2.Length < 2)
                                while (fsrCH2.Length < 2)
                                    fsrCH2 = "0" + fsrCH2;
                            Modelno5580Ch2 = modelNo2.Substring(0, 10) + modNoCH2 + "-" + fsrCH2 + "-" + relayCharacter;
                        }
                        else
                        {
                            // A channel 2 string starting with "0" is reported here, and the load
                            // stops before the screen is populated.
                            MessageBox.Show("ERROR: Channel 2 has not been configured", "Channel 2 Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    else
                        Modelno5580Ch2 = modelNo2;

                    // With BackwardsCompatibility the screen is populated unconditionally;
                    // otherwise only when ConfigurationStatus contains "Good".
                    if (Utils.VersionManager.BackwardsCompatibility)
                    {
                        if (!PopulateScreen())
                        {
                            return false;
                        }
                           
                    }
                    else
                    {
                        if (ConfigurationStatus.Contains("Good") || SimulationMode)
                        {
                            if (!PopulateScreen())
                            {
                                return false;
                            }   
                        }
                    }
                        

                }
                else
                {
                    // A channel 1 string starting with "0" ends here, leaving Modelno5580Ch1 and
                    // Modelno5580Ch2 unassigned by this call.
                    MessageBox.Show("ERROR: Unit configuration cannot be read.", "Channel Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }


            }
            else if (!Utils.VersionManager.LegacyFirmware || SimulationMode)
            {
                // Newer firmware or simulation: the model numbers are taken as already formatted.
                // Only simulation populates the screen here; on newer hardware the method returns
                // true without calling PopulateScreen.
                Modelno5580Ch1 = ModelNoCH1;
                Modelno5580Ch2 = ModelNoCH2;
                if (SimulationMode)
                {
                    if (Utils.VersionManager.BackwardsCompatibility)
                    {
                        if (!PopulateScreen())
                        {
                            return false;
                        }
                            
                    }
                    else
                    {
                        if (ConfigurationStatus.Contains("Good") || SimulationMode)
                        {
                            if (!PopulateScreen())
                            {
                                return false;
                            }
                        }
                    }
                       
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the channel configuration without calling PopulateScreen. On legacy firmware or
        /// in simulation, it parses the raw strings as RetrievingModelNumber does, but without the
        /// leading "0" checks. Each channel is decoded right after its model number is set.
        /// Otherwise it rebuilds from FactDictCH1/CH2.
        /// </summary>
        private void RetrievingModelNumberRF(string modelNo1, string modelNo2)
        {
            if (Utils.VersionManager.LegacyFirmware || SimulationMode)
            {
                modelNo1 = modelNo1.Insert(1, "-");
                modelNo1 = modelNo1.Insert(3, "-");
                modelNo1 = modelNo1.Insert(7, "-");
                modelNo1 = modelNo1.Insert(9, "-");

                var isoUnits = modelNo1.Substring(13);
                var hazUnits = isoUnits.Substring(isoUnits.Length - 1, 1);
                var modNo = isoUnits.Substring(0, isoUnits.IndexOf("-")).Trim();

                var fsr = isoUnits.Substring(modNo.Length + 1, isoUnits.Substring(modNo.Length + 1).IndexOf("-")).Trim();
                if (modNo.Length < 3)
                    while (modNo.Length < 3)
                        modNo = "0" + modNo;
                if (fsr.Length < 2)
                    while (fsr.Length < 2)
                        fsr = "0" + fsr;
                Modelno5580Ch1 = modelNo1.Substring(0, 12) + modNo + "-" + fsr + "-" + hazUnits;
                // Must follow the assignment above, because on legacy hardware ChannelOneConfig
                // reads Modelno5580Ch1 by fixed character offsets.
                ChannelOneConfig();
                string relayCharacter = modelNo2.Substring(modelNo2.Length - 1, 1);
                SignalConditionerCH2.RelayID = relayCharacter;
                if (modelNo1.Substring(0, 1) == "2" || modelNo1.Substring(0, 1) == "3")
                {
                    modelNo2 = modelNo2.Insert(1, "-");
                    modelNo2 = modelNo2.Insert(5, "-");
                    modelNo2 = modelNo2.Insert(7, "-");

                    var unitsCH2 = modelNo2.Substring(11);
                    var modNoCH2 = unitsCH2.Substring(0, unitsCH2.IndexOf("-")).Trim();
                    var fsrCH2 = unitsCH2.Substring(modNoCH2.Length + 1, unitsCH2.Substring(modNoCH2.Length + 1).IndexOf("-")).Trim();
                    if (modNoCH2.Length < 3)
                        while (modNoCH2.Length < 3)
                            modNoCH2 = "0" + modNoCH2;
                    if (fsrCH2.Length < 2)
                        while (fsrCH2.Length < 2)
                            fsrCH2 = "0" + fsrCH2;
                    Modelno5580Ch2 = modelNo2.Substring(0, 10) + modNoCH2 + "-" + fsrCH2 + "-" + relayCharacter;
                    // Called only once Modelno5580Ch2 has been rebuilt for a channel 1 prefix of
                    // "2" or "3".
                    ChannelTwoConfig();
                }
            }
            else if (!Utils.VersionManager.LegacyFirmware)
            {
                // Newer firmware: the model number is rejoined from the FactDictCH1 entries, then
                // RestoreFactoryMode is set and DataSettings replaced. ChannelOneConfig reads
                // ConfigDictCH1 and looks descriptions up through DataSettings, so both
                // assignments must come before it.
                ModelNoCH1 = Utils.ConfigUtils.JoinConfigDict(FactDictCH1);
                RestoreFactoryMode = true;
                DataSettings = new Settings();
                ConfigDictCH1 = FactDictCH1;
                ChannelOneConfig();
                // Channel 2 is rebuilt only when chConfig is "2" or "3", matching the prefix test
                // on the legacy path.
                if (FactDictCH1["chConfig"] == "2" || FactDictCH1["chConfig"] == "3")
                {
                    ModelNoCH2 = Utils.ConfigUtils.JoinConfigDict(FactDictCH2);
                    ConfigDictCH2 = FactDictCH2;
                    ChannelTwoConfig();
                }
                    
            }
        }

        /// <summary>
        /// Resets and refills the main window from SignalConditionerCH1/CH2. Channel 1 is decoded
        /// first, then the channel 2 layout, then the rod drop, reverse rotation, impact and relay
        /// sections in that order. Returns false only when channel 2 should be present but its
        /// model number starts with "0"; by then channel 1 is already on screen.
        /// </summary>
        public bool PopulateScreen()
        {
            // Channel 2 labels are hidden first and shown again only if channel 2 turns out to be
            // enabled.
            LabelChannelTwo(false);
            ChannelOneConfig();
            LblHazardsVal.Text = SignalConditionerCH1.HazardousDescription;
            LblSIL.Text = SignalConditionerCH1.UnitSettings.SILApproved == "Yes" ? "SIL Approved" : "";
            LabelChannelOne(true);
            DisplayChannelHeaderText();
            // The units checkbox follows the channel 1 configuration and is copied to
            // UserSettings.MetricUnits, replacing any value ChannelOneConfig set just before.
            checkBoxUnits.IsChecked = SignalConditionerCH1.IsMetricConfig();
            Utils.UserSettings.MetricUnits = checkBoxUnits.IsChecked.Value;
            if (SignalConditionerCH1.CH1Only())
            {
                PopulateChannel(_CH1);
                channelsIn.Text = "One Channel In";
                // Even for a one-channel unit, newer firmware or simulation still rebuilds and
                // decodes channel 2 from FactDictCH2, but none of it is shown.
                if (!Utils.VersionManager.LegacyFirmware || SimulationMode)
                {
                    Modelno5580Ch2 = Utils.ConfigUtils.JoinConfigDict(FactDictCH2);
                    ChannelTwoConfig();
                }
            }
            else if (SignalConditionerCH1.CH2Compatible())
            {
                PopulateChannel(_CH1);
                // On newer hardware, Modelno5580Ch2 is rebuilt from FactDictCH2 here. In
                // simulation or on legacy firmware, the value set earlier by RetrievingModelNumber
                // is used, so that method must already have run.
                if (!Utils.VersionManager.LegacyFirmware && !SimulationMode)
                    Modelno5580Ch2 = Utils.ConfigUtils.JoinConfigDict(FactDictCH2);
                if (Modelno5580Ch2.Substring(0, 1) != "0")
                {
                    // Channel 2 is shown only when its ChannelIsEnabled flag is "e". With
                    // DualSensorConfig 1, the unit is labelled as one input feeding two outputs.
                    if (SignalConditionerCH2.ChannelIsEnabled == "e")
                    {
                        LabelChannelTwo(true);
                        ChannelTwoConfig();
                        PopulateChannel(_CH2);
                        Channel2.Visibility = Visibility.Visible;
                        channelTwoEnabledText.Text = string.Format("Channel {0} Enabled", SignalConditionerCH2.CustomChannelID);
                        channel2EnabledBox.Fill = Utils.UISetter.SetColor(Utils.UISetter.UIColors.GREEN);
                        channelsIn.Text = DualSensorConfig == 1 ? "One Channel In, Two Channels Out" : "Two Channels In";
                    }
                    else
                    {
                        channelsIn.Text = "One Channel In";
                        channelTwoEnabledText.Text = "Channel 2 Disabled";
                        channel2EnabledBox.Fill = Utils.UISetter.SetColor(Utils.UISetter.UIColors.DIMGRAY);
                        Channel2.Visibility = Visibility.Hidden;

                    }
                }
                else
                {
                    MessageBox.Show("ERROR: Channel 2 has not been configured", "Channel 2 Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            // Direction and rod-drop controls are cleared before being re-enabled per channel, so
            // each call starts from a cleared state rather than from whatever an earlier call
            // left.
            MetricUnitsSet = Utils.UserSettings.MetricUnits;
            DisableDirectionSettings();
            RodDropClearAllChannels();
            if (SignalConditionerCH1.HasPositionProbe())
            {
                EnableDirectionSettingCh1();
                radioBtnCh1RD.IsEnabled = true;
                radioBtnCh1RD.Foreground = Brushes.Black;
                if (SignalConditionerCH1.RodDrop.Enabled)
                {
                    RodDropGUIEnabled(SignalConditionerCH1, true);
                    radioBtnCh1RD.IsChecked = true;

                    // display RD
                    updatech1.Visibility = Visibility.Visible;
                    // The RP value is displayed with a "-" prefix added by the format string.
                    ch1L1InputTB.Text = string.Format("{0}", SignalConditionerCH1.RodDrop.L1Input);
                    ch1L2InputTB.Text = string.Format("{0}", SignalConditionerCH1.RodDrop.L2Input);
                    ch1RPInputTB.Text = string.Format("-{0}", SignalConditionerCH1.RodDrop.RPInput);
                    calculatedCh1RD.Text = string.Format("{0}", SignalConditionerCH1.RodDrop.Calculated);
                    // The relay-tab rod-drop text for channel 1 still depends on
                    // SignalConditionerCH2.HasRelays, because the relay ID is held on the channel
                    // 2 object.
                    if (SignalConditionerCH2.HasRelays())
                    {
                        RelayTabEnableRodDropText(SignalConditionerCH1, true);
                    }
                }
                else
                {
                    Channel1HeaderHome.Visibility = Visibility.Hidden;
                    radioBtnCh1RD.IsChecked = false;
                    RodDropClear(SignalConditionerCH1);
                    if (SignalConditionerCH2.HasRelays())
                    {
                        RelayTabEnableRodDropText(SignalConditionerCH1, false);
                    }
                }
            }

            // The reverse rotation tab needs speed probes on both channels plus relays. The
            // feature counts as on only when both channels report RR enabled, and btnChangeConfig
            // stays locked while it is on.
            if (SignalConditionerCH1.HasSpeedProbe() && SignalConditionerCH2.HasSpeedProbe() && SignalConditionerCH2.HasRelays())
            {
                EnableReverseRotationTab(true);
                if (SignalConditionerCH1.RR.Enabled && SignalConditionerCH2.RR.Enabled)
                {
                    setUIVisibility(Visibility.Visible, ch2ARRText, ch2DRRText, ch1ARRText, ch1DRRText, btnUpdateRR);
                    // Runs the text and selection updates through the window's Dispatcher; when
                    // the caller is already on that thread, Invoke runs the delegate
                    // synchronously.
                    this.Dispatcher.Invoke(() =>
                    {
                        ch1ARRText.Text = ch1DRRText.Text = "Rotation Direction: " + SignalConditionerCH1.RR.Direction;
                        rrDirectionSelect.SelectedIndex = SignalConditionerCH1.RR.DirectionValue;
                    });

                    rrButtonText.Text = "Disable";
                    btnChangeConfig.Foreground = Brushes.Gray;
                    btnChangeConfig.IsEnabled = false;
                }
                else
                {
                    rrButtonText.Text = "Enable";
                    btnChangeConfig.Foreground = Brushes.Black;
                    btnChangeConfig.IsEnabled = true;
                    setUIVisibility(Visibility.Hidden, ch2ARRText, ch2DRRText, ch1ARRText, ch1DRRText, btnUpdateRR);

                }
            }

            // Channel 2 rod drop is set up only when channel 2 is supported, enabled ("e") and has
            // a position probe.
            if (SignalConditionerCH1.CH2Compatible() && SignalConditionerCH2.ChannelIsEnabled == "e" && SignalConditionerCH2.HasPositionProbe())
            {
                EnableDirectionSettingCh2();
                radioBtnCh2RD.IsEnabled = true;
                radioBtnCh2RD.Foreground = Brushes.Black;
                if (SignalConditionerCH2.RodDrop.Enabled)
                {
                    RodDropGUIEnabled(SignalConditionerCH2, true);
                    radioBtnCh2RD.IsChecked = true;

                    // display RD
                    updatech2.Visibility = Visibility.Visible;
                    ch2L1InputTB.Text = string.Format("{0}", SignalConditionerCH2.RodDrop.L1Input);
                    ch2L2InputTB.Text = string.Format("{0}", SignalConditionerCH2.RodDrop.L2Input);
                    ch2RPInputTB.Text = string.Format("-{0}", SignalConditionerCH2.RodDrop.RPInput);
                    calculatedCh2RD.Text = string.Format("{0}", SignalConditionerCH2.RodDrop.Calculated);
                    if (SignalConditionerCH2.HasRelays())
                    {
                        RelayTabEnableRodDropText(SignalConditionerCH2, true);
                    }

                }
                else
                {
                    // The reverse rotation check that follows runs afterwards, so its header text
                    // replaces the text cleared here.
                    Channel2HeaderHome.Text = "";
                    Channel2HeaderHome.Visibility = Visibility.Hidden;
                    radioBtnCh2RD.IsChecked = false;
                    RodDropClear(SignalConditionerCH2);
                    if (SignalConditionerCH2.HasRelays())
                    {
                        RelayTabEnableRodDropText(SignalConditionerCH2, false);
                    }
                }
            }

            if (SignalConditionerCH2.HasSpeedProbe() && SignalConditionerCH2.RR.Enabled)
            {
                Channel2HeaderHome.Text = "Reverse Rotation Enabled";
                Channel2HeaderHome.Visibility = Visibility.Visible;
            }

            // btnSendSettings is only ever switched on here, when either direction control is
            // enabled; this method never switches it off.
            if (direction4_20CH1.IsEnabled || direction4_20CH2.IsEnabled)
            {
                btnSendSettings.IsEnabled = true;
            }

            // All impact controls are disabled first. Each branch then enables either the live
            // impact info or the radio button used to turn impact on.
            DisableImpact();
            if (SignalConditionerCH1.CH1Only())
            {
                if (SignalConditionerCH1.Impact.Enabled)
                {
                    EnableImpactInfo(SignalConditionerCH1);
                    impactProgressBar.Visibility = Visibility.Collapsed;
                    SetImpactInfoFromUnit(_CH1);
                }
                else
                {
                    iradioBtnCH1.IsEnabled = true;
                    iradioBtnCH1.Foreground = Brushes.Black;
                }
            }
            else if (SignalConditionerCH1.CH2Compatible())
            {
                if (SignalConditionerCH1.Impact.Enabled)
                {
                    EnableImpactInfo(SignalConditionerCH1);
                    impactProgressBar.Visibility = Visibility.Collapsed;
                    SetImpactInfoFromUnit(_CH1);
                }
                else
                {
                    iradioBtnCH1.IsEnabled = true;
                    iradioBtnCH1.Foreground = Brushes.Black;
                }
                if (SignalConditionerCH2.IsEnabled())  // if ch2 is active
                {
                    if (SignalConditionerCH2.Impact.Enabled)
                    {
                        EnableImpactInfo(SignalConditionerCH2);
                        SetImpactInfoFromUnit(_CH2);
                        // With DualSensorConfig 1, channel 2's input is labelled as coming from
                        // channel 1.
                        if (DualSensorConfig == 1)
                        {
                            LblInputSignalTypeVal2.Text = SignalConditionerCH2.InputType + " from Channel 1";
                        }
                        else
                            LblInputSignalTypeVal2.Text = SignalConditionerCH2.InputType;
                    }

                    else if(DualSensorConfig == 2)
                    {
                        // With DualSensorConfig 2, impact can be turned on for channel 2 on its
                        // own.
                        iradioBtnCH2.IsEnabled = true;
                        iradioBtnCH2.Foreground = Brushes.Black;
                    }
                    else if(DualSensorConfig == 1)
                    {
                        // With DualSensorConfig 1, both impact radio buttons depend on channel 1
                        // having an accelerometer input. Otherwise both are greyed, overriding the
                        // channel 1 button enabled just above.
                        if(SignalConditionerCH1.AccelerometerInput())
                        {
                            iradioBtnCH1.IsEnabled = true;
                            iradioBtnCH1.Foreground = Brushes.Black;
                            iradioBtnCH2.IsEnabled = true;
                            iradioBtnCH2.Foreground = Brushes.Black;
                        }
                        else
                        {
                            iradioBtnCH1.IsEnabled = false;
                            iradioBtnCH1.Foreground = Brushes.Gray;
                            iradioBtnCH2.IsEnabled = false;
                            iradioBtnCH2.Foreground = Brushes.Gray;
                        }
                    }


                }
                else
                {
                    // Channel 2 impact stays unavailable while channel 2 is not enabled.
                    iradioBtnCH2.IsEnabled = false;
                    iradioBtnCH2.Foreground = Brushes.Gray;
                }

            }

            //Enable 5580-SW relay options
            if (LblModelVal.Text.Contains("SW"))
            {
                // The "SW" test reads LblModelVal, which PopulateChannel(_CH1) wrote above, so
                // this section depends on that call. On legacy firmware the label gets the prefix
                // when channel 2 reports relays.
                RelayDefaultScreen();
                Ch1AlertInputsEnabled(false);
                Ch2AlertInputsEnabled(false);
                if (Utils.VersionManager.NotOkAlarmCompatible)
                {
                    NotOkRelaySensor(true);
                }
                RelayType.Visibility = Visibility.Visible;
                btnSendRelaySettings.IsEnabled = true;
                FailSafe.IsEnabled = true;
                NotFailSafe.IsEnabled = true;
                btnStartupDelay.IsEnabled = true;
                // RelayID "1" selects the solid-state wording; any other value shows
                // electro-mechanical.
                if (SignalConditionerCH2.RelayID == "1")
                {
                    relaytype.Text = "Solid State Relays";
                }

                else
                {
                    relaytype.Text = "Electro-Mechanical Relays";
                }

                // Update Fail Safe Mode in UI to match data in ch1
                if (SignalConditionerCH1.FailSafe == 0)
                    NotFailSafe.IsChecked = true;
                else
                    FailSafe.IsChecked = true;

                // Relay inputs are filled for channel 1 alone, or for both channels when channel 2
                // is supported. SWChannel clears a channel that is not enabled.
                if (SignalConditionerCH1.CH1Only())
                {
                    SWChannel(SignalConditionerCH1);
                }
                else if (SignalConditionerCH1.CH2Compatible())
                {
                    SWChannel(SignalConditionerCH1);
                    SWChannel(SignalConditionerCH2);
                }
            }
            // A single SIL setting, taken from channel 1, drives the SIL checkboxes.
            UpdateSILCheckboxes(SignalConditionerCH1.UnitSettings.SILDevice);
            Console.WriteLine("\n-------CH1-------");
            Console.WriteLine(SignalConditionerCH1);
            // Channel 2 is written to the console on legacy firmware only when it is channel-2
            // compatible, and always on newer firmware.
            if (Utils.VersionManager.LegacyFirmware && SignalConditionerCH2.CH2Compatible())
            {
                Console.WriteLine("\n-------CH2-------");
                Console.WriteLine(SignalConditionerCH2);
            }
            else if (!Utils.VersionManager.LegacyFirmware)
            {
                Console.WriteLine("\n-------CH2-------");
                Console.WriteLine(SignalConditionerCH2);
            }

            return true;
        }

        /// <summary>
        /// Fills the relay tab for one channel. An enabled channel has its FSR info refreshed
        /// first, so the units text and prefilled values read current data. Position controls
        /// replace the alert inputs only for a proximity input with position measurement.
        /// </summary>
        private void SWChannel(NormevexUnit sigCond)
        {
            if (sigCond.IsEnabled())
            {
                sigCond.UpdateFSRInfo();

                if (sigCond.ProximityInput() && sigCond.HasPositionMeasurement())
                {
                    PositionVisible(sigCond.Channel);
                    PositionEnable(sigCond.Channel);
                }
                else
                    AlertInputsEnabled(sigCond.Channel, true);

                RelaySetTextUnits(sigCond, sigCond.Units);

                // Prepopulate values
                PopulateRelayValues(sigCond);
            }
            else
            {
                // A disabled channel has its relay values cleared instead.
                RelayClearValues(sigCond.Channel);
            }
        }


        /// <summary>
        /// Decodes channel 1 into SignalConditionerCH1, either from fixed character positions of
        /// Modelno5580Ch1 (legacy firmware on real hardware) or from the ConfigDictCH1 keys. Each
        /// ID is stored beside a description looked up through DataSettings, keyed by the input ID.
        /// </summary>
        private void ChannelOneConfig()
        {
            if (Utils.VersionManager.LegacyFirmware && !SimulationMode) // condition for old firmware
            {
                // Offsets used below: 0 channel, 2 input, 4-6 full-scale range, 8 high pass, 10
                // low pass, 12-14 sensor output, 16-17 pulses, 19 hazardous area. They match the
                // padded layout built in RetrievingModelNumber.
                SignalConditionerCH1.InputID = Modelno5580Ch1.Substring(2, 1);
                SignalConditionerCH1.InputType = DataSettings.GetInputSignalTypeDescrip(SignalConditionerCH1.InputID);

                // With BackwardsCompatibility, each filter description is looked up separately and
                // copied to both the unit and its Filter. Otherwise GetFilterDBDescrip fills them
                // from FilterRangeList using the IDs set just before.
                if (Utils.VersionManager.BackwardsCompatibility)
                {
                    SignalConditionerCH1.HighPassID = Modelno5580Ch1.Substring(8, 1);
                    SignalConditionerCH1.HighPassFilter = DataSettings.GetHighPassFilterDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.HighPassID);
                    SignalConditionerCH1.Filter.HighPassFilter = DataSettings.GetHighPassFilterDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.HighPassID);
                    SignalConditionerCH1.LowPassID = Modelno5580Ch1.Substring(10, 1);
                    SignalConditionerCH1.LowPassFilter = DataSettings.GetLowPassFilterDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.LowPassID);
                    SignalConditionerCH1.Filter.LowPassFilter = DataSettings.GetLowPassFilterDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.LowPassID);
                }
                else
                {
                    SignalConditionerCH1.HighPassID = SignalConditionerCH1.Filter.HighPassID = Modelno5580Ch1.Substring(8, 1);
                    SignalConditionerCH1.LowPassID = SignalConditionerCH1.Filter.LowPassID = Modelno5580Ch1.Substring(10, 1);
                    DataSettings.GetFilterDBDescrip(FilterRangeList, SignalConditionerCH1, SignalConditionerCH1.HighPassID, SignalConditionerCH1.LowPassID);
                }

                // Convert.ToInt32 throws FormatException if the first character is not a digit.
                SignalConditionerCH1.ChannelID = Convert.ToInt32(Modelno5580Ch1.Substring(0, 1).ToString());
                // FullScaleID is the three range characters plus the first letter of InputType;
                // for example "010" with a type beginning "X" gives "010X".
                SignalConditionerCH1.FullScaleID = Modelno5580Ch1.Substring(4, 3) + SignalConditionerCH1.InputType.Substring(0, 1);

                // This only ever sets metric to true; a non-metric range leaves the earlier
                // setting as it was.
                if (DataSettings.FSRIsMetric(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID))
                {
                    Utils.UserSettings.MetricUnits = true;
                }

                // For input ID "2", a range value of 3 or less switches the suffix to "I": "003"
                // gives "003I", while "004" keeps the input-type letter. The newer path below uses
                // 4 as the limit.
                if (SignalConditionerCH1.InputID == "2" && int.Parse(Modelno5580Ch1.Substring(4, 3)) <= 3)
                {
                    SignalConditionerCH1.FullScaleID = Modelno5580Ch1.Substring(4, 3) + "I";
                }

                SignalConditionerCH1.FullScaleDescription = DataSettings.GetFSRValRange(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID);

                SignalConditionerCH1.SensorOutputID = Modelno5580Ch1.Substring(12, 3) + SignalConditionerCH1.InputType.Substring(0, 1);
                SignalConditionerCH1.SensorOutputDescription = DataSettings.GetSensorOutputDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.SensorOutputID);

                SignalConditionerCH1.PulseID = Modelno5580Ch1.Substring(16, 2);
                SignalConditionerCH1.PulseDescription = DataSettings.GetPulsesPerRevDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.PulseID);

                SignalConditionerCH1.HazardousID = Modelno5580Ch1.Substring(19, 1);
                SignalConditionerCH1.HazardousDescription = DataSettings.GetHazardousDescrip(SignalConditionerCH1.HazardousID.ToString());
            }
            else if (!Utils.VersionManager.LegacyFirmware || SimulationMode)
            {
                // chConfig must hold a numeric string for Convert.ToInt32.
                SignalConditionerCH1.ChannelID = Convert.ToInt32(ConfigDictCH1["chConfig"]);

                SignalConditionerCH1.InputID = ConfigDictCH1["inSignal"];
                SignalConditionerCH1.InputType = DataSettings.GetInputSignalTypeDescrip(SignalConditionerCH1.InputID);
                SignalConditionerCH1.FullScaleID = ConfigDictCH1["fsRange"] + SignalConditionerCH1.InputType[0];

                // Here the "I" override and the metric check exclude each other: with input "2"
                // and a range of 4 or less, MetricUnits is not touched.
                if (SignalConditionerCH1.InputID == "2" && int.Parse(ConfigDictCH1["fsRange"]) <= 4)
                {
                    SignalConditionerCH1.FullScaleID = ConfigDictCH1["fsRange"] + "I";
                }
                else if (DataSettings.FSRIsMetric(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID))
                {
                    Utils.UserSettings.MetricUnits = true;
                }

                // When impact is enabled, the full-scale text adds the measurement type after a
                // comma.
                if (SignalConditionerCH1.Impact.Enabled)
                {
                    var fsrVal = DataSettings.GetFSRValRange(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID);
                    var fsrMtype = DataSettings.GetFSRMeasurementType(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID);
                    SignalConditionerCH1.FullScaleDescription = fsrVal + ", " + fsrMtype;
                }
                else
                {
                    SignalConditionerCH1.FullScaleDescription = DataSettings.GetFSRValRange(SignalConditionerCH1.InputID, SignalConditionerCH1.FullScaleID);
                }

                SignalConditionerCH1.HighPassID = SignalConditionerCH1.Filter.HighPassID = ConfigDictCH1["bpHigh"];
                SignalConditionerCH1.LowPassID = SignalConditionerCH1.Filter.LowPassID = ConfigDictCH1["bpLow"];
                DataSettings.GetFilterDBDescrip(FilterRangeList, SignalConditionerCH1, SignalConditionerCH1.HighPassID, SignalConditionerCH1.LowPassID);

                SignalConditionerCH1.SensorOutputID = ConfigDictCH1["sensIn"] + SignalConditionerCH1.InputType[0];
                SignalConditionerCH1.SensorOutputDescription = DataSettings.GetSensorOutputDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.SensorOutputID);

                SignalConditionerCH1.PulseID = ConfigDictCH1["pulseRev"];
                SignalConditionerCH1.PulseDescription = DataSettings.GetPulsesPerRevDescrip(SignalConditionerCH1.InputID, SignalConditionerCH1.PulseID);

                // A hazArea value longer than one character contributes only its second character
                // as HazardousID; a one-character value is used as it is.
                if (ConfigDictCH1["hazArea"].Length > 1)
                    SignalConditionerCH1.HazardousID = ConfigDictCH1["hazArea"].Substring(1, 1);
                else
                    SignalConditionerCH1.HazardousID = ConfigDictCH1["hazArea"];
                SignalConditionerCH1.HazardousDescription = DataSettings.GetHazardousDescrip(SignalConditionerCH1.HazardousID);
            }
        }

        /// <summary>
        /// Writes one channel's decoded settings to its labels and builds the model text. Any
        /// channel value other than _CH1 or _CH2 does nothing.
        /// </summary>
        private void PopulateChannel(string channel)
        {
            if (channel == _CH1)
            {
                if (Utils.VersionManager.LegacyFirmware && !SimulationMode) // condition for old firmware
                {
                    // A null InputID is formatted as an empty field, so the dash layout is kept.
                    var input = (SignalConditionerCH1.InputID == null) ? "" : SignalConditionerCH1.InputID;
                    SignalConditionerCH1.FormattedModel = string.Format("5580-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", SignalConditionerCH1.ChannelID, input, SignalConditionerCH1.FullScaleID, SignalConditionerCH1.HighPassID, SignalConditionerCH1.LowPassID, SignalConditionerCH1.SensorOutputID, SignalConditionerCH1.PulseID, SignalConditionerCH1.HazardousID);


                    // Legacy model text gets an "SW" prefix and the relay ID suffix when channel 2
                    // reports relays. PopulateScreen later looks for "SW" to decide on the relay
                    // section.
                    if (SignalConditionerCH2.HasRelays())
                        LblModelVal.Text = "SW" + SignalConditionerCH1.FormattedModel + "-" + SignalConditionerCH2.RelayID;
                    else
                        LblModelVal.Text = SignalConditionerCH1.FormattedModel;
                }
                else if (!Utils.VersionManager.LegacyFirmware || SimulationMode)
                {
                    // On the newer path, hazArea and relayOut from ConfigDictCH1 are appended to
                    // the FormattedModel the channel already holds.
                    SignalConditionerCH1.FormattedModel += "-" + ConfigDictCH1["hazArea"] + "-" + ConfigDictCH1["relayOut"];
                    LblModelVal.Text = SignalConditionerCH1.FormattedModel;
                }
                LblInputSignalTypeVal.Text = SignalConditionerCH1.InputType;
                LblFSRCH1.Text = SignalConditionerCH1.FullScaleDescription;
                // Shows "No Filter" only when both filters are absent; otherwise both ends are
                // shown, even if one of them is "No Filter".
                LblHighPassFilterVal.Text = (SignalConditionerCH1.HighPassFilter == "No Filter" && SignalConditionerCH1.LowPassFilter == "No Filter") ? "No Filter" : SignalConditionerCH1.HighPassFilter + "    to    " + SignalConditionerCH1.LowPassFilter;
                LblSensorOutputVal.Text = SignalConditionerCH1.SensorOutputDescription;
                LblEventsVal.Text = SignalConditionerCH1.PulseDescription;
            }
            else if (channel == _CH2)
            {
                if (Utils.VersionManager.LegacyFirmware && !SimulationMode) // condition for old firmware
                {
                    SignalConditionerCH2.FormattedModel = "5580-" + SignalConditionerCH2.InputID + "-" + SignalConditionerCH2.FullScaleID + "-" + SignalConditionerCH2.HighPassID + "-" + SignalConditionerCH2.LowPassID + "-" + SignalConditionerCH2.SensorOutputID + "-" + SignalConditionerCH2.PulseID;
                    // Channel 2's legacy label decides the "SW" prefix from RelayID being other
                    // than "0", not from HasRelays as channel 1 does.
                    LblModelVal2.Text = SignalConditionerCH2.RelayID != "0" ? "SW" + SignalConditionerCH2.FormattedModel : SignalConditionerCH2.FormattedModel;
                }
                else if (!Utils.VersionManager.LegacyFirmware || SimulationMode)
                {
                    // The newer path prefixes channel 2's model with channel 1's DeviceType, so
                    // channel 1 must already be decoded.
                    SignalConditionerCH2.FormattedModel = SignalConditionerCH1.DeviceType + "-" + SignalConditionerCH2.InputID + "-" + SignalConditionerCH2.FullScaleID + "-" + SignalConditionerCH2.HighPassID + "-" + SignalConditionerCH2.LowPassID + "-" + SignalConditionerCH2.SensorOutputID + "-" + SignalConditionerCH2.PulseID;
                    LblModelVal2.Text = SignalConditionerCH2.FormattedModel;
                }
                LblInputSignalTypeVal2.Text = DualSensorConfig == 1 ? SignalConditionerCH2.InputType + " from Channel 1" : SignalConditionerCH2.InputType;
                LblFSRCH2.Text = SignalConditionerCH2.FullScaleDescription;
                LblHighPassFilterVal2.Text = (SignalConditionerCH2.HighPassFilter == "No Filter" && SignalConditionerCH2.LowPassFilter == "No Filter") ? "No Filter" : SignalConditionerCH2.HighPassFilter + "    to    " + SignalConditionerCH2.LowPassFilter;
                LblSensorOutputVal2.Text = SignalConditionerCH2.SensorOutputDescription;
                LblEventsVal2.Text = SignalConditionerCH2.PulseDescription;

            }
        }
    }
}
