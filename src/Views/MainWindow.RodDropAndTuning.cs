/*
 * Drives the main window's per-channel rod drop controls, the reverse rotation and 4-20 mA
 * direction panels, and the scale tuning flow; where the unit is involved, widgets change only
 * after the send or password step succeeds. Channel-specific work goes through a switch on
 * sigCond.Channel that picks the CH1 or CH2 set of named controls, so one method serves both
 * channels. Two counters, IsTunning and IsConnected, act as toggles: each click decrements them,
 * the resulting 0 or 1 picks the branch, and they are then set back to 2 (active) or 1 (inactive).
 * Scale tuning writes a value over SerialPort and then busy-waits for CH1Scalen2 to be refilled,
 * with the static aTimer and WaitFlag from SetTimer and OnTimedEvent as the time limit.
 */
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Unit = _5580_Signal_Conditioner.Unit;
using static _5580_Signal_Conditioner.Utils.UISetter;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Toggles rod drop for one channel from the current RodDrop.Enabled flag: when off it
        /// sends enable, when on it sends disable, and the controls and the flag change only when
        /// that send returns true. sigCond.Channel must be _CH1 or _CH2, because any other value
        /// leaves the three controls null.
        /// </summary>
        void RodDropEnableChannel(NormevexUnit sigCond)
        {
            RadioButton radioBtnRD = null;
            TextBlock calcCHRD = null;
            Button btnUpdateRD = null;
            switch (sigCond.Channel)
            {
                case _CH1:
                    radioBtnRD = radioBtnCh1RD;
                    calcCHRD = calculatedCh1RD;
                    btnUpdateRD = updatech1;
                    break;
                case _CH2:
                    radioBtnRD = radioBtnCh2RD;
                    calcCHRD = calculatedCh2RD;
                    btnUpdateRD = updatech2;
                    break;
            }

            if (!sigCond.RodDrop.Enabled)
            {
                if (RodDropEnableSend(sigCond.Channel))
                {
                    radioBtnRD.IsChecked = true;
                    calcCHRD.Text = $"{sigCond.RodDrop.Calculated}";
                    btnUpdateRD.Visibility = Visibility.Visible;
                    if (sigCond.HasRelays())
                    {
                        RelayTabEnableRodDropText(sigCond, true);
                    }

                    sigCond.RodDrop.Enabled = true;
                    RodDropGUIEnabled(sigCond, true);
                }

            }
            else
            {
                if (RodDropDisabledSend(sigCond.Channel))
                {
                    radioBtnRD.IsChecked = false;
                    btnUpdateRD.Visibility = Visibility.Hidden;
                    // Disabling also empties L1, L2, RP and the calculated text, so a later enable
                    // starts from blank inputs except for the Calculated value written back at
                    // that point.
                    RodDropClear(sigCond);
                    if (sigCond.HasRelays())
                    {
                        RelayTabEnableRodDropText(sigCond, false);
                    }

                    sigCond.RodDrop.Enabled = false;
                    RodDropGUIEnabled(sigCond, false);
                }
            }

            // Relay values are repopulated for units with relays whether the send succeeded or
            // not.
            if (sigCond.HasRelays())
            {
                PopulateRelayValues(sigCond);
            }

            // The message wording follows the Enabled flag, which changes only when the send
            // succeeded; the radio button stays checked from the click after a failed enable.
            string enable = sigCond.RodDrop.Enabled ? "enabled" : "disabled";
            string enableHelp = sigCond.RodDrop.Enabled ? "\n\nPlese ensure appropriate values for L1 & L2 are entered for your setup. Click update button after entering L1 & L2." : "";
            // PopulateScreen runs before the message box, which blocks until it is closed.
            PopulateScreen();

            // The message appears only on real hardware and only while UserSettings.UserPassword
            // is true; Activate afterwards brings the main window back to the front.
            if (!SimulationMode && UserSettings.UserPassword)
            {
                MessageBox.Show($"Rod Drop {enable}.{enableHelp}", $"CH{sigCond.CustomChannelID} - Rod Drop", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.MainWindow.Activate();
            }
        }
        
        /// <summary>
        /// Both Checked handlers only pass their channel's unit to RodDropEnableChannel, which
        /// decides from RodDrop.Enabled whether to enable or disable.
        /// </summary>
        void RodDropEnableCH1_Checked(object sender, RoutedEventArgs e)
        {
            RodDropEnableChannel(SignalConditionerCH1);
        }
        void RodDropEnabledCH2_Checked(object sender, RoutedEventArgs e)
        {
            RodDropEnableChannel(SignalConditionerCH2);
        }

        /// <summary>
        /// Sends the channel's rod drop values with RodDropUpdateSend; on success it refreshes the
        /// screen, pauses 200 ms on the UI thread and then confirms. On failure nothing is shown
        /// here.
        /// </summary>
        void RodDropUpdateChannel(NormevexUnit sigCond)
        {
            if (RodDropUpdateSend(sigCond, true))
            {
                PopulateScreen();
                System.Threading.Thread.Sleep(200);

                MessageBox.Show($"Values updated.", $"CH{sigCond.CustomChannelID} - Rod Drop", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Click handlers for the channel Update buttons, which RodDropEnableChannel shows after a
        /// successful enable and hides after a successful disable.
        /// </summary>
        void RodDropUpdateCH1_Click(object sender, RoutedEventArgs e)
        {
            RodDropUpdateChannel(SignalConditionerCH1);
        }

        void RodDropUpdateCH2_Click(object sender, RoutedEventArgs e)
        {
            RodDropUpdateChannel(SignalConditionerCH2);
        }

        /// <summary>
        /// Resets rod drop on both channels in the GUI only: no command is sent and the
        /// RodDrop.Enabled flags are left unchanged.
        /// </summary>
        void RodDropClearAllChannels()
        {
            setRadioButtonCheckStatus(false, new RadioButton[] { radioBtnCh1RD, radioBtnCh2RD });
            setUIVisibility(Visibility.Hidden, new FrameworkElement[] { updatech1, updatech2 });

            //clear inputs
            RodDropClear(SignalConditionerCH1);
            RodDropClear(SignalConditionerCH2);

            //gray out & clear textbox blocks
            RodDropGUIEnabled(SignalConditionerCH1, false);
            RodDropGUIEnabled(SignalConditionerCH2, false);
        }

        /// <summary>
        /// Greys out or restores one channel's rod drop panel. Enabled means black text on white
        /// boxes with the units and RP limits visible; disabled means gray text on light gray boxes
        /// with those hidden. The radio button is enabled or disabled together with the input
        /// boxes.
        /// </summary>
        void RodDropGUIEnabled(NormevexUnit sigCond, bool enable)
        {
            Brush fColor = enable ? Brushes.Black : Brushes.Gray;
            Brush bColor = enable ? Brushes.White : Brushes.LightGray;
            Visibility vis = enable ? Visibility.Visible : Visibility.Hidden;

            switch (sigCond.Channel)
            {
                case _CH1:
                    setUIEnabledStatus(enable, new Control[] { ch1L1InputTB, ch1L2InputTB, ch1RPInputTB, radioBtnCh1RD });
                    setTextBlockForeground(fColor, new TextBlock[] { ch1L1label, ch1L2label, ch1RPlabel, ch1RDlabel, ch1RPunits, ch1RPnote, calculatedCh1RD });
                    setUIBackground(bColor, new Control[] { ch1L1InputTB, ch1L2InputTB, ch1RPInputTB });

                    // The radio button uses LightGray when off, which is lighter than the Gray
                    // used for the labels.
                    radioBtnCh1RD.Foreground = enable ? Brushes.Black : Brushes.LightGray;

                    setUIVisibility(vis, new FrameworkElement[] { ch1L1units, ch1L2units, ch1RDunits });

                    //dynamic rp
                    (ch1RPminVal.Text, ch1RPzeroVal.Text, ch1RPmaxVal.Text) = ConfigUtils.GetRPInterval(sigCond);
                    // The RP min, zero and max texts are refreshed from ConfigUtils.GetRPInterval
                    // on every call, enabled or not. The unit labels that follow are rewritten
                    // from UserSettings.MetricUnits each time, so a change of units shows on the
                    // next call.
                    setUIVisibility(vis, new FrameworkElement[] { ch1RPminLabel, ch1RPzeroLabel, ch1RPmaxLabel, ch1RPminVal, ch1RPzeroVal, ch1RPmaxVal });

                    //metric
                    RodDropUnits(1, UserSettings.MetricUnits);

                    // Disabling hides the relay tab's A-rod and D-rod texts, but enabling does not
                    // show them. That is left to RelayTabEnableRodDropText, which
                    // RodDropEnableChannel calls only for units with relays.
                    if (!enable)
                    {
                        //hide A-rod and D-rod text on relay tab
                        setUIVisibility(Visibility.Hidden, new FrameworkElement[] { ch1ARodDropText, ch1DRodDropText });
                    }
                    break;
                case _CH2:
                    setUIEnabledStatus(enable, new Control[] { ch2L1InputTB, ch2L2InputTB, ch2RPInputTB, radioBtnCh2RD });
                    setTextBlockForeground(fColor, new TextBlock[] { ch2L1label, ch2L2label, ch2RPlabel, ch2RDlabel, ch2RPunits, ch2RPnote, calculatedCh2RD });
                    setUIBackground(bColor, new Control[] { ch2L1InputTB, ch2L2InputTB, ch2RPInputTB });

                    radioBtnCh2RD.Foreground = enable ? Brushes.Black : Brushes.LightGray;

                    setUIVisibility(vis, new FrameworkElement[] { ch2L1units, ch2L2units, ch2RDunits });

                    //dynamic rp
                    (ch2RPminVal.Text, ch2RPzeroVal.Text, ch2RPmaxVal.Text) = ConfigUtils.GetRPInterval(sigCond);
                    setUIVisibility(vis, new FrameworkElement[] { ch2RPminLabel, ch2RPzeroLabel, ch2RPmaxLabel, ch2RPminVal, ch2RPzeroVal, ch2RPmaxVal });

                    //metric
                    RodDropUnits(2, UserSettings.MetricUnits);

                    if (!enable)
                    {
                        //hide A-rod and D-rod text on relay tab
                        setUIVisibility(Visibility.Hidden, new FrameworkElement[] { ch2ARodDropText, ch2DRodDropText });
                    }
                    break;
            }
        }

        /// <summary>
        /// Empties one channel's L1, L2 and RP input boxes and its calculated result; enabled state
        /// and colours are not changed.
        /// </summary>
        void RodDropClear(NormevexUnit sigCond)
        {
            switch (sigCond.Channel)
            {
                case _CH1:
                    setTextBoxText("", new TextBox[] { ch1L1InputTB, ch1L2InputTB, ch1RPInputTB });
                    setTextBlockText("", new TextBlock[] { calculatedCh1RD });
                    break;
                case _CH2:
                    setTextBoxText("", new TextBox[] { ch2L1InputTB, ch2L2InputTB, ch2RPInputTB });
                    setTextBlockText("", new TextBlock[] { calculatedCh2RD });
                    break;
            }
        }

        /// <summary>
        /// Shows or hides one channel's A-rod and D-rod rod drop texts on the relay tab. Like the
        /// other switches, it needs _CH1 or _CH2.
        /// </summary>
        void RelayTabEnableRodDropText(NormevexUnit sigCond, bool enable)
        {
            TextBlock ARodDropText = null;
            TextBlock DRodDropText = null;

            switch (sigCond.Channel)
            {
                case _CH1:
                    ARodDropText = ch1ARodDropText;
                    DRodDropText = ch1DRodDropText;
                    break;
                case _CH2:
                    ARodDropText = ch2ARodDropText;
                    DRodDropText = ch2DRodDropText;
                    break;
            }

            Visibility vis = enable ? Visibility.Visible : Visibility.Hidden;
            setUIVisibility(vis, new FrameworkElement[] { ARodDropText, DRodDropText });
        }

        /// <summary>
        /// Channel 1 picks the CH1 unit labels and any other number picks CH2. Metric gives mm for
        /// L1/L2 and µm for the rod drop, otherwise inches and mils; for example, RodDropUnits(2,
        /// false) writes "inches" on both CH2 length labels and "mils" on the CH2 rod drop label.
        /// </summary>
        void RodDropUnits(int channel, bool metric)
        {
            TextBlock[] channelL1L2 = channel == 1 ? new TextBlock[] { ch1L1units, ch1L2units } : new TextBlock[] { ch2L1units, ch2L2units };
            TextBlock channelRD = channel == 1 ? ch1RDunits : ch2RDunits;

            string l1l2 = metric ? "mm" : "inches";
            string rd = metric ? "µm" : "mils";

            setTextBlockText(l1l2, channelL1L2);
            setTextBlockText(rd, new TextBlock[] { channelRD });
        }

        /// <summary>
        /// Turns the reverse rotation tab's direction, probe angle and enable-button boxes on or
        /// off together, using the highlight colour from UISetter when on and light gray when off.
        /// The enabled text and the update button are hidden while off.
        /// </summary>
        void EnableReverseRotationTab(bool enable)
        {
            Brush fColor = enable ? Brushes.Black : Brushes.Gray;

            rrDirectionBox.Background = enable ? UISetter.SetColor(UISetter.UIColors.METRIXYELLOW) : Brushes.LightGray;
            rrDirectionSelect.Foreground = fColor;
            rrDirectionText.Foreground = fColor;
            rrCWText.Foreground = fColor;
            rrCCWText.Foreground = fColor;
            rrDirectionSelect.IsEnabled = enable;

            rrProbeAngleBox.Background = enable ? UISetter.SetColor(UISetter.UIColors.METRIXYELLOW) : Brushes.LightGray;
            rrProbeAngleSlider.Foreground = fColor;
            rrProbeAngleText.Foreground = fColor;
            rrProbeAngleSliderText.Foreground = fColor;
            rrProbeAngleTextNote.Foreground = fColor;
            rrProbeAngleSlider.IsEnabled = enable;

            rrButtonBox.Background = enable ? UISetter.SetColor(UISetter.UIColors.METRIXYELLOW) : Brushes.LightGray;
            btnEnableRR.Foreground = fColor;
            btnEnableRR.IsEnabled = enable;

            rrEnabledText.Foreground = fColor;
            rrEnabledText.Visibility = enable ? Visibility.Visible : Visibility.Hidden;

            btnUpdateRR.Visibility = enable ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Fills both direction lists with Upscale at index 0 and Downscale at index 1, the order
        /// the selection handlers rely on when they map index 0 to "p" and index 1 to "i". Each
        /// call appends another pair, so a second call would list each choice twice. It ends with
        /// both direction controls disabled.
        /// </summary>
        void AdvancedSettingsTab()
        {
            Direction4_20.Add("Upscale");
            Direction4_20.Add("Downscale");

            Direction4_20CH2.Add("Upscale");
            Direction4_20CH2.Add("Downscale");

            direction4_20CH1.ItemsSource = Direction4_20;
            direction4_20CH2.ItemsSource = Direction4_20CH2;

            DisableDirectionSettings();
        }

        /// <summary>
        /// Disables both direction combo boxes and the send button, and grays their boxes and
        /// labels. The Enable methods below turn a channel's box back on but never btnSendSettings.
        /// </summary>
        void DisableDirectionSettings()
        {
            direction4_20CH1.IsEnabled = false;
            direction4_20CH2.IsEnabled = false;
            btnSendSettings.IsEnabled = false;

            ch1DirectionBox.Background = Brushes.LightGray;
            direction4_20CH1.Foreground = Brushes.Gray;
            directionCH1Text.Foreground = Brushes.Gray;

            ch2DirectionBox.Background = Brushes.LightGray;
            direction4_20CH2.Foreground = Brushes.Gray;
            directionCH2Text.Foreground = Brushes.Gray;
        }

        /// <summary>
        /// Enables the CH1 direction box and selects the stored setting: "p" selects Upscale and
        /// any other value selects Downscale. Setting SelectedIndex can raise SelectionChanged, and
        /// the help message then appears only if directionShowMsgCh1 is already true, because the
        /// flag is set after the selection.
        /// </summary>
        void EnableDirectionSettingCh1()
        {
            direction4_20CH1.IsEnabled = true;

            ch1DirectionBox.Background = UISetter.SetColor(UISetter.UIColors.METRIXYELLOW);
            direction4_20CH1.Foreground = Brushes.Black;
            directionCH1Text.Foreground = Brushes.Black;

            direction4_20CH1.SelectedIndex = DirectionSelectedCH1 == "p" ? 0 : 1;

            // Whatever the flag held before, it ends true, so later user changes to the selection
            // show the help message.
            if (directionShowMsgCh1 == false)
            {
                directionShowMsgCh1 = true;
            }
        }

        /// <summary>
        /// Same steps as the CH1 method, using DirectionSelectedCH2 and directionShowMsgCh2.
        /// </summary>
        void EnableDirectionSettingCh2()
        {
            direction4_20CH2.IsEnabled = true;

            ch2DirectionBox.Background = UISetter.SetColor(UISetter.UIColors.METRIXYELLOW);
            direction4_20CH2.Foreground = Brushes.Black;
            directionCH2Text.Foreground = Brushes.Black;

            direction4_20CH2.SelectedIndex = DirectionSelectedCH2 == "p" ? 0 : 1;

            if (directionShowMsgCh2 == false)
            {
                directionShowMsgCh2 = true;
            }
        }

        /// <summary>
        /// Stores the chosen direction code, "p" for index 0 (Upscale) or "i" for index 1
        /// (Downscale), and shows the same explanation for both choices once directionShowMsgCh1 is
        /// set. A SelectedIndex of -1 changes nothing.
        /// </summary>
        void Direction4_20_CH1SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (direction4_20CH1.SelectedIndex == 0)
            {
                DirectionSelectedCH1 = "p";
                if (directionShowMsgCh1)
                {
                    MessageBox.Show("The 'Upscale' selection will correlate the low value of the full-scale range with the 4-milliamp output,and the 20-milliamp output at the high value of the full-scale range. The 'Downscale' selection will correlate the high value of the full-scale range with the 4-milliamp output, and the 20-milliamp output at the low value of the full-scale range.", "Thrust Direction", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else if (direction4_20CH1.SelectedIndex == 1)
            {
                DirectionSelectedCH1 = "i";
                if (directionShowMsgCh1)
                {
                    MessageBox.Show("The 'Upscale' selection will correlate the low value of the full-scale range with the 4-milliamp output,and the 20-milliamp output at the high value of the full-scale range. The 'Downscale' selection will correlate the high value of the full-scale range with the 4-milliamp output, and the 20-milliamp output at the low value of the full-scale range.", "Thrust Direction", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// CH2 counterpart of the handler above; its first message has a line break where the
        /// others have a space.
        /// </summary>
        void Direction4_20_CH2SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (direction4_20CH2.SelectedIndex == 0)
            {
                DirectionSelectedCH2 = "p";
                if (directionShowMsgCh2)
                {
                    MessageBox.Show("The 'Upscale' selection will correlate the low value of the full-scale range with the 4-milliamp output,and the 20-milliamp output at the high value of the full-scale range.\nThe 'Downscale' selection will correlate the high value of the full-scale range with the 4-milliamp output, and the 20-milliamp output at the low value of the full-scale range.", "Thrust Direction", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else if (direction4_20CH2.SelectedIndex == 1)
            {
                DirectionSelectedCH2 = "i";
                if (directionShowMsgCh2)
                {
                    MessageBox.Show("The 'Upscale' selection will correlate the low value of the full-scale range with the 4-milliamp output,and the 20-milliamp output at the high value of the full-scale range. The 'Downscale' selection will correlate the high value of the full-scale range with the 4-milliamp output, and the 20-milliamp output at the low value of the full-scale range.", "Thrust Direction", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Send the user defined 4-20 mA direction settings of the advanced settings to the unit
        /// </summary>
        void BtnSendSettings_Click(object sender, RoutedEventArgs e)
        {
            // In simulation mode nothing is sent and only an explanatory message appears.
            if (!SimulationMode)
            {
                PasswordHandler();
                if (UserSettings.UserPassword)
                {
                    // The password flag is cleared right after it is checked, so every send needs
                    // PasswordHandler to set it again.
                    UserSettings.UserPassword = false;
                    System.Threading.Thread.Sleep(100);
                    //directional 4_20
                    if (direction4_20CH1.IsEnabled)
                    {
                        // Only channels whose direction box has been enabled are sent; a disabled
                        // box sends nothing for that channel.
                        UnitCommands.InvCommand(SerialPort, _CH1, DirectionSelectedCH1);
                    }

                    if (direction4_20CH2.IsEnabled)
                    {
                        UnitCommands.InvCommand(SerialPort, _CH2, DirectionSelectedCH2);
                    }

                    // "fact\r" is written even when neither channel was sent, followed by a 200 ms
                    // pause before the confirmation.
                    SerialPort.Write("fact\r");
                    System.Threading.Thread.Sleep(200);

                    MessageBox.Show("Values are loaded.\n", "Advanced Settings", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("Advance settings would be sent to a connected unit.", "Advanced Settings", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Starts a fresh timer for a bounded wait and stores it in the static aTimer, overwriting
        /// the earlier reference. OnTimedEvent compares the firing timer against aTimer, so only
        /// the current timer clears WaitFlag.
        /// </summary>
        private static void SetTimer(int milliseconds)
        {
            // Each wait starts with the flag set, so an earlier time-out does not end it at once.
            WaitFlag = true;
            // Create a timer with the given interval.
            aTimer = new System.Timers.Timer(milliseconds);
            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// One-shot behaviour: although AutoReset is true, the first Elapsed stops and disposes the
        /// timer that fired. A late tick of an earlier timer does not end the current wait.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread pool thread. The handler touches only the timer and
            // the static WaitFlag, never a control.
            var timer = (System.Timers.Timer)source;
            timer.Stop();
            timer.Dispose();
            Console.WriteLine("The Elapsed event was raised at {0:HH:mm:ss.fff}", e.SignalTime);
            if (timer == aTimer)
                WaitFlag = false;
        }

        /// <summary>
        /// IsTunning is 1 when not tuning and 2 when tuning. From 1 a click gives 0, which asks for
        /// the sales password in a modal AdvancedSettings window and moves to 2 on success or back
        /// to 1 on refusal. From 2 a click gives 1, which leaves tuning, and the counter stays at
        /// 1.
        /// </summary>
        void BtnStartTunning_Click(object sender, RoutedEventArgs e)
        {
            bool salesPassword = false;

            IsTunning--;

            if (IsTunning == 0)
            {
                // Invoke from the UI thread runs the lambda at once, so salesPassword is set
                // before the check below reads it.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // start new window that overlaps main window and is the only window that can be interacted
                    AdvancedSettings passWord = new AdvancedSettings();
                    passWord.ShowDialog();
                    salesPassword = passWord.SalesEnteredPassword;
                }));

                if (salesPassword == true)
                {

                    // The serial number shown is taken from the CH1 unit.
                    snTunningText.Text = $"SN: {SignalConditionerCH1.UnitInfo.SerialNo}";
                    // The button text is changed before EnableTunning because
                    // TunningButtonFontColor chooses black only while that text reads "Exit
                    // Tunning". In the exit branch the text is reset first, so the controls turn
                    // gray.
                    BtnStartTunningText.Text = "Exit Tunning";
                    EnableTunning();
                    HideTunningSection(false);
                    IsTunning = 2;
                }
                else
                {
                    IsTunning = 1;
                }
            }
            else if (IsTunning == 1)
            {
                snTunningText.Text = "";
                BtnStartTunningText.Text = "Start Tunning";
                DisableTunning();
                HideTunningSection(true);
            }
        }

        /// <summary>
        /// Uses the same counter scheme with IsConnected, where 1 means disconnected and 2
        /// connected: a click from 1 connects and a click from 2 disconnects. The button is hidden
        /// at the start of either path.
        /// </summary>
        void BtnTunningConnect_Click(object sender, RoutedEventArgs e)
        {
            BtnTunningConnect.Visibility = Visibility.Hidden;

            IsConnected--;

            if (IsConnected == 0) //connected
            {
                // Detection runs only when the port is not already open, and the serial number
                // label is filled from the CH1 unit afterwards.
                if (!SerialPort.IsOpen)
                {
                    Detected();
                    snTunningText.Visibility = Visibility.Visible;
                    snTunningText.Text = $"SN: {SignalConditionerCH1.UnitInfo.SerialNo}";
                }

                if (!RestoreFactoryMode)
                {
                    // Without portError the buttons are enabled and the state becomes connected.
                    // With it the state falls back to disconnected, the flag is cleared for the
                    // next attempt, and the port is removed from the list, closed and disposed.
                    if (!portError)
                    {
                        EnableButtons();
                        IsConnected = 2;
                        btnConnectText.Text = "Disconnect";
                        BtnStartTunning.IsEnabled = true;
                        EnableTunning();
                    }
                    else
                    {
                        IsConnected = 1;
                        portError = false;
                        ConnectPort.RemoveFromList();
                        SerialPort.Close();
                        SerialPort.Dispose();
                    }

                    // When backwards compatibility is off and the configuration status contains
                    // "Bad", the app is reset to defaults, RF configuration is re-enabled so modes
                    // can be changed, and the status becomes exactly "Bad", dropping any other
                    // text around it.
                    if (!VersionManager.BackwardsCompatibility)
                    {
                        if (ConfigurationStatus.Contains("Bad"))
                        {
                            SetApptoDefault(); // reset to normal labels/ranges after checking if unit config
                            btnRFConfig.IsEnabled = true; //re-enable rf config for all channels to change modes
                            // IsEnabled was set true on the line above, so this gives black.
                            btnRFConfig.Foreground = btnRFConfig.IsEnabled ? Brushes.Black : Brushes.Gray;
                            ConfigurationStatus = "Bad";
                        }
                    }
                }
            }
            else if (IsConnected == 1) //disconnected
            {
                // Disconnecting resets the app, turns off tuning and both tuning buttons, and
                // disables the main buttons. It then removes the port from the list and closes and
                // disposes it.
                SetApptoDefault(); // reset to normal labels/ranges
                DisableTunning();
                BtnTunningConnect.IsEnabled = false;
                BtnTunningConnect.Visibility = Visibility.Hidden;
                BtnStartTunning.IsEnabled = false;
                btnConnectText.Text = "Connect";
                DisableButtons();

                ConnectPort.RemoveFromList();
                SerialPort.Close();
                SerialPort.Dispose();
            }
        }

        /// <summary>
        /// True hides the impact and reverse rotation tabs and leaves the startup delay button as
        /// it is. False shows each tab, and the startup delay button, only when VersionManager
        /// reports the unit compatible.
        /// </summary>
        public void SetGUITabVisibility(bool disable)
        {
            if (disable)
            {
                impactTab.Visibility = Visibility.Hidden;
                rrTab.Visibility = Visibility.Hidden;
            }
            else
            {
                impactTab.Visibility = VersionManager.ImpactCompatible ? Visibility.Visible : Visibility.Hidden;

                btnStartupDelay.Visibility = VersionManager.StartupDelayCompatible ? Visibility.Visible : Visibility.Hidden;

                rrTab.Visibility = VersionManager.ReverseRotationCompatible ? Visibility.Visible : Visibility.Hidden;

            }
        }

        /// <summary>
        /// Returns true when the FSR string parses to 4 or less, for example "3" gives true and "5"
        /// false. int.Parse throws on null or non-integer text.
        /// </summary>
        bool IsImpactFSR(string FSR) => int.Parse(FSR) <= 4;

        void HideFSRNotOKButtons(bool select)
        {
            // True hides the FSR Not OK controls; false shows them, with FSRTitle as it starts.
            Visibility fsrVisibility = select ? Visibility.Hidden : Visibility.Visible;
            // The title reads "(Not Ok)" while the FSR controls are hidden and is empty while they
            // are shown.
            FSRTitle.Text = select ? "(Not Ok)" : string.Empty;

            //Relay Tab FSR Buttons
            setUIVisibility(fsrVisibility, new FrameworkElement[] { ch1AlertFSRViewbox,
                                                                        ch1DangerFSRViewbox, 
                                                                        ch2AlertFSRViewbox,
                                                                        ch2DangerFSRViewbox });

            setUIVisibility(fsrVisibility, new FrameworkElement[] { notOkViewbox, toolTipFSR});
        }

        /// <summary>
        /// True hides both tuning grids and borders; false shows them.
        /// </summary>
        void HideTunningSection(bool select)
        {
            Visibility unSelectedSection = select ? Visibility.Hidden : Visibility.Visible;
            setUIVisibility(unSelectedSection, new FrameworkElement[] { TunningGrid1, TunningGrid2, TunningBorder1, TunningBorder2 });
        }
        /// <summary>
        /// Enables both channels' scale inputs and shows the current scales, CH1Scalen2 and
        /// CH2Scalen2 multiplied by 100000, so a stored 0.00025 shows as about 25. double.Parse
        /// throws if either string is null or is not a number in the current culture.
        /// </summary>
        void EnableTunning()
        {
            btnCh1SetSCale.IsEnabled = true;

            //currents scale values float * 100000
            double scaleReadBack = double.Parse(CH1Scalen2) * 100000d;
            Ch1ScaleInfo.Text = $"{scaleReadBack}";

            //new input text box ready to accept new value
            ch1ScaleInputText.Text = "";
            ch1ScaleInputText.IsEnabled = true;

            //current scale 2 value float * 100000
            double TunningCh2ScaleInfo = double.Parse(CH2Scalen2) * 100000d;
            Ch2ScaleInfo.Text = $"{TunningCh2ScaleInfo}";

            //new input text box ready to accept new value
            ch2ScaleInputText.Text = "";
            ch2ScaleInputText.IsEnabled = true;

            btnCh2SetSCale.IsEnabled = true;

            RecordScaleValuesMsg.Visibility = Visibility.Visible;
            TunningButtonFontColor();
        }

        /// <summary>
        /// Empties the scale boxes, disables both set buttons and inputs, hides the record message,
        /// then recolours from the start button text.
        /// </summary>
        void DisableTunning()
        {
            //clear all scale info boxes
            setTextBoxText("", new TextBox[] { Ch1ScaleInfo, ch1ScaleInputText, Ch2ScaleInfo, ch2ScaleInputText });
            setUIEnabledStatus(false, new Control[] { btnCh1SetSCale, ch1ScaleInputText, btnCh2SetSCale, ch2ScaleInputText});
            setUIVisibility(Visibility.Hidden, new FrameworkElement[]{ RecordScaleValuesMsg });

            TunningButtonFontColor();
        }

        /// <summary>
        /// The colour depends only on the start button's text, not on IsTunning or on enabled
        /// state, so callers set that text first.
        /// </summary>
        void TunningButtonFontColor()
        {
            //channel 1 settings
            btnCh1SetSCale.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;
            ch1ScaleText.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;
            ch1ScaleTunningText.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;

            //channel 2 settings
            btnCh2SetSCale.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;
            ch2ScaleText.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;
            ch2ScaleTunningText.Foreground = BtnStartTunningText.Text == "Exit Tunning" ? Brushes.Black : Brushes.Gray;
        }

        /// <summary>
        /// Tunes the CH1 scale. It parses the input, checks InputID, divides by 100000, confirms
        /// the password, sends the value, reads the new scale back, and then disconnects so the
        /// unit can be power cycled.
        /// </summary>
        void BtnSetScaleCh1_Click(object sender, RoutedEventArgs e)
        {
            // An empty box, or text that is not a number, is refused with the same message.
            if (!double.TryParse(ch1ScaleInputText.Text, out double scaleInput))
            {
                MessageBox.Show("Input a scale value, then Set Scale", "SA6350 Scale Tunning", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // The button stays off while the value is handled and is turned back on at each
                // early exit or failure below.
                btnCh1SetSCale.IsEnabled = false;
                // The flag is cleared before PasswordHandler runs, so the check below passes only
                // if that call sets it again.
                UserSettings.UserPassword = false;
                // the entered value is divided by 1e5 to get the raw scale number for the analog circuit
                double scaleToSend = scaleInput / 100000d;

                // Any InputID other than "4" is refused. The box has only an OK button, so this
                // path always clears the input, re-enables the button and returns.
                if (SignalConditionerCH1.InputID != "4")
                {
                    MessageBoxResult choice = MessageBox.Show("Unit not configured for an SA6350 sensor.\n\nPlease change configuration, then tune scale.", "SA6350 Scale Tunning", MessageBoxButton.OK, MessageBoxImage.Warning);

                    if (choice == MessageBoxResult.OK)
                    {
                        ch1ScaleInputText.Text = "";
                        btnCh1SetSCale.IsEnabled = true;
                        return;
                    }
                }
                else
                {
                    // double.ToString switches to exponent form for very small values. An input of
                    // 1 gives 0.00001, written "1E-05", which needs NumberStyles.Float to parse;
                    // an input of 10 gives "0.0001" and takes the plain path. Both parses use the
                    // current culture, as ToString does.
                    decimal newScale;

                    // convert to decimal for large numbers
                    if (scaleToSend.ToString().Contains("E"))
                    {
                        newScale = decimal.Parse(scaleToSend.ToString(), System.Globalization.NumberStyles.Float);
                    }
                    else
                    {
                        newScale = decimal.Parse(scaleToSend.ToString());
                    }

                    // Any exception from the password step, the serial writes or parsing the reply
                    // is shown, and the Set Scale button is turned back on.
                    try
                    {
                        PasswordHandler();

                        if (UserSettings.UserPassword == true)
                        {
                            System.Threading.Thread.Sleep(100);
                            // Sends the scale as a decimal string so it never goes out in exponent
                            // form, with a point whatever the locale. The command prefix is fixed
                            // for channel 1.
                            SerialPort.Write("fcal c ch1 a 5 e " + newScale.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r");
                            System.Threading.Thread.Sleep(200);

                            //recap information back to user
                            GetInfoData = true;
                            // CH1Scalen2 is cleared so the wait below can tell a fresh reply from
                            // the old value, and GetInfoData is set before "info" is written.
                            CH1Scalen2 = null;
                            
                            SerialPort.Write("info\r");
                            System.Threading.Thread.Sleep(100);
                            // Busy-waits on the UI thread until something else sets CH1Scalen2
                            // again after the "info" request, for at most 2 s. Without a reply
                            // the parse below throws, and the catch reports it.
                            SetTimer(2000);
                            while (CH1Scalen2 == null && WaitFlag)
                            {
                            } //wait for echo back
                            // The timer is stopped and disposed here in case the reply arrived
                            // before it fired.
                            aTimer.Stop();
                            aTimer.Dispose();
                            double scaleReadBack = double.Parse(CH1Scalen2) * 100000d;

                            Ch1ScaleInfo.Text = $"{scaleReadBack}";

                            System.Threading.Thread.Sleep(100);

                            // The box has only an OK button, so the reset below always runs once
                            // it is closed.
                            if (MessageBox.Show("Must Power Cycle the unit!", "SA6350 Scale Tunning", MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK)
                            {
                                SetApptoDefault(); // reset to normal labels/ranges
                                DisableTunning();
                                // Disconnected and not tuning, so the next clicks connect and
                                // start tuning.
                                IsConnected = 1;
                                IsTunning = 1;
                                BtnTunningConnect.Visibility = Visibility.Visible;
                                BtnTunningConnect.IsEnabled = true;
                                BtnStartTunning.IsEnabled = false;
                                btnConnectText.Text = "Connect";
                                DisableButtons();

                                // The port is closed and disposed, so the user has to reconnect
                                // after power cycling.
                                ConnectPort.RemoveFromList();
                                SerialPort.Close();
                                SerialPort.Dispose();

                                btnCh1SetSCale.Foreground = Brushes.Gray;
                                btnCh2SetSCale.Foreground = Brushes.Gray;
                                snTunningText.Text = "";
                            }
                        }
                        else
                        {
                            // Without the password the button is re-enabled and nothing is sent.
                            btnCh1SetSCale.IsEnabled = true;
                        }
                    }
                    catch (Exception error)
                    {
                        MessageBox.Show($"Scale could not be set or read back.\n{error.Message}", "SA6350 Scale Tunning", MessageBoxButton.OK, MessageBoxImage.Error);
                        btnCh1SetSCale.IsEnabled = true;
                    }
                }
            }
        }
    }
}
