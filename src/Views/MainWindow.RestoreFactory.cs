/*
 * Restores a connected signal conditioner to its factory configuration, simulates that restore and
 * a connected unit in simulation mode, and detects a conditioner on its serial port.
 * BtnRFConfig_Click locks the UI and opens the port through BtnConnect_Click when needed. It then
 * runs RetrieveConfiguration on a thread-pool thread, which reports progress back through a
 * Progress<int> that sets progressBar. RetrieveConfiguration builds CH1Factory and CH2Factory from
 * the SignalConditionerCH1/CH2 factory data, then sends mode, channel, relay and FIR filter
 * commands over SerialPort in a fixed order. It signals success only through the shared
 * _configDone field, which the click handler reads after the await. BtnSimulation_Click swaps in
 * new unit objects and model numbers, and Detected opens the port, sends fact and waits for unit
 * information before reporting the connection.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using _5580_Signal_Conditioner.DB;
using _5580_Signal_Conditioner.FS;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Views;
using System.Threading.Tasks;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using System.Threading;

namespace _5580_Signal_Conditioner.Views
{
    //Signal Conditioner Software main window
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        //Get configuration from device for Restore Factory Configuration
        // Returns a Task, so the caller's await ends only when the restore, with its delays, is
        // done.
        private async Task RetrieveConfiguration(IProgress<int> progressbarProgress)
        {
            // success records that the channel switch below built the factory objects, and
            // commands are sent to the unit only when it is true. _configDone is cleared first, so
            // any return before the final fact write leaves it false, which BtnRFConfig_Click
            // reports as a failed restore.
            bool success = false;
            _configDone = false;
            // UserSettings.UserPassword is read right after this call. BtnRFConfig_Click sets it
            // to false before starting the restore, so a true value left from an earlier restore
            // is not reused here.
            PasswordHandler();
            try
            {
                // Without the password nothing is sent to the unit, and the else branch hides the
                // progress grid through the Dispatcher. The Dispatcher is needed because
                // BtnRFConfig_Click runs this method on a thread-pool thread, not the UI thread.
                if (UserSettings.UserPassword)
                {
                    string rrMod = null; //reverseRotation value retrieved from probe's model number

                    // ChannelID selects the channel layout. Case 1 sets up CH1Factory only, while
                    // cases 2 and 3 set up CH1Factory and then CH2Factory. Any other value shows
                    // an error and leaves success false, so no command is sent. The
                    // DualSensorConfig value chosen in each case is later passed to SmodCommand.
                    switch (SignalConditionerCH1.ChannelID)
                    {
                        //Only channel 1
                        case 1:
                            // A single channel uses DualSensorConfig 0, while the two-channel
                            // cases 2 and 3 both use 2.
                            DualSensorConfig = 0;
                            RetrievingModelNumberRF(
                                SignalConditionerCH1.FactoryModel, SignalConditionerCH2.FactoryModel);

                            // ModelPartF is built by string concatenation: ChannelID becomes text
                            // and is joined with the IDs, using only the first three characters of
                            // FullScaleID. For example, ChannelID 1, InputID "2", FullScaleID
                            // "102…", HighPassID "0" and LowPassID "0" give "1210200". FullScaleID
                            // needs at least three characters, or Substring throws
                            // ArgumentOutOfRangeException, which the IOException handler below
                            // does not catch.
                            CH1Factory.ModelPartF = SignalConditionerCH1.ChannelID
                                                    + SignalConditionerCH1.InputID
                                                    + SignalConditionerCH1.FullScaleID.Substring(0, 3)
                                                    + SignalConditionerCH1.HighPassID
                                                    + SignalConditionerCH1.LowPassID;

                            // The filter argument is HighPassID and LowPassID joined by a dash, so
                            // "0" and "0" become "0-0". The returned bool is stored in a local, so
                            // the loop after this call is entered only when ChannelConfiguration
                            // returned false.
                            var channel1Configured = CH1Factory.ChannelConfiguration
                                (SignalConditionerCH1.InputID,
                                    SignalConditionerCH1.FullScaleID,
                                    SignalConditionerCH1.HighPassID
                                    + "-"
                                    + SignalConditionerCH1.LowPassID,
                                    SignalConditionerCH1.SensorOutputID);
                            while (!channel1Configured)
                            {
                                //waiting for CH1Factory.ChannelConfiguration
                            }

                            // Filter taps are looked up only when at least one of HighPassID and
                            // LowPassID is not "0". For example, "0" with "5" loads taps, while
                            // "0" with "0" sets Decimation to "0" and skips the database.
                            if (SignalConditionerCH1.HighPassID != "0" || SignalConditionerCH1.LowPassID != "0")
                            {
                                // The description from GetFactoryFilterDBDescrip is passed with
                                // CH1Factory to DBConnection.GetFilterTaps. CH1Factory is later
                                // handed to InitiateFilterCommands when the FIR filters are
                                // downloaded.
                                var filtersCH1 = Settings.GetFactoryFilterDBDescrip(FilterRangeList, CH1Factory,
                                    SignalConditionerCH1.HighPassID,
                                    SignalConditionerCH1.LowPassID);
                                DBConnection.GetFilterTaps(CH1Factory, filtersCH1);
                            }
                            else
                            {
                                CH1Factory.Decimation = "0";
                            }

                            success = true;
                            break;

                        //Only channel 2
                        case 2:
                            // Case 2 builds both factory objects, running the same steps for CH1
                            // first and then for CH2.
                            DualSensorConfig = 2;
                            RetrievingModelNumberRF(
                                SignalConditionerCH1.FactoryModel, SignalConditionerCH2.FactoryModel);
                            CH1Factory.ModelPartF = SignalConditionerCH1.ChannelID
                                                    + SignalConditionerCH1.InputID
                                                    + SignalConditionerCH1.FullScaleID.Substring(0, 3)
                                                    + SignalConditionerCH1.HighPassID
                                                    + SignalConditionerCH1.LowPassID;
                            // CH2's ModelPartF has no channel ID prefix. For example, InputID "2",
                            // FullScaleID "102…" and filters "0" and "0" give "210200".
                            CH2Factory.ModelPartF = SignalConditionerCH2.InputID
                                                    + SignalConditionerCH2.FullScaleID.Substring(0, 3)
                                                    + SignalConditionerCH2.HighPassID
                                                    + SignalConditionerCH2.LowPassID;

                            var channel1Configured2 = CH1Factory.ChannelConfiguration
                                (SignalConditionerCH1.InputID,
                                    SignalConditionerCH1.FullScaleID,
                                    SignalConditionerCH1.HighPassID
                                    + "-"
                                    + SignalConditionerCH1.LowPassID,
                                    SignalConditionerCH1.SensorOutputID);
                            while (!channel1Configured2)
                            {
                                //waiting for CH1Factory.ChannelConfiguration
                            }

                            if (SignalConditionerCH1.HighPassID != "0" || SignalConditionerCH1.LowPassID != "0")
                            {
                                var filtersCH1 = Settings.GetFactoryFilterDBDescrip(FilterRangeList, CH1Factory,
                                    SignalConditionerCH1.HighPassID,
                                    SignalConditionerCH1.LowPassID);
                                DBConnection.GetFilterTaps(CH1Factory, filtersCH1);
                            }
                            else
                            {
                                CH1Factory.Decimation = "0";
                            }

                            // CH2 is configured only after CH1 and its filter lookup are done,
                            // following the same steps with CH2's IDs.
                            var channel2Configured = CH2Factory.ChannelConfiguration
                                (SignalConditionerCH2.InputID,
                                    SignalConditionerCH2.FullScaleID,
                                    SignalConditionerCH2.HighPassID
                                    + "-"
                                    + SignalConditionerCH2.LowPassID,
                                    SignalConditionerCH2.SensorOutputID);
                            while (!channel2Configured)
                            {
                                //waiting for CH2Factory.ChannelConfiguration
                            }

                            if (SignalConditionerCH2.HighPassID != "0" || SignalConditionerCH2.LowPassID != "0")
                            {
                                var filtersCH2 = Settings.GetFactoryFilterDBDescrip(FilterRangeList, CH2Factory,
                                    SignalConditionerCH2.HighPassID,
                                    SignalConditionerCH2.LowPassID);
                                DBConnection.GetFilterTaps(CH2Factory, filtersCH2);
                            }
                            else
                            {
                                CH2Factory.Decimation = "0";
                            }

                            success = true;
                            break;

                        //Both CH1 and CH2 containing position probe 4mm+4mm
                        case 3:
                            DualSensorConfig = 2;
                            // With legacy firmware, CH1's factory model has its first character
                            // replaced by "3". The CH2 model is built from the 16 characters of
                            // CH1's model starting at index 1, plus CH2's RelayID, so FactoryModel
                            // needs at least 17 characters. Other firmware passes both factory
                            // models unchanged.
                            if (VersionManager.LegacyFirmware)
                            {
                                rrMod = SignalConditionerCH1.FactoryModel.Substring(1, 16)
                                        + SignalConditionerCH2.RelayID;

                                RetrievingModelNumberRF("3" + SignalConditionerCH1.FactoryModel.Substring(1), rrMod);
                            }
                            else if (!VersionManager.LegacyFirmware)
                            {
                                RetrievingModelNumberRF(
                                    SignalConditionerCH1.FactoryModel, SignalConditionerCH2.FactoryModel);
                            }

                            CH1Factory.ModelPartF = SignalConditionerCH1.ChannelID
                                                    + SignalConditionerCH1.InputID
                                                    + SignalConditionerCH1.FullScaleID.Substring(0, 3)
                                                    + SignalConditionerCH1.HighPassID
                                                    + SignalConditionerCH1.LowPassID;
                            CH2Factory.ModelPartF = SignalConditionerCH2.InputID
                                                    + SignalConditionerCH2.FullScaleID.Substring(0, 3)
                                                    + SignalConditionerCH2.HighPassID
                                                    + SignalConditionerCH2.LowPassID;
                            // Only case 3 sets CH2Factory's InputChannel to _CH2 and PowerMode to
                            // "pwon" before ChannelConfiguration. In the other cases PowerMode is
                            // first set in the CH2 command stage further below.
                            CH2Factory.InputChannel = _CH2;
                            CH2Factory.PowerMode = "pwon";

                            var channel1Configured3 = CH1Factory.ChannelConfiguration
                                (SignalConditionerCH1.InputID,
                                    SignalConditionerCH1.FullScaleID,
                                    SignalConditionerCH1.HighPassID
                                    + "-"
                                    + SignalConditionerCH1.LowPassID,
                                    SignalConditionerCH1.SensorOutputID);
                            while (!channel1Configured3)
                            {
                                //waiting for CH1Factory.ChannelConfiguration
                            }

                            if (SignalConditionerCH1.HighPassID != "0" || SignalConditionerCH1.LowPassID != "0")
                            {
                                var filtersCH1 = Settings.GetFactoryFilterDBDescrip(FilterRangeList, CH1Factory,
                                    SignalConditionerCH1.HighPassID,
                                    SignalConditionerCH1.LowPassID);
                                DBConnection.GetFilterTaps(CH1Factory, filtersCH1);
                            }
                            else
                            {
                                CH1Factory.Decimation = "0";
                            }

                            var channel2Configured3 = CH2Factory.ChannelConfiguration
                                (SignalConditionerCH2.InputID,
                                    SignalConditionerCH2.FullScaleID,
                                    SignalConditionerCH2.HighPassID + "-" + SignalConditionerCH2.LowPassID,
                                    SignalConditionerCH2.SensorOutputID);
                            while (!channel2Configured3)
                            {
                                //waiting for CH2Factory.ChannelConfiguration
                            }

                            if (SignalConditionerCH2.HighPassID != "0" || SignalConditionerCH2.LowPassID != "0")
                            {
                                var filtersCH2 = Settings.GetFactoryFilterDBDescrip(FilterRangeList, CH2Factory,
                                    SignalConditionerCH2.HighPassID,
                                    SignalConditionerCH2.LowPassID);
                                DBConnection.GetFilterTaps(CH2Factory, filtersCH2);
                            }
                            else
                            {
                                CH2Factory.Decimation = "0";
                            }

                            success = true;
                            break;

                        default:
                            MessageBox.Show("Error reading device configuration", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            break;
                    }

                    // ImpactMode is true when FullScaleID contains an uppercase "I", and it
                    // decides later whether relay thresholds are set or scaled. CH2's mode is set
                    // only when CH2Compatible holds. These lines also run after the default case,
                    // where nothing is sent afterwards.
                    CH1Factory.ImpactMode = SignalConditionerCH1.FullScaleID.Contains("I");
                    if (SignalConditionerCH1.CH2Compatible())
                    {
                        CH2Factory.ImpactMode = SignalConditionerCH2.FullScaleID.Contains("I");
                    }

                    // Thread.Sleep blocks the pool thread this method runs on, not the UI. Each
                    // Report call reaches progressBar through the Progress<int> created on the UI
                    // thread.
                    Thread.Sleep(200);
                    progressbarProgress.Report(10);

                    // If the switch hit its default case, everything below is skipped and the
                    // method ends with _configDone still false.
                    if (success)
                    {
                        var initiateCommandsSuccess = false;

                        //Config mode command when on running mode
                        if (!VersionManager.BackwardsCompatibility)
                        {
                            // Outside backwards compatibility, the unit is first put into
                            // configuration mode with the "c" status command and a carriage
                            // return. The following loop then waits until Get_Config_Mode reports
                            // it. A failed command returns at once with _configDone false.
                            if (!UnitCommands.ConfigurationStatusCommand(SerialPort, "c"))
                            {
                                return;
                            }

                            SerialPort.Write("\r");
                            while (!Get_Config_Mode())
                            {
                                //waiting for Get_Config_Mode();
                            }
                        }

                        // SmodCommand receives DualSensorConfig: 0 for a single channel, 2 for the
                        // two-channel layouts. A false return aborts the restore.
                        if (!UnitCommands.SmodCommand(SerialPort, DualSensorConfig))
                        {
                            return;
                        }

                        progressbarProgress.Report(20);

                        //Inverted polarity for CH1
                        if (DirectionSelectedCH1 == "i")
                        {
                            // DirectionSelectedCH1 equal to "i" selects inverted polarity, and any
                            // other value sends no InvCommand for CH1.
                            UnitCommands.InvCommand(SerialPort, CH1Factory.DeviceChannelID, "p");
                        }

                        Thread.Sleep(200);
                        progressbarProgress.Report(30);

                        //setting description ID for keyways
                        CH1Factory.Keyways = SignalConditionerCH1.PulseID;

                        //Channel1 has to be enabled for CH2 to be enabled
                        CH1Factory.EnableDisableMode = "e";

                        // Channel IDs on the factory objects are fixed to "1" here and "2" for
                        // CH2, whatever custom numbering the unit had.
                        CH1Factory.ChannelID = "1";
                        CH1Factory.CustomChannelID = "1";


                        //Sending configuration commands of Channel 1
                        if (UnitCommands.InitiateCommands(SerialPort, CH1Factory, CH1Factory.ImpactMode))
                        {
                            progressbarProgress.Report(40);
                            // initiateCommandsSuccess is set only here. Every failure path between
                            // here and its later check returns instead of setting it false, so
                            // that check always passes once reached.
                            initiateCommandsSuccess = true;
                        }
                        else
                        {
                            return;
                        }

                        // On non-legacy firmware both channels take their RelayID from
                        // FactDictCH1["relayOut"], so the relay setup that follows depends on
                        // CH1's factory dictionary. Legacy firmware keeps the RelayIDs as they
                        // were read.
                        if (!VersionManager.LegacyFirmware)
                        {
                            //setting relayOut for CH1 sets relayOut for CH2
                            SignalConditionerCH1.RelayID = FactDictCH1["relayOut"];
                            SignalConditionerCH2.RelayID = FactDictCH1["relayOut"];
                        }

                        // CH1's relay block is entered when SignalConditionerCH2.HasRelays() is
                        // true, and the CH2 relay block checks the same object. The values are set
                        // on SignalConditionerCH1.Relay through relays, which is then passed to
                        // InitiateRelayCommands.
                        if (SignalConditionerCH2.HasRelays())
                        {
                            var relays = SignalConditionerCH1.Relay;

                            if (!CH1Factory.ImpactMode)
                            {
                                // Outside impact mode, only position-probe channels get fixed
                                // threshold levels, ordered danger 75 above alert 60 above
                                // alert-under 40 above danger-under 25. Other probes keep their
                                // current levels.
                                if (CH1Factory.HasPositionProbe())
                                {
                                    relays.DangerThresholdLevel = "75";
                                    relays.AlertThresholdLevel = "60";
                                    relays.AlertUnderThresholdLevel = "40";
                                    relays.DangerUnderThresholdLevel = "25";
                                }
                            }
                            else
                            {
                                // In impact mode the relay parameters go through
                                // ScaleRelayParameters instead, and a false return aborts the
                                // restore.
                                var relaySuccess1 = relays.ScaleRelayParameters(
                                    "8", "4", "125", "125");

                                if (!relaySuccess1)
                                {
                                    return;
                                }
                            }

                            // When the firmware supports not-OK alarms, both sensor-not-OK
                            // settings are set to "d". The same flag tells InitiateRelayCommands
                            // whether to send them.
                            if (VersionManager.NotOkAlarmCompatible)
                            {
                                relays.AlertSensorNotOk = "d";
                                relays.DangerSensorNotOk = "d";
                            }

                            if (!UnitCommands.InitiateRelayCommands(
                                SerialPort, relays, "0", VersionManager.NotOkAlarmCompatible))
                            {
                                return;
                            }

                            progressbarProgress.Report(50);
                        }
                        else
                        {
                            // Without relays the step still pauses and reports 50, so the bar
                            // advances the same way on both paths.
                            Thread.Sleep(200);
                            progressbarProgress.Report(50);
                        }


                        if (initiateCommandsSuccess)
                        {
                            //If second channel is present
                            if (SignalConditionerCH1.CH2Compatible())
                            {
                                //changing ChannelIsEnabled in CH2 to true because of VoltageGate data discarding error
                                if (SignalConditionerCH2.ChannelIsEnabled == "d")
                                {
                                    // Only a CH2 marked "d" gets this enable command, and an
                                    // already enabled CH2 sends nothing here.
                                    SerialPort.Write("chen c ch2 e\r");
                                }
                                
                                Thread.Sleep(200);
                                progressbarProgress.Report(60);

                                //Inverted polarity for CH2
                                if (DirectionSelectedCH2 == "i")
                                {
                                    UnitCommands.InvCommand(SerialPort, CH2Factory.DeviceChannelID, "p");
                                }

                                Thread.Sleep(200);
                                progressbarProgress.Report(70);

                                //setting description ID for keyways
                                CH2Factory.Keyways = SignalConditionerCH2.PulseID;

                                //Channel1 has to be enabled for CH2 to be enabled
                                CH2Factory.EnableDisableMode = "e";

                                // CH2 repeats CH1's sequence: polarity, keyways, enable mode, IDs
                                // and "pwon" power mode, then InitiateCommands. On success it
                                // reports 70, the same value as the previous step.
                                CH2Factory.ChannelID = "2";
                                CH2Factory.CustomChannelID = "2";
                                CH2Factory.PowerMode = "pwon";


                                //Sending configuration commands of Channel 2
                                if (UnitCommands.InitiateCommands(SerialPort, CH2Factory, CH2Factory.ImpactMode))
                                {
                                    progressbarProgress.Report(70);
                                }
                                else
                                {
                                    return;
                                }

                                if (SignalConditionerCH2.HasRelays())
                                {
                                    // CH2's relays use SignalConditionerCH2.Relay with the same
                                    // threshold defaults, impact scaling and not-OK settings as
                                    // CH1, and the step finishes at 75.
                                    var relays = SignalConditionerCH2.Relay;
                                    if (!CH2Factory.ImpactMode)
                                    {
                                        if (CH2Factory.HasPositionProbe())
                                        {
                                            relays.DangerThresholdLevel = "75";
                                            relays.AlertThresholdLevel = "60";
                                            relays.AlertUnderThresholdLevel = "40";
                                            relays.DangerUnderThresholdLevel = "25";
                                        }
                                    }
                                    else
                                    {
                                        var relaySuccess2 = relays.ScaleRelayParameters(
                                            "8", "4", "125", "125");

                                        if (!relaySuccess2)
                                        {
                                            return;
                                        }
                                    }

                                    if (VersionManager.NotOkAlarmCompatible)
                                    {
                                        relays.AlertSensorNotOk = "d";
                                        relays.DangerSensorNotOk = "d";
                                    }

                                    if (!UnitCommands.InitiateRelayCommands(
                                        SerialPort, relays, "0", VersionManager.NotOkAlarmCompatible))
                                    {
                                        return;
                                    }

                                    progressbarProgress.Report(75);
                                }
                                else
                                {
                                    Thread.Sleep(200);
                                    progressbarProgress.Report(75);
                                }
                            }

                            //Downloading Contrast FIR filters for channel 1
                            if (!VersionManager.BackwardsCompatibility)
                            {
                                //Downloading FIR filter
                                if (!UnitCommands.InitiateFilterCommands(SerialPort, CH1Factory, true))
                                {
                                    // The FIR filters are downloaded only outside backwards
                                    // compatibility; with it, the flow goes straight to the final
                                    // fact write. A failed CH1 filter download here aborts the
                                    // restore with _configDone false.
                                    return;
                                }

                                Thread.Sleep(200);
                                progressbarProgress.Report(80);

                                //Downloading FIR filter
                                if (SignalConditionerCH1.CH2Compatible())
                                {
                                    // With a second channel, CH2's filter is downloaded the same
                                    // way. A single-channel unit instead goes through the
                                    // fib1/fib2 loop in the else branch.
                                    if (!UnitCommands.InitiateFilterCommands(SerialPort, CH2Factory, true))
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    //EZ FIR command not available in RR configuration mode
                                    var firIsEmpty = false;
                                    // Each pass sends FircCommand for fib1 and waits until
                                    // Get_FIR_Programmed_Status is true or WaitFlag turns false,
                                    // with a 2000 timer running. Only if WaitFlag is still true is
                                    // the same done for fib2. After each wait the timer is stopped
                                    // and disposed, and Set_FIR_Programmed_Status is called before
                                    // the next command.
                                    do
                                    {
                                        UnitCommands.FircCommand(SerialPort, 0, "fib1", "0", "0");
                                        SerialPort.Write("\r");

                                        SetTimer(2000);
                                        while (!Get_FIR_Programmed_Status() && WaitFlag)
                                        {
                                            // Wait for FIR Programmed buffer to be read
                                        }

                                        aTimer.Stop();
                                        aTimer.Dispose();
                                        Set_FIR_Programmed_Status();


                                        if (WaitFlag)
                                        {
                                            UnitCommands.FircCommand(SerialPort, 0, "fib2", "0", "0");
                                            SerialPort.Write("\r");

                                            SetTimer(2000);
                                            while (!Get_FIR_Programmed_Status() && WaitFlag)
                                            {
                                                // Wait for FIR Programmed buffer to be read
                                            }

                                            aTimer.Stop();
                                            aTimer.Dispose();
                                            Set_FIR_Programmed_Status();
                                        }


                                        // If an MCU reset error was flagged, the loop waits for
                                        // the conditioner ready flag, calls
                                        // Set_Conditioner_Ready_Flag and sends both buffer
                                        // commands again. Without the error it ends after one
                                        // pass.
                                        if (Get_MCU_reset__Error())
                                        {
                                            firIsEmpty = true;
                                            while (!Get_Conditioner_Ready_Flag())
                                            {
                                                //wait for ready flag
                                            }

                                            Set_Conditioner_Ready_Flag();
                                        }
                                        else
                                        {
                                            firIsEmpty = false;
                                        }
                                    } while (firIsEmpty);
                                }

                                //if MCU ERROR is encountered, try again, max wait of 10 seconds from last command sent
                                bool resend = false;
                                do
                                {
                                    // Each attempt calls Set_MCU_reset_Error, sends the "f" status
                                    // command, and after 100 ms a carriage return. It then waits
                                    // while Get_Config_Mode stays true and WaitFlag holds. If
                                    // Get_MCU_reset__Error is true afterwards, the attempt is
                                    // repeated after a 100 ms delay.
                                    Set_MCU_reset_Error();

                                    //Sending fact again to complete RR filter implementation checking
                                    if (!UnitCommands.ConfigurationStatusCommand(SerialPort, "f"))
                                    {
                                        return;
                                    }

                                    Thread.Sleep(100);
                                    SerialPort.Write("\r");

                                    SetTimer(2000);
                                    while (Get_Config_Mode() && WaitFlag)
                                    {
                                        //waiting for Get_Config_Mode();
                                    }

                                    aTimer.Stop();
                                    aTimer.Dispose();

                                    if (Get_MCU_reset__Error())
                                    {
                                        resend = true;
                                        // This is the only await in the method, whereas every
                                        // other pause in it uses Thread.Sleep.
                                        await PutTaskDelay(100);
                                    }
                                    else
                                    {
                                        resend = false;
                                    }
                                } while (resend);

                                //Populate Reverse Rotation tab
                                if (!VersionManager.LegacyFirmware)
                                {
                                    // On non-legacy firmware the model is sent per channel from
                                    // the factory dictionaries. CH1 is sent with its chConfig
                                    // value first. CH2 is sent only when CH1's chConfig is "2" or
                                    // "3", and without a chConfig argument.
                                    UnitCommands.ModlCommand(SerialPort, _CH1,
                                        FactDictCH1["chConfig"], FactDictCH1["inSignal"], FactDictCH1["fsRange"],
                                        FactDictCH1["bpHigh"], FactDictCH1["bpLow"], FactDictCH1["sensIn"],
                                        FactDictCH1["pulseRev"]);

                                    if (FactDictCH1["chConfig"] == "2" || FactDictCH1["chConfig"] == "3")
                                    {
                                        UnitCommands.ModlCommand(SerialPort, _CH2, FactDictCH2["inSignal"],
                                            FactDictCH2["fsRange"], FactDictCH2["bpHigh"], FactDictCH2["bpLow"],
                                            FactDictCH2["sensIn"], FactDictCH2["pulseRev"]);
                                    }
                                }
                            }

                            // The final fact write runs when WaitFlag is still true or the unit
                            // uses backwards compatibility. Otherwise the method falls through
                            // without setting _configDone, and the click handler shows the retry
                            // message.
                            Thread.Sleep(100);
                            progressbarProgress.Report(90);
                            //is equal to true by default
                            if (WaitFlag || VersionManager.BackwardsCompatibility) //no timeout was reached
                            {
                                //if conditioner already reset because of FIR programming --> must't try to call fact
                                //only in backwards compatibility version call fact to download new parameters to the conditioner
                                //with fact command again to first channel just for backward compatibility
                                SerialPort.Write("fact\r");

                                //read to complete factory commands read process
                                Thread.Sleep(200);
                                progressbarProgress.Report(100);
                                // This is the only place _configDone becomes true, and it is the
                                // only success signal BtnRFConfig_Click reads after its await.
                                _configDone = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    //User is not authenticated
                    Dispatcher.Invoke(() =>
                    {
                        ProgressGrid.Visibility = Visibility.Hidden;
                    });
                    // Returning here leaves _configDone false, but BtnRFConfig_Click shows no
                    // error for it because UserPassword is false.
                    return;
                }
            }
            catch (IOException err)
            {
                // Only IOException is caught: the error is shown and _configDone stays false. Any
                // other exception faults the task that BtnRFConfig_Click awaits.
                MessageBox.Show("ERROR in sending configuration" + err, "Restore Factory Configuration",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void BtnRFConfig_Click(object sender, RoutedEventArgs e)
        {
            // The restore-related buttons and tabs are locked for the whole restore, simulated or
            // real. They are re-enabled at the end of this method, after the outcome message.
            RestoreFactoryMode = true;
            EnableTabsExceptHome(false);
            btnRFConfig.IsEnabled = false;
            btnConnect.IsEnabled = false;
            btnChangeConfig.IsEnabled = false;
            btnRefresh.IsEnabled = false;
            btnSimulation.IsEnabled = false;
            // Cleared so the check after the await sees only what was set during this restore.
            UserSettings.UserPassword = false;

            bool RFBadConfiguration = false;

            //read device model number to set up port
            if (!SimulationMode && !VersionManager.BackwardsCompatibility)
            {
                if (!SerialPort.IsOpen)
                {
                    // When the port is closed, BtnConnect_Click is called directly, and
                    // ConfigurationStatus is read right after it.
                    BtnConnect_Click(sender, e);
                }

                // A ConfigurationStatus containing "Bad" sets the flag and takes the channel
                // layout from the first character of ModelNoCH1; for example "3-…" gives ChannelID
                // 3. Convert.ToInt32 throws FormatException if that character is not a digit. The
                // flag later decides whether the connection is completed or torn down.
                if (ConfigurationStatus.Contains("Bad"))
                {
                    RFBadConfiguration = true;
                    SignalConditionerCH1.ChannelID = Convert.ToInt32(ModelNoCH1.Substring(0, 1).ToString());
                }
            }


            if (SimulationMode)
            {
                // Simulation assigns fixed factory model strings so that ClearChannel and the
                // channel switch below have model data to work with.
                SignalConditionerCH1.FactoryModel = "1210200- 100- 00- 0";
                SignalConditionerCH2.FactoryModel = "0- 0- 0- 2";

                //info to be sure that a channel is connected
                bool continueRestore = false;

                progressBar.Value = 0;
                ProgressGrid.Visibility = Visibility.Visible;

                //simulating Restore Factory configuration
                for (int i = 0; i < 11; i++)
                {
                    // Eleven steps of 200 ms move the bar from 0 to 100 in steps of 10, about 2.2
                    // seconds in all. Because the delay is awaited, the UI stays responsive
                    // meanwhile.
                    progressBar.Value = i * 10;
                    await PutTaskDelay(200);
                }

                // CH2 is cleared only when CH1 reports CH2Compatible, the same rule the real
                // restore uses.
                ClearChannel(_CH1);
                if (SignalConditionerCH1.CH2Compatible())
                {
                    ClearChannel(_CH2);
                }

                //Updating firmware version number to reset form byte[] to string
                LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;
                LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;

                // This mirrors the channel switch in RetrieveConfiguration but only calls
                // RetrievingModelNumber. Case 3 builds the CH2 model from the 17 characters of
                // CH1's model starting at index 1, plus CH2's RelayID, so the model needs at least
                // 18 characters.
                switch (SignalConditionerCH1.ChannelID)
                {
                    case 1:
                        DualSensorConfig = 0;
                        RetrievingModelNumber(
                            SignalConditionerCH1.FactoryModel, SignalConditionerCH2.FactoryModel);
                        continueRestore = true;
                        break;

                    case 2:
                        DualSensorConfig = 2;
                        RetrievingModelNumber(
                            SignalConditionerCH1.FactoryModel, SignalConditionerCH2.FactoryModel);
                        continueRestore = true;
                        break;

                    case 3:
                        DualSensorConfig = 2;

                        string idRR = SignalConditionerCH1.FactoryModel.Substring(1, 17)
                                      + SignalConditionerCH2.RelayID;

                        RetrievingModelNumber
                            ("3" + SignalConditionerCH1.FactoryModel.Substring(1), idRR);
                        continueRestore = true;
                        break;
                    default:

                        // An unknown ChannelID shows this error. continueRestore stays false, so
                        // the "ERROR in sending configuration" box follows after it is closed.
                        if (MessageBox.Show("Error reading device configuration", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Error) == MessageBoxResult.OK)
                        {
                            ProgressGrid.Visibility = Visibility.Hidden;
                        }

                        break;
                }

                if (continueRestore)
                {
                    if (MessageBox.Show("Factory configurations for a connected unit would be restored",
                            "Restore Factory Configuration - Simulation Mode", MessageBoxButton.OK,
                            MessageBoxImage.Information) == MessageBoxResult.OK)
                    {
                        ProgressGrid.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    if (MessageBox.Show
                            ("ERROR in sending configuration", "Restore Factory Configuration", MessageBoxButton.OK,
                                MessageBoxImage.Error) == MessageBoxResult.OK)
                    {
                        ProgressGrid.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                if (SerialPort.IsOpen)
                {
                    progressBar.Value = 0;
                    ProgressGrid.Visibility = Visibility.Visible;
                    // The Progress<int> is created on the UI thread, so each value reported from
                    // the pool thread sets progressBar back on the UI thread.
                    var progress = new Progress<int>(i => { progressBar.Value = i; });
                    // Task.Run moves the blocking waits and Thread.Sleep calls off the UI thread.
                    // The UI thread resumes here once the returned task completes.
                    await Task.Run(() => RetrieveConfiguration(progress));

                    //Check if user has entered the correct password
                    if (UserSettings.UserPassword)
                    {
                        // When the password was accepted but _configDone is false, the bar is
                        // reset and the retry message shown. That happens after a failed command,
                        // a timeout before the fact write, or a caught IOException.
                        if (!_configDone)
                        {
                            progressBar.Value = 0;
                            if (MessageBox.Show
                                    ("ERROR restoring to factory.\nPlease try again", "Restore Factory Configuration",
                                        MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                            {
                                ProgressGrid.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            // On success both channels are cleared where compatible, the labels
                            // are refreshed from UnitInfo, and PopulateScreen runs before the
                            // completion message.
                            ClearChannel(_CH1);
                            if (SignalConditionerCH1.CH2Compatible())
                            {
                                ClearChannel(_CH2);
                            }

                            //Updating firmware version number to reset form byte[] to string
                            LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;
                            LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;


                            PopulateScreen();

                            if (MessageBox.Show
                                    ("Restore Factory Configuration Complete", "Restore Factory Configuration",
                                        MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.OK)
                            {
                                ProgressGrid.Visibility = Visibility.Hidden;
                                //Enable all buttons
                                if (RFBadConfiguration)
                                {
                                    // Only a unit that started with a "Bad" status gets its
                                    // buttons enabled, IsConnected set to 2 and the connect
                                    // caption changed to "Disconnect" here.
                                    EnableButtons();
                                    IsConnected = 2;
                                    btnConnectText.Text = "Disconnect";
                                }
                            }
                        }
                    }
                    else if (RFBadConfiguration)
                    {
                        // Without the password, a "Bad"-status unit is disconnected: the app
                        // returns to defaults, the port is removed from the list, then closed and
                        // disposed. A unit with any other status keeps its connection and gets no
                        // message.
                        IsConnected = 1;
                        SetApptoDefault();
                        ConnectPort.RemoveFromList();
                        SerialPort.Close();
                        SerialPort.Dispose();
                        ProgressGrid.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    MessageBox.Show
                        ("Device not connected", "Restore Factory Configuration", MessageBoxButton.OK,
                            MessageBoxImage.Information);
                }
            }

            // These controls are re-enabled whatever the outcome. Because btnConnect is set
            // enabled and black here, simulation mode then disables and greys it again.
            btnRFConfig.IsEnabled = true;
            btnConnect.IsEnabled = true;
            btnConnect.Foreground = Brushes.Black;
            btnChangeConfig.IsEnabled = true;
            btnRefresh.IsEnabled = true;
            btnSimulation.IsEnabled = true;
            EnableTabsExceptHome(true);
            RestoreFactoryMode = false;

            if (SimulationMode)
            {
                btnConnect.IsEnabled = false;
                btnConnect.Foreground = Brushes.Gray;
            }
        }

        // Method to handle simulation mode
        private void BtnSimulation_Click(object sender, RoutedEventArgs e)
        {
            // The button caption selects the action, so any caption other than "Enter Simulation
            // Mode" runs the exit branch.
            if (btnSimulationText.Text == "Enter Simulation Mode")
            {
                // An open connection is torn down first, in the same order as the "Bad"-status
                // path in BtnRFConfig_Click.
                if (SerialPort.IsOpen)
                {
                    IsConnected = 1;
                    SetApptoDefault();
                    ConnectPort.RemoveFromList();
                    SerialPort.Close();
                    SerialPort.Dispose();
                }

                BtnStartTunning.Visibility = Visibility.Hidden;
                advancedSettingsSA6350Text.Visibility = Visibility.Hidden;
                SimulationMode = true;
                btnConnect.IsEnabled = false;
                EnableButtons();
                
                //Channel 2 appearance
                Channel2.Visibility = Visibility.Hidden;

                btnSimulationText.Text = "Exit Simulation Mode";
                btnConnectText.Text = "In Simulation";
                btnConnect.Foreground = Brushes.Gray;
                btnConnect.IsEnabled = false;


                // New unit objects replace the ones from any earlier connection before the
                // simulated values are set on them.
                SignalConditionerCH1 = new NormevexUnit(_CH1);
                SignalConditionerCH2 = new NormevexUnit(_CH2);

                ////UnitInfo
                SignalConditionerCH1.UnitInfo.SerialNo = "12345";
                LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;
                // FirmwareVersion is set from Common.MCUVersion before it is passed to the
                // VersionManager constructor and shown in LblFWVersionVal.
                SignalConditionerCH1.UnitInfo.FirmwareVersion = Common.MCUVersion;
                VM = new VersionManager(SignalConditionerCH1.UnitInfo.FirmwareVersion);

                SetGUITabVisibility(false);
                EnableReverseRotationTab(true);
                btnUpdateRR.Visibility = Visibility.Hidden;
                setUIVisibility(Visibility.Visible, new FrameworkElement[] { statusGrid });
                DataSettings = new Settings();
                SignalConditionerCH1.ChannelIsEnabled = "e";

                LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;

                ////Creating config dictionaries, needed in to apply settings                
                ////Device encoder example 1-2-101-1-0-100-0-0-2, where keyphasor is enabled
                ModelNoCH1 = "1-2-102-0-0-100-0-0-2";
                ModelNoCH2 = "2-102-0-0-100-0";

                // The config and factory dictionary fields for each channel both receive the value
                // ConfigDict returns for that model number. This way apply and restore code read
                // the same simulated settings.
                ConfigDictCH1 = FactDictCH1 = ConfigUtils.ConfigDict(ModelNoCH1);
                ConfigDictCH2 = FactDictCH2 = ConfigUtils.ConfigDict(ModelNoCH2);

                ////Rod drop default parameters, it will not have them because it is not connected to the unit
                SignalConditionerCH1.RodDrop.Probe = "2752512";
                SignalConditionerCH1.RodDrop.Piston = "4980736";
                SignalConditionerCH1.RodDrop.QMath = "65536";
                SignalConditionerCH1.RodDrop.Zero = "1228800";

                SignalConditionerCH2.RodDrop.Probe = "2752512";
                SignalConditionerCH2.RodDrop.Piston = "4980736";
                SignalConditionerCH2.RodDrop.QMath = "65536";
                SignalConditionerCH2.RodDrop.Zero = "1228800";

                // A relayOut of "0" gives device type 5580, "1" or "2" give SW5580, and any other
                // value leaves DeviceType as the new unit objects set it.
                switch (ConfigDictCH1["relayOut"])
                {
                    case "0":
                        SignalConditionerCH1.DeviceType = SignalConditionerCH2.DeviceType = "5580";
                        break;
                    case "1":
                    case "2":
                        SignalConditionerCH1.DeviceType = SignalConditionerCH2.DeviceType = "SW5580";
                        break;
                }

                // Both channels share CH1's relayOut value as RelayID, as the real restore does on
                // non-legacy firmware.
                SignalConditionerCH1.RelayID = SignalConditionerCH2.RelayID = ConfigDictCH1["relayOut"];

                SignalConditionerCH2.ChannelIsEnabled = "e";

                SignalConditionerCH1.DisplayedNumeral = 1;
                SignalConditionerCH2.DisplayedNumeral = 2;
                SignalConditionerCH1.CustomChannelID = 1;
                SignalConditionerCH2.CustomChannelID = 2;

                // RetrievingModelNumber runs last, after the IDs, relay settings and dictionaries
                // it may read are in place.
                RetrievingModelNumber(ModelNoCH1, ModelNoCH2);

                txtConnectionStatus.Text = "Simulation Mode";
                EllipseIndicator.Fill = UISetter.SetColor(UISetter.UIColors.GREEN);
            }
            else
            {
                BtnStartTunning.Visibility = Visibility.Visible;
                advancedSettingsSA6350Text.Visibility = Visibility.Visible;
                SimulationMode = false;
                btnSimulationText.Text = "Enter Simulation Mode";
                btnConnectText.Text = "Connect";
                // On exit the port list is refreshed, and Connect is enabled only when a
                // conditioner port was found.
                ConnectPort.COMPortInfo.GetCOMPortsInfo();
                if (ConnectPort.signalCOMPort == null)
                {
                    btnConnect.IsEnabled = false;
                }
                else
                {
                    btnConnect.IsEnabled = true;
                }

                RelayClearCheckBoxes();
                DisableButtons();
                txtConnectionStatus.Text = "Not Connected";
                EllipseIndicator.Fill = UISetter.SetColor(UISetter.UIColors.RED);
                SetApptoDefault();
            }
        }

        //Detect Normevex Signal Conditioner
        private void Detected()
        {
            // Detection reads the port list first; with no conditioner port found, portError is
            // set and nothing is opened.
            ConnectPort.COMPortInfo.GetCOMPortsInfo();
            // With no conditioner found there is no port to open.
            if (ConnectPort.signalCOMPort == null)
            {
                portError = true;
                return;
            }

            // OpenPort is called outside the try, so an exception from it is not turned into the
            // port-access message below.
            SerialPort = ConnectPort.OpenPort();
            PortManager pManager;

            try
            {
                pManager = new PortManager();

                //  Discard the contents of the input & output buffers,
                //  Write fact command
                SerialPort.DiscardInBuffer();
                // Both buffers are cleared so the data read next comes from this exchange only.
                // The lone carriage return goes out first, and fact follows after 100 ms.
                SerialPort.DiscardOutBuffer();
                SerialPort.Write("\r");
                Thread.Sleep(100);
                SerialPort.Write("fact\r");

                //  Wait 0.2 sec to allow for a full response from the device
                Thread.Sleep(200);

                //  Request for data from the device to obtain model number
                //  buffer will contain device unit information
                pManager.buffer = new byte[20];
                pManager.DisplayUnitInfo();
            }

            catch (Exception)
            {
                // Any exception in the try block shows the port-access message and sets portError,
                // which skips the wait and the connection steps below.
                MessageBox.Show("Access to port is denied.\n" +
                                "Ensure port is disconnected from other applications.", "Port", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                portError = true;
            }

            if (!portError)
            {
                //Wait until Unit information is stored for firmware version checking
                while (!SignalConditionerCH1.AfterReadFlag && !portError) { }

                //avoiding unnecessary exceptions if port was not accessible
                if (!portError)
                {
                    // The loop before this line ends when SignalConditionerCH1.AfterReadFlag or
                    // portError becomes true. InfoInProgress is cleared only when no port error
                    // occurred.
                    InfoInProgress = false;

                    if (SignalConditionerCH1.AfterReadFlag)
                    {
                        //Hide buttons for feature not present in firmware compilation 10.xx
                        //A later unit shows them again
                        HideFSRNotOKButtons(VersionManager.LegacyFirmware);

                        //Settings are given default value when device is detected
                        DataSettings = new Settings();
                        //need to retrieve model number after UnitInfo
                        if (!RetrievingModelNumber(ModelNoCH1, ModelNoCH2))
                        {
                            // A failed model-number read sets portError and returns before
                            // ConnectedStatus, so the app is not reported as connected.
                            portError = true;
                            return;
                        }

                        //configuration statuses
                        if (VersionManager.BackwardsCompatibility || ConfigurationStatus.Contains("Good"))
                        {
                            //Updating firmware version number to reset form byte[] to string
                            LblFWVersionVal.Text = SignalConditionerCH1.UnitInfo.FirmwareVersion;
                            // The firmware and serial labels are filled only with backwards
                            // compatibility or a ConfigurationStatus containing "Good".
                            LblSerialNoVal.Text = SignalConditionerCH1.UnitInfo.SerialNo;
                        }
                    }

                    // ConnectedStatus runs for any detection that got past the model-number read
                    // without portError.
                    ConnectedStatus("Connected");
                }
            }
        }
    }
}
