/*
 * Holds one channel's configuration as plain string fields and turns user selections into the
 * short codes stored in them. The constructor sets the channel identity, data stream, input, power
 * mode and FPGA route, and builds the two filter selector names from the route.
 * ChannelConfiguration then takes the selected input type, full scale range, filter range and
 * sensor code, and stores three-character copies of the range and sensor codes. It fills
 * InputSource, OutputRange, CalculationMode, InputRange, PowerMode, RPM and OutputData from
 * per-input lookup tables, and the accelerometer table depends on a backwards-compatibility flag
 * read from MainWindow. The predicate methods read these fields afterwards, so the ones that parse
 * FullScaleRange need it assigned first, normally by ChannelConfiguration.
 */
namespace _5580_Signal_Conditioner.Unit
{
    #region

    using System;
    using System.Collections.Generic;
    using DB;
    using System.Windows;
    using Utils;
    using Views;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Collections;

    #endregion

    /// <summary>
    /// Class for the unit configuration options for all channels
    /// </summary>
    public class UnitConfig : BaseClass
    {
        /// <summary>
        /// As int fields these tap counts start at zero until a caller assigns them.
        /// </summary>
        public int FIR1NumTaps;
        public int FIR2NumTaps;
        #region

        #region Global Configuration properties
        /// <summary>
        /// Both identifiers start as empty strings rather than null, so string operations on them
        /// work before anything is assigned.
        /// </summary>
        public string ChannelID = "";
        public string CustomChannelID = "";
        /// <summary>
        /// Starts as "rawd". ChannelConfiguration rewrites it to "rawd" or "filt" only when
        /// backwards compatibility is off, so in backwards-compatible mode this default, or the
        /// value from an earlier call, stays in place.
        /// </summary>
        public string OutputData = "rawd";
        /// <summary>
        /// Filled only by the constructor from the FPGA route, e.g. route "2" gives "fi21" and
        /// "fi22".
        /// </summary>
        public string FilterSelected1;
        public string FilterSelected2;
        public string QFactorFIR1;
        public string QFactorFIR2;
        public string FIR1CheckSum;
        public string FIR2CheckSum;
        public string Decimation;


        #endregion

        #region Channel Configuration options
        /// <summary>
        /// FPGARoute, InputChannel, DeviceChannelID and StreamFlow are set once by the constructor,
        /// and ChannelConfiguration does not change them.
        /// </summary>
        public string FPGARoute;
        public string InputChannel;
        public string DeviceChannelID;
        public string StreamFlow;
        /// <summary>
        /// OutputRange and CalculationMode are always written together by each matched full-scale
        /// case. An unmatched code leaves both at their previous values, which can be null if no
        /// earlier call matched.
        /// </summary>
        public string OutputRange;
        public string CalculationMode;
        /// <summary>
        /// Set by the constructor. For the velocity input, ChannelConfiguration may replace it with
        /// "pwon" or "off", depending on the sensor code.
        /// </summary>
        public string PowerMode;
        public string Keyways;
        /// <summary>
        /// Holds "1", "2" or "3" for velocity, accelerometer or proximity input, as the three input
        /// predicates compare it.
        /// </summary>
        public string InputSignalType;
        /// <summary>
        /// Holds only the first three characters of the selected code, e.g. "050P" is stored as
        /// "050". HasPositionProbe and HasSpeedProbe parse this shortened form as an integer.
        /// </summary>
        public string FullScaleRange;
        /// <summary>
        /// Also cut to three characters. The sensor lookup in ChannelConfiguration matches the full
        /// selection string, not this copy.
        /// </summary>
        public string SensorInputDriverOutput;
        public string ModelPartF; 
        #endregion

        #region Enable/Disable mode properties
        
        /// <summary>
        /// IsEnabled tests for "e" and IsDisabled for "d". Any other value, including null, makes
        /// both return false.
        /// </summary>
        public string EnableDisableMode;
        #endregion

        #region Impact properties
        public bool ImpactMode;

        #region Impact Defaults
        /// <summary>
        /// The impact defaults are kept as numeric text, not numbers, and ChannelConfiguration
        /// never changes them.
        /// </summary>
        public string PeriodValue = "32";
        public string ThresholdValue = "350";
        public string Delta = "3";
        public string ResetTime = "600";
        public string BlankTime = "250";
        public string MaxEvents = "16";


        #endregion

        #region HSS properties

        /// <summary>
        /// Empty until ChannelConfiguration sets "sv63", "sa62", "proc" or "mx20", depending on the
        /// input type and, for accelerometers, the impact mode.
        /// </summary>
        public string InputSource = "";

        /// <summary>
        /// Stays empty, or keeps its earlier value, when the sensor code matches no case in
        /// ChannelConfiguration.
        /// </summary>
        public string InputRange = "";
        /// <summary>
        /// Default "1200". Only the proximity speed codes replace it, so reconfiguring from a speed
        /// code to another mode keeps the old RPM.
        /// </summary>
        public string RPM = "1200";

        public string Hysteresis = "2500";


        #endregion
        #endregion

        #region internal HDFT Properties
        /// <summary>
        /// Refreshed at the start of every ChannelConfiguration call, so it reflects the setting as
        /// of the most recent call, not construction time.
        /// </summary>
        bool BackwardsCompatibility;


        #endregion

        #region FIR Table lists
        /// <summary>
        /// Both lists are created empty with the object, so callers can add taps without a null
        /// check.
        /// </summary>
        public IList<Signal_FilterTaps> listFilterTapFIR1 = new List<Signal_FilterTaps>();
        public IList<Signal_FilterTaps> listFilterTapFIR2 = new List<Signal_FilterTaps>(); 
        #endregion

        #endregion

        /// <summary>
        /// Manually set the config for each channel - called from Channel constructor
        /// </summary>
        /// <param name="channel">Channel # currently configuring</param>
        /// <param name="stream">Selected listbox string for configuring DataStream value</param>
        /// <param name="inputSelect">Selected listbox string for configuring Signal Input value</param>
        /// <param name="power">Selected listbox string </param>
        /// <param name="fpgaRoute">FPGA route # for the Signal Input Type</param>
        public UnitConfig(string channel, string stream, string inputSelect, string power, string fpgaRoute)
        {
            // Each argument is stored exactly as given. None is checked for null or empty.
            this.DeviceChannelID = channel;
            this.StreamFlow = stream;
            this.InputChannel = inputSelect;
            this.PowerMode = power;
            this.FPGARoute = fpgaRoute;
            // Filter names join "fi", the route and the filter number, e.g. fpgaRoute "4" gives
            // "fi41" and "fi42". A null route gives "fi1" and "fi2", because string concatenation
            // treats null as empty.
            FilterSelected1 = "fi" + fpgaRoute + "1";
            FilterSelected2 = "fi" + fpgaRoute + "2";
        }

        /// <summary>
        /// Checks to see if channel EnableDisableMode is Enabled
        /// </summary>
        /// <returns>Returns a boolean; true if Enabled</returns>
        public bool IsEnabled()
        {
            // The comparison is ordinal and case-sensitive, so "E" does not count as enabled.
            return EnableDisableMode == "e";
        }

        /// <summary>
        /// Checks for exactly "d", so an unset mode counts as neither disabled nor enabled.
        /// </summary>
        public bool IsDisabled()
        {
            return EnableDisableMode == "d";
        }

        /// <summary>
        /// Parses the first three characters of FullScaleRange and tests the inclusive span 50 to
        /// 78, e.g. "050" gives 50 (true), "078" gives 78 (true) and "029" gives 29 (false). A null
        /// FullScaleRange throws NullReferenceException, a string shorter than three characters
        /// throws ArgumentOutOfRangeException, and non-digits throw FormatException. It does not
        /// check InputSignalType.
        /// </summary>
        public bool HasPositionProbe()
        {
            return (int.Parse(this.FullScaleRange.Substring(0, 3)) >= 50) && (int.Parse(this.FullScaleRange.Substring(0, 3)) <= 78);
        }

        /// <summary>
        /// Each input predicate compares InputSignalType with one exact string: "1" for velocity,
        /// "2" for accelerometer, "3" for proximity.
        /// </summary>
        public bool VelocityInput()
        {
            return InputSignalType == "1";
        }

        public bool AccelerometerInput()
        {
            return InputSignalType == "2";
        }

        public bool ProximityInput()
        {
            return InputSignalType == "3";
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so FullScaleRange is parsed only for proximity input.
        /// Unlike HasPositionProbe, it parses the whole string, which works because
        /// ChannelConfiguration stores three characters, e.g. "202" gives 202 &gt; 78 (true) and
        /// "050" gives false.
        /// </summary>
        public bool HasSpeedProbe()
        {
            return (ProximityInput() && (int.Parse(this.FullScaleRange) > 78));
        }

        /// <summary>
        /// Manually set the config for selected channel
        /// </summary>
        /// <returns>Returns false if ERROR is found</returns>
        public bool ChannelConfiguration(string selectedInputValue, string selectedFSR, string selectedFilterRange, string selectedSensorInDriverOut)
        {
            // The flag is read again on every call. A change in MainWindow between calls therefore
            // switches which accelerometer table and which OutputData rules apply the next time.
            BackwardsCompatibility = MainWindow.Get_Backwards_Compatibility();
            this.InputSignalType = selectedInputValue;
            // Only the first three characters are kept, e.g. "133A" becomes "133". A null
            // selection, or one shorter than three characters, makes Substring throw after
            // InputSignalType has already been changed. The switches below still compare the full
            // four-character string.
            this.FullScaleRange = selectedFSR.Substring(0, 3);
            this.SensorInputDriverOutput = selectedSensorInDriverOut.Substring(0, 3);

            // The three input branches are separate ifs, but InputSignalType holds a single value,
            // so at most one runs. Any value other than "1", "2" or "3" runs none and leaves the
            // derived fields as they were.
            if (VelocityInput())
            {

                /*2018.09.28 - Any firmware reference for the velocity input is changed to
                 * default to ICP, 
                 * sv63 */

                this.InputSource = "sv63";
                // Velocity codes come in pairs that map to the same output, e.g. "132V" and "532V"
                // both give 1ips in trms. Unlisted codes fall to the empty default, which shows no
                // message and leaves OutputRange and CalculationMode unchanged.
                switch (selectedFSR)
                {
                    case "102V":
                    case "502V":
                        this.OutputRange = "1ips";
                        this.CalculationMode = "pk";
                        break;
                    case "132V":
                    case "532V":
                        this.OutputRange = "1ips";
                        this.CalculationMode = "trms";
                        break;            
                    case "103V":
                    case "503V":
                        this.OutputRange = "2ips";
                        this.CalculationMode = "pk";
                        break;
                    case "133V":
                    case "533V":
                        this.OutputRange = "2ips";
                        this.CalculationMode = "trms";
                        break;
                    case "104V":
                    case "504V":
                        this.OutputRange = "3ips";
                        this.CalculationMode = "pk";
                        break;
                    case "134V":
                    case "534V":
                        this.OutputRange = "3ips";
                        this.CalculationMode = "trms";
                        break;
                    case "105V":
                    case "505V":
                        // Ranges in mils use pkpk, while the ips ranges use pk or trms depending
                        // on the code.
                        this.OutputRange = "10mils";
                        this.CalculationMode = "pkpk";
                        break;
                    case "106V":
                    case "506V":
                        OutputRange = "20mils";
                        this.CalculationMode = "pkpk";
                        break;
                    // The 3xx and 7xx pairs give metric ranges in mm and um, following the same
                    // pk, trms and pkpk pattern as the 1xx and 5xx pairs.
                    case "302V":
                    case "702V":
                        this.OutputRange = "20mm";
                        this.CalculationMode = "pk";
                        break;
                    case "332V":
                    case "732V":
                        this.OutputRange = "20mm";
                        this.CalculationMode = "trms";
                        break;
                    case "303V":
                    case "703V":
                        OutputRange = "50mm";
                        this.CalculationMode = "pk";
                        break;
                    case "333V":
                    case "733V":
                        OutputRange = "50mm";
                        this.CalculationMode = "trms";
                        break;
                    case "305V":
                    case "705V":
                        OutputRange = "200um";
                        this.CalculationMode = "pkpk";
                        break;
                    case "306V":
                    case "706V":
                        OutputRange = "500um";
                        this.CalculationMode = "pkpk";
                        break;
                    default:
                        break;
                }

                // In backwards-compatible mode OutputData is not touched here, so it keeps "rawd"
                // or whatever an earlier call set.
                if (!BackwardsCompatibility)
                {
                    // The filter ranges "0-0" and "1-4" select raw data. Every other value,
                    // including null, selects filtered data.
                    if (selectedFilterRange == "0-0" || selectedFilterRange == "1-4")
                    {
                        this.OutputData = "rawd";
                    }
                    else
                    {
                        this.OutputData = "filt";
                    }
                }

                // Computed once before the switch, so the 105V, 145V, 150V and 200V cases share
                // the same power choice from VersionManager.Power5485C.
                string selected5485Power = VersionManager.Power5485C ? "pwon" : "off";
                // Matched on the full sensor string passed in, not the three-character
                // SensorInputDriverOutput stored above.
                switch (selectedSensorInDriverOut)
                {
                    // This case sets only InputRange and leaves PowerMode at the constructor value
                    // or the value from an earlier call.
                    case "100V":
                        this.InputRange = "sv63";
                        break;
                    /*2018.09.28 - This version after the FW/SW change should be using the 2 ICP optimized 
                     * input ranges, 105V, 505V
                     * The above versions presently in the SW are flipped with the #s, so the above will activate
                     * the 111.8Hz gain and phase shift correstions, not good for a 10kHz decen flat output. 
                     * New files provided 09-28-18
                     * 10mV/ips, or 100mV/g
                    */
                    case "105V":
                        this.InputRange = "5485-105";
                        this.PowerMode = selected5485Power;
                        break;
                    /*50mV/ips, or 500mV/g*/
                    case "145V":
                        this.InputRange = "5485-145";
                        this.PowerMode = selected5485Power;
                        break;
                    case "150V":
                        this.InputRange = "5485-150";
                        this.PowerMode = selected5485Power;
                        break;
                    case "200V":
                        this.InputRange = "5485-200";
                        this.PowerMode = selected5485Power;
                        break;
                    // Unlike the other 5485 ranges, "500V" turns power on regardless of the
                    // VersionManager flag.
                    case "500V":
                        this.InputRange = "5485-500";
                        this.PowerMode = "pwon";
                        break;
                    // The message is shown but execution continues to the final return, with
                    // InputRange and PowerMode left unchanged.
                    default:
                        MessageBox.Show("ERROR: Full scale range selection not found.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                }

            }

            // The source is set to "sa62" before the range tables run. The backwards-compatible
            // impact cases may then replace it.
            if (AccelerometerInput())
            {
                /*2018.09.28 - Any firmware reference for the velocity input is changed to
                 *  default to ICP
                 * sa62  */

                this.InputSource = "sa62";
                // Backwards-compatible mode uses the first table and leaves OutputData alone.
                // Otherwise the second table is used and OutputData is updated from the filter
                // range.
                if (BackwardsCompatibility)
                {

                    switch (selectedFSR)
                    {
                        /*Peak Mode, 1g*/
                        case "110A":
                            this.OutputRange = "1g";
                            this.CalculationMode = "pk";
                            break;
                        /*Peak Mode, 2g*/
                        case "111A":
                            this.OutputRange = "2g";
                            this.CalculationMode = "pk";
                            break;
                        /*Peak Mode, 10g*/
                        case "102A":
                            this.OutputRange = "10g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 1g*/
                        case "140A":
                            this.OutputRange = "1g";
                            this.CalculationMode = "trms";
                            break;
                        /*TRMS Mode, 2g*/
                        case "141A":
                            this.OutputRange = "2g";
                            this.CalculationMode = "trms";
                            break;
                        /*TRMS Mode, 10g*/
                        case "132A":
                            this.OutputRange = "10g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 20g*/
                        case "103A":
                            /*3/20/2017*/
                            this.OutputRange = "20g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 20g*/
                        case "133A":
                            this.OutputRange = "20g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 50g*/
                        case "107A":
                            this.OutputRange = "50g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 50g*/
                        case "137A":
                            this.OutputRange = "50g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 1ips*/
                        case "105A":
                            this.OutputRange = "1ips";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 1ips*/
                        case "135A":
                            this.OutputRange = "1ips";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 2ips*/
                        case "106A":
                            this.OutputRange = "2ips";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 2ips*/
                        case "136A":
                            this.OutputRange = "2ips";
                            this.CalculationMode = "trms";
                            break;
                        // Ranges in m/s^2 use an "a" suffix, e.g. 10a or 100a, and each has a pk
                        // and a trms code, like the g ranges.
                        case "310A":
                            /*Peak Mode, 10 m/s^2*/
                            this.OutputRange = "10a";
                            this.CalculationMode = "pk";
                            break;
                        case "311A":
                            /*Peak Mode, 20 m/s^2*/
                            this.OutputRange = "20a";
                            this.CalculationMode = "pk";
                            break;
                        case "302A":
                            /*Peak Mode, 100 m/s^2 (10g)*/
                            this.OutputRange = "100a";
                            this.CalculationMode = "pk";
                            break;
                        case "332A":
                            /*TRMS Mode, 100 m/s^2 (10g)*/
                            this.OutputRange = "100a";
                            this.CalculationMode = "trms";
                            break;
                        case "303A":
                            /*Peak Mode, 200 m/s^2 (20g)*/
                            this.OutputRange = "200a";
                            this.CalculationMode = "pk";
                            break;
                        case "340A":
                            /*TRMS Mode, 10 m/s^2*/
                            this.OutputRange = "10a";
                            this.CalculationMode = "trms";
                            break;
                        case "341A":
                            /*TRMS Mode, 20 m/s^2*/
                            this.OutputRange = "20a";
                            this.CalculationMode = "trms";
                            break;
                        case "333A":
                            /*TRMS Mode, 200 m/s^2 (20g)*/
                            this.OutputRange = "200a";
                            this.CalculationMode = "trms";
                            break;
                        case "307A":
                            /*Peak Mode, 500 m/s^2 (50g)*/
                            /*3/20/2017*/
                            this.OutputRange = "500a";
                            this.CalculationMode = "pk";
                            break;
                        case "337A":
                            /*TRMS Mode, 500 m/s^2 (50g)*/
                            this.OutputRange = "500a";
                            this.CalculationMode = "trms";
                            break;
                        case "305A":
                            /*Peak Mode, 20mm/s*/
                            this.OutputRange = "20mm";
                            this.CalculationMode = "pk";
                            break;
                        case "335A":
                            /*TRMS Mode, 20mm/s*/
                            this.OutputRange = "20mm";
                            this.CalculationMode = "trms";
                            break;
                        case "306A":
                            /*Peak Mode, 50mm/s*/
                            this.OutputRange = "50mm";
                            this.CalculationMode = "pk";
                            break;
                        case "336A":
                            /*TRMS Mode, 50mm/s*/
                            this.OutputRange = "50mm";
                            this.CalculationMode = "trms";
                            break;
                        /*Impact 10grms*/
                        case "001I":
                        /*2/27/2019, uses the same input as 100I 
                         *which is a HPF and FW applies HD sine imapct window*/
                        case "002I":
                        /*3/9/2019, this is for the new
                         * impact mode on filter 0*/
                        case "003I":
                            // The three impact codes share one result: they replace the "sa62"
                            // source with "proc" and fix the range at 10g with mode "im". "004I"
                            // is not listed in this table, so it reaches the error message.
                            this.InputSource = "proc";
                            this.OutputRange = "10g";
                            this.CalculationMode = "im";
                            break;
                        // An unmatched code shows the message, keeps the previous OutputRange and
                        // CalculationMode, and still goes on to the sensor lookup.
                        default:
                            MessageBox.Show("ERROR: Full scale range selection.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                            break;
                    }
                }
                else
                {
                    //Change to the closest Frequency Response type in HDFT
                    switch (selectedFSR)
                    {
                        /*Peak Mode, 1g*/
                        case "110A":
                            // Apart from "137A", "337A" and the impact codes, this table gives the
                            // same results as the backwards-compatible one.
                            this.OutputRange = "1g";
                            this.CalculationMode = "pk";
                            break;
                        /*Peak Mode, 2g*/
                        case "111A":
                            this.OutputRange = "2g";
                            this.CalculationMode = "pk";
                            break;
                        /*Peak Mode, 10g*/
                        case "102A":
                            this.OutputRange = "10g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 1g*/
                        case "140A":
                            this.OutputRange = "1g";
                            this.CalculationMode = "trms";
                            break;
                        /*TRMS Mode, 2g*/
                        case "141A":
                            this.OutputRange = "2g";
                            this.CalculationMode = "trms";
                            break;
                        /*TRMS Mode, 10g*/
                        case "132A":
                            this.OutputRange = "10g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 20g*/
                        case "103A":
                            this.OutputRange = "20g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 20g*/
                        case "133A":
                            this.OutputRange = "20g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 50g*/
                        case "107A":
                            this.OutputRange = "50g";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 50g*/
                        case "137A":
                            // Here "137A" gives 35g instead of the 50g of the backwards-compatible
                            // table, while its peak counterpart "107A" stays at 50g.
                            this.OutputRange = "35g";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 1ips*/
                        case "105A":
                            this.OutputRange = "1ips";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 1ips*/
                        case "135A":
                            this.OutputRange = "1ips";
                            this.CalculationMode = "trms";
                            break;
                        /*Peak Mode, 2ips*/
                        case "106A":
                            this.OutputRange = "2ips";
                            this.CalculationMode = "pk";
                            break;
                        /*TRMS Mode, 2ips*/
                        case "136A":
                            this.OutputRange = "2ips";
                            this.CalculationMode = "trms";
                            break;
                        case "310A":
                            /*Peak Mode, 10 m/s^2*/
                            this.OutputRange = "10a";
                            this.CalculationMode = "pk";
                            break;
                        case "311A":
                            /*Peak Mode, 20 m/s^2*/
                            this.OutputRange = "20a";
                            this.CalculationMode = "pk";
                            break;
                        case "302A":
                            /*Peak Mode, 100 m/s^2 (10g)*/
                            this.OutputRange = "100a";
                            this.CalculationMode = "pk";
                            break;
                        case "332A":
                            /*TRMS Mode, 100 m/s^2 (10g)*/
                            this.OutputRange = "100a";
                            this.CalculationMode = "trms";
                            break;
                        case "303A":
                            /*Peak Mode, 200 m/s^2 (20g)*/
                            this.OutputRange = "200a";
                            this.CalculationMode = "pk";
                            break;
                        case "340A":
                            /*TRMS Mode, 10 m/s^2*/
                            this.OutputRange = "10a";
                            this.CalculationMode = "trms";
                            break;
                        case "341A":
                            /*TRMS Mode, 20 m/s^2*/
                            this.OutputRange = "20a";
                            this.CalculationMode = "trms";
                            break;
                        case "333A":
                            /*TRMS Mode, 200 m/s^2 (20g)*/
                            this.OutputRange = "200a";
                            this.CalculationMode = "trms";
                            break;
                        case "307A":
                            /*Peak Mode, 500 m/s^2 (50g)*/
                            this.OutputRange = "500a";
                            this.CalculationMode = "pk";
                            break;
                        // In the same way, "337A" gives 350a here instead of 500a, and its peak
                        // counterpart "307A" keeps 500a.
                        case "337A":
                            /*TRMS Mode, 350 m/s^2 (35g)*/
                            this.OutputRange = "350a";
                            this.CalculationMode = "trms";
                            break;
                        case "305A":
                            /*Peak Mode, 20mm/s*/
                            this.OutputRange = "20mm";
                            this.CalculationMode = "pk";
                            break;
                        case "335A":
                            /*TRMS Mode, 20mm/s*/
                            this.OutputRange = "20mm";
                            this.CalculationMode = "trms";
                            break;
                        case "306A":
                            /*Peak Mode, 50mm/s*/
                            this.OutputRange = "50mm";
                            this.CalculationMode = "pk";
                            break;
                        case "336A":
                            /*TRMS Mode, 50mm/s*/
                            this.OutputRange = "50mm";
                            this.CalculationMode = "trms";
                            break;
                        /*2018.06.04 - NEW
                      This multi-mode for 3 impact filters, one being the general purpose AF filter
                   */
                        case "001I":
                        // This table accepts four impact codes, "001I" to "004I", and stores the
                        // code itself as OutputRange, e.g. "002I" stays "002I". InputSource
                        // remains "sa62" here, unlike in the backwards-compatible table.
                        case "002I":
                        case "003I":
                        case "004I":
                            this.OutputRange = selectedFSR;
                            this.CalculationMode = "im";
                            break;
                        default:
                            MessageBox.Show("ERROR: Full scale range selection.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                            break;
                    }

                    // This rule is the same as in the velocity branch, and it runs only outside
                    // backwards-compatible mode.
                    if (selectedFilterRange == "0-0" || selectedFilterRange == "1-4")
                    {
                        this.OutputData = "rawd";
                    }
                    else
                    {
                        this.OutputData = "filt";
                    }
                }


                // The sensor lookup runs in both compatibility modes. "100A" maps to plain "sa62"
                // with no suffix, while each other sensitivity appends its code, e.g. "025A" gives
                // "sa62-025".
                switch (selectedSensorInDriverOut)
                {
                    case "010A":
                        this.InputRange = "sa62-010";
                        break;
                    /*25mV/g
                    added 5.5.2017 
                    for the 4kHz LPF*/
                    case "025A":
                        this.InputRange = "sa62-025";
                        break;
                    /*50mV/g*/
                    case "050A":
                        this.InputRange = "sa62-050";
                        break;
                    /*100mV/g*/
                    case "100A":
                        this.InputRange = "sa62";
                        break;
                    /*500mV/g*/
                    case "500A":
                        this.InputRange = "sa62-500";
                        break;
                    // An unmatched sensor code keeps the previous InputRange, and the method still
                    // returns true.
                    default:
                        MessageBox.Show("ERROR: Full scale range selection not found.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                }

            }

            // The proximity branch sets the "mx20" source and then uses three groups of codes:
            // displacement ranges in pkpk, gap ranges in dc, and speed codes in sped that also set
            // RPM.
            if (ProximityInput())
            {
                this.InputSource = "mx20";
                switch (selectedFSR)
                {
                    /*4 mils*/
                    case "002P":
                        // Displacement codes 002P to 029P all parse below 50, so HasPositionProbe
                        // and HasSpeedProbe both return false for them.
                        this.OutputRange = "4mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*5 mils*/
                    case "003P":
                        this.OutputRange = "5mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*6 mils*/
                    case "004P":
                        this.OutputRange = "6mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*10 mils*/
                    case "005P":
                        this.OutputRange = "10mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*15 mils*/
                    case "006P":
                        this.OutputRange = "15mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*20 mils*/
                    case "007P":
                        this.OutputRange = "20mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*30 mils*/
                    case "008P":
                        this.OutputRange = "30mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*40 mils*/
                    case "009P":
                        this.OutputRange = "40mils";
                        this.CalculationMode = "pkpk";
                        break;
                    /*100 um*/
                    case "021P":
                        this.OutputRange = "100um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*150 um*/
                    case "022P":
                        this.OutputRange = "150um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*200 um*/
                    case "023P":
                        this.OutputRange = "200um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*250 um*/
                    case "024P":
                        this.OutputRange = "250um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*300 um*/
                    case "025P":
                        this.OutputRange = "300um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*400 um*/
                    case "026P":
                        this.OutputRange = "400um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*500 um*/
                    case "027P":
                        this.OutputRange = "500um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*750 um*/
                    case "028P":
                        this.OutputRange = "750um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*1000 um*/
                    case "029P":
                        this.OutputRange = "1000um";
                        this.CalculationMode = "pkpk";
                        break;
                    /*30-70 mils*/
                    case "050P":
                        this.OutputRange = "30-70m";
                        this.CalculationMode = "dc";
                        break;
                    /*20-80 mils*/
                    case "051P":
                        this.OutputRange = "20-80m";
                        this.CalculationMode = "dc";
                        break;
                    /*10-90 mils*/
                    case "052P":
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "dc";
                        break;
                    /*10-50 mils*/
                    case "053P":
                        this.OutputRange = "10-50m";
                        this.CalculationMode = "dc";
                        break;
                    /*20-70 mils*/
                    case "054P":
                        this.OutputRange = "20-70m";
                        this.CalculationMode = "dc";
                        break;
                    /*10-60 mils*/
                    case "055P":
                        this.OutputRange = "10-60m";
                        this.CalculationMode = "dc";
                        break;
                    /*20-160 mils*/
                    case "057P":
                        this.OutputRange = "20-160m";
                        this.CalculationMode = "dc";
                        break;
                    /*20-180 mils*/
                    case "058P":
                        this.OutputRange = "20-180m";
                        this.CalculationMode = "dc";
                        break;
                    /*750-1750 um*/
                    case "070P":
                        this.OutputRange = "750-1750";
                        this.CalculationMode = "dc";
                        break;
                    /*500-2000 um*/
                    case "071P":
                        this.OutputRange = "500-2000";
                        this.CalculationMode = "dc";
                        break;
                    /*250-2250 um*/
                    case "072P":
                        this.OutputRange = "250-2250";
                        this.CalculationMode = "dc";
                        break;
                    /*250-1250 um*/
                    case "073P":
                        this.OutputRange = "250-1250";
                        this.CalculationMode = "dc";
                        break;
                    /*500-1750 um*/
                    case "074P":
                        this.OutputRange = "500-1750";
                        this.CalculationMode = "dc";
                        break;
                    /*250-1500 um*/
                    case "075P":
                        this.OutputRange = "250-1500";
                        this.CalculationMode = "dc";
                        break;
                    /*500-4000 um*/
                    case "077P":
                        this.OutputRange = "500-4000";
                        this.CalculationMode = "dc";
                        break;
                    /*500-4500 um*/
                    case "078P":
                        this.OutputRange = "500-4500";
                        this.CalculationMode = "dc";
                        break;
                    /*SPED RPM*/
                    /*10-90 mils*/
                    case "501P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "500";
                        break;
                    case "202P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "2000";
                        break;
                    case "362P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "3600";
                        break;
                    case "402P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "4000";
                        break;
                    case "502P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "5000";
                        break;
                    case "602P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "6000";
                        break;
                    case "752P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "7500";
                        break;
                    case "103P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "10000";
                        break;
                    case "153P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "15000";
                        break;
                    case "503P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "50000";
                        break;
                    case "603P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "60000";
                        break;
                    case "753P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "75000";
                        break;
                    case "104P":
                        /*Velocity Mode*/
                        this.OutputRange = "10-90m";
                        this.CalculationMode = "sped";
                        RPM = "100000";
                        break;
                    // An unmatched proximity code shows the message and keeps the previous
                    // OutputRange, CalculationMode and RPM.
                    default:
                        MessageBox.Show("ERROR: Full scale range selection.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                }

                // Same filter-range rule as the other branches, skipped in backwards-compatible
                // mode.
                if (!BackwardsCompatibility)
                {
                    if (selectedFilterRange == "0-0" || selectedFilterRange == "1-4")
                    {
                        this.OutputData = "rawd";
                    }
                    else
                    {
                        this.OutputData = "filt";
                    }
                }

                // Only "100P" and "200P" are accepted. Each maps to "mx20" with its code appended,
                // e.g. "200P" gives "mx20-200".
                switch (selectedSensorInDriverOut)
                {
                    case "100P":
                        InputRange = "mx20-100";
                        break;
                    case "200P":
                        InputRange = "mx20-200";
                        break;
                    default:
                        MessageBox.Show("ERROR: Full scale range selection not found.", "Unit Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                }
            }

            // Every path that does not throw reaches this line, including those that showed an
            // error message, so the result does not tell whether a selection matched.
            return true;
        }
    }
}
