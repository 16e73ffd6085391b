/*
 * Reads relay alarm levels, under-levels and delays from the relay tab, checks them, and writes
 * them to the unit over the serial port, then shows the unit's stored relay values back in the
 * window. The send button's handler locks the other tabs and the relay controls and copies the
 * fail-safe radio choice into the channel 1 relay. It then runs RelayConfiguration on a worker
 * thread, passing a progress reporter bound to the bar. RelayConfiguration sets the shared
 * _relaySet flag only after every step succeeds, and the handler reads that flag to decide between
 * hiding the bar and filling both channels' labels, boxes and checkboxes. Checkbox click handlers
 * keep the Relay flag strings in step with the UI as "e" or "d", and the remaining helpers clear
 * or relabel channel controls.
 */
using System;
using System.IO.Ports;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Threading.Tasks;
using System.Management;
using System.Threading;
using System.Windows.Controls;
using System.ComponentModel;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using static _5580_Signal_Conditioner.Utils.Dels;

namespace _5580_Signal_Conditioner.Views
{
    /// <inheritdoc cref="Window" />
    /// <summary>
    /// Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Minor Operational Methods

        #region Operational Methods

        #region Relay Tab

        /// <summary>
        /// Worker thread to handle relay configuration. This thread is reguired in order to have a 
        /// progress bar go along with the configuration of the relay settings.
        /// </summary>
        /// <param name="relayprogressbarProgress"></param>
        private void RelayConfiguration(IProgress<int> relayprogressbarProgress)
        {
            // Runs on the worker thread before any input is read, so the unit object handed to
            // ValidateRelayInputs below already carries the refreshed full-scale-range info.
            SignalConditionerCH1.UpdateFSRInfo();

            // All twelve inputs start as empty strings because the lambdas below assign them and
            // C# requires them to be definitely assigned. The channel 2 strings stay empty
            // whenever channel 2 is not read.
            string alertInput = "";
            string dangerInput = "";
            string alertUnderInput = "";
            string dangerUnderInput = "";
            string alertDelayInput = "";
            string dangerDelayInput = "";
            string alertInputCH2 = "";
            string dangerInputCH2 = "";
            string alertUnderInputCH2 = "";
            string dangerUnderInputCH2 = "";
            string alertDelayInputCH2 = "";
            string dangerDelayInputCH2 = "";

            try
            {

                // WPF controls can only be read on their owning thread, so Invoke marshals the
                // reads to the UI thread and blocks until they finish. The locals are therefore
                // filled before validation runs.
                Dispatcher.Invoke((Action)(() =>
                {
                    alertInput = ch1AlertLevelTbx.Text;
                    dangerInput = ch1DangerLevelTbx.Text;
                    alertUnderInput = ch1AlertUnderTbx.Text;
                    dangerUnderInput = ch1DangerUnderTbx.Text;
                    alertDelayInput = ch1AlertTimeDelay.Text;
                    dangerDelayInput = ch1DangerTimeDelay.Text;
                }));

                (bool isValid, string msg, string title) = ConfigUtils.ValidateRelayInputs(
                SignalConditionerCH1,
                alertInput,
                dangerInput,
                alertDelayInput,
                dangerDelayInput,
                alertUnderInput,
                dangerUnderInput
                );

                // Validation supplies its own message and title, and takes the inputs alert first,
                // then danger, then both delays, then both under-levels. On failure nothing is
                // sent and _relaySet stays false, so the click handler resets and hides the
                // progress bar.
                if (!isValid)
                {
                    MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Times are sent with a placeholder 3rd decimal (they are actually times with 2 decimal places)
                // so multiply by 100.
                SignalConditionerCH1.Relay.AlertDelayTime = $"{Math.Round(double.Parse(alertDelayInput) * 100)}";
                // The unit expects delays in whole hundredths of a second, so the seconds are
                // scaled. For example, "3" becomes "300" and "2.5" becomes "250".
                SignalConditionerCH1.Relay.DangerDelayTime = $"{Math.Round(double.Parse(dangerDelayInput) * 100)}";

                // Channel 2 is validated before anything is written, so a bad channel 2 entry
                // stops the whole send and channel 1 is not configured either. Its delays are
                // scaled the same way as channel 1's, e.g. "0.75" becomes "75".
                if (SignalConditionerCH1.CH2Compatible())
                {
                    try
                    {
                        if (SignalConditionerCH2.IsEnabled())
                        {
                            // Same marshalled read as for channel 1, into the CH2 locals that the
                            // sending step uses later.
                            Dispatcher.Invoke((System.Action)(() =>
                            {
                                alertInputCH2 = ch2AlertLevelTbx.Text;
                                dangerInputCH2 = ch2DangerLevelTbx.Text;
                                alertUnderInputCH2 = ch2AlertUnderTbx.Text;
                                dangerUnderInputCH2 = ch2DangerUnderTbx.Text;
                                alertDelayInputCH2 = ch2AlertTimeDelay.Text;
                                dangerDelayInputCH2 = ch2DangerTimeDelay.Text;
                            }));

                            (bool isValidCH2, string msgCH2, string titleCH2) = ConfigUtils.ValidateRelayInputs(
                            SignalConditionerCH2,
                            alertInputCH2,
                            dangerInputCH2,
                            alertDelayInputCH2,
                            dangerDelayInputCH2,
                            alertUnderInputCH2,
                            dangerUnderInputCH2
                            );

                            // A channel 2 validation failure returns from the whole method, not
                            // just from this block.
                            if (!isValidCH2)
                            {
                                MessageBox.Show(msgCH2, titleCH2, MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }

                            // Times are sent with a placeholder 3rd decimal (they are actually times with 2 decimal places)
                            // so multiply by 100.
                            SignalConditionerCH2.Relay.AlertDelayTime = $"{Math.Round(double.Parse(alertDelayInputCH2) * 100)}";
                            SignalConditionerCH2.Relay.DangerDelayTime = $"{Math.Round(double.Parse(dangerDelayInputCH2) * 100)}";
                        }
                    }
                    catch (Exception error)
                    {
                        // Any exception thrown while reading, validating or scaling channel 2 ends
                        // here. The return also ends the method, so the outer handler never sees
                        // it.
                        MessageBox.Show(
                        $"Error: Settings could not be validated{error}",
                        "Relay Settings",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                        // Nothing is sent with values that could not be validated.
                        return;
                    }
                }
            }
            catch (Exception error)
            {
                // Reached when reading, validating or scaling the channel 1 inputs throws.
                // Returning here keeps _relaySet false, so the caller treats the run as not
                // loaded.
                MessageBox.Show(
                $"Error: Settings could not be validated{error}",
                "Relay Settings",
                MessageBoxButton.OK,
                MessageBoxImage.Error
                );
                return;
            }

            // Sending continues only if UserPassword is true once PasswordHandler returns. The
            // click handler clears that flag before starting the worker, so a flag left over from
            // an earlier send does not let this run through.
            PasswordHandler();

            if (UserSettings.UserPassword)
            {
                try
                {
                    // The Progress<int> was created on the UI thread, so each Report is posted
                    // there and updates the bar without blocking this worker. The steps run 5, 15,
                    // 30, 55, then 65 when channel 2 is sent, then 80; the handler finishes at
                    // 100.
                    relayprogressbarProgress.Report(5);
                    // The sleep blocks only this worker thread; the window stays responsive.
                    Thread.Sleep(200);

                    relayprogressbarProgress.Report(15);

                    // If this unit is a rod drop unit, then convert the alarm levels to be the appropriate RD values
                    // before scaling.
                    if (SignalConditionerCH1.RodDrop.Enabled)
                    {
                        (alertInput, dangerInput, alertUnderInput, dangerUnderInput) = 
                            SignalConditionerCH1.RodDrop.CalculateAlarmLevels(
                                alertInput, 
                                dangerInput, 
                                alertUnderInput, 
                                dangerUnderInput
                            );
                    }

                    // ScaleRelayParameters takes danger before alert and danger-under before
                    // alert-under, unlike the alert-first order used for validation. When rod drop
                    // is enabled, the values passed are the converted RD levels, not the raw text.
                    // A false result ends the run with no message here and with _relaySet still
                    // false.
                    bool success = SignalConditionerCH1.Relay.ScaleRelayParameters(dangerInput, alertInput, dangerUnderInput, alertUnderInput);
                    if (!success)
                        return;

                    relayprogressbarProgress.Report(30);

                    // Sends channel 1's relay settings over the serial port. It passes the "1" or
                    // "0" fail-safe contact string chosen by the radio buttons and the
                    // NotOkAlarmCompatible flag from VersionManager. A false result stops before
                    // channel 2 and leaves _relaySet false.
                    if (!UnitCommands.InitiateRelayCommands(SerialPort, SignalConditionerCH1.Relay, SignalConditionerCH1.Relay.NormallyFailSafeContact, VersionManager.NotOkAlarmCompatible))
                        return;

                    relayprogressbarProgress.Report(55);

                    // Configure Channel 2 (Conditional)
                    if (SignalConditionerCH1.ChannelID == 2 || SignalConditionerCH1.ChannelID == 3)
                    {
                        // This step selects channel 2 by ChannelID 2 or 3 on the channel 1 unit
                        // and by ChannelIsEnabled being "e", while the validation step above used
                        // CH2Compatible and IsEnabled. The CH2 strings scaled here are the ones
                        // read during that step.
                        if (SignalConditionerCH2.ChannelIsEnabled == "e")
                        {
                            // Make the Alarm levels RD values for rod drop channels.
                            if (SignalConditionerCH2.RodDrop.Enabled)
                            {
                                (alertInputCH2, dangerInputCH2, alertUnderInputCH2, dangerUnderInputCH2) = 
                                    SignalConditionerCH2.RodDrop.CalculateAlarmLevels(
                                        alertInputCH2, 
                                        dangerInputCH2, 
                                        alertUnderInputCH2, 
                                        dangerUnderInputCH2
                                    );
                            }

                            // Same danger-first argument order as for channel 1.
                            if (!SignalConditionerCH2.Relay.ScaleRelayParameters(dangerInputCH2, alertInputCH2, dangerUnderInputCH2, alertUnderInputCH2))
                                return;

                            relayprogressbarProgress.Report(65);
                            
                            // Channel 2 is sent with channel 1's NormallyFailSafeContact, because
                            // the fail-safe radio buttons write only to the channel 1 relay. Both
                            // channels therefore go out with one contact setting.
                            if (!UnitCommands.InitiateRelayCommands(
                                    SerialPort, 
                                    SignalConditionerCH2.Relay, 
                                    SignalConditionerCH1.Relay.NormallyFailSafeContact, 
                                    VersionManager.NotOkAlarmCompatible
                                )
                            )
                                return;
                        }
                    }

                    // Reached only after every channel's scaling and commands returned true.
                    relayprogressbarProgress.Report(80);
                    Thread.Sleep(100);

                    // This flag is the only result the click handler sees. It is set here, after
                    // every channel's commands succeeded, and read once the awaited task
                    // completes.
                    _relaySet = true;
                    // The closing command string is written with a carriage return terminator. The
                    // 200 ms sleep after it delays the task's completion, and with it the
                    // repopulation of the display, by that much.
                    SerialPort.Write("fact\r");

                    Thread.Sleep(200);
                }
                catch (Exception error)
                {
                    // A failed final write does not count as loaded.
                    _relaySet = false;
                    // Failures during the send are reported from this worker thread, and nothing
                    // already written to the unit is undone.
                    MessageBox.Show(
                    $"Error: Settings could not be configured{error}",
                    "Relay Settings",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                    );
                }
            }
        }

        /// <summary>
        /// Sends relay settings (related) commands to signal conditioner unit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnSendRelaySettings_Click(object sender, RoutedEventArgs e)
        {
            // Locks the other tabs and every relay control for the whole send, so no input can
            // change while the worker reads and writes. Each one is re-enabled at the end on both
            // the simulation path and the hardware path.
            EnableTabsExceptRelay(false);
            RelayBorder.IsEnabled = false;
            btnSendRelaySettings.IsEnabled = false;
            FailSafe.IsEnabled = false;
            NotFailSafe.IsEnabled = false;
            btnStartupDelay.IsEnabled = false;
            // Both flags are cleared first. UserPassword is cleared so the password must be given
            // for this send, and _relaySet so a success from a previous send is not read below.
            UserSettings.UserPassword = false;
            _relaySet = false;

            // Copies the radio choice into the channel 1 unit as both the numeric FailSafe value
            // (1 or 0) and the contact string ("1" or "0"). If neither radio is checked, the
            // previous values stay.
            if (FailSafe.IsChecked == true)
            {
                SignalConditionerCH1.FailSafe = 1;
                SignalConditionerCH1.Relay.NormallyFailSafeContact = "1";
            }
            else if (NotFailSafe.IsChecked == true)
            {
                SignalConditionerCH1.FailSafe = 0;
                SignalConditionerCH1.Relay.NormallyFailSafeContact = "0";
            }

            // In simulation mode nothing is sent and no progress bar is shown, only an information
            // box.
            if (!SimulationMode)
            {

                relayProgressBar.Visibility = Visibility.Visible;
                relayProgressBar.Value = 0;

                // Created here on the UI thread so its callback runs there. Awaiting Task.Run
                // keeps the window responsive while RelayConfiguration blocks on sleeps and serial
                // writes.
                var progress = new Progress<int>(i => relayProgressBar.Value = i);
                await Task.Run(() => RelayConfiguration(progress));

                // A false flag covers every early exit inside RelayConfiguration: failed
                // validation, UserPassword left false, a scaling or command failure, or a caught
                // exception.
                if (!_relaySet)
                {
                    relayProgressBar.Value = 0;
                    relayProgressBar.Visibility = Visibility.Hidden;
                }
                else
                {
                    //Populate values in GUI text boxes
                    PopulateRelayValues(SignalConditionerCH1);
                    // Channel 2 is refreshed only when the unit is CH2 compatible and channel 2 is
                    // enabled, the same test used when the channel 2 inputs were validated.
                    if (SignalConditionerCH1.CH2Compatible() && SignalConditionerCH2.IsEnabled())
                    {
                        PopulateRelayValues(SignalConditionerCH2);
                    }

                    //Update the custom progress bar after all the text responses are read
                    relayProgressBar.Value = 100;

                    // After the await this code is back on the UI thread, so Invoke runs the box
                    // synchronously. The bar stays at 100 until the box returns OK and is then
                    // hidden.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        if (MessageBox.Show("Values are loaded.\n", "Relay Settings", MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.OK)
                        {
                            relayProgressBar.Visibility = Visibility.Hidden;
                        }
                    }));
                }
            }
            else
            {
                MessageBox.Show(
                    "Relay settings would be sent to a connected unit.",
                    "Relay Settings",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }

            // Runs after either path, restoring the controls locked at the start of the handler.
            btnSendRelaySettings.IsEnabled = true;
            FailSafe.IsEnabled = true;
            NotFailSafe.IsEnabled = true;
            RelayBorder.IsEnabled = true;
            btnStartupDelay.IsEnabled = true;
            EnableTabsExceptRelay(true);
        }

        // relay radios 
        private void RadioButtonFailSafe_Checked(object sender, RoutedEventArgs e)
        {
            // Checking a radio writes the contact string at once. The click handler writes it
            // again along with the numeric FailSafe value. Both radios affect only channel 1's
            // relay.
            SignalConditionerCH1.Relay.NormallyFailSafeContact = "1";
        }

        private void RadioButtonNotFailSafe_Checked(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH1.Relay.NormallyFailSafeContact = "0";
        }

        private void Ch1AlertLatch_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate (null) box maps to "d" and a checked one to "e"; every
            // checkbox handler below uses the same mapping. Click is raised by user interaction,
            // not when code sets IsChecked.
            SignalConditionerCH1.Relay.AlertLatch = (ch1AlertLatch.IsChecked == null || !(bool)ch1AlertLatch.IsChecked) ? "d" : "e";
        }

        private void Ch1AlertLatch_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the Click handler, this sets "e" unconditionally and never clears it;
            // clearing is left to Ch1AlertLatch_Click.
            SignalConditionerCH1.Relay.AlertLatch = "e";
        }

        private void Ch1DangerLatch_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH1.Relay.DangerLatch = (ch1DangerLatch.IsChecked == null || !(bool)ch1DangerLatch.IsChecked) ? "d" : "e";
        }

        private void Ch2AlertLatch_Click(object sender, RoutedEventArgs e)
        {
            // Channel 2 handlers write to SignalConditionerCH2's relay, so channel 2's flags are
            // kept separate from channel 1's.
            SignalConditionerCH2.Relay.AlertLatch = (ch2AlertLatch.IsChecked == null || !(bool)ch2AlertLatch.IsChecked) ? "d" : "e";
        }

        private void Ch2DangerLatch_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH2.Relay.DangerLatch = (ch2DangerLatch.IsChecked == null || !(bool)ch2DangerLatch.IsChecked) ? "d" : "e";
        }
        private void Ch1AlertSensNotOk_Click(object sender, RoutedEventArgs e)
        {
            // The sensor-not-OK and FSR-not-OK flags use the same "e"/"d" mapping, with one flag
            // per alarm level and four per channel.
            SignalConditionerCH1.Relay.AlertSensorNotOk = (ch1AlertSensNotOk.IsChecked == null || !(bool)ch1AlertSensNotOk.IsChecked) ? "d" : "e";
        }
        private void Ch1DangerSensNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH1.Relay.DangerSensorNotOk = (ch1DangerSensNotOk.IsChecked == null || !(bool)ch1DangerSensNotOk.IsChecked) ? "d" : "e";
        }

        private void Ch1AlertFSRNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH1.Relay.AlertFSRNotOk = (ch1AlertFSRNotOk.IsChecked == null || !(bool)ch1AlertFSRNotOk.IsChecked) ? "d" : "e";
        }

        private void Ch1DangerFSRNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH1.Relay.DangerFSRNotOk = (ch1DangerFSRNotOk.IsChecked == null || !(bool)ch1DangerFSRNotOk.IsChecked) ? "d" : "e";
        }

        private void Ch2AlertSensNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH2.Relay.AlertSensorNotOk = (ch2AlertSensNotOk.IsChecked == null || !(bool)ch2AlertSensNotOk.IsChecked) ? "d" : "e";
        }
        private void Ch2DangerSensNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH2.Relay.DangerSensorNotOk = (ch2DangerSensNotOk.IsChecked == null || !(bool)ch2DangerSensNotOk.IsChecked) ? "d" : "e";
        }

        private void Ch2AlertFSRNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH2.Relay.AlertFSRNotOk = (ch2AlertFSRNotOk.IsChecked == null || !(bool)ch2AlertFSRNotOk.IsChecked) ? "d" : "e";
        }

        private void Ch2DangerFSRNotOk_Click(object sender, RoutedEventArgs e)
        {
            SignalConditionerCH2.Relay.DangerFSRNotOk = (ch2DangerFSRNotOk.IsChecked == null || !(bool)ch2DangerFSRNotOk.IsChecked) ? "d" : "e";
        }

        /// <summary>
        /// Fills one channel's summary labels and entry boxes from the unit's stored relay values,
        /// then syncs that channel's checkboxes. With RelaysTwoDecimalPlaces on and no speed probe,
        /// values use "F2", so 12.5 shows as "12.50". Otherwise the empty format gives the general
        /// form "12.5".
        /// </summary>
        private void PopulateRelayValues(NormevexUnit sigCond)
        {

            //Get 2 decimal float if specified; only for non-speed probe inputs
            var decimalFormat = VersionManager.RelaysTwoDecimalPlaces && !sigCond.HasSpeedProbe() ? "F2" : "";

            //Populate GUI Boxes
            TextBlock alertunderline = null;
            TextBlock dangerunderline = null;
            TextBlock alertbox = null;
            TextBlock dangerbox = null;
            TextBox alertboxdropdown = null;
            TextBox dangerboxdropdown = null;
            TextBox alertunderboxdropdown = null;
            TextBox dangerunderboxdropdown = null;
            TextBlock alertdelayvalue = null;
            TextBlock dangerdelayvalue = null;
            TextBox alertdelaydropdown = null;
            TextBox dangerdelaydropdown = null;


            // Set the control variables based on the channel
            switch (sigCond.Channel)
            {
                // Channel must match _CH1 or _CH2. Any other value leaves all twelve control
                // variables null for the assignments below.
                case _CH1:
                    alertbox = channel1Alert;
                    dangerbox = channel1Danger;
                    alertunderline = channel1AlertUnder;
                    dangerunderline = channel1DangerUnder;
                    alertboxdropdown = ch1AlertLevelTbx;
                    dangerboxdropdown = ch1DangerLevelTbx;
                    alertunderboxdropdown = ch1AlertUnderTbx;
                    dangerunderboxdropdown = ch1DangerUnderTbx;
                    alertdelayvalue = ch1ADelayVal;
                    dangerdelayvalue = ch1DDelayVal;
                    alertdelaydropdown = ch1AlertTimeDelay;
                    dangerdelaydropdown = ch1DangerTimeDelay;
                    break;
                case _CH2:
                    alertbox = channel2Alert;
                    dangerbox = channel2Danger;
                    alertunderline = channel2AlertUnder;
                    dangerunderline = channel2DangerUnder;
                    alertboxdropdown = ch2AlertLevelTbx;
                    dangerboxdropdown = ch2DangerLevelTbx;
                    alertunderboxdropdown = ch2AlertUnderTbx;
                    dangerunderboxdropdown = ch2DangerUnderTbx;
                    alertdelayvalue = ch2ADelayVal;
                    dangerdelayvalue = ch2DDelayVal;
                    alertdelaydropdown = ch2AlertTimeDelay;
                    dangerdelaydropdown = ch2DangerTimeDelay;
                    break;
            }

            string showUnderline;
            string underline;
            // Hide the underline text that displays above the threshold value - we don't have a useful value
            if (sigCond.HasPositionMeasurement())
            {
                // For position measurements the upper thresholds read e.g. "Over: 12.50 mils" and
                // the lower ones "Under: 10.00 mils". Otherwise both prefixes are empty and only
                // the value and units show.
                showUnderline = "Under: ";
                underline = "Over: ";
            }
            else
            {
                showUnderline = "";
                underline = "";
            }

            string units = sigCond.GetUnits();

            if (sigCond.RodDrop.Enabled)
            {
                // Rod drop channels show the numeric RD values held by RodDrop rather than the
                // relay threshold strings.
                alertboxdropdown.Text = sigCond.RodDrop.AlertRDValue.ToString(decimalFormat);
                dangerboxdropdown.Text = sigCond.RodDrop.DangerRDValue.ToString(decimalFormat);
                alertunderboxdropdown.Text = sigCond.RodDrop.UnderAlertRDValue.ToString(decimalFormat);
                dangerunderboxdropdown.Text = sigCond.RodDrop.UnderDangerRDValue.ToString(decimalFormat);

                alertbox.Text = $"{underline}{sigCond.RodDrop.AlertRDValue.ToString(decimalFormat)} {units}";
                dangerbox.Text = $"{underline}{sigCond.RodDrop.DangerRDValue.ToString(decimalFormat)} {units}";
                alertunderline.Text = $"{showUnderline}{sigCond.RodDrop.UnderAlertRDValue.ToString(decimalFormat)} {units}";
                dangerunderline.Text = $"{showUnderline}{sigCond.RodDrop.UnderDangerRDValue.ToString(decimalFormat)} {units}";
            }
            else
            {
                // The threshold strings are parsed with double.Parse under the current culture
                // before formatting, so each must hold a number. Entry boxes get the bare number,
                // and labels get the prefix and units as well.
                alertboxdropdown.Text = double.Parse(sigCond.Relay.AlertThresholdValue).ToString(decimalFormat);
                dangerboxdropdown.Text = double.Parse(sigCond.Relay.DangerThresholdValue).ToString(decimalFormat);
                alertunderboxdropdown.Text = double.Parse(sigCond.Relay.AlertUnderThresholdValue).ToString(decimalFormat);
                dangerunderboxdropdown.Text = double.Parse(sigCond.Relay.DangerUnderThresholdValue).ToString(decimalFormat);

                alertbox.Text = $"{underline}{double.Parse(sigCond.Relay.AlertThresholdValue).ToString(decimalFormat)} {units}";
                dangerbox.Text = $"{underline}{double.Parse(sigCond.Relay.DangerThresholdValue).ToString(decimalFormat)} {units}";
                alertunderline.Text = $"{showUnderline}{double.Parse(sigCond.Relay.AlertUnderThresholdValue).ToString(decimalFormat)} {units}";
                dangerunderline.Text = $"{showUnderline}{double.Parse(sigCond.Relay.DangerUnderThresholdValue).ToString(decimalFormat)} {units}";
            }
            // Delay labels get a " sec" suffix, while the entry boxes get the bare converted
            // value. That is the text RelayConfiguration reads and multiplies by 100 on the next
            // send.
            alertdelayvalue.Text = $"{ConfigUtils.ConvertToSeconds(sigCond.Relay.AlertDelayTime)} sec";
            dangerdelayvalue.Text = $"{ConfigUtils.ConvertToSeconds(sigCond.Relay.DangerDelayTime)} sec";
            alertdelaydropdown.Text = ConfigUtils.ConvertToSeconds(sigCond.Relay.AlertDelayTime);
            dangerdelaydropdown.Text = ConfigUtils.ConvertToSeconds(sigCond.Relay.DangerDelayTime);

            // Passes the channel string so only the matching checkbox set is updated.
            RelayPopulateCheckboxes(sigCond.Channel);
        }

        private void RelayPopulateCheckboxes(string channel)
        {

            switch (channel)
            {
                case _CH1:

                    // Any FailSafe value other than 0 is shown as Active.
                    ch1FailSafeVal.Text = SignalConditionerCH1.FailSafe == 0 ? "Passive (Not Fail-Safe)" : "Active (Fail-Safe)";
                    ch1FSR.Text = SignalConditionerCH1.FullScaleDescription;
                    ch1InputType.Text = SignalConditionerCH1.InputType;


                    // The latch box and its label follow the unit when the unit reports "e". If
                    // the unit reports anything else but the box is already checked, the UI wins
                    // and the model is set to "e", so a checked latch box is never cleared here.
                    // Only when both are off is the box unchecked; for example, a unit value of
                    // "d" with an unchecked box gives "Non-Latching Mode".
                    if (SignalConditionerCH1.Relay.AlertLatch == "e")
                    {
                        ch1AlertLatch.IsChecked = true;
                        ch1ALatchVal.Text = "Latching Mode";
                    }
                    else if (ch1AlertLatch.IsChecked == true)
                    {
                        SignalConditionerCH1.Relay.AlertLatch = "e";
                        ch1ALatchVal.Text = "Latching Mode";
                    }
                    else
                    {
                        ch1AlertLatch.IsChecked = false;
                        ch1ALatchVal.Text = "Non-Latching Mode";
                    }

                    if (SignalConditionerCH1.Relay.DangerLatch == "e")
                    {
                        ch1DangerLatch.IsChecked = true;
                        ch1DLatchVal.Text = "Latching Mode";
                    }
                    else if (ch1DangerLatch.IsChecked == true)
                    {
                        SignalConditionerCH1.Relay.DangerLatch = "e";
                        ch1DLatchVal.Text = "Latching Mode";
                    }
                    else
                    {
                        ch1DangerLatch.IsChecked = false;
                        ch1DLatchVal.Text = "Non-Latching Mode";
                    }

                    // The four not-OK boxes mirror the stored flags exactly: "e" checks a box and
                    // anything else unchecks it. Setting IsChecked from code does not raise the
                    // Click handlers, so the flags are not rewritten.
                    if (SignalConditionerCH1.Relay.AlertSensorNotOk == "e")
                        ch1AlertSensNotOk.IsChecked = true; else ch1AlertSensNotOk.IsChecked = false;

                    if (SignalConditionerCH1.Relay.AlertFSRNotOk == "e")
                        ch1AlertFSRNotOk.IsChecked = true; else ch1AlertFSRNotOk.IsChecked = false;

                    if (SignalConditionerCH1.Relay.DangerSensorNotOk == "e")
                        ch1DangerSensNotOk.IsChecked = true; else ch1DangerSensNotOk.IsChecked = false;

                    if (SignalConditionerCH1.Relay.DangerFSRNotOk == "e")
                        ch1DangerFSRNotOk.IsChecked = true; else ch1DangerFSRNotOk.IsChecked = false;

                    // The shared fail-safe radios are set from channel 1 only; the channel 2 case
                    // leaves them alone.
                    if (SignalConditionerCH1.FailSafe == 0)
                        NotFailSafe.IsChecked = true;
                    else
                        FailSafe.IsChecked = true;

                    break;
                case _CH2:

                    // Same rules as for channel 1, applied to channel 2's controls and relay
                    // flags.
                    ch2FailSafeVal.Text = SignalConditionerCH2.FailSafe == 0 ? "Passive (Not Fail-Safe)" : "Active (Fail-Safe)";
                    ch2FSR.Text = SignalConditionerCH2.FullScaleDescription;
                    ch2InputType.Text = SignalConditionerCH2.InputType;



                    if (SignalConditionerCH2.Relay.AlertLatch == "e")
                    {
                        ch2AlertLatch.IsChecked = true;
                        ch2ALatchVal.Text = "Latching Mode";
                    }
                    else if (ch2AlertLatch.IsChecked == true)
                    {
                        SignalConditionerCH2.Relay.AlertLatch = "e";
                        ch2ALatchVal.Text = "Latching Mode";
                    }
                    else
                    {
                        ch2AlertLatch.IsChecked = false;
                        ch2ALatchVal.Text = "Non-Latching Mode";
                    }

                    if (SignalConditionerCH2.Relay.DangerLatch == "e")
                    {
                        ch2DangerLatch.IsChecked = true;
                        ch2DLatchVal.Text = "Latching Mode";
                    }
                    else if (ch2DangerLatch.IsChecked == true)
                    {
                        SignalConditionerCH2.Relay.DangerLatch = "e";
                        ch2DLatchVal.Text = "Latching Mode";
                    }
                    else
                    {
                        ch2DangerLatch.IsChecked = false;
                        ch2DLatchVal.Text = "Non-Latching Mode";
                    }

                    if (SignalConditionerCH2.Relay.AlertSensorNotOk == "e")
                        ch2AlertSensNotOk.IsChecked = true; else ch2AlertSensNotOk.IsChecked = false;

                    if (SignalConditionerCH2.Relay.AlertFSRNotOk == "e")
                        ch2AlertFSRNotOk.IsChecked = true; else ch2AlertFSRNotOk.IsChecked = false;

                    if (SignalConditionerCH2.Relay.DangerSensorNotOk == "e")
                        ch2DangerSensNotOk.IsChecked = true; else ch2DangerSensNotOk.IsChecked = false;

                    if (SignalConditionerCH2.Relay.DangerFSRNotOk == "e")
                        ch2DangerFSRNotOk.IsChecked = true; else ch2DangerFSRNotOk.IsChecked = false;

                    break;
            }
        }

        /// <summary>
        /// Empties the twelve level, under-level and delay entry boxes of both channels. Summary
        /// labels and checkboxes are left as they are.
        /// </summary>
        private void RelayClearAll()
        {
            setTextBoxText(
                "",
                ch1AlertLevelTbx,
                ch1DangerLevelTbx,
                ch2AlertLevelTbx,
                ch2DangerLevelTbx,
                ch1AlertTimeDelay,
                ch1DangerTimeDelay,
                ch2AlertTimeDelay,
                ch2DangerTimeDelay,
                ch1AlertUnderTbx,
                ch1DangerUnderTbx,
                ch2AlertUnderTbx,
                ch2DangerUnderTbx
            );
        }

        /// <summary>
        /// <para>
        /// Sets the units (micrometers/mils) for the relay tab.
        /// </para>
        /// </summary>
        /// <param name="sigCond">NormevexUnit object</param>
        /// <param name="units">clicked variant value</param>
        private void RelaySetTextUnits(NormevexUnit sigCond, string units)
        {
            bool changePositionUnits = false;
            // These detached TextBlocks are fallbacks: if Channel matches neither case, the text
            // lands on them and nothing visible changes.
            TextBlock alertPositionUnits = new TextBlock();
            TextBlock dangerPositionUnits = new TextBlock();

            // If input is proximity and the value entered is a position measurement, then we parse units into micrometers/mils
            changePositionUnits = sigCond.ProximityInput() && sigCond.HasPositionMeasurement();
            // For a proximity input with a position measurement, the label becomes "mils" when the
            // units string contains "mils" and "µm" for any other string. Other inputs show the
            // units string unchanged.
            var displayUnit = changePositionUnits
                ? units.Contains("mils") ? "mils" : "µm"
                : units;

            // Position measurements write to the separate position unit blocks; other inputs write
            // to the regular unit labels.
            switch (sigCond.Channel)
            {
                case _CH1 when changePositionUnits:
                    alertPositionUnits = ch1APositionUnits;
                    dangerPositionUnits = ch1DPositionUnits;
                    break;
                case _CH1:
                    alertPositionUnits = ch1AlertUnits;
                    dangerPositionUnits = ch1DangerUnits;
                    break;
                case _CH2 when changePositionUnits:
                    alertPositionUnits = ch2APositionUnits;
                    dangerPositionUnits = ch2DPositionUnits;
                    break;
                case _CH2:
                    alertPositionUnits = ch2AlertUnits;
                    dangerPositionUnits = ch2DangerUnits;
                    break;
            }
            alertPositionUnits.Text = displayUnit;
            dangerPositionUnits.Text = displayUnit;
        }

        /// <summary>
        /// Resets one channel's summary labels to "N/A" and blanks its unit labels. Entry boxes,
        /// checkboxes and the position unit blocks are not touched.
        /// </summary>
        private void RelayClearValues(string channel)
        {
            switch (channel)
            {
                case _CH1:
                    setTextBlockText(
                        "N/A",
                        channel1Alert,
                        channel1Danger,
                        ch1ADelayVal,
                        ch1DDelayVal,
                        ch1FailSafeVal,
                        ch1ALatchVal,
                        ch1DLatchVal,
                        ch1InputType,
                        ch1FSR
                    );
                    setTextBlockText("", ch1AlertUnits, ch1DangerUnits);
                    break;
                case _CH2:
                    setTextBlockText(
                        "N/A",
                        channel2Alert,
                        channel2Danger,
                        ch2ADelayVal,
                        ch2DDelayVal,
                        ch2FailSafeVal,
                        ch2ALatchVal,
                        ch2DLatchVal,
                        ch2InputType,
                        ch2FSR
                    );
                    setTextBlockText("", ch2AlertUnits, ch2DangerUnits);
                    break;
            }
        }

        /// <summary>
        /// Unchecks all twelve relay checkboxes. Because no Click event is raised, the Relay flag
        /// strings on both units keep their values.
        /// </summary>
        private void RelayClearCheckBoxes()
        {
            setCheckboxCheckStatus(false, ch1AlertLatch, ch1DangerLatch, ch1AlertSensNotOk, ch1DangerSensNotOk, ch1AlertFSRNotOk, ch1DangerFSRNotOk);
            setCheckboxCheckStatus(false, ch2AlertLatch, ch2DangerLatch, ch2AlertSensNotOk, ch2DangerSensNotOk, ch2AlertFSRNotOk, ch2DangerFSRNotOk);
        }
        #endregion

        /// <summary>
        /// Toggles only the home, impact, rod drop and advanced settings tabs; the relay tab itself
        /// is not touched.
        /// </summary>
        private void EnableTabsExceptRelay(bool mode)
        {
            if (mode)
            {
                homeTab.IsEnabled = true;
                impactTab.IsEnabled = true;
                rodDropTab.IsEnabled = true;
                advancedSettings.IsEnabled = true;
            }
            else
            {
                homeTab.IsEnabled = false;
                impactTab.IsEnabled = false;
                rodDropTab.IsEnabled = false;
                advancedSettings.IsEnabled = false;
            }
        }
        #endregion

        #endregion
    }
}
