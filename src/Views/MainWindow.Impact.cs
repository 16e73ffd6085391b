/*
 * Drives the main window's impact-measurement controls for two channels: turning impact on or off,
 * sending edited RPM and threshold values, restoring inputs, and filtering typed text. Each
 * enable, disable or send handler first locks the other tabs and the channel's impact radio
 * buttons. It then builds a UnitConfig and runs ImpactConfiguration or AccelConfiguration on a
 * worker task while a Progress<int> moves impactProgressBar. Afterwards it reads the shared
 * _impactSet field to choose between rolling the screen back and re-reading the unit through
 * RetrievingModelNumber. In simulation mode no configuration call is made and only screen updates
 * and messages run. The TextChanged helpers compare typed text with the channel's Impact model and
 * outline differing boxes in orange; ImpactSetConfig and ImpactResetModel rewrite the per-channel
 * config dictionaries and filter IDs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using _5580_Signal_Conditioner.Utils;
using System.Threading.Tasks;
using System.Threading;
using _5580_Signal_Conditioner.Unit;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace _5580_Signal_Conditioner.Views
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Impact Channel 1
        /// <summary>
        /// Handles a click on the channel 1 impact radio button. The current Impact.Checked value
        /// picks the action: false means configure and enable impact, true means disable it behind
        /// a password. Every path that leaves early restores the radio button, the model flag and
        /// the locked controls itself. Paths that do not leave early fall through to the shared
        /// unlock and refresh at the end.
        /// </summary>
        private async void BtnImpactEnableCH1_Click(object sender, RoutedEventArgs e)
        {
            // Other tabs and this channel's radio buttons stay locked for the whole exchange, so
            // no second command can start while the await below is pending.
            EnableTabsExceptImpact(false);
            EnableImpactRadioButtons(SignalConditionerCH1, false);
            // Checked is read before anything changes it, so it still shows the state from before
            // this click.
            if (!SignalConditionerCH1.Impact.Checked)
            {
                // Cleared so a password accepted during an earlier action is not counted for this
                // one.
                UserSettings.UserPassword = false;
                
                string type;
                if (!SimulationMode)
                {
                    // The default button is No, so pressing Enter declines. Only Yes continues,
                    // and it sets ConfiguringImpact.
                    MessageBoxResult msgBoxResult = MessageBox.Show("Note:\nThe Impact Measurement must have an Accelerometer input. By clicking yes, the 5580 will update its input signal type configuration to Accelerometer.\n\nDo you want to continue?", "Impact Measurement", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    switch (msgBoxResult)
                    {
                        case MessageBoxResult.Yes:
                            ConfiguringImpact = true;
                            break;
                        case MessageBoxResult.No:
                            // Declining rolls the radio button and the model back to unchecked,
                            // then unlocks, before any command is sent.
                            iradioBtnCH1.IsChecked = false;
                            SignalConditionerCH1.Impact.Checked = false;
                            EnableImpactRadioButtons(SignalConditionerCH1, true);
                            EnableTabsExceptImpact(true);
                            return;
                    }
                    // If the factory full-scale range already passes IsImpactFSR, it is reused as
                    // is. Otherwise the user must choose a sensor.
                    if (IsImpactFSR(FactDictCH1["fsRange"]))
                    {
                        type = FactDictCH1["fsRange"];
                    }
                    else
                    {
                        var sensorSelect = new ImpactSensorSelect();
                        sensorSelect.ShowDialog();
                        // An empty selection counts as cancel and gets the same rollback as
                        // answering No.
                        if (sensorSelect.GetSensorSelection() == String.Empty)
                        {
                            iradioBtnCH1.IsChecked = false;
                            SignalConditionerCH1.Impact.Checked = false;
                            EnableImpactRadioButtons(SignalConditionerCH1, true);
                            EnableTabsExceptImpact(true);
                            return;
                        }
                        // Replace removes every 'I' character in the selection, not only a leading
                        // one.
                        type = sensorSelect.GetSensorSelection().Replace("I", "");
                    }
                    // For channel 1, RPM, threshold, delta and max events are fixed strings. Only
                    // BlankTime, the enable flag and the two IDs come from the channel model.
                    var _impactConfigCH1 = new UnitConfig(_CH1, "str1", _CH1, "pwon", "a")
                    {
                        Keyways = "00",
                        RPM = "1200",
                        ThresholdValue = "350",
                        Delta = "3",
                        BlankTime = SignalConditionerCH1.Impact.ImpactBlankTime(null),
                        MaxEvents = "16",
                        EnableDisableMode = SignalConditionerCH1.ChannelIsEnabled,
                        ChannelID = $"{SignalConditionerCH1.DisplayedNumeral}",
                        CustomChannelID = $"{SignalConditionerCH1.DisplayedNumeral}",
                        FullScaleRange = type

                    };
                    impactProgressBar.Value = 0;
                    impactProgressBar.Visibility = Visibility.Visible;
                    // Progress<int> is created here on the UI thread, so its callback runs there
                    // and may set impactProgressBar.Value while the worker task runs.
                    var impactprogress = new Progress<int>(i => { impactProgressBar.Value = i; });
                    // The configuration runs off the UI thread. Its result is not returned;
                    // success is judged only from _impactSet after the await.
                    await Task.Run(() =>
                    {
                        ImpactConfiguration(impactprogress, false, _impactConfigCH1);
                    });

                    // On failure only the bar and the checked state are reset here. Unlocking and
                    // refreshing happen in the shared tail at the end of the handler.
                    if (!_impactSet)
                    {
                        impactProgressBar.Value = 0;
                        impactProgressBar.Visibility = Visibility.Hidden;
                        SignalConditionerCH1.Impact.Checked = false;
                        iradioBtnCH1.IsChecked = false;
                    }
                    else
                    {
                        // The relay tab text is updated only when the model label contains "SW".
                        if (LblModelVal.Text.Contains("SW"))
                        {
                            ImpactTextOnRelayTab(_CH1);
                        }
                        impactProgressBar.Value = 100;
                        // Show returns OK here, the only button offered. After that the unit is
                        // re-read, and the send button is enabled and ConfiguringImpact cleared.
                        if (MessageBox.Show($"Channel {SignalConditionerCH1.DisplayedNumeral} Impact Enabled.\n", "Impact", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                        {
                            // The configuration is re-read from the unit so the screen reflects
                            // what the unit actually holds, not what was sent.
                            // A failed re-read is reported; the controls are still unlocked
                            // below.
                            if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                            {
                                MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            btnImpactSendCH1.IsEnabled = true;
                            ConfiguringImpact = false;
                            impactProgressBar.Visibility = Visibility.Hidden;
                        }
                        // On success the refresh runs here and again in the shared tail below.
                        BtnRefresh_Click(this, new RoutedEventArgs());
                    }
                }
                else
                {
                    // Simulation only fills the impact info with simulated values and checks the
                    // radio button. Nothing is sent and ConfiguringImpact is not touched.
                    EnableTabsExceptImpact(true);
                    InProgressImpactInfo(SignalConditionerCH1, true);
                    EnableImpactInfo(SignalConditionerCH1);
                    ImpactPopulateInfoSimulation(_CH1);
                    iradioBtnCH1.IsChecked = true;
                    MessageBox.Show("Impact settings would be sent to a connected unit.", "Simulation Mode - Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                // Disable path. It is reset again here so only the PasswordHandler call below can
                // make the check pass.
                UserSettings.UserPassword = false;

                if (!SimulationMode)
                {
                    PasswordHandler();
                    if (UserSettings.UserPassword)
                    {
                        // The disable config carries only keyways, the enable flag and the IDs. No
                        // impact timing values are set.
                        var impactChannel1 = new UnitConfig(_CH1, "str1", _CH1, "pwon", "a") {Keyways = "00", EnableDisableMode = SignalConditionerCH1.ChannelIsEnabled, ChannelID = $"{SignalConditionerCH1.DisplayedNumeral}", CustomChannelID = $"{SignalConditionerCH1.DisplayedNumeral}" };

                        impactProgressBar.Value = 0;
                        impactProgressBar.Visibility = Visibility.Visible;
                        // Marks the impact info as busy; every exit below calls it with true
                        // again.
                        InProgressImpactInfo(SignalConditionerCH1, false);
                        var impactprogress = new Progress<int>(i => { impactProgressBar.Value = i; });
                        await Task.Run(() =>
                        {
                            // Disabling sends AccelConfiguration rather than ImpactConfiguration,
                            // but it reports success through the same _impactSet field.
                            AccelConfiguration(impactprogress, impactChannel1);
                        });

                        // On failure the progress bar is reset and hidden, and the controls are
                        // unlocked, without unchecking the model.
                        if (!_impactSet)
                        {
                            impactProgressBar.Value = 0;
                            impactProgressBar.Visibility = Visibility.Hidden;
                            InProgressImpactInfo(SignalConditionerCH1, true);
                            EnableImpactRadioButtons(SignalConditionerCH1, true);
                            EnableTabsExceptImpact(true);
                            return;
                        }
                        // Reached only on success. The bar is left visible at 100 for channel 1
                        // and is hidden later only by other code.
                        impactProgressBar.Value = 100;
                        // A failed re-read is reported; the disable itself went through.
                        if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                        {
                            MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        if (MessageBox.Show($"Channel {SignalConditionerCH1.DisplayedNumeral} Impact Disabled.\n", "Impact", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                        {
                        }
                    }
                    else
                    {
                        // A rejected password keeps impact on: the model and radio button are set
                        // back to checked and the handler returns before anything is sent.
                        SignalConditionerCH1.Impact.Checked = true;
                        iradioBtnCH1.IsChecked = true;
                        EnableImpactRadioButtons(SignalConditionerCH1, true);
                        EnableTabsExceptImpact(true);
                        return;
                    }
                }
                // Reached after a successful real disable, and directly in simulation mode, where
                // no password is asked.
                SignalConditionerCH1.Impact.Checked = false;
                ImpactDisableInfoCH1();
            }
            // Shared tail for paths that did not return early: unlock the controls and refresh the
            // screen.
            EnableImpactRadioButtons(SignalConditionerCH1, true);
            EnableTabsExceptImpact(true);
            BtnRefresh_Click(this, new RoutedEventArgs());
        }
        #endregion

        #region Impact Channel 2
        // When radio button is checked/unchecked
        private async void BtnImpactEnableCH2_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as channel 1, with three differences. Channel 2 shows or hides
            // Channel2HeaderHome, takes its impact values from its model, and chooses its input
            // channel from DualSensorConfig.
            EnableTabsExceptImpact(false);
            EnableImpactRadioButtons(SignalConditionerCH2, false);

            // Impact is not checked; Configure Impact settings
            if (!SignalConditionerCH2.Impact.Checked)
            {
                UserSettings.UserPassword = false;

                string type;
                // Not in Simulation Mode
                if (!SimulationMode)
                {
                    MessageBoxResult msgBoxResult = MessageBox.Show("Note:\nThe Impact Measurement must have an Accelerometer input. By clicking yes, the 5580 will update its input signal type configuration to Accelerometer.\n\nDo you want to continue?", "Impact Measurement", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    switch (msgBoxResult)
                    {
                        case MessageBoxResult.Yes:
                            ConfiguringImpact = true;
                            break;
                        case MessageBoxResult.No:
                            SignalConditionerCH2.Impact.Checked = false;
                            iradioBtnCH2.IsChecked = false;
                            EnableImpactRadioButtons(SignalConditionerCH2, true);
                            EnableTabsExceptImpact(true);
                            // Declining also hides the channel 2 header. The sensor-cancel path
                            // below leaves the header as it is.
                            Channel2HeaderHome.Visibility = Visibility.Hidden;
                            return;
                    }
                    if (IsImpactFSR(FactDictCH2["fsRange"]))
                    {
                        type = FactDictCH2["fsRange"];
                    }
                    else
                    {
                        var sensorSelect = new ImpactSensorSelect();
                        sensorSelect.ShowDialog();
                        if (sensorSelect.GetSensorSelection() == String.Empty)
                        {
                            iradioBtnCH2.IsChecked = false;
                            SignalConditionerCH2.Impact.Checked = false;
                            EnableImpactRadioButtons(SignalConditionerCH2, true);
                            EnableTabsExceptImpact(true);
                            return;                            
                        }
                        type = sensorSelect.GetSensorSelection().Replace("I", "");
                    }
                    // Threshold, delta, blank time and max events come from the channel 2 Impact
                    // model. RPM is a fixed string.
                    var _impactConfigCH2 = new UnitConfig(_CH2, "str2", _CH1, "off", "b")
                    {
                        Keyways = "00",
                        RPM = "2400",
                        ThresholdValue = SignalConditionerCH2.Impact.Threshold,
                        Delta = SignalConditionerCH2.Impact.Delta,
                        BlankTime = SignalConditionerCH2.Impact.ImpactBlankTime(null),
                        MaxEvents = SignalConditionerCH2.Impact.MaxEvents,
                        EnableDisableMode = SignalConditionerCH2.ChannelIsEnabled,
                        ChannelID = $"{SignalConditionerCH2.DisplayedNumeral}",
                        CustomChannelID = $"{SignalConditionerCH2.DisplayedNumeral}",
                        FullScaleRange = type
                    };
                    // When DualSensorConfig is 1, channel 2 reads channel 1's input and PowerMode
                    // stays as the constructor set it. Otherwise it uses its own input with
                    // PowerMode "pwon".
                    if (DualSensorConfig == 1)
                    {
                        _impactConfigCH2.InputChannel = _CH1;
                        // InputType keeps the borrowed input as display text, with a leading
                        // space. It is emptied when channel 2 uses its own input.
                        SignalConditionerCH2.Impact.InputType = " Channel 1";
                    }
                    else
                    {
                        _impactConfigCH2.PowerMode = "pwon";
                        _impactConfigCH2.InputChannel = _CH2;
                        SignalConditionerCH2.Impact.InputType = String.Empty;
                    }

                    impactProgressBar.Value = 0;
                    impactProgressBar.Visibility = Visibility.Visible;
                    var impactprogress = new Progress<int>(i => {impactProgressBar.Value = i;});
                    await Task.Run(() =>
                    {
                        ImpactConfiguration(impactprogress, false, _impactConfigCH2);
                    });

                    if (!_impactSet)
                    {
                        impactProgressBar.Value = 0;
                        impactProgressBar.Visibility = Visibility.Hidden;
                        SignalConditionerCH2.Impact.Checked = false;
                        iradioBtnCH2.IsChecked = false;
                    }
                    else
                    {
                        if (LblModelVal.Text.Contains("SW"))
                        {
                            ImpactTextOnRelayTab(_CH2);
                        }
                        impactProgressBar.Value = 100;
                        // The screen is repopulated before the confirmation and is refreshed again
                        // afterwards.
                        PopulateScreen();
                        if (MessageBox.Show($"Channel {SignalConditionerCH2.DisplayedNumeral} Impact Enabled.\n", "Impact", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                        {
                            // A failed re-read is reported; the controls are still unlocked
                            // below.
                            if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                            {
                                MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            ConfiguringImpact = false;
                            impactProgressBar.Visibility = Visibility.Hidden;
                            // The channel 2 header is shown only after the user acknowledges the
                            // enabled message.
                            Channel2HeaderHome.Visibility = Visibility.Visible;
                        }
                        BtnRefresh_Click(this, new RoutedEventArgs());
                    }
                }
                else
                {
                    EnableTabsExceptImpact(true);
                    InProgressImpactInfo(SignalConditionerCH2, true);
                    EnableImpactInfo(SignalConditionerCH2);
                    ImpactPopulateInfoSimulation(_CH2);
                    iradioBtnCH2.IsChecked = true;
                    MessageBox.Show("Impact settings would be sent to a connected unit.", "Simulation Mode - Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                UserSettings.UserPassword = false;

                if (!SimulationMode)
                {
                    PasswordHandler();
                    if (UserSettings.UserPassword)
                    {
                        var ImpactCH2 = new UnitConfig(_CH2, "str2", _CH1, "off", "b") { Keyways = "00", EnableDisableMode = SignalConditionerCH2.ChannelIsEnabled, ChannelID = $"{SignalConditionerCH2.DisplayedNumeral}", CustomChannelID = $"{SignalConditionerCH2.DisplayedNumeral}" };
                        // The disable command chooses the input channel and power mode by the same
                        // DualSensorConfig rule as the enable command.
                        if(DualSensorConfig == 1)
                        {
                            ImpactCH2.InputChannel = _CH1;
                        }
                        else
                        {
                            ImpactCH2.InputChannel = _CH2;
                            ImpactCH2.PowerMode = "pwon";
                        }

                        impactProgressBar.Value = 0;
                        impactProgressBar.Visibility = Visibility.Visible;
                        InProgressImpactInfo(SignalConditionerCH2, false);
                        var impactprogress = new Progress<int>(i => { impactProgressBar.Value = i; });
                        await Task.Run(() =>
                        {
                            AccelConfiguration(impactprogress, ImpactCH2);
                        });

                        if (!_impactSet)
                        {
                            impactProgressBar.Value = 0;
                            impactProgressBar.Visibility = Visibility.Hidden;
                            InProgressImpactInfo(SignalConditionerCH2, true);
                            EnableImpactRadioButtons(SignalConditionerCH2, true);
                            EnableTabsExceptImpact(true);
                            return;
                        }
                        impactProgressBar.Value = 100;
                        // A failed re-read is reported; the disable itself went through.
                        if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                        {
                            MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        if (MessageBox.Show($"Channel {SignalConditionerCH2.DisplayedNumeral} Impact Disabled.\n", "Impact", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                        {
                            // After a successful disable, the bar and the channel 2 header are
                            // hidden once the message is acknowledged.
                            impactProgressBar.Visibility = Visibility.Hidden;
                            Channel2HeaderHome.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        SignalConditionerCH2.Impact.Checked = true;
                        iradioBtnCH2.IsChecked = true;
                        EnableImpactRadioButtons(SignalConditionerCH2, true);
                        EnableTabsExceptImpact(true);
                        return;
                    }

                }
                // Clears the model flag and the channel 2 impact info, after a successful real
                // disable or directly in simulation mode.
                SignalConditionerCH2.Impact.Checked = false;
                ImpactDisableInfoCH2();
            }
            EnableImpactRadioButtons(SignalConditionerCH2, true);
            EnableTabsExceptImpact(true);
            BtnRefresh_Click(this, new RoutedEventArgs());
        }
        #endregion

        #region Impact Channel 1
        /// <summary>
        /// Sends the RPM and threshold typed for channel 1 while impact is on, then re-reads the
        /// unit and loads its values back into the model and screen. A failed re-read unlocks
        /// everything and returns early, so the final PopulateScreen and the button colour reset do
        /// not run on that path.
        /// </summary>
        private async void BtnImpactSendCH1_Click(object sender, RoutedEventArgs e)
        {
            // Cleared although this handler asks for no password, so a later check cannot pick up
            // an old true value.
            UserSettings.UserPassword = false;

            EnableTabsExceptImpact(false);
            EnableImpactRadioButtons(SignalConditionerCH1, false);
            InProgressImpactInfo(SignalConditionerCH1, false);
            if (!SimulationMode)
            {
                impactProgressBar.Value = 0;
                impactProgressBar.Visibility = Visibility.Visible;
                // RPM and threshold are taken as raw text from the boxes. The input filters decide
                // what text can reach them.
                var ImpactCH1 = new UnitConfig(_CH1, "str1", _CH1, "pwon", "a")
                {
                    Keyways = "00",
                    RPM = rpmInputTextCH1.Text,
                    ThresholdValue = thresholdInputTextCH1.Text,
                    EnableDisableMode = SignalConditionerCH1.ChannelIsEnabled,
                    ChannelID = $"{SignalConditionerCH1.DisplayedNumeral}",
                    CustomChannelID = $"{SignalConditionerCH1.DisplayedNumeral}"
                };
                var impactprogress = new Progress<int>(i => { impactProgressBar.Value = i; });
                await Task.Run(() =>
                {
                    // The second argument is true here, while the enable handlers pass false.
                    ImpactConfiguration(impactprogress, true, ImpactCH1);
                });

                if (!_impactSet)
                {
                    impactProgressBar.Value = 0;
                    impactProgressBar.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (LblModelVal.Text.Contains("SW"))
                    {
                        ImpactTextOnRelayTab(_CH1);
                    }
                    // If the re-read fails, the controls are unlocked here and the handler
                    // returns, because the model cannot be reloaded from the unit.
                    if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                    {
                        MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                        impactProgressBar.Visibility = Visibility.Hidden;
                        EnableTabsExceptImpact(true);
                        EnableImpactRadioButtons(SignalConditionerCH1, true);
                        InProgressImpactInfo(SignalConditionerCH1, true);
                        return;
                    }
                    // Loads the values the unit now holds into the channel model, so the
                    // TextChanged comparisons treat them as the current values.
                    SetImpactInfoFromUnit(_CH1);
                    impactProgressBar.Value = 100;
                    // Blocks the UI thread for 300 ms before the screen is repopulated.
                    Thread.Sleep(300);
                    PopulateScreen();
                    if (MessageBox.Show("Values are loaded.\n", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                    {
                        PopulateScreen();
                    }
                }
                // The refresh runs after both success and failure of the send, but never in
                // simulation mode.
                BtnRefresh_Click(this, new RoutedEventArgs());
            }
            else
            {
                MessageBox.Show("Impact settings would be sent to a connected unit.", "Simulation Mode - Impact Settings - CH1", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            EnableTabsExceptImpact(true);
            EnableImpactRadioButtons(SignalConditionerCH1, true);
            InProgressImpactInfo(SignalConditionerCH1, true);
            // Resets the peak button's background to Gainsboro after every send that reaches this
            // point, including in simulation.
            btnGetPkCH1.Background = Brushes.Gainsboro;
            PopulateScreen();
        }
        #endregion

        #region Impact Channel 2
        /// <summary>
        /// Channel 2 version of the send handler. It chooses the input channel and power mode from
        /// DualSensorConfig and calls no BtnRefresh_Click.
        /// </summary>
        private async void BtnImpactSendCH2_Click(object sender, RoutedEventArgs e)
        {
            UserSettings.UserPassword = false;

            EnableTabsExceptImpact(false);
            EnableImpactRadioButtons(SignalConditionerCH2, false);
            InProgressImpactInfo(SignalConditionerCH2, false);
            if (!SimulationMode)
            {
                var impactChannel2 = new UnitConfig(_CH2, "str2", _CH1, "off", "b")
                {
                    Keyways = "00",
                    RPM = rpmInputTextCH2.Text,
                    ThresholdValue = thresholdInputTextCH2.Text,
                    EnableDisableMode = SignalConditionerCH2.ChannelIsEnabled,
                    ChannelID = $"{SignalConditionerCH2.DisplayedNumeral}",
                    CustomChannelID = $"{SignalConditionerCH2.DisplayedNumeral}"
                };
                // Same input and power rule as the channel 2 enable path: if DualSensorConfig is
                // 1, channel 1 supplies the input.
                if (DualSensorConfig == 1)
                {
                    impactChannel2.InputChannel = _CH1;
                }
                else
                {
                    impactChannel2.PowerMode = "pwon";
                    impactChannel2.InputChannel = _CH2;
                }
                impactProgressBar.Value = 0;
                impactProgressBar.Visibility = Visibility.Visible;
                var impactprogress = new Progress<int>(i => { impactProgressBar.Value = i; });
                await Task.Run(() =>
                {
                    ImpactConfiguration(impactprogress, true, impactChannel2);
                });

                if (!_impactSet)
                {
                    impactProgressBar.Value = 0;
                    impactProgressBar.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (LblModelVal.Text.Contains("SW"))
                    {
                        ImpactTextOnRelayTab(_CH2);
                    }
                    if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                    {
                        MessageBox.Show("Error: Retrieving configuration failed.\nPlease send settings again", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                        impactProgressBar.Visibility = Visibility.Hidden;
                        EnableTabsExceptImpact(true);
                        EnableImpactRadioButtons(SignalConditionerCH2, true);
                        InProgressImpactInfo(SignalConditionerCH2, true);
                        return;
                    }
                    SetImpactInfoFromUnit(_CH2);
                    impactProgressBar.Value = 100;
                    Thread.Sleep(300);
                    PopulateScreen();
                    if (MessageBox.Show("Values are loaded.\n", "Impact Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                    {
                        PopulateScreen();
                    }
                }
            }
            else
            {
                MessageBox.Show("Impact settings would be sent to a connected unit.", "Simulation Mode - Impact Settings - CH2", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            EnableTabsExceptImpact(true);
            EnableImpactRadioButtons(SignalConditionerCH2, true);
            InProgressImpactInfo(SignalConditionerCH2, true);
            btnGetPkCH2.Background = Brushes.Gainsboro;
            PopulateScreen();
        }
        #endregion

        #region Impact Controls
        /// <summary>
        /// Puts a channel's impact text boxes back to the model's values. In simulation mode it
        /// fills in fixed RPM and threshold text and resets all borders to lavender. There the
        /// cycle time, reset time and current threshold text are left as they are.
        /// </summary>
        void BtnImpactResetHelper(Impact impactChannel, TextBox rpmInputTextBox, TextBox thresholdInputTextBox, TextBox cycleTimeInputTextBox, TextBox resetTimeInputTextBox, TextBox currentThresholdInputTextBox) 
        {
            if (SimulationMode)
            {
                var defaultColor = UISetter.SetColor(UISetter.UIColors.LAVENDER);
                thresholdInputTextBox.Text = "300";
                rpmInputTextBox.Text = "3000";
                thresholdInputTextBox.BorderBrush = defaultColor;
                rpmInputTextBox.BorderBrush = defaultColor;
                currentThresholdInputTextBox.BorderBrush = defaultColor;
                cycleTimeInputTextBox.BorderBrush = defaultColor;
                resetTimeInputTextBox.BorderBrush = defaultColor;
            }
            else
            {
                // In the real branch only text is written, and the borders are left as they are.
                // The current threshold box shows the same Threshold string as the input box.
                rpmInputTextBox.Text = impactChannel.RPM;
                thresholdInputTextBox.Text = impactChannel.Threshold;
                cycleTimeInputTextBox.Text = impactChannel.ImpactCycleTime(null);
                resetTimeInputTextBox.Text = impactChannel.ImpactResetTime(null);
                currentThresholdInputTextBox.Text = impactChannel.Threshold;
            }
        }
        /// <summary>
        /// Passes the channel 1 model and channel 1 boxes to the shared helper.
        /// </summary>
        private void BtnImpactResetCH1_Click(object sender, RoutedEventArgs e)
        {
            BtnImpactResetHelper(SignalConditionerCH1.Impact, rpmInputTextCH1, thresholdInputTextCH1, cycleTimeCH1, resetTimeCH1,currentThresholdCH1);          
        }
        private void BtnImpactResetCH2_Click(object sender, RoutedEventArgs e)
        {
            BtnImpactResetHelper(SignalConditionerCH2.Impact, rpmInputTextCH2, thresholdInputTextCH2, cycleTimeCH2, resetTimeCH2, currentThresholdCH2);
        }

        /// <summary>
        /// Rejects any typed text that contains a character other than 0 to 9. For example, "7"
        /// passes, while "-" or "." is blocked by setting Handled.
        /// </summary>
        private void NumericInputPreview(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Checks the text the box would hold after this keystroke and blocks the keystroke if that
        /// text is not a plain signed decimal. The sender must be a TextBox; the code does not
        /// check for null.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string fullText;
            // Typing over a selection replaces it, so the selected span is removed before the new
            // text goes in at SelectionStart. For example, "123" with "2" selected and "9" typed
            // gives "193".
            if (textBox.SelectionLength > 0)
            {
                fullText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            }
            else
            {
                fullText = textBox.Text.Insert(textBox.SelectionStart, e.Text);
            }
            // Allows an optional leading minus, digits and at most one dot. "-", "." and "" match,
            // so partial entries are allowed. "1.2.3" and "1-" do not match.
            Regex regex = new Regex(@"^-?\d*\.?\d*$");
            if (!regex.IsMatch(fullText))
            {
                e.Handled = true;
            }

        }
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Outlines the current-threshold box in orange when the typed threshold differs from the
        /// unit's threshold, and in lavender when they match. The input box's own border is not
        /// changed.
        /// </summary>
        private void ThresholdInputHelper(NormevexUnit sigCond)
        {
            var red = Brushes.Orange;
            var defaultColor = UISetter.SetColor(UISetter.UIColors.LAVENDER);
            TextBox thresholdInputTextBox = null;
            TextBox currentThresholdInputTextBox = null;
            // Only _CH1 and _CH2 are mapped. Any other channel leaves both boxes null and fails at
            // the first Text access.
            switch (sigCond.Channel)
            {
                case _CH1:
                    thresholdInputTextBox = thresholdInputTextCH1;
                    currentThresholdInputTextBox = currentThresholdCH1;
                    break;
                case _CH2:
                    thresholdInputTextBox = thresholdInputTextCH2;
                    currentThresholdInputTextBox = currentThresholdCH2;
                    break;
            }
            string textInput = thresholdInputTextBox.Text;

            // In simulation mode the reference value is the fixed "300", and the current-threshold
            // box is overwritten with it on each change.
            if (SimulationMode)
            {
                currentThresholdInputTextBox.Text = "300";
                if (textInput != "300")
                {
                    currentThresholdInputTextBox.BorderBrush = red;
                }
                else if (textInput == "300")
                {
                    currentThresholdInputTextBox.BorderBrush = defaultColor;
                }
            }
            else
            {
                // The comparison is exact string equality, so "0350" against a stored "350" is
                // marked orange even though the numbers are equal.
                if (textInput != sigCond.Impact.Threshold)
                {
                    currentThresholdInputTextBox.BorderBrush = red;
                }
                else if (textInput == sigCond.Impact.Threshold)
                {
                    currentThresholdInputTextBox.BorderBrush = defaultColor;
                }

            }
        }
        private void ThresholdInputTextCH1_TextChanged(object sender, EventArgs e)
        {
            ThresholdInputHelper(SignalConditionerCH1);
        }
        private void ThresholdInputTextCH2_TextChanged(object sender, EventArgs e)
        {
            ThresholdInputHelper(SignalConditionerCH2);
        }

        /// <summary>
        /// Recalculates cycle and reset time from the typed RPM and outlines the boxes in orange
        /// when the RPM differs from the model's value. An empty box zeroes the three derived boxes
        /// and returns without changing any border.
        /// </summary>
        private void RPMInputHelper(NormevexUnit sigCond)
        {
            string rpmInputText;
            TextBox cycleTimeTextBox = null;
            TextBox resetTimeTextBox = null;
            TextBox rpmInputTextBox = null;
            TextBox currentThresholdTextBox = null;
            switch (sigCond.Channel)
            {
                case _CH1:
                    cycleTimeTextBox = cycleTimeCH1;
                    resetTimeTextBox = resetTimeCH1;
                    rpmInputTextBox = rpmInputTextCH1;
                    currentThresholdTextBox = currentThresholdCH1;
                    break;
                case _CH2:
                    cycleTimeTextBox = cycleTimeCH2;
                    resetTimeTextBox = resetTimeCH2;
                    rpmInputTextBox = rpmInputTextCH2;
                    currentThresholdTextBox = currentThresholdCH2;
                    break;
            }
            // Zeroing covers the current-threshold box too, so clearing RPM also shows a threshold
            // of "0".
            if (rpmInputTextBox.Text == "")
            {
                cycleTimeTextBox.Text = "0";
                resetTimeTextBox.Text = "0";
                currentThresholdTextBox.Text = "0";
                return;
            }
            try
            {
                var red = Brushes.Orange;
                var defaultColor = UISetter.SetColor(UISetter.UIColors.LAVENDER);

                rpmInputText = rpmInputTextBox.Text;
                // Cycle and reset time come from the Impact model's calculations, given the typed
                // RPM text instead of null.
                cycleTimeTextBox.Text = sigCond.Impact.ImpactCycleTime(rpmInputTextBox.Text);
                resetTimeTextBox.Text = sigCond.Impact.ImpactResetTime(rpmInputTextBox.Text);
                // Exact string comparison again: "1200" matches a stored "1200", but "01200" is
                // marked orange. A mismatch outlines the RPM, cycle and reset boxes, not the
                // current-threshold box.
                if (rpmInputText != sigCond.Impact.RPM)
                {
                    cycleTimeTextBox.BorderBrush = red;
                    resetTimeTextBox.BorderBrush = red;
                    rpmInputTextBox.BorderBrush = red;
                }
                else if (rpmInputText == sigCond.Impact.RPM)
                {
                    // A match also sets the current-threshold border back to lavender, even if
                    // ThresholdInputHelper had marked it orange.
                    cycleTimeTextBox.BorderBrush = defaultColor;
                    resetTimeTextBox.BorderBrush = defaultColor;
                    currentThresholdTextBox.BorderBrush = defaultColor;
                    rpmInputTextBox.BorderBrush = defaultColor;
                }
            }
            catch (DivideByZeroException)
            {
                // If a calculation divides by zero, the RPM text is replaced with "1200". This
                // raises TextChanged again and recalculates from that value.
                rpmInputTextBox.Text = "1200";
            }
        }

        private void RPMInputTextCH1_TextChanged(object sender, EventArgs e)
        {
            RPMInputHelper(SignalConditionerCH1);
        }
        private void RPMInputTextCH2_TextChanged(object sender, EventArgs e)
        {
            RPMInputHelper(SignalConditionerCH2);
        }
        #endregion

        #region Impact Helper Methods
        /// <summary>
        /// Forces the impact input settings into the config dictionary and the selected-inputs
        /// dictionary of the channel given by DeviceChannelID, then copies the filter IDs into the
        /// channel model. Any other channel ID changes nothing.
        /// </summary>
        private void ImpactSetConfig(UnitConfig ImpactModel)
        {
            if (ImpactModel.DeviceChannelID == _CH1)
            {
                ImpactConfigDictsSet(ConfigDictCH1, ChangeConfig.selectedInputsDictCH1);
                SignalConditionerCH1.HighPassID = ConfigDictCH1["bpHigh"];
                SignalConditionerCH1.LowPassID = ConfigDictCH1["bpLow"];
            }
            else if (ImpactModel.DeviceChannelID == _CH2)
            {
                ImpactConfigDictsSet(ConfigDictCH2, ChangeConfig.selectedInputsDictCH2);
                SignalConditionerCH2.HighPassID = ConfigDictCH2["bpHigh"];
                SignalConditionerCH2.LowPassID = ConfigDictCH2["bpLow"];
            }
        }
        /// <summary>
        /// Restores the channel's dictionaries through ImpactConfigDictsReset using its factory
        /// dictionary, then forces both filter IDs to "0" in the dictionary and in the model.
        /// </summary>
        private void ImpactResetModel(UnitConfig ImpactModel)
        {
            if (ImpactModel.DeviceChannelID == _CH1)
            {
                ImpactConfigDictsReset(FactDictCH1, ConfigDictCH1, ChangeConfig.selectedInputsDictCH1);
                // Chained assignment: "0" is stored in the dictionary first, and the same value is
                // then given to the model property.
                SignalConditionerCH1.HighPassID = ConfigDictCH1["bpHigh"] = "0";
                SignalConditionerCH1.LowPassID = ConfigDictCH1["bpLow"] = "0";
            }
            else if (ImpactModel.DeviceChannelID == _CH2)
            {
                ImpactConfigDictsReset(FactDictCH2, ConfigDictCH2, ChangeConfig.selectedInputsDictCH2);
                SignalConditionerCH2.HighPassID = ConfigDictCH2["bpHigh"] = "0";
                SignalConditionerCH2.LowPassID = ConfigDictCH2["bpLow"] = "0";
            }
        }
        /// <summary>
        /// Rewrites the config dictionary for accelerometer impact input and mirrors the four
        /// affected keys into the inputs dictionary. Both dictionaries must already hold "sensIn",
        /// which must parse as an integer.
        /// </summary>
        private void ImpactConfigDictsSet(Dictionary<string, string> configDict, Dictionary<string, string> inputsDict)
        {
            var validImpactSens = new int[] { 10, 25, 50, 100, 500 };
            configDict["bpLow"] = "0";      // Low Pass = Off
            configDict["bpHigh"] = "0";     // High Pass = Off
            configDict["inSignal"] = "2";   // Accelerometer
            // int.Parse throws on a missing or non-integer value such as "10.0". A value outside
            // the allowed set, such as "20", becomes "100". An allowed value keeps its original
            // text, so "025" stays "025".
            if (!validImpactSens.Contains(int.Parse(configDict["sensIn"])))
            {
                configDict["sensIn"] = "100";
            }

            // Copies the final values, so the selected inputs match exactly what was written to
            // the config dictionary.
            inputsDict["sensIn"] = configDict["sensIn"];
            inputsDict["bpLow"] = configDict["bpLow"];
            inputsDict["bpHigh"] = configDict["bpHigh"];
            inputsDict["inSignal"] = configDict["inSignal"]; 
        }
        #endregion
    }
}
