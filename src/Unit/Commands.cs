/*
 * Builds and sends the text commands that configure a two-channel signal conditioner over a serial
 * port, and runs whole configuration sequences from them. Each single-command method formats one
 * line ending in a carriage return, pauses before and after the write, and turns any write
 * exception into a message box and a false result. InitiateCommands, InitiateFilterCommands,
 * InitiateRelayCommands and InitiateRodDropCommands chain those methods in a fixed order and stop
 * at the first false. The filter sequence also waits for acknowledgement flags read through
 * MainWindow. Each wait is bounded by a 2-second timer that clears the shared static waitFlag, and
 * a timed-out step is retried up to five times.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using _5580_Signal_Conditioner.DB;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Views;
using System.IO.Ports;
using System.Windows.Resources;
using System.Text;

namespace _5580_Signal_Conditioner.Unit
{
    /// <summary>
    /// Keeps no per-channel state apart from homepath. The timer and wait flag are static, so waits
    /// started on separate instances share one timer and one flag.
    /// </summary>
    class Commands
    {
        #region serial commands

        /// <summary>
        /// The timer of the most recent wait. SetTimer overwrites it on each call, and the filter
        /// loops stop and dispose it once their wait ends.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// The timer clears this after 2 seconds, and a caller clears it when a send fails; either
        /// way the spin-wait loops in InitiateFilterCommands end. Each attempt sets it back to true
        /// before sending.
        /// </summary>
        private static bool waitFlag = true;
        /// <summary>
        /// Starts a fresh timer for one wait of the given length. The caller has to set waitFlag to
        /// true first, because the timer only ever clears it.
        /// </summary>
        private static void SetTimer(int milliseconds)
        {
            // Create a timer
            aTimer = new System.Timers.Timer(milliseconds);
            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            // AutoReset is on, but OnTimedEvent stops and disposes the timer on its first tick, so
            // each timer acts as a one-shot timeout.
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread while the caller spins, so clearing waitFlag is the only
        /// signal that reaches the waiting loop.
        /// </summary>
        private static void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The timer that fired is stopped, not aTimer: a late tick of an earlier timer must
            // neither stop the current one nor end its wait.
            var timer = (System.Timers.Timer)source;
            timer.Stop();
            timer.Dispose();
            Console.WriteLine("The Elapsed event was raised at {0:HH:mm:ss.fff}", e.SignalTime);
            if (timer == aTimer)
                waitFlag= false;
        }

        /// <summary>
        /// Sets one relay contact's threshold. The fields go out in this order: channel, output
        /// contact, level, under-threshold level, normally open/closed flag and delay.
        /// InitiateRelayCommands calls it once for the alert contact and once for the danger
        /// contact.
        /// </summary>
        public bool CathCommand(SerialPort serialPort, String channelIn, String relayOutput, String thresholdLevel, String underLevel, String normallyOpenClosed, String waitTime)
        {
            // Example: channel ch1, output a, level 60, under 40, n 0, t 3 gives "cath c ch1 o a l
            // 60 u 40 n 0 t 3" followed by a carriage return.
            string command = $"cath c {channelIn} o {relayOutput} l {thresholdLevel} u {underLevel} n {normallyOpenClosed} t {waitTime}\r";
            try
            {
                // These 200 ms pauses make each call take at least 400 ms, which spaces successive
                // commands on the line. Every single-command method below follows this pattern
                // with its own delay, from 100 to 300 ms.
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;

            }
            catch (Exception exception)
            {
                // Any exception from Write, such as a port that is not open or a write timeout, is
                // shown with its full text including the stack trace. The method then returns
                // false, so the calling sequence stops.
                MessageBox.Show("ERROR in setting relays " + exception, "Error");
            }

            return false;


        }

        /// <summary>
        /// Sends the custom channel identifier. The s field takes whatever string the caller
        /// passes; InitiateCommands passes the channel's StreamFlow there and CustomChannelID as i.
        /// </summary>
        public bool ChidCommand(SerialPort serialPort, String channelStr, String Digit)
        {
            string command = $"chid s {channelStr} i {Digit}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending channel command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sends a single cfgs line carrying the status string unchanged. It is not part of any
        /// Initiate sequence here.
        /// </summary>
        public bool ConfigurationStatusCommand(SerialPort serialPort, String status)
        {
            string command = $"cfgs {status}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending configuration command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sets what a relay does when the sensor is reported not OK. InitiateRelayCommands sends
        /// it with relay "a" and then with "d".
        /// </summary>
        public bool CnrCommand(SerialPort serialPort, String channelIn, String relaySelected, String notOKStatus)
        {
            string command = $"cnr c {channelIn} r {relaySelected} s {notOKStatus}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;

            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting relay not ok status" + exception, "Error");
            }

            return false;

        }

        /// <summary>
        /// Sends the rod-drop setup. The z field receives the delta that InitiateRodDropCommands
        /// derives from the RP input, not the raw input.
        /// </summary>
        public bool CrodCommand(SerialPort serialPort, String channelID, String RPatZeroWear, String L1Input, String L2Input)
        {
            string command = $"crod c {channelID} z {RPatZeroWear} s {L1Input} l {L2Input}\r";
            try
            {
                Thread.Sleep(150);
                serialPort.Write(command);
                Thread.Sleep(150);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR setting rod-drop" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Announces a FIR stage before its taps. On the wire the fields go checksum, tap count,
        /// filter selection, Q factor, which is not the parameter order. Called with 0 taps and "0"
        /// for checksum and Q, it is the form InitiateFilterCommands sends when a stage has no
        /// taps.
        /// </summary>
        public bool FircCommand(SerialPort serialPort, Int32 NumberOfTaps, String FilterSelected, String QFactor, String CheckSum)
        {
            // Example: 64 taps, filter f1, Q 0.7 and checksum 1234 give "firc c 1234 d 64 f f1 q
            // 0.7".
            string command = $"firc c {CheckSum} d {NumberOfTaps.ToString()} f {FilterSelected} q {QFactor}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending firc command" + exception, "Error");
            }

            return false;

        }

        /// <summary>
        /// Streams the first arrayLength tap values as several fird lines. Each line starts with
        /// "fird" and holds as many space-separated values as fit in a 128-byte budget; a lone
        /// carriage return follows the last line. The budget is counted in UTF-16
        /// (Encoding.Unicode), two bytes per character, so "fird" accounts for the starting 8. With
        /// arrayLength 0 no fird line is sent, only the final carriage return.
        /// </summary>
        public bool FirdCommand(SerialPort serialPort, IList<Signal_FilterTaps> Lines, int arrayLength)
        {
            int line = 0;

            try
            {
                // Each pass of the outer loop builds and writes one packet. line carries over, so
                // the next packet starts at the first tap that did not fit.
                while (line < arrayLength)
                {
                    int commandByte = 8;
                    string firdCmd = "fird";
                    // Progress is shown only during a normal change, not during factory restore or
                    // impact configuration. Invoke runs synchronously on the UI thread, so the
                    // text shows line as it stands before this packet, e.g. (0/64) and then
                    // (10/64).
                    if (!MainWindow.RestoreFactoryMode && !MainWindow.ConfiguringImpact)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ChangeConfig.filterProgressText.Text = string.Format("({0}/{1})", line, arrayLength);
                        });
                    }
                    // Worked example: a value like -1234 counts as " -1234", which is 6 characters
                    // or 12 bytes. Starting from 8, ten such values reach exactly 128, so the
                    // packet holds ten taps and the loop exits.
                    while (line < arrayLength && commandByte < 128) // max packet allowed is 128 bytes, including the 4 bytes for 'fird' which only goes once
                    {

                        commandByte += Encoding.Unicode.GetByteCount(" " + Lines[line].Value.ToString());
                        // A tap that would push the total past 128 is counted but not appended,
                        // and line is not advanced. commandByte then exceeds 128, the inner loop
                        // ends, and that tap opens the next packet.
                        if (commandByte <= 128)
                        {
                            firdCmd = AppendTap(Lines, firdCmd, line);
                            line++;
                        }
                    }
                    firdCmd = EndFirdPacket(firdCmd);

                    // Each packet is written whole and followed by a 200 ms pause. With the
                    // example above, 64 taps take seven packets and about 1.4 s.
                    serialPort.Write(firdCmd);
                    Thread.Sleep(200);
                }
                // Ends the transfer with an empty line. The wait for the storage acknowledgement
                // happens in the caller.
                serialPort.Write("\r");
                Thread.Sleep(50);
                return true;
            }
            catch (Exception exception)
            {
                // An exception part way through leaves earlier packets already written. The false
                // result makes the caller treat the attempt as timed out, and the retry resends
                // firc and every tap.
                MessageBox.Show("ERROR in sending fird command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Ends a packet with a carriage return, so each fird packet goes out as its own line.
        /// </summary>
        private static string EndFirdPacket(string firdCmd)
        {
            firdCmd += "\r";
            return firdCmd;
        }

        /// <summary>
        /// Appends one tap as a space plus its default ToString form, the same text FirdCommand
        /// counted against the budget.
        /// </summary>
        private static string AppendTap(IList<Signal_FilterTaps> Lines, string firdCmd, int line)
        {
            firdCmd = firdCmd + " " + Lines[line].Value.ToString();
            return firdCmd;
        }

        /// <summary>
        /// Sends the decimation value. InitiateFilterCommands sends it only for ch1, either
        /// Channel.Decimation parsed as an int or 0 when the output is raw data.
        /// </summary>
        public bool FirsCommand(SerialPort serialPort, Int32 DecimateValue)
        {
            string decimateString = $"firs d {DecimateValue.ToString()}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(decimateString);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending firs command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sets the route, input, channel and output-data fields of the data flow in one line.
        /// OutputData here is the same value InitiateFilterCommands checks for "rawd".
        /// </summary>
        public bool FPGAFlowCommand(SerialPort serialPort, String FPGARoute, String InputChannel, String ChannelID, String OutputData)
        {
            string command = $"flow r {FPGARoute} i {InputChannel} c {ChannelID} o {OutputData}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending flow command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Period-based impact setup using the p field. InitiateCommands uses the other overload,
        /// which sends delta and mute time instead of a period.
        /// </summary>
        public bool ImpactSetupCommand(SerialPort serialPort, String channelID, String iperiod, String threshold, String impacts, String rpm)
        {
            
            string command = $"imse c {channelID} p {iperiod} t {threshold} m {impacts} r {rpm}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting impact" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Delta and mute-time form of imse; InitiateCommands passes Channel.BlankTime as muteTime.
        /// Unlike most commands, this line has a space before the carriage return.
        /// </summary>
        public bool ImpactSetupCommand(SerialPort serialPort, string channelID, String delta, String muteTime,  String threshold, String impacts, String rpm)
        {
            string command = $"imse c {channelID} d {delta} u {muteTime} t {threshold} m {impacts} r {rpm} \r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting impact" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Selects a channel's input source. InitiateCommands sends it after ousl, and in impact
        /// mode only after replacing the source with "sa62".
        /// </summary>
        public bool InslCommand(SerialPort serialPort, String channelID, String inputSource)
        {
            
            string command = $"insl c {channelID} i {inputSource}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending in-select" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Returns nothing, so a failed write only shows the message box. InitiateCommands sends it
        /// last with "p" and still returns true. The direction token is written without a field
        /// letter.
        /// </summary>
        public void InvCommand(SerialPort serialPort, String channelID, String directionSelection)
        {
            string command = $"inv c {channelID} {directionSelection}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting 4-20mA direction" + exception, "Error");
            }
        }

        /// <summary>
        /// Sets latching for one relay contact. The mode token follows the contact with no field
        /// letter, like inv's direction.
        /// </summary>
        public bool LtchCommand(SerialPort serialPort, string channelID, String relayID, String mode)
        {
            string command = $"ltch c {channelID} o {relayID} {mode}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting latching mode" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sets the out-of-bounds relay behaviour for one contact. Here the relay letter is the
        /// last field, after sensor, unlike cnr.
        /// </summary>
        public bool CrobCommand(SerialPort serialPort, String channel, String sensor, String relay)
        {
            string command = $"crob c {channel} s {sensor} r {relay}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;

            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting relay out of bounds" + exception, "Error");
            }

            return false;


        }

        /// <summary>
        /// Model setup for legacy firmware. Despite the method name it sends a conf line, and
        /// InitiateCommands passes the keyway count as pulses per revolution.
        /// </summary>
        public bool ModlCommand(SerialPort serialPort, String chInput, String firstHalf, String sensorIndriverOut, String pulsesPerRev)
        {
            
            string command = $"conf c {chInput} f {firstHalf} s {sensorIndriverOut} p {pulsesPerRev}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending model configuration" + exception, "Error");
            }

            return false;


        }

        /// <summary>
        /// Holds the reference that ChangeConfig.selectedInputsDictCH1 had when the static fields
        /// of Commands were initialized. Later edits to that same dictionary are seen here, but a
        /// dictionary newly assigned to the ChangeConfig field is not.
        /// </summary>
        public static Dictionary<string, string> selectedInputsDictCH1 = ChangeConfig.selectedInputsDictCH1;
        public static Dictionary<string, string> selectedInputsDictCH2 = ChangeConfig.selectedInputsDictCH2;

        /// <summary>
        /// Channel-1 model line with all seven fields a to g. The trailing comment shows the
        /// expected shape of each value.
        /// </summary>
        public bool ModlCommand(SerialPort serialPort, String channel, String chCnfg, String inType, String fsr, String bpHi, String bpLow, String snsIn, String puls) 
        {
            string command = $"modl x {channel} a {chCnfg} b {inType} c {fsr} d {bpHi} e {bpLow} f {snsIn} g {puls} \r";     // modl x ch1 a a b 01111 c 00001 d 100000 e 000000 f 1 g 1

            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending model configuration" + exception, "Error");
            }
            return false;
        }

        /// <summary>
        /// Channel-2 form of the model line. It is identical except that the a (channel
        /// configuration) field is left out.
        /// </summary>
        public bool ModlCommand(SerialPort serialPort, String channel, String inType, String fsr, String bpHi, String bpLow, String snsIn, String puls)
        {
            string command = $"modl x {channel} b {inType} c {fsr} d {bpHi} e {bpLow} f {snsIn} g {puls} \r";

            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending model configuration" + exception, "Error");
            }
            return false;
        }


        /// <summary>
        /// Selects a channel's output source. InitiateCommands passes Channel.InputSource here,
        /// before the impact override changes it.
        /// </summary>
        public bool OuslCommand(SerialPort serialPort, String channelID, String outputSource)
        {
            
            string command = $"ousl c {channelID} o {outputSource}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending out-select" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sets the processing ranges and calculation mode. It uses the longest pause, 300 ms on
        /// each side of the write.
        /// </summary>
        public bool ProcCommand(SerialPort serialPort, String streamFlow, String inputRange, String outputRange, String calculationMode)
        {
            string command = $"proc s {streamFlow} i {inputRange} o {outputRange} m {calculationMode}\r";
            try
            {
                Thread.Sleep(300);
                serialPort.Write(command);
                Thread.Sleep(300);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending proc command" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sends the rotation direction as an integer. It is not part of the Initiate sequences
        /// here.
        /// </summary>
        public bool RotaCommand(SerialPort serialPort, int directionValue)
        {
            string command = $"rota d {directionValue}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR configuring reverse rotation" + exception, "Error");
            }
            return false;
        }

        /// <summary>
        /// Sends rode with a mode. InitiateCommands always sends "d" with it before reconfiguring a
        /// channel, and InitiateRodDropCommands sends the caller's mode after crod.
        /// </summary>
        public bool RodDropEnableCommand(SerialPort serialPort, String channelID, String mode)
        {
            string command = $"rode c {channelID} s {mode}\r";

            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in disabling rod-drop" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sends the sensor mode integer as a single line, outside the Initiate sequences.
        /// </summary>
        public bool SmodCommand(SerialPort serialPort, Int32 sensorMode)
        {
            string command = $"smod s {sensorMode.ToString()}\r";
            try
            {
                Thread.Sleep(100);
                serialPort.Write(command);
                Thread.Sleep(100);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in sending sensor mode configuration" + exception, "Error");
            }
            return false;
        }

        /// <summary>
        /// Sets the sensor power mode. In InitiateCommands it is the last command whose result is
        /// checked.
        /// </summary>
        public bool SnpwCommand(SerialPort serialPort, String channelID, String powerMode)
        {
            
            string command = $"snpw c {channelID} p {powerMode}\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting sensor power" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Sets the start-up delay. The delay string is concatenated as given, so its units and
        /// format come from the caller.
        /// </summary>
        public bool StudCommand(SerialPort serialPort, String delayTime)
        {
            string command = "stud s " + delayTime + "\r";
            try
            {
                Thread.Sleep(200);
                serialPort.Write(command);
                Thread.Sleep(200);
                return true;

            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting startup delay" + exception, "Error");
            }

            return false;

        }

        /// <summary>
        /// Reads the channel id, RPM, keyways and hysteresis straight from the UnitConfig.
        /// InitiateCommands sends it only when the channel has a speed probe.
        /// </summary>
        public bool SpeedCommand(SerialPort serialPort, UnitConfig unit)
        {
            
            // Example: ch1, RPM 3600, 2 keyways and hysteresis 5 give "sped c ch1 r 3600 k 2 h 5".
            string command = $"sped c {unit.DeviceChannelID} r {unit.RPM} k {unit.Keyways} h {unit.Hysteresis}\r";
            try
            {
                Thread.Sleep(250);
                serialPort.Write(command);
                Thread.Sleep(250);
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("ERROR in setting speed" + exception, "Error");
            }

            return false;
        }

        /// <summary>
        /// Path of the current user's profile folder, resolved when each Commands instance is
        /// created.
        /// </summary>
        public string homepath = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// Configures one channel in a fixed order: model, rod-drop disable, channel id, flow,
        /// optional impact setup, processing, optional speed, output select, input select, sensor
        /// power and 4-20 mA direction. A disabled channel returns true without sending anything.
        /// The first command that returns false ends the sequence with false, and later commands
        /// are not sent. The result of the final inv is not checked.
        /// </summary>
        public bool InitiateCommands(SerialPort serialPort, UnitConfig Channel, bool impactModeSet)
        {
            if (Channel.IsEnabled())
            {
                bool modelUpdated = false;
                // The status text is updated only during normal, non-impact configuration, and
                // only for channels not flagged as impact channels.
                if (!MainWindow.RestoreFactoryMode && !MainWindow.ConfiguringImpact)
                {
                    if (!MainWindow.Get_IsImpact(Channel.DeviceChannelID))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ChangeConfig.currentCommandText.Text = "Setting Config Channel " + Channel.CustomChannelID;
                        });
                    }
                }

                // Legacy firmware takes the conf form of the model command. Newer firmware takes
                // the modl fields from dictionaries keyed by name.
                if (VersionManager.LegacyFirmware)
                {
                    modelUpdated = ModlCommand(serialPort, Channel.DeviceChannelID, Channel.ModelPartF, Channel.SensorInputDriverOutput, Channel.Keyways);
                }
                else if (!VersionManager.LegacyFirmware)
                {
                    // Only ch1 and ch2 have a case. Any other id leaves modelUpdated false, and
                    // the method returns false before sending anything else.
                    switch (Channel.DeviceChannelID)
                    {
                        case "ch1":
                            try
                            {
                                // The user's current selections are tried first. If any lookup
                                // throws, for example on a missing key, the values in
                                // MainWindow.ConfigDictCH1 are sent instead.
                                modelUpdated = ModlCommand(serialPort, Channel.DeviceChannelID, 
                                    selectedInputsDictCH1["chConfig"], selectedInputsDictCH1["inSignal"], selectedInputsDictCH1["fsRange"], selectedInputsDictCH1["bpHigh"], selectedInputsDictCH1["bpLow"], selectedInputsDictCH1["sensIn"], selectedInputsDictCH1["pulseRev"]);
                            }
                            catch (Exception)
                            {
                                modelUpdated = ModlCommand(serialPort, Channel.DeviceChannelID,
                                    MainWindow.ConfigDictCH1["chConfig"], MainWindow.ConfigDictCH1["inSignal"], MainWindow.ConfigDictCH1["fsRange"], MainWindow.ConfigDictCH1["bpHigh"], MainWindow.ConfigDictCH1["bpLow"], MainWindow.ConfigDictCH1["sensIn"], MainWindow.ConfigDictCH1["pulseRev"]);
                            }
                        break;
                        case "ch2":
                            try
                            {
                                // Channel 2 uses the seven-field overload, so no chConfig value is
                                // read.
                                modelUpdated = ModlCommand(serialPort, Channel.DeviceChannelID,
                                    selectedInputsDictCH2["inSignal"], selectedInputsDictCH2["fsRange"], selectedInputsDictCH2["bpHigh"], selectedInputsDictCH2["bpLow"], selectedInputsDictCH2["sensIn"], selectedInputsDictCH2["pulseRev"]);
                            }
                            catch (Exception)
                            {
                                modelUpdated = ModlCommand(serialPort, Channel.DeviceChannelID,
                                    MainWindow.ConfigDictCH2["inSignal"], MainWindow.ConfigDictCH2["fsRange"], MainWindow.ConfigDictCH2["bpHigh"], MainWindow.ConfigDictCH2["bpLow"], MainWindow.ConfigDictCH2["sensIn"], MainWindow.ConfigDictCH2["pulseRev"]);
                            }
                            break;
                    }
                }

                bool commandSuccessful;
                if (modelUpdated)
                {
                    // Rod-drop is disabled right after the model is set and before the rest of the
                    // channel settings.
                    commandSuccessful = RodDropEnableCommand(serialPort, Channel.DeviceChannelID, "d");
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    commandSuccessful = ChidCommand(serialPort, Channel.StreamFlow, Channel.CustomChannelID);
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    commandSuccessful = FPGAFlowCommand(serialPort, Channel.FPGARoute, Channel.InputChannel, Channel.DeviceChannelID, Channel.OutputData);
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    // Impact setup is sent only when impactModeSet is true. Otherwise the step
                    // counts as successful and the chain continues.
                    if (impactModeSet)
                    {
                        commandSuccessful = ImpactSetupCommand(serialPort, Channel.DeviceChannelID, Channel.Delta, Channel.BlankTime, Channel.ThresholdValue, Channel.MaxEvents, Channel.RPM);
                    }
                    else
                    {
                        commandSuccessful = true;
                    }
                    
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    commandSuccessful= ProcCommand(serialPort, Channel.StreamFlow, Channel.InputRange, Channel.OutputRange, Channel.CalculationMode);

                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    // Without a speed probe no sped line is sent and the step passes.
                    if (Channel.HasSpeedProbe())
                    {
                        commandSuccessful = SpeedCommand(serialPort, Channel);
                    }
                    else
                    {
                        commandSuccessful = true;
                    }

                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    commandSuccessful = OuslCommand(serialPort, Channel.DeviceChannelID, Channel.InputSource);
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    // In impact mode, InputSource is overwritten with "sa62" on the UnitConfig
                    // itself. The change outlasts this call, and the ousl sent above still
                    // received the earlier value.
                    if (impactModeSet)
                    {
                        Channel.InputSource = "sa62";
                    }
                    commandSuccessful = InslCommand(serialPort, Channel.DeviceChannelID, Channel.InputSource);
                }
                else
                {
                    return false;
                }

                if (commandSuccessful)
                {
                    commandSuccessful = SnpwCommand(serialPort, Channel.DeviceChannelID, Channel.PowerMode);
                }
                else
                {
                    return false;
                }

                if (!commandSuccessful)
                    return false;
                // Sent with "p" on every pass that gets this far; its outcome does not change the
                // returned true.
                InvCommand(serialPort, Channel.DeviceChannelID, "p");


            }

            return true;
        }

        /// <summary>
        /// Programs one channel's FIR filters, or puts them in raw-data form, and waits for the
        /// unit to acknowledge each step. When setFilters is false nothing is sent and the method
        /// returns true. Each step follows one pattern: set waitFlag, send, write a lone carriage
        /// return, start a 2-second timer, spin until the acknowledgement or the timeout, then stop
        /// the timer. A reported MCU reset waits for the ready flag and repeats the step without
        /// using a retry. A timeout without acknowledgement uses one of five retries, and the fifth
        /// such failure returns false.
        /// </summary>
        public bool InitiateFilterCommands(SerialPort serialPort, UnitConfig Channel, bool setFilters)
        {
            // Non-raw output: set decimation on ch1, then program or empty stage one and then
            // stage two.
            if (Channel.OutputData != "rawd" &
                setFilters)
            {
                // Decimation is sent only for ch1; the firs line carries no channel field.
                if (Channel.DeviceChannelID == "ch1")
                {
                    bool restartFilter;
                    // Five timed-out attempts are allowed. retries goes 5, 4, 3, 2, 1, and the
                    // failure that brings it to 0 ends the method.
                    int retries = 5;
                    do
                    {
                        waitFlag = true;
                        // int.Parse throws on a non-numeric Decimation, and this method does not
                        // catch it. A failed send clears waitFlag, so the wait below ends at once
                        // and the attempt is judged like a timeout.
                        if (!FirsCommand(serialPort, int.Parse(Channel.Decimation)))
                            waitFlag = false;

                        serialPort.Write("\r"); //dummy command to restart UART RX buffer

                        SetTimer(2000); // milisenconds

                        // Spins without sleeping, checking the acknowledgement status and
                        // waitFlag. It exits when the status turns true, or after about 2 seconds
                        // when the timer clears waitFlag.
                        while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                        {
                            // run loop until unit responds with appropriate memory storage acks
                        }
                        // Stopping and disposing here ends the timer when the acknowledgement came
                        // first, so it cannot clear waitFlag during a later attempt. OnTimedEvent
                        // also ignores ticks from any timer that is no longer aTimer.
                        aTimer.Stop();
                        aTimer.Dispose();
                        // An MCU reset takes precedence over the other outcomes. The step is
                        // repeated once the unit reports ready, and no retry is used.
                        if (MainWindow.Get_MCU_reset__Error())
                        {
                            restartFilter = true;
                            while (!MainWindow.Get_Conditioner_Ready_Flag())
                            {
                                //wait for unit to fully startup
                            }
                            // Called once the ready flag has been seen, before the step is resent.
                            MainWindow.Set_Conditioner_Ready_Flag();                            
                        }
                        else if (MainWindow.Get_FIR_Programmed_Status() == false && waitFlag == false)
                        {
                            // Reached only when the status is still false and the wait ended by
                            // timeout or failed send. An acknowledgement that arrives together
                            // with the timeout still counts as success and falls to the else
                            // branch.
                            restartFilter = true;
                            retries--;
                            if (retries == 0)
                            {
                                //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                "Error", MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                                // Records the failure through ChangeConfig after the user is told
                                // to power-cycle. The false return skips both FIR stages.
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            restartFilter = false;
                        }
                        // Called after every attempt, whatever its outcome, before the loop
                        // decides whether to repeat.
                        MainWindow.Set_FIR_Programmed_Status();
                    } while (restartFilter == true);
                }

                if (Channel.listFilterTapFIR1.Count !=
                    0) // if there is at least 1 tap to  filter, i.e. user sets something different than passthrough, 
                {
                    bool restartFilterFIRA = false;
                    int retries3 = 5;
                    // The status text follows the same conditions as in InitiateCommands.
                    if (!MainWindow.RestoreFactoryMode && !MainWindow.ConfiguringImpact && !MainWindow.Get_IsImpact(Channel.DeviceChannelID))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ChangeConfig.currentCommandText.Text = "Setting Filters Channel " + Channel.CustomChannelID;
                        });
                    }
                    do
                    {
                        waitFlag = true;
                        // If firc fails, fird is not sent. The attempt is retried and uses a
                        // retry, like a timed-out one; when the retries run out the stage fails.
                        if (!FircCommand(serialPort, Channel.FIR1NumTaps, Channel.FilterSelected1, Channel.QFactorFIR1,
                            Channel.FIR1CheckSum))
                        {
                            // In this path the timer is never started, so there is nothing to
                            // stop. The count is decremented before the test, so the fifth failed
                            // firc returns false without a message box.
                            waitFlag = false;
                            restartFilterFIRA = true;
                            if (--retries3 == 0)
                            {
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            // FIR1NumTaps is both the count sent in firc and the number of entries
                            // FirdCommand reads from the list.
                            if (!FirdCommand(serialPort, Channel.listFilterTapFIR1, Channel.FIR1NumTaps))
                                waitFlag = false;
                            serialPort.Write("\r"); //dummy command to restart UART RX buffer

                            SetTimer(2000); // milisenconds
                            // Stage one is acknowledged by a per-channel flag: TapsStoredFIRA1 on
                            // the ch1 object or TapsStoredFIRB1 on the ch2 object. It does not use
                            // the shared FIR status that decimation and empty stages use.
                            if (Channel.DeviceChannelID == "ch1")
                            {
                                while (MainWindow.GetSigCondCH1().Filter.TapsStoredFIRA1 != true && waitFlag == true)
                                {
                                    // run loop until unit responds with appropriate memory storage acks
                                }
                            }
                            else if (Channel.DeviceChannelID == "ch2")
                            {
                                while (MainWindow.GetSigCondCH2().Filter.TapsStoredFIRB1 != true && waitFlag == true)
                                {
                                    // run loop until unit responds with appropriate memory storage acks
                                }
                            }

                            aTimer.Stop();
                            aTimer.Dispose();

                            // As in the decimation step, a reset repeats firc and every tap
                            // without using a retry.
                            if (MainWindow.Get_MCU_reset__Error())
                            {
                                restartFilterFIRA = true;
                                while (!MainWindow.Get_Conditioner_Ready_Flag())
                                {
                                    //wait for unit to fully startup
                                }
                                MainWindow.Set_Conditioner_Ready_Flag();
                            }
                            else if((Channel.DeviceChannelID == "ch1" &&
                                      MainWindow.GetSigCondCH1().Filter.TapsStoredFIRA1 == false &&
                                      waitFlag == false) ||
                                         ((Channel.DeviceChannelID == "ch2" &&
                                           MainWindow.GetSigCondCH2().Filter.TapsStoredFIRB1 == false &&
                                           waitFlag == false))
                               )
                            {
                                // Counted only when this channel's flag is still false after a
                                // wait that ended by timeout or failed send.
                                restartFilterFIRA = true;
                                retries3--;
                                if (retries3 == 0)
                                {
                                    //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                    MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                    "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                    "Error", MessageBoxButton.OK,
                                                    MessageBoxImage.Hand);
                                    ChangeConfig.Set_Filters_Resend_Failed();
                                    return false;
                                }
                            }
                            else
                            {
                                restartFilterFIRA = false;
                            }
                        }
                    } while (restartFilterFIRA == true);
                    // A 100 ms pause after stage one succeeds, before the stage-two commands.
                    Thread.Sleep(100);
                }
                else // no values to program into filter
                {
                    // Empty stage one sends firc with 0 taps and "0" for checksum and Q, and no
                    // fird. Success is judged by the shared FIR status, as for decimation.
                    bool restartFilterDefaultFIRA;
                    int retries5 = 5;

                    do
                    {
                        waitFlag = true;
                        //compensates for a bug that makes the unit freeze and unresponsive when sending some 'firc' commands
                        if (!FircCommand(serialPort, 0, Channel.FilterSelected1, "0", "0"))
                            waitFlag = false;
                        

                        serialPort.Write("\r"); //dummy command to restart UART RX buffer

                        SetTimer(2000); // milisenconds

                        while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                        {
                            // run loop until unit responds with appropriate memory storage acks
                        }
                        aTimer.Stop();
                        aTimer.Dispose();
                        if (MainWindow.Get_MCU_reset__Error())
                        {
                            restartFilterDefaultFIRA = true;
                            while (!MainWindow.Get_Conditioner_Ready_Flag())
                            {
                                //wait for unit to fully startup
                            }
                            MainWindow.Set_Conditioner_Ready_Flag();
                        }
                        else if (MainWindow.Get_FIR_Programmed_Status() == false && waitFlag == false)
                        {
                            restartFilterDefaultFIRA = true;
                            retries5--;
                            if (retries5 == 0)
                            {
                                //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                "Error", MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            restartFilterDefaultFIRA = false;
                        }
                        MainWindow.Set_FIR_Programmed_Status();
                    } while (restartFilterDefaultFIRA == true);
                }

                // Second FIR stage, with the same logic as the first.
                if (Channel.listFilterTapFIR2.Count !=
                    0) // if there is at least 1 tap to  filter, i.e. user sets something different than passthrough, 
                {
                    // Stage two repeats the stage-one logic with the FIR2 values, FilterSelected2
                    // and its own retry count.
                    bool restartFilterFIRB;
                    int retries1 = 5;
                    do
                    {
                        waitFlag = true;
                        if (!FircCommand(serialPort, Channel.FIR2NumTaps, Channel.FilterSelected2, Channel.QFactorFIR2,
                            Channel.FIR2CheckSum))
                        {
                            waitFlag = false;
                            restartFilterFIRB = true;
                            if (--retries1 == 0)
                            {
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            if (!FirdCommand(serialPort, Channel.listFilterTapFIR2, Channel.FIR2NumTaps))
                                waitFlag = false;
                            serialPort.Write("\r"); //dummy command to restart UART RX buffer

                            SetTimer(2000); // milisenconds

                            if (Channel.DeviceChannelID == "ch1")
                            {
                                // Stage two waits on TapsStoredFIRA2 for ch1 or on TapsStoredFIRB2
                                // for ch2.
                                while (MainWindow.GetSigCondCH1().Filter.TapsStoredFIRA2 != true && waitFlag == true)
                                {
                                    // run loop until unit responds with appropriate memory storage acks
                                }
                            }
                            else if (Channel.DeviceChannelID == "ch2")
                            {
                                while (MainWindow.GetSigCondCH2().Filter.TapsStoredFIRB2 != true && waitFlag == true)
                                {
                                    // run loop until unit responds with appropriate memory storage acks
                                }
                            }

                            aTimer.Stop();
                            aTimer.Dispose();
                            if (MainWindow.Get_MCU_reset__Error())
                            {
                                restartFilterFIRB = true;
                                while (!MainWindow.Get_Conditioner_Ready_Flag())
                                {
                                    //wait for unit to fully startup
                                }
                                MainWindow.Set_Conditioner_Ready_Flag();
                            }
                            else if((Channel.DeviceChannelID == "ch1" &&
                                      MainWindow.GetSigCondCH1().Filter.TapsStoredFIRA2 == false &&
                                      waitFlag == false) ||
                                         (Channel.DeviceChannelID == "ch2" &&
                                          MainWindow.GetSigCondCH2().Filter.TapsStoredFIRB2 == false &&
                                          waitFlag == false)
                               )
                            {
                                restartFilterFIRB = true;
                                retries1--;
                                if (retries1 == 0)
                                {
                                    //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                    MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                    "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                    "Error", MessageBoxButton.OK,
                                                    MessageBoxImage.Hand);
                                    ChangeConfig.Set_Filters_Resend_Failed();
                                    return false;
                                }
                            }
                            else
                            {
                                restartFilterFIRB = false;
                            }
                        }
                    } while (restartFilterFIRB == true);
                    // The same 100 ms pause follows a successful stage two.
                    Thread.Sleep(100);
                }
                else // no values to program into filter
                {
                    // Empty stage two uses the zero-tap firc with FilterSelected2 and waits on the
                    // shared status flag.
                    bool restartFilterDefaultFIRB;
                    int retries6 = 5;

                    do
                    {
                        waitFlag = true;
                        //compensates for a bug that makes the unit freeze and unresponsive when sending some 'firc' commands
                        if (!FircCommand(serialPort, 0, Channel.FilterSelected2, "0", "0"))
                            waitFlag = false;

                        serialPort.Write("\r"); //dummy command to restart UART RX buffer

                        SetTimer(2000); // milisenconds

                        while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                        {
                            // run loop until unit responds with appropriate memory storage acks
                        }
                        aTimer.Stop();
                        aTimer.Dispose();
                        if (MainWindow.Get_MCU_reset__Error())
                        {
                            restartFilterDefaultFIRB = true;
                            while (!MainWindow.Get_Conditioner_Ready_Flag())
                            {
                                //wait for unit to fully startup
                            }
                            MainWindow.Set_Conditioner_Ready_Flag();
                        }
                        else if (MainWindow.Get_FIR_Programmed_Status() == false && waitFlag == false)
                        {
                            restartFilterDefaultFIRB = true;
                            retries6--;
                            if (retries6 == 0)
                            {
                                //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                "Error", MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            restartFilterDefaultFIRB = false;
                        }
                        MainWindow.Set_FIR_Programmed_Status();
                    } while (restartFilterDefaultFIRB == true);
                }
            }
            else if (Channel.OutputData == "rawd" &
                     setFilters) //FIR module is going to change, not parameters inside of it (program raw data)
            {
                // Raw-data output: decimation is set to 0 on ch1, then both stages are emptied
                // within a single attempt.
                bool restartFilterFirs;
                int retries2 = 5;
                if (Channel.DeviceChannelID == "ch1")
                {
                    do
                    {
                        waitFlag = true;
                        // Decimation 0 is sent whatever Channel.Decimation holds.
                        if (!FirsCommand(serialPort, 0))
                            waitFlag = false;
                        
                        serialPort.Write("\r"); //dummy command to restart UART RX buffer

                        SetTimer(2000); // milisenconds

                        while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                        {
                            // run loop until unit responds with appropriate memory storage acks
                        }
                        aTimer.Stop();
                        aTimer.Dispose();
                        if (MainWindow.Get_MCU_reset__Error())
                        {
                            restartFilterFirs = true;
                            while (!MainWindow.Get_Conditioner_Ready_Flag())
                            {
                                //wait for unit to fully startup
                            }
                            MainWindow.Set_Conditioner_Ready_Flag();
                        }
                        else if (MainWindow.Get_FIR_Programmed_Status() == false &
                                 waitFlag == false)
                        {
                            restartFilterFirs = true;
                            retries2--;
                            if (retries2 == 0)
                            {
                                //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                                MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                                "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                                "Error", MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                                ChangeConfig.Set_Filters_Resend_Failed();
                                return false;
                            }
                        }
                        else
                        {
                            restartFilterFirs = false;
                        }
                        MainWindow.Set_FIR_Programmed_Status();
                    } while (restartFilterFirs == true);
                }


                // One attempt covers both stages, so a timeout on either one repeats stage A as
                // well. Both stages share one count of five.
                bool restartFilterBoth;
                int retries4 = 5;
                do
                {
                    waitFlag = true;
                    // FIR A
                    if (!FircCommand(serialPort, 0, Channel.FilterSelected1, "0", "0"))
                        waitFlag = false;
                    serialPort.Write("\r"); //dummy command to restart UART RX buffer

                    SetTimer(2000); // milisenconds

                    // This wait sleeps 30 ms per check, so it may see the acknowledgement up to
                    // about 30 ms late. The other waits spin.
                    while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                    {
                        // run loop until unit responds with appropriate memory storage acks
                        Thread.Sleep(30);
                    }
                    aTimer.Stop();
                    aTimer.Dispose();

                    // Stage B is sent only when stage A was acknowledged before the timeout.
                    // Otherwise control goes straight to the outcome checks with waitFlag false.
                    if (waitFlag)
                    {
                        // Called between the two stages, before stage B's wait reads the same
                        // status.
                        MainWindow.Set_FIR_Programmed_Status();

                        // FIR B
                        if (!FircCommand(serialPort, 0, Channel.FilterSelected2, "0", "0"))
                            waitFlag = false;

                        serialPort.Write("\r"); //dummy command to restart UART RX buffer

                        SetTimer(2000); // milisenconds

                        while (MainWindow.Get_FIR_Programmed_Status() != true && waitFlag == true)
                        {
                            // run loop until unit responds with appropriate memory storage acks
                        }
                        aTimer.Stop();
                        aTimer.Dispose();
                    }
                    
                    if (MainWindow.Get_MCU_reset__Error())
                    {
                        restartFilterBoth = true;
                        while (!MainWindow.Get_Conditioner_Ready_Flag())
                        {
                            //wait for unit to fully startup
                        }
                        MainWindow.Set_Conditioner_Ready_Flag();
                    }
                    else if (MainWindow.Get_FIR_Programmed_Status() == false &&
                             waitFlag == false)
                    {
                        // A failure with the status still false uses one of the shared retries. If
                        // stage A timed out, stage B was never sent in that attempt.
                        restartFilterBoth = true;
                        retries4--;
                        if (retries4 == 0)
                        {
                            //there is a bug that keeps the unit frozen and unresponsive sometimes when changing FIR, not power-cycling from this point might cause the signal(s) readings to freeze in UI
                            MessageBox.Show("ERROR unresponsive unit.\r\r" +
                                            "\rPOWER CYCLE the device, then 'Connect'.\r\r",
                                            "Error", MessageBoxButton.OK,
                                            MessageBoxImage.Hand);
                            ChangeConfig.Set_Filters_Resend_Failed();
                            return false;
                        }
                    }
                    else
                    {
                        restartFilterBoth = false;
                    }
                    MainWindow.Set_FIR_Programmed_Status();
                } while (restartFilterBoth == true);
            }

            // Reached after every successful path, including setFilters false, where nothing was
            // sent.
            return true;
        }

        /// <summary>
        /// Configures the alert and danger contacts of one channel's relays: cath then ltch for
        /// alert, then the same for danger, stopping with false at the first failure. When
        /// NotOkAlarmCompatible is true it also sends cnr for alert and then danger, and on
        /// non-legacy firmware crob for both contacts, whose results are ignored. NormallyOC is
        /// passed unchanged to both cath lines.
        /// </summary>
        public bool InitiateRelayCommands(SerialPort serialPort, Relays Relay, string NormallyOC, bool NotOkAlarmCompatible)
        {
            
            bool commandSuccessful;
            if (CathCommand(serialPort, Relay.Channel, Relay.AlertContact, Relay.AlertThresholdLevel, Relay.AlertUnderThresholdLevel, NormallyOC, Relay.AlertDelayTime))
            {
                commandSuccessful = LtchCommand(serialPort, Relay.Channel, Relay.AlertContact, Relay.AlertLatch);
            }
            else
            {
                return false;
            }

            if (commandSuccessful)
            {
                commandSuccessful = CathCommand(serialPort, Relay.Channel, Relay.DangerContact, Relay.DangerThresholdLevel, Relay.DangerUnderThresholdLevel, NormallyOC, Relay.DangerDelayTime);
            }
            else
            {
                return false;
            }

            if (commandSuccessful)
            {
                commandSuccessful = LtchCommand(serialPort, Relay.Channel, Relay.DangerContact, Relay.DangerLatch);
            }
            else
            {
                return false;
            }

            if (!commandSuccessful)
                return false;

            if (NotOkAlarmCompatible)
            {
                // The relay letter is fixed: "a" goes with the alert not-OK setting and "d" with
                // the danger one.
                if (CnrCommand(serialPort, Relay.Channel, "a", Relay.AlertSensorNotOk))
                {
                    if (!CnrCommand(serialPort, Relay.Channel, "d", Relay.DangerSensorNotOk))
                        return false;
                }
                else
                {
                    return false;
                }

                if (!VersionManager.LegacyFirmware)
                {
                    CrobCommand(serialPort, Relay.Channel, Relay.AlertFSRNotOk, "a"); // default for alert is ok and FSR NOK triggers alarm
                    CrobCommand(serialPort, Relay.Channel, Relay.DangerFSRNotOk, "d");
                }
            }

            return true;
        }

        /// <summary>
        /// Sets up rod-drop for a channel: crod with the derived delta, then rode with the given
        /// mode, then optional relay thresholds. Any false result ends it with false.
        /// </summary>
        public bool InitiateRodDropCommands(SerialPort serialPort, NormevexUnit sigCond, string L1Input, string L2Input, string RPInput, string mode, bool SetRelays)
        {
            // Delta is |RP| × 6.25 − 6.25, rounded to two decimals. RP "3" gives 18.75 − 6.25 =
            // 12.5, and RP "1" or "-1" gives 0. double.Parse and the interpolation both follow the
            // current culture, and a non-numeric RPInput throws here before anything is sent.
            var delta = $"{Math.Round(Math.Abs(double.Parse(RPInput)) * 6.25 - 6.25, 2)}";
            bool commandSuccessful;
            
            if (CrodCommand(serialPort, sigCond.Channel, delta, L1Input, L2Input))
            {
                commandSuccessful = RodDropEnableCommand(serialPort, sigCond.Channel, mode);
            }
            else
            {
                return false;
            }

            if (commandSuccessful)
            {
                if (SetRelays)
                {
                    // The relay set is built with fixed thresholds: danger 75, alert 60, and
                    // under-threshold levels 40 and 25. Its remaining properties are left as the
                    // constructor sets them.
                    var relay = new Relays(sigCond.Channel, sigCond)
                    {
                        DangerThresholdLevel = "75",
                        AlertThresholdLevel = "60",
                        AlertUnderThresholdLevel = "40",
                        DangerUnderThresholdLevel = "25"
                    };
                    // NotOkAlarmCompatible is false here, so only cath and ltch lines are sent for
                    // the two contacts.
                    if (!InitiateRelayCommands(serialPort, relay, "0" /*NO*/, false))
                        return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
