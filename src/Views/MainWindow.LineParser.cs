/*
 * Turns chunks of text received from the unit's serial port into complete lines and updates the
 * window's shared static state from each one. RaiseAppSerialDataEvent decodes a chunk, throws an
 * IOException on one exact reply, and passes everything else to InterpretLines. InterpretLines
 * keeps partial text in the static completeLine until a newline arrives. Each complete line is
 * then tested against every known label in turn, so one line can fill several fields; many values
 * are cut out between one label and the next label on the same line. After a line is handled,
 * completeLine is cleared and the text after its newline is parsed by a recursive call.
 */
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Unit;
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.ComponentModel;
using System.Threading;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region AppSerial

        /// <summary>
        /// Interpret relevant EVENT strings from 5580/SW5580
        /// </summary>
        /// <param name="Data"></param>
        private static void RaiseAppSerialDataEvent(byte[] Data)
        {
            // Decodes the whole chunk with the platform's default encoding. A chunk can hold part
            // of a line, exactly one line or several lines, so nothing here assumes line
            // boundaries.
            String lineBuffer = System.Text.Encoding.Default.GetString(Data);

            // Only a chunk equal to this exact text, leading and trailing CR LF included, raises
            // the error. The same text split across chunks or mixed with other output goes to the
            // parser like any other line. The exception leaves this method before anything is
            // parsed, so completeLine is untouched.
            if (lineBuffer == "\r\nfact\r\n")
            {
                throw new IOException("ERROR unresponsive unit.\r\r\r" +
                    "POWER CYCLE the device, then 'Connect'.\r\r");
            }

            // Parsing state lives in static members shared across calls, so the chunk is joined to
            // whatever partial line earlier chunks left behind.
            InterpretLines(lineBuffer);
        }

        /// <summary>
        /// Parses each line the text completes; the text after the last newline is kept as the
        /// start of the next line.
        /// </summary>
        private static void InterpretLines(String lineBuffer)
        {
            // A chunk with no newline is only buffered. The recursion at the end of this method
            // also stops here: when a chunk ends exactly on a newline, the remainder is empty, and
            // appending it leaves completeLine empty.
            if (!lineBuffer.Contains("\n"))
            {
                completeLine += lineBuffer;
                return;
            }

            // The line ends at the first newline. The text after it is parsed at the end of this
            // method in the same way.
            int index = lineBuffer.IndexOf("\n");


            // The unit ends its lines with "\r\n". The carriage return, which may have come in the
            // previous chunk, is dropped, so values read to the end of the line end with the value.
            completeLine = (completeLine + lineBuffer.Substring(0, index)).TrimEnd('\r');

            // Each assembled line is echoed to the console before any label is matched.
            Console.WriteLine(completeLine);

            // Matching is case-sensitive, so "Unlocked" does not also count as "Locked". A
            // "Channel 2 Unlocked" line matches here as well as in the channel 2 check further
            // down. Lines with none of these texts leave Unlocked as it was.
            if (completeLine.Contains("Unlocked"))
            {
                Unlocked = true;
            }
            else if (completeLine.Contains("Locked") || completeLine.Contains("Wrong value for parameter"))
            {
                Unlocked = false;
            }


            // Raised here and cleared only when a "Conditioner ready" line is handled below.
            if (completeLine.Contains("ERROR - MCU RESET WHILE CONFIGURING"))
            {
                MCU_Reset_Error = true;
            }

            // Enabled and disabled are separate tests, so a line with neither text leaves
            // FW_Configuration_Mode unchanged.
            if (completeLine.Contains("Configuration mode enabled"))
            {
                FW_Configuration_Mode = true;
            }

            if (completeLine.Contains("Configuration mode disabled"))
            {
                FW_Configuration_Mode = false;
            }

            if (completeLine.Contains("Configuration status: "))
            {
                // 22 is the length of "Configuration status: ", so the status is everything after
                // the label to the end of the line. For example, "...Configuration status: Bad"
                // gives "Bad".
                int start = completeLine.IndexOf("Configuration status: ", 0);
                start = start + 22;
                ConfigurationStatus = completeLine.Substring(start);

                // The error dialog is skipped while RestoreFactoryMode is set. MessageBox.Show
                // blocks until the user closes it, so the rest of this line and any later lines in
                // the same chunk wait for that.
                if (!RestoreFactoryMode && ConfigurationStatus.Contains("Bad"))
                {
                    if (MessageBox.Show("ERROR: Device configuration error.\r\r" +
                    "Please Restore to Factory, then Change Configuration as needed.",
                   "5580/SW5580  Configuration Error", MessageBoxButton.OK, MessageBoxImage.Hand) == MessageBoxResult.OK)
                    {
                        portError = true;
                    }
                }
            }


            // Replies to the unit over the same port in three writes. First a bare carriage
            // return, then the unlk command with the password from Get_MCU_reset__PWRD, then
            // another carriage return. The first two writes are each followed by a 100 ms pause,
            // so the thread running this parser is held for at least 200 ms.
            if (completeLine.Contains("Conditioner ready"))
            {
                ConditionerReady = true;
                SerialPort.Write("\r");
                Thread.Sleep(100);
                SerialPort.Write("unlk " + Get_MCU_reset__PWRD() + "\r");
                Thread.Sleep(100);
                SerialPort.Write("\r");
                // The reset error flagged earlier is cleared once the unit reports ready.
                MCU_Reset_Error = false;
            }

            if (completeLine.Contains("Password reset to default"))
            {
                NormevexPassUnlocked = true;
            }

            // "Channel 2 Unlocked" wins over "Password invalid" if a line holds both. A "Password
            // invalid" line clears both Channel2Unlocked and NormevexPassUnlocked, and a line with
            // neither text changes neither.
            if (completeLine.Contains("Channel 2 Unlocked"))
            {
                Channel2Unlocked = true;
            }
            else if (completeLine.Contains("Password invalid"))
            {
                Channel2Unlocked = false;
                NormevexPassUnlocked = false;
            }


            if (completeLine.Contains("mV: "))
            {
                int start = completeLine.IndexOf("mV: ", 0);
                // Skips the four-character label and one more character before the number, so in
                // "mV: X250" the value read is 250 whatever X is. The rest of the line must be a
                // plain integer, or int.Parse throws and the exception leaves this method.
                start += "mV: ".Length + 1;

                PeakValue = int.Parse(completeLine.Substring(start));
            }

            // Each FIR bank has its own flag: CH1 owns banks A1 and A2, and CH2 owns B1 and B2.
            // This parser only sets these flags and never clears them.
            if (completeLine.Contains("stored for FIRA1"))
                SignalConditionerCH1.Filter.TapsStoredFIRA1 = true;

            if (completeLine.Contains("stored for FIRA2"))
                SignalConditionerCH1.Filter.TapsStoredFIRA2 = true;

            if (completeLine.Contains("stored for FIRB1"))
                SignalConditionerCH2.Filter.TapsStoredFIRB1 = true;

            if (completeLine.Contains("stored for FIRB2"))
                SignalConditionerCH2.Filter.TapsStoredFIRB2 = true;

            // Set only, never cleared, by this parser.
            if (completeLine.Contains("FIR programmed properly"))
                FIR_Programmed = true;

            // The FIA/FIB fields share one layout. A value runs from the end of its label to the
            // character just before the next label, and Trim drops padding. For "FIA1TAPS:
            // 64\tFIA1CKSM: ...", start points at "6" and end at the tab, so the value is "64". If
            // the following label is missing from the line, IndexOf gives -1, end becomes -2 and
            // Substring throws.
            if (completeLine.Contains("FIA1TAPS: "))
            {
                string label = "FIA1TAPS: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIA1CKSM: ") - 1;

                SignalConditionerCH1.Filter.FIA1Taps = completeLine.Substring(start, end - start).Trim();
            }

            // Channel 1's filter fields come in the order FIA1TAPS, FIA1CKSM, FIA2TAPS, FIA2CKSM
            // on one line, as each end search shows.
            if (completeLine.Contains("FIA1CKSM: "))
            {
                string label = "FIA1CKSM: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIA2TAPS: ") - 1;

                SignalConditionerCH1.Filter.FIA1CheckSum = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("FIA2TAPS: "))
            {
                string label = "FIA2TAPS: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIA2CKSM: ") - 1;

                SignalConditionerCH1.Filter.FIA2Taps = completeLine.Substring(start, end - start).Trim();
            }

            // FIA2CKSM is the last field in the chain, so its value is the rest of the line.
            if (completeLine.Contains("FIA2CKSM: "))
            {
                string label = "FIA2CKSM: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;

                SignalConditionerCH1.Filter.FIA2CheckSum = completeLine.Substring(start).Trim();
            }

            // Channel 2 repeats the channel 1 layout with FIB1TAPS, FIB1CKSM, FIB2TAPS and
            // FIB2CKSM on one line. FIB2CKSM runs to the end of the line.
            if (completeLine.Contains("FIB1TAPS: "))
            {
                string label = "FIB1TAPS: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIB1CKSM: ") - 1;

                SignalConditionerCH2.Filter.FIB1Taps = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("FIB1CKSM: "))
            {
                string label = "FIB1CKSM: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIB2TAPS: ") - 1;

                SignalConditionerCH2.Filter.FIB1CheckSum = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("FIB2TAPS: "))
            {
                string label = "FIB2TAPS: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("FIB2CKSM: ") - 1;

                SignalConditionerCH2.Filter.FIB2Taps = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("FIB2CKSM: "))
            {
                string label = "FIB2CKSM: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;

                SignalConditionerCH2.Filter.FIB2CheckSum = completeLine.Substring(start).Trim();
            }

            if (completeLine.Contains("Period1: "))
            {
                int start = completeLine.IndexOf("Period1: ", 0);
                // The value starts one character past the label and ends at the first tab anywhere
                // in the line, so Period1 must come before every tab on its line.
                start += "Period1: ".Length + 1;
                int end = completeLine.IndexOf("\t");

                SignalConditionerCH1.Impact.Period = completeLine.Substring(start, end - start);
                // The received number is parsed, divided by 10 and stored back as text, so "125"
                // becomes "12.5". Double.Parse and string.Format both follow the current culture,
                // so the decimal separator in the stored string does too.
                SignalConditionerCH1.Impact.Period = string.Format("{0}", (Double.Parse(SignalConditionerCH1.Impact.Period) / 10.0));
            }

            // Channel 1's impact fields form a chain on one line: BlankTime1, CycleTime1, Delta1,
            // MaxEvents1 and Threshold1, each ending one character before the next label. RPM1
            // comes last and runs to the end of the line, so Threshold1 ends where RPM1 begins.
            if (completeLine.Contains("Threshold1: "))
            {
                string label = "Threshold1: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("RPM1: ") - 1;

                SignalConditionerCH1.Impact.Threshold = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("RPM1: "))
            {
                int start = completeLine.IndexOf("RPM1: ", 0);
                // RPM1 skips one character after the label and takes the rest of the line without
                // trimming.
                start += "RPM1: ".Length + 1;
                SignalConditionerCH1.Impact.RPM = completeLine.Substring(start);
            }

            if (completeLine.Contains("CycleTime1: "))
            {
                string label = "CycleTime1: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("Delta1: ") - 1;

                SignalConditionerCH1.Impact.CycleTime = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("BlankTime1: "))
            {
                string label = "BlankTime1: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("CycleTime1: ") - 1;

                SignalConditionerCH1.Impact.BlankTime = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("Delta1: "))
            {
                string label = "Delta1: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("MaxEvents1: ") - 1;

                SignalConditionerCH1.Impact.Delta = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("MaxEvents1: "))
            {
                string label = "MaxEvents1: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("Threshold1: ") - 1;

                SignalConditionerCH1.Impact.MaxEvents = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("Period2: "))
            {
                int start = completeLine.IndexOf("Period2: ", 0);
                // Works the same as Period1: one character is skipped, the value ends at the
                // line's first tab, and it is divided by 10. Because end is the first tab in the
                // whole line, this reads correctly only where Period2 comes before every tab on
                // its line.
                start += "Period2: ".Length + 1;
                int end = completeLine.IndexOf("\t");

                SignalConditionerCH2.Impact.Period = completeLine.Substring(start, end - start);
                SignalConditionerCH2.Impact.Period = string.Format("{0}", (Double.Parse(SignalConditionerCH2.Impact.Period) / 10.0));
            }

            // Channel 2's impact chain mirrors channel 1: BlankTime2, CycleTime2, Delta2,
            // MaxEvents2 and Threshold2, then RPM2 to the end of the line.
            if (completeLine.Contains("Threshold2: "))
            {
                int start = completeLine.IndexOf("Threshold2: ", 0);
                start += "Threshold2: ".Length;
                int end = completeLine.IndexOf("RPM2: ") - 1;

                SignalConditionerCH2.Impact.Threshold = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("RPM2: "))
            {
                int start = completeLine.IndexOf("RPM2: ", 0);
                start += "RPM2: ".Length + 1;
                SignalConditionerCH2.Impact.RPM = completeLine.Substring(start);
            }

            if (completeLine.Contains("CycleTime2: "))
            {
                string label = "CycleTime2: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("Delta2: ") - 1;

                SignalConditionerCH2.Impact.CycleTime = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("BlankTime2: "))
            {
                string label = "BlankTime2: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("CycleTime2: ") - 1;

                SignalConditionerCH2.Impact.BlankTime = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("Delta2: "))
            {
                string label = "Delta2: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("MaxEvents2: ") - 1;

                SignalConditionerCH2.Impact.Delta = completeLine.Substring(start, end - start).Trim();
            }

            if (completeLine.Contains("MaxEvents2: "))
            {
                string label = "MaxEvents2: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("Threshold2: ") - 1;

                SignalConditionerCH2.Impact.MaxEvents = completeLine.Substring(start, end - start).Trim();
            }

            // The direction is read up to the character before "RotationPulseThreshold: " and
            // parsed as an integer. It is stored on both channels' RR settings, so this line gives
            // them the same value.
            if (completeLine.Contains("RotationDir: "))
            {
                string label = "RotationDir: ";
                int start = completeLine.IndexOf(label, 0);
                start += label.Length;
                int end = completeLine.IndexOf("RotationPulseThreshold: ") - 1;

                SignalConditionerCH1.RR.DirectionValue = SignalConditionerCH2.RR.DirectionValue = int.Parse(completeLine.Substring(start, end - start).Trim());

            }

            // Read only while FirmwareSet is false, and FirmwareSet is set below, so later
            // firmware lines are skipped. The value starts two characters after the label and runs
            // to the end of the line. Both channels get the same string, and a new VersionManager
            // is built from it. The LegacyFirmware and RelaysTwoDecimalPlaces checks further down
            // read VersionManager's static members.
            if (completeLine.Contains("Firmware version") && !FirmwareSet)
            {
                int start = completeLine.IndexOf("Firmware version", 0);
                start = start + "Firmware version".Length + 2;

                SignalConditionerCH1.UnitInfo.FirmwareVersion = completeLine.Substring(start);
                SignalConditionerCH2.UnitInfo.FirmwareVersion = SignalConditionerCH1.UnitInfo.FirmwareVersion;

                VM = new VersionManager(SignalConditionerCH1.UnitInfo.FirmwareVersion);

                FirmwareSet = true;
            }

            // Like the firmware version, the serial number is taken only while SerialNumberSet is
            // false. The value starts after the three characters that follow "Serial No".
            if (completeLine.Contains("Serial No") && !SerialNumberSet)
            {
                int start = completeLine.IndexOf("Serial No", 0);
                start += "Serial No".Length + 3;
                // A serial number of 0 is kept as the single character "0", with no padding. It
                // follows a single space, so it sits one place before the offset.
                if (completeLine.Contains("Serial No: 0"))
                {
                    SignalConditionerCH1.UnitInfo.SerialNo = completeLine.Substring(start - 1, 1);
                    SignalConditionerCH2.UnitInfo.SerialNo = SignalConditionerCH1.UnitInfo.SerialNo;
                }
                else
                {
                    int serialNoEnd = completeLine.IndexOf("\n");
                    if (serialNoEnd == -1)
                    {
                        SignalConditionerCH1.UnitInfo.SerialNo = completeLine.Substring(start);
                        SignalConditionerCH2.UnitInfo.SerialNo = SignalConditionerCH1.UnitInfo.SerialNo;
                    }
                    else
                    {
                        SignalConditionerCH1.UnitInfo.SerialNo = completeLine.Substring(start, serialNoEnd - start);
                        SignalConditionerCH2.UnitInfo.SerialNo = SignalConditionerCH1.UnitInfo.SerialNo;
                    }

                    // Only channel 1's copy is padded. Zeros are prepended until it is six
                    // characters long, so "1234" becomes "001234", while six or more characters
                    // are left as they are. Channel 2 keeps the copy it was given before padding.
                    int serialNoLength = SignalConditionerCH1.UnitInfo.SerialNo.Length;

                    if (serialNoLength < 6)
                    {
                        for (int i = 0; i < 6 - serialNoLength; i++)
                        {
                            SignalConditionerCH1.UnitInfo.SerialNo = "0" + SignalConditionerCH1.UnitInfo.SerialNo;
                        }
                    }
                }
                SerialNumberSet = true;
            }

            if (completeLine.Contains("SIL Approved: "))
            {
                int start = completeLine.IndexOf("SIL Approved: ", 0);
                start += "SIL Approved: ".Length;
                // This takes at most three characters, to the end of the line. "Yes" sets
                // SILDevice, and anything else, such as "No", clears it.
                SignalConditionerCH1.UnitSettings.SILApproved = completeLine.Substring(start, Math.Min(3, completeLine.Length - start));
                SignalConditionerCH1.UnitSettings.SILDevice = SignalConditionerCH1.UnitSettings.SILApproved == "Yes";
            }

            // Model lines are ignored while InfoInProgress is set. Which label format is matched
            // depends on VersionManager.LegacyFirmware.
            if (!InfoInProgress)
            {
                if (VersionManager.LegacyFirmware)
                {
                    // In the legacy format the label has three spaces between "Model" and "No.".
                    // The value starts two characters after the label and runs to the end of the
                    // line.
                    if (completeLine.Contains("Model   No. Ch1:"))
                    {
                        int start = completeLine.IndexOf("Model   No. Ch1:", 0);
                        start = start + "Model   No. Ch1:".Length + 2;

                        ModelNoCH1 = completeLine.Substring(start);
                        SignalConditionerCH1.Model = ModelNoCH1;
                    }

                    // "No. Ch2: " does not occur in the channel 1 label, so the two tests cannot
                    // match the same line.
                    if (completeLine.Contains("No. Ch2: "))
                    {
                        int start = completeLine.IndexOf("No. Ch2: ", 0);
                        start = start + "No. Ch2: ".Length + 1;

                        ModelNoCH2 = completeLine.Substring(start);
                        // A channel 2 model that starts with "0" is cut to its first ten
                        // characters. Substring throws if it is shorter than that.
                        if (ModelNoCH2.Substring(0, 1) == "0")
                        {
                            ModelNoCH2 = ModelNoCH2.Substring(0, 10);
                        }

                        SignalConditionerCH2.Model = ModelNoCH2;

                        // The relay ID is the last character of channel 2's model and is shared by
                        // both channels. "0" gives device type "5580" and anything else "SW5580",
                        // so a model ending in "2" makes both channels "SW5580" with RelayID "2".
                        SignalConditionerCH1.RelayID = SignalConditionerCH2.RelayID =
                            SignalConditionerCH2.Model.Substring((SignalConditionerCH2.Model.Length - 1), 1);

                        SignalConditionerCH1.DeviceType = SignalConditionerCH2.DeviceType = SignalConditionerCH1.RelayID == "0" ? "5580" : "SW5580";
                    }
                }
                else if (!VersionManager.LegacyFirmware)
                {
                    // In the current format the model code is expanded by ConfigUtils.ConfigDict,
                    // and its "relayOut" entry sets the device type for both channels. "0" gives
                    // "5580", "1" or "2" give "SW5580", and any other value leaves DeviceType as
                    // it was. RelayID takes the relayOut text unchanged for both channels.
                    if (completeLine.Contains("User model CH1:"))
                    {
                        int start = completeLine.IndexOf("User model CH1:", 0);
                        start = start + "User model CH1:".Length + 1;

                        ModelNoCH1 = completeLine.Substring(start);
                        ConfigDictCH1 = ConfigUtils.ConfigDict(ModelNoCH1);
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
                        SignalConditionerCH1.Model = ModelNoCH1;
                        SignalConditionerCH1.RelayID = SignalConditionerCH2.RelayID = ConfigDictCH1["relayOut"];
                    }

                    // Channel 2's model is expanded into ConfigDictCH2 but changes neither device
                    // type nor relay ID.
                    if (completeLine.Contains("User model CH2:"))
                    {
                        int start = completeLine.IndexOf("User model CH2:", 0);
                        start = start + "User model CH2:".Length + 1;

                        ModelNoCH2 = completeLine.Substring(start);
                        ConfigDictCH2 = ConfigUtils.ConfigDict(ModelNoCH2);
                        SignalConditionerCH2.Model = ModelNoCH2;
                    }
                }
            }

            // Factory models are read once per flag, and the value starts three characters past
            // the label. These tests are case-sensitive, so the "Ch1" and "Ch2" labels here never
            // match the "CH1:" and "CH2:" labels handled further down.
            if (completeLine.Contains("Factory model Ch1") && !modelCh1FactorySet)
            {
                int start = completeLine.IndexOf("Factory model Ch1", 0);
                start = start + "Factory model Ch1".Length + 3;

                SignalConditionerCH1.FactoryModel = completeLine.Substring(start);
                modelCh1FactorySet = true;
            }

            // On legacy firmware the shorter "model Ch2" also matches "Factory model Ch2" lines.
            // Both labels end at the same position, so the offset gives the same value. Setting
            // modelCh2FactorySet here makes the next block skip that line.
            if (VersionManager.LegacyFirmware && completeLine.Contains("model Ch2") && !modelCh2FactorySet)
            {
                int start = completeLine.IndexOf("model Ch2", 0);
                start = start + "model Ch2".Length + 3;

                SignalConditionerCH2.FactoryModel = completeLine.Substring(start);
                modelCh2FactorySet = true;
            }

            if (completeLine.Contains("Factory model Ch2") && !modelCh2FactorySet)
            {
                int start = completeLine.IndexOf("Factory model Ch2", 0);
                start = start + "Factory model Ch2".Length + 3;

                SignalConditionerCH2.FactoryModel = completeLine.Substring(start);
                modelCh2FactorySet = true;
            }

            if (!VersionManager.LegacyFirmware)
            {
                // Current-format factory labels end in a colon, and the value starts one character
                // after it. The model is also expanded by ConfigUtils.ConfigDict into FactDictCH1,
                // and the CH2 block below fills FactDictCH2 the same way.
                if (completeLine.Contains("Factory model CH1:") && !modelCh1FactorySet)
                {
                    int start = completeLine.IndexOf("Factory model CH1:", 0);
                    start = start + "Factory model CH1:".Length + 1;

                    SignalConditionerCH1.FactoryModel = completeLine.Substring(start);
                    FactDictCH1 = ConfigUtils.ConfigDict(SignalConditionerCH1.FactoryModel);

                    modelCh1FactorySet = true;
                }

                if (completeLine.Contains("Factory model CH2:") && !modelCh2FactorySet)
                {
                    int start = completeLine.IndexOf("Factory model CH2:", 0);
                    start = start + "Factory model CH2:".Length + 1;

                    SignalConditionerCH2.FactoryModel = completeLine.Substring(start);
                    FactDictCH2 = ConfigUtils.ConfigDict(SignalConditionerCH2.FactoryModel);

                    modelCh2FactorySet = true;
                }
            }

            // Mode1 runs up to the tab before "Mode2:", so both modes must be on the same line.
            // Impact.Enabled and Impact.Checked are true only when the mode text is exactly
            // "IMPACT".
            if (completeLine.Contains("Mode1: "))
            {
                int start = completeLine.IndexOf("Mode1: ", 0);
                start = start + "Mode1: ".Length;
                int end = completeLine.IndexOf("\tMode2:");
                SignalConditionerCH1.Mode = completeLine.Substring(start, end - start);
                SignalConditionerCH1.Impact.Enabled = SignalConditionerCH1.Mode == "IMPACT";
                SignalConditionerCH1.Impact.Checked = SignalConditionerCH1.Impact.Enabled;
            }

            if (completeLine.Contains("Mode2: "))
            {
                int start = completeLine.IndexOf("Mode2: ", 0);
                start = start + "Mode2: ".Length;
                SignalConditionerCH2.Mode = completeLine.Substring(start);
                SignalConditionerCH2.Impact.Enabled = SignalConditionerCH2.Mode == "IMPACT";
                SignalConditionerCH2.Impact.Checked = SignalConditionerCH2.Impact.Enabled;

                // Rotation direction is enabled on both channels only when channel 2's mode is
                // exactly "RotDir". Any other Mode2 line disables it on both.
                SignalConditionerCH2.RR.Enabled = SignalConditionerCH1.RR.Enabled = SignalConditionerCH2.Mode == "RotDir";
            }

            // Range1 ends at the line's first tab and Range2 runs to the end of the line, so both
            // are expected on one line with Range1 first.
            if (completeLine.Contains("Range1: "))
            {
                int start = completeLine.IndexOf("Range1: ", 0);
                start = start + "Range1: ".Length;
                int end = completeLine.IndexOf("\t");
                SignalConditionerCH1.Impact.Range = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Range2: "))
            {
                int start = completeLine.IndexOf("Range2: ", 0);
                start = start + "Range2: ".Length;
                SignalConditionerCH2.Impact.Range = completeLine.Substring(start);
            }


            if (completeLine.Contains("Relay2O1: "))
            {
                int start = completeLine.IndexOf("Relay2O1: ", 0);
                // "Relay2O1: " is ten characters long. With RelaysTwoDecimalPlaces set, the value
                // starts right after the label; otherwise one more character is skipped. The value
                // ends at the line's first tab and is kept as untrimmed text.
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("\t");
                SignalConditionerCH1.Relay.AlertThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Relay2U1: "))
            {
                int start = completeLine.IndexOf("Relay2U1: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                // Ends one character before "ADelay1: ", so the under-threshold level and the
                // alert delay share a line.
                int end = completeLine.IndexOf("ADelay1: ") - 1;

                SignalConditionerCH1.Relay.AlertUnderThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("ADelay1: "))
            {
                int start = completeLine.IndexOf("ADelay1: ", 0);
                // The delay skips one character after its label and ends just before "ALatch1: ".
                start += "ADelay1: ".Length + 1;
                int end = completeLine.IndexOf("ALatch1: ") - 1;
                SignalConditionerCH1.Relay.AlertDelayTime = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("ALatch1: "))
            {
                int start = completeLine.IndexOf("ALatch1: ", 0);
                start += "ALatch1: ".Length + 1;
                // One character is read after the label plus one further skipped character. "0" is
                // stored as "d", and any other character as "e".
                SignalConditionerCH1.Relay.AlertLatch = completeLine.Substring(start, 1);
                SignalConditionerCH1.Relay.AlertLatch = SignalConditionerCH1.Relay.AlertLatch == "0" ? "d" : "e";
            }

            if (completeLine.Contains("ASnsNO1: "))
            {
                int start = completeLine.IndexOf("ASnsNO1: ", 0);
                // The not-OK flags read the character right after the label, without the latch's
                // extra skip, and map "0" to "d" and everything else to "e".
                start += "ASnsNO1: ".Length;
                SignalConditionerCH1.Relay.AlertSensorNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH1.Relay.AlertSensorNotOk = SignalConditionerCH1.Relay.AlertSensorNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("AFsrNO1: "))
            {
                int start = completeLine.IndexOf("AFsrNO1: ", 0);
                start += "AFsrNO1: ".Length;
                SignalConditionerCH1.Relay.AlertFSRNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH1.Relay.AlertFSRNotOk = SignalConditionerCH1.Relay.AlertFSRNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("DSnsNO1: "))
            {
                int start = completeLine.IndexOf("DSnsNO1: ", 0);
                start += "DSnsNO1: ".Length;
                SignalConditionerCH1.Relay.DangerSensorNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH1.Relay.DangerSensorNotOk = SignalConditionerCH1.Relay.DangerSensorNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("DFsrNO1: "))
            {
                int start = completeLine.IndexOf("DFsrNO1: ", 0);
                start += "DFsrNO1: ".Length;
                SignalConditionerCH1.Relay.DangerFSRNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH1.Relay.DangerFSRNotOk = SignalConditionerCH1.Relay.DangerFSRNotOk == "0" ? "d" : "e";
            }

            // Runs for every line, not only lines with a relay flag. On legacy firmware with a SIL
            // device, channel 1's sensor-not-OK flags are forced to "e", overriding a "0" just
            // parsed from this line. It must stay after the ASnsNO1 and DSnsNO1 parses for that
            // override to hold.
            if (VersionManager.LegacyFirmware && SignalConditionerCH1.UnitSettings.SILDevice)
            {
                SignalConditionerCH1.Relay.AlertSensorNotOk = "e";
                SignalConditionerCH1.Relay.DangerSensorNotOk = "e";
            }

            if (completeLine.Contains("Relay1O1: "))
            {
                int start = completeLine.IndexOf("Relay1O1: ", 0);
                // Danger thresholds use the same ten-or-eleven offset as the alert levels. The
                // over level ends at the line's first tab, and the under level ends just before
                // "DDelay1: ".
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("\t");
                SignalConditionerCH1.Relay.DangerThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Relay1U1: "))
            {
                int start = completeLine.IndexOf("Relay1U1: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("DDelay1: ") - 1;

                SignalConditionerCH1.Relay.DangerUnderThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("DDelay1: "))
            {
                int start = completeLine.IndexOf("DDelay1: ", 0);
                start += "DDelay1: ".Length + 1;
                int end = completeLine.IndexOf("DLatch1: ") - 1;

                SignalConditionerCH1.Relay.DangerDelayTime = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("DLatch1: "))
            {
                int start = completeLine.IndexOf("DLatch1: ", 0);
                start += "DLatch1: ".Length + 1;
                SignalConditionerCH1.Relay.DangerLatch = completeLine.Substring(start, 1);
                // Uses the same single-character mapping as the alert latch: "0" becomes "d",
                // anything else "e".
                SignalConditionerCH1.Relay.DangerLatch = SignalConditionerCH1.Relay.DangerLatch == "0" ? "d" : "e";
            }

            if (completeLine.Contains("Ch1NONC: "))
            {
                int start = completeLine.IndexOf("Ch1NONC: ", 0);
                start += "Ch1NONC: ".Length + 1;
                // Skips one character after the label and parses one digit; a non-digit makes
                // int.Parse throw.
                SignalConditionerCH1.FailSafe = int.Parse(completeLine.Substring(start, 1));
            }

            if (completeLine.Contains("Ch2NONC: "))
            {
                int start = completeLine.IndexOf("Ch2NONC: ", 0);
                start += "Ch2NONC: ".Length + 1;
                SignalConditionerCH2.FailSafe = int.Parse(completeLine.Substring(start, 1));
            }

            //// CHANNEL TWO
            if (completeLine.Contains("Relay2O2: "))
            {
                // Channel 2 relay fields use the channel 1 layouts and offsets with the 2-suffixed
                // labels.
                int start = completeLine.IndexOf("Relay2O2: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("\t");
                SignalConditionerCH2.Relay.AlertThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Relay2U2: "))
            {
                int start = completeLine.IndexOf("Relay2U2: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("ADelay2: ") - 1;

                SignalConditionerCH2.Relay.AlertUnderThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("ADelay2: "))
            {
                int start = completeLine.IndexOf("ADelay2: ", 0);
                start += "ADelay2: ".Length + 1;
                int end = completeLine.IndexOf("ALatch2: ") - 1;

                SignalConditionerCH2.Relay.AlertDelayTime = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("ALatch2: "))
            {
                int start = completeLine.IndexOf("ALatch2: ", 0);
                start += "ALatch2: ".Length + 1;
                SignalConditionerCH2.Relay.AlertLatch = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.AlertLatch = SignalConditionerCH2.Relay.AlertLatch == "0" ? "d" : "e";
            }

            if (completeLine.Contains("ASnsNO2: "))
            {
                int start = completeLine.IndexOf("ASnsNO2: ", 0);
                start += "ASnsNO2: ".Length;
                SignalConditionerCH2.Relay.AlertSensorNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.AlertSensorNotOk = SignalConditionerCH2.Relay.AlertSensorNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("AFsrNO2: "))
            {
                int start = completeLine.IndexOf("AFsrNO2: ", 0);
                start += "AFsrNO2: ".Length;
                SignalConditionerCH2.Relay.AlertFSRNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.AlertFSRNotOk = SignalConditionerCH2.Relay.AlertFSRNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("DSnsNO2: "))
            {
                int start = completeLine.IndexOf("DSnsNO2: ", 0);
                start += "DSnsNO2: ".Length;
                SignalConditionerCH2.Relay.DangerSensorNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.DangerSensorNotOk = SignalConditionerCH2.Relay.DangerSensorNotOk == "0" ? "d" : "e";
            }

            if (completeLine.Contains("DFsrNO2: "))
            {
                int start = completeLine.IndexOf("DFsrNO2: ", 0);
                start += "DFsrNO2: ".Length;
                SignalConditionerCH2.Relay.DangerFSRNotOk = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.DangerFSRNotOk = SignalConditionerCH2.Relay.DangerFSRNotOk == "0" ? "d" : "e";
            }

            // The SIL flag is read from channel 1's settings, the only place this parser sets it.
            // The same test therefore also forces channel 2's sensor-not-OK flags to "e".
            if (VersionManager.LegacyFirmware && SignalConditionerCH1.UnitSettings.SILDevice)
            {
                SignalConditionerCH2.Relay.AlertSensorNotOk = "e";
                SignalConditionerCH2.Relay.DangerSensorNotOk = "e";
            }

            if (completeLine.Contains("Relay1O2: "))
            {
                int start = completeLine.IndexOf("Relay1O2: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("\t");
                SignalConditionerCH2.Relay.DangerThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Relay1U2: "))
            {
                int start = completeLine.IndexOf("Relay1U2: ", 0);
                int decimalPlace = VersionManager.RelaysTwoDecimalPlaces ? 10 : 11;
                start += decimalPlace;
                int end = completeLine.IndexOf("DDelay2: ") - 1;

                SignalConditionerCH2.Relay.DangerUnderThresholdLevel = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("DDelay2: "))
            {
                int start = completeLine.IndexOf("DDelay2: ", 0);
                start += "DDelay2: ".Length + 1;
                int end = completeLine.IndexOf("DLatch2: ") - 1;

                SignalConditionerCH2.Relay.DangerDelayTime = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("DLatch2: "))
            {
                int start = completeLine.IndexOf("DLatch2: ", 0);
                start += "DLatch2: ".Length + 1;
                SignalConditionerCH2.Relay.DangerLatch = completeLine.Substring(start, 1);
                SignalConditionerCH2.Relay.DangerLatch = SignalConditionerCH2.Relay.DangerLatch == "0" ? "d" : "e";
            }

            if (completeLine.Contains("Startup Delay: "))
            {
                // Takes the text between the line's first and second colon, trimmed, so "Startup
                // Delay: 5" gives "5". A value that holds a colon is cut there. Only channel 1's
                // relay gets this value.
                SignalConditionerCH1.Relay.StartupTimeDelay = completeLine.Split(':')[1].Trim();
            }

            if (completeLine.Contains("Ch1 RodDrop: "))
            {
                // The label has ": " right after "RodDrop", so it does not match the "RodDrop
                // QMath" or "RodDropProbe" lines. Channel 1's value ends at the line's first tab,
                // and only the exact text "ON" enables rod drop.
                int start = completeLine.IndexOf("Ch1 RodDrop: ", 0);
                start += "Ch1 RodDrop: ".Length;
                int end = completeLine.IndexOf("\t");

                string serialRodDrop = completeLine.Substring(start, end - start);
                SignalConditionerCH1.RodDrop.Enabled = serialRodDrop == "ON";
            }

            if (completeLine.Contains("Ch2 RodDrop: "))
            {
                int start = completeLine.IndexOf("Ch2 RodDrop: ", 0);
                start += "Ch2 RodDrop: ".Length;

                string serialRodDrop = completeLine.Substring(start);
                // The CH2 value runs to the end of the line.
                SignalConditionerCH2.RodDrop.Enabled = serialRodDrop == "ON";
            }

            if (completeLine.Contains("Ch1 RodDrop QMath: "))
            {
                int start = completeLine.IndexOf("Ch1 RodDrop QMath: ", 0);
                // QMath skips one character after the label, runs to the end of the line, and is
                // shared by both channels.
                start += "Ch1 RodDrop QMath: ".Length + 1;

                SignalConditionerCH1.RodDrop.QMath = SignalConditionerCH2.RodDrop.QMath = completeLine.Substring(start);
            }

            if (completeLine.Contains("Ch1 RodDropProbe: "))
            {
                int start = completeLine.IndexOf("Ch1 RodDropProbe: ", 0);
                // Probe, Piston and Zero lines each carry channel 1's value up to the first tab
                // and channel 2's value to the end of the line. Both skip one character after
                // their labels.
                start += "Ch1 RodDropProbe: ".Length + 1;
                int end = completeLine.IndexOf("\t");

                SignalConditionerCH1.RodDrop.Probe = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Ch2 RodDropProbe: "))
            {
                int start = completeLine.IndexOf("Ch2 RodDropProbe: ", 0);
                start += "Ch2 RodDropProbe: ".Length + 1;

                SignalConditionerCH2.RodDrop.Probe = completeLine.Substring(start);
            }

            if (completeLine.Contains("Ch1 RodDropPiston: "))
            {
                int start = completeLine.IndexOf("Ch1 RodDropPiston: ", 0);
                start += "Ch1 RodDropPiston: ".Length + 1;
                int end = completeLine.IndexOf("\t");

                SignalConditionerCH1.RodDrop.Piston = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Ch2 RodDropPiston: "))
            {
                int start = completeLine.IndexOf("Ch2 RodDropPiston: ", 0);
                start += "Ch2 RodDropPiston: ".Length + 1;

                SignalConditionerCH2.RodDrop.Piston = completeLine.Substring(start);
            }

            if (completeLine.Contains("Ch1 RodDropZero: "))
            {
                int start = completeLine.IndexOf("Ch1 RodDropZero: ", 0);
                start += "Ch1 RodDropZero: ".Length + 1;
                int end = completeLine.IndexOf("\t");

                SignalConditionerCH1.RodDrop.Zero = completeLine.Substring(start, end - start);
            }

            if (completeLine.Contains("Ch2 RodDropZero: "))
            {
                int start = completeLine.IndexOf("Ch2 RodDropZero: ", 0);
                start += "Ch2 RodDropZero: ".Length + 1;

                SignalConditionerCH2.RodDrop.Zero = completeLine.Substring(start);
            }

            if (completeLine.Contains("Ch1 E/D: "))
            {
                int start = completeLine.IndexOf("Ch1 E/D: ", 0);
                start += "Ch1 E/D: ".Length + 1;
                // The enable state is one character after a one-character skip; "0" becomes "d",
                // anything else "e".
                SignalConditionerCH1.ChannelIsEnabled = completeLine.Substring(start, 1);
                SignalConditionerCH1.ChannelIsEnabled = SignalConditionerCH1.ChannelIsEnabled == "0" ? "d" : "e";
            }

            if (completeLine.Contains("Ch2 E/D: "))
            {
                int start = completeLine.IndexOf("Ch2 E/D: ", 0);
                start += "Ch2 E/D: ".Length + 1;
                SignalConditionerCH2.ChannelIsEnabled = completeLine.Substring(start, 1);
                SignalConditionerCH2.ChannelIsEnabled = SignalConditionerCH2.ChannelIsEnabled == "0" ? "d" : "e";
            }

            if (completeLine.Contains("Ch1 Inverted: "))
            {
                int start = completeLine.IndexOf("Ch1 Inverted: ", 0);
                start += "Ch1 Inverted: ".Length + 1;
                DirectionSelectedCH1 = completeLine.Substring(start, 1);
                // For the inverted flag, "0" is stored as "p" and any other character as "i".
                DirectionSelectedCH1 = DirectionSelectedCH1 == "0" ? "p" : "i";
            }

            if (completeLine.Contains("Ch2 Inverted: "))
            {
                int start = completeLine.IndexOf("Ch2 Inverted: ", 0);
                start += "Ch2 Inverted: ".Length + 1;
                DirectionSelectedCH2 = completeLine.Substring(start, 1);
                DirectionSelectedCH2 = DirectionSelectedCH2 == "0" ? "p" : "i";
            }

            if (completeLine.Contains("SensorMode: "))
            {
                int start = completeLine.IndexOf("SensorMode: ", 0);
                start += "SensorMode: ".Length + 1;
                // One digit after a one-character skip becomes DualSensorConfig; int.Parse throws
                // on a non-digit.
                DualSensorConfig = int.Parse(completeLine.Substring(start, 1));
            }

            if (completeLine.Contains("Ch1ID: "))
            {
                int start = completeLine.IndexOf("Ch1ID: ", 0);
                start += "Ch1ID: ".Length;
                // Reads exactly three characters right after the label, so "Ch1ID: 007" gives 7,
                // and the same number is copied to CustomChannelID. Fewer than three characters
                // left makes Substring throw.
                SignalConditionerCH1.DisplayedNumeral = int.Parse(completeLine.Substring(start, 3));
                SignalConditionerCH1.CustomChannelID = SignalConditionerCH1.DisplayedNumeral;
            }

            if (completeLine.Contains("Ch2ID: "))
            {
                int start = completeLine.IndexOf("Ch2ID: ", 0);
                start += "Ch2ID: ".Length;
                SignalConditionerCH2.DisplayedNumeral = int.Parse(completeLine.Substring(start, 3));
                SignalConditionerCH2.CustomChannelID = SignalConditionerCH2.DisplayedNumeral;

                // Set on channel 1 whenever a Ch2ID line is parsed, after channel 2's ID has been
                // stored.
                SignalConditionerCH1.AfterReadFlag = true;
            }

            // The text after the first newline starts a new line: any further lines it holds are
            // parsed now, and the rest waits for a later chunk's newline.
            completeLine = "";
            // Skips the newline itself. Each recursive call handles one more line, so a chunk with
            // n newlines makes n further calls and lines are parsed in the order they arrived.
            InterpretLines(lineBuffer.Substring(index + 1));
        }

        #endregion
    }
}
