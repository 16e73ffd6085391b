/*
 * Keeps static user settings and the helpers that handle a channel's configuration strings and
 * relay alarm inputs. ConfigDict splits a dash-separated configuration string into named fields,
 * and JoinConfigDict builds a string back from them. GetFSRInfo reads the numeric limits and the
 * unit out of a full-scale range description. ValidateRelayInputs checks alert and danger levels
 * and delays against the unit's range and reports the result as a flag, a message and a tag rather
 * than by throwing. UnitConversionDict pairs full-scale IDs, and FindConversionFSR looks them up
 * in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using _5580_Signal_Conditioner.Unit;
namespace _5580_Signal_Conditioner.Utils
{

    public static class UserSettings
    {
        public static bool UserPassword;
        public static bool KeepPassword = false;
        public static string SavedPassword = "";

        public static Boolean MetricUnits = false;
    }

    public static class ConfigUtils
    {
        /// <summary>
        /// Lookups by key go one way; FindConversionFSR also searches the values to go back. Keys
        /// 003P and 004P share the value 022P, so a reverse lookup of 022P gets whichever of the
        /// two the dictionary enumerates first.
        /// </summary>
        public static readonly Dictionary<string, string> UnitConversionDict = new Dictionary<string, string>
        {
            // Velocity
            { "102V", "302V" }, { "132V", "332V" }, { "103V", "303V" },{ "133V", "333V" },
            { "502V", "702V" }, { "532V", "732V" }, { "503V", "703V" },{ "533V", "733V" },
            { "105V", "305V" }, { "106V", "306V" },
            { "505V", "705V" }, { "506V", "706V" },

            // Acceleration
            { "110A", "310A" }, { "111A", "311A" },
            { "102A", "302A" },
            { "140A", "340A" }, { "141A", "341A" }, { "132A", "332A" },
            { "107A", "307A" }, { "137A", "337A" },
            { "105A", "305A" }, { "135A", "335A" },
            { "106A", "306A" }, { "136A", "336A" },
            // Displacement
            { "002P", "021P" }, { "003P", "022P" },{ "004P", "022P" },
            { "005P", "024P" }, { "006P", "026P" },
            { "007P", "027P" }, { "008P", "028P" },
            { "009P", "029P" },

            // Enhanced
            { "050P", "070P" }, { "051P", "071P" }, { "052P", "072P" }, { "053P", "073P" },
            { "054P", "074P" }, { "055P", "075P" }, { "057P", "077P" }, { "058P", "078P" },
        };

        /// <summary>
        /// Expects exactly 9 or 6 dash-separated fields; with any other count the label list stays
        /// empty and the loop throws on its first index. Example: "1-2-5-3-4-100-1-0-1" gives
        /// fsRange "005" and sensIn "100" after padding.
        /// </summary>
        public static Dictionary<string, string> ConfigDict(string configString)
        {

            List<(int, string)> configLabels = new List<(int, string)>();
            string[] configValues = configString.Trim().Split('-');
            if(configValues.Length == 9)
            {
                 configLabels = new List<(int, string)> {
              (0, "chConfig"),
              (1, "inSignal"),
              (2, "fsRange"),
              (3, "bpHigh"),
              (4, "bpLow"),
              (5, "sensIn"),
              (6, "pulseRev"),
              (7, "hazArea"),
              (8, "relayOut")
              };
            } else if(configValues.Length == 6){
                 configLabels = new List<(int, string)> {
              (0, "inSignal"),
              (1, "fsRange"),
              (2, "bpHigh"),
              (3, "bpLow"),
              (4, "sensIn"),
              (5, "pulseRev")
              };
            }


            // With 6 fields there are no chConfig, hazArea or relayOut keys, and JoinConfigDict
            // later uses that difference in Count to tell the two layouts apart.
            Dictionary<string, string> configDict = new Dictionary<string, string>();

            for (int i = 0; i < configValues.Length; i++)
            {
                configDict[configLabels[i].Item2] = configValues[i];
            }


            // Both layouts include these two keys, so the padding always finds them.
            configDict["fsRange"] = FormatLength(configDict["fsRange"]);
            configDict["sensIn"] = FormatLength(configDict["sensIn"]);
            return configDict;
        }

        private static string FormatLength(string dictVal)
        {
            // Left-pads with zeros to three characters: "5" becomes "005" and "12" becomes "012",
            // while longer values come back unchanged.
            while (dictVal.Length < 3)
            {
                dictVal = "0" + dictVal;
            }
            return dictVal;
        }

        public static bool ImpactFSR(Dictionary<string, string> dict)
        {
            // Compares the padded value as a number: "003" is 3 and gives true. A non-numeric
            // fsRange makes int.Parse throw.
            return int.Parse(dict["fsRange"]) <= 4;
        }

        /// <summary>
        /// Chooses the layout by entry count and returns an empty string for any other count. bpLow
        /// is written before bpHigh, the reverse of the order ConfigDict reads them in, and the
        /// nine-entry form joins eight parts because relayOut is not written.
        /// </summary>
        public static string JoinConfigDict(Dictionary<string, string> dict)
        {
           string returnStr = "";
            if (dict.Count == 9)
            {
                returnStr = $"{dict["chConfig"]}-{dict["inSignal"]}-{dict["fsRange"]}-{dict["bpLow"]}-{dict["bpHigh"]}-{dict["sensIn"]}-{dict["pulseRev"]}-{dict["hazArea"]}";
            } else if( dict.Count == 6){
                returnStr = $"{dict["inSignal"]}-{dict["fsRange"]}-{dict["bpLow"]}-{dict["bpHigh"]}-{dict["sensIn"]}-{dict["pulseRev"]}";
            }
            return returnStr;
        }

        public static (double min, double max, string units) GetFSRInfo(string fsr)
        {
            double startRange = 0;
            double endRange;
            // The pattern reads a number or a "start - end" pair, then whitespace, then the unit
            // text. "0 - 10 mils" gives group 1 "0 - 10" and group 5 "mils", and "2 in/s
            // (Integrated)" gives "2" and "in/s (Integrated)".
            string pattern = @"^(\d+(\.\d+)?(\s*-\s*\d+(\.\d+)?)?)\s+(.+)$";
            Match match = Regex.Match(fsr, pattern);
            // Without a match, the whole string is used as the range part and the unit comes back
            // empty.
            string ranges = match.Success ? match.Groups[1].Value : fsr;

            if (ranges.Contains("-"))
            {
                // Spaces are removed before splitting on the dash, so "0 - 10" yields 0 and 10.
                startRange = double.Parse(ranges.Replace(" ", "").Split('-')[0]);
                endRange   = double.Parse(ranges.Replace(" ", "").Split('-')[1]);
            }
            else
            {
                // A single number is the end of the range and the start stays 0, so "2 in/s" gives
                // (0, 2, "in/s").
                endRange = double.Parse(ranges.Split(' ')[0]);
            }

            string unit = match.Success ? match.Groups[5].Value : "";
            // The "(Integrated)" marker is dropped and the rest trimmed, so "in/s (Integrated)"
            // becomes "in/s".
            unit = unit.Contains("(Integrated)") ? unit.Replace("(Integrated)", "").Trim() : unit.Trim();

            return (startRange, endRange, unit);
        }

        public static string ConvertToSeconds(string ms)
        {
            // Divides by 100 and formats the result with the current culture, so "250" becomes
            // "2.5".
            return $"{double.Parse(ms) / 100}";
        }

        public static double ConvertToImpactValue(string relayValue)
        {
            // Takes sixteen hundredths of the value and rounds it: "50" gives 8, and "30" gives
            // 4.8, which rounds to 5. Math.Round rounds exact halves to the even neighbour.
            return Math.Round(16 * (double.Parse(relayValue) / 100));
        }

        /// <summary>
        /// Returns (true, "", "") when every check passes. Otherwise it returns false, a message
        /// that starts with the channel name, and a tag naming the field that failed. Checks stop
        /// at the first failure, so one call reports one problem.
        /// </summary>
        public static (bool, string, string) ValidateRelayInputs(NormevexUnit sigCond, string alertLevel, string dangerLevel, string alertDelay, string dangerDelay, string alertUnder = default, string dangerUnder = default)
        {
            // Runs before any of the unit's range, unit and relay values below are read.
            sigCond.UpdateFSRInfo();

            String msgEnd;
            String tag;

            string chnlTag = $"Channel {sigCond.DisplayedNumeral}";

            try
            {
                // These flags are true when the text parsed, and false when it is empty or not a
                // number.
                bool alertLevelParsed = double.TryParse(alertLevel, out double alert);
                bool dangerLevelParsed = double.TryParse(dangerLevel, out double danger);
                bool alertDelayParsed = double.TryParse(alertDelay, out double alertDelayDub);
                bool dangerDelayParsed = double.TryParse(dangerDelay, out double dangerDelayDub);
                // Delays are checked first and apply to every probe type. Both must parse and lie
                // in 1–300 inclusive, so 0.5 or 301 fails.
                if (!alertDelayParsed || !dangerDelayParsed)
                {
                    msgEnd = $"{chnlTag}:\nTime delay must be between 1 - 300 seconds.";
                    tag = "Time Delay";
                    return (false, msgEnd, tag);
                }

                if (alertDelayDub < 1 || alertDelayDub > 300 || dangerDelayDub < 1 || dangerDelayDub > 300)
                {
                    msgEnd = $"{chnlTag}:\nTime delay must be between 1 - 300 seconds.";
                    tag = "Time Delay";
                    return (false, msgEnd, tag);
                }

                // Position probes also have 'Under' levels, and both must parse. This branch does
                // not check whether the 'Over' texts parsed, and TryParse leaves an unparsed value
                // at 0.
                if (sigCond.HasPositionProbe())
                {
                    bool alertUnderParsed = double.TryParse(alertUnder, out double alertUnderDub);
                    bool dangerUnderParsed = double.TryParse(dangerUnder, out double dangerUnderDub);
                    if (!alertUnderParsed || !dangerUnderParsed)
                    {
                        msgEnd = $"{chnlTag}:\nAlert or danger cannot be empty.";
                        tag = "Relay Inputs";
                        return (false, msgEnd, tag);
                    }

                    // With rod drop, only the 'Under' levels are checked: danger must lie strictly
                    // between -MaxScaleRange and the alert level, and alert strictly between
                    // danger and 0. With MaxScaleRange 10, danger -8 and alert -4 pass, while
                    // danger -10 or alert 0 fails.
                    if (sigCond.RodDrop.Enabled)
                    {
                        if (dangerUnderDub <= -(sigCond.RodDrop.MaxScaleRange) || dangerUnderDub >= alertUnderDub)
                        {
                            msgEnd = $"{chnlTag}:\nDanger 'Under' level must be greater than {-(sigCond.RodDrop.MaxScaleRange)} {sigCond.Units} and less than {alertUnderDub} {sigCond.Units}.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }
                        if (alertUnderDub <= dangerUnderDub || alertUnderDub >= 0)
                        {
                            msgEnd = $"{chnlTag}:\nAlert 'Under' level must be greater than {-(sigCond.RodDrop.MaxScaleRange)} {sigCond.Units} and less than 0 {sigCond.Units}.";
                            tag = "Alert Level";
                            return (false, msgEnd, tag);
                        }
                    }
                    else
                    {

                        // Without rod drop, the 'Over' pair is checked against the range and the
                        // relay maximum first. The 'Under' pair is checked after that and must sit
                        // at or above RangeStart and at or below the alert 'Over' level.
                        if (alert < sigCond.RangeStart || alert > sigCond.RangeEnd)
                        {
                            msgEnd = $"{chnlTag}:\nAlert 'Over' level must be between {sigCond.RangeStart} - {sigCond.RangeEnd} {sigCond.Units}.";
                            tag = "Alert Level";
                            return (false, msgEnd, tag);
                        }

                        if (danger <= alert)
                        {
                            msgEnd = $"{chnlTag}:\nDanger 'Over' level must be greater than Alert 'Over' level.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }

                        if (danger > sigCond.Relay.MaxOverUnderValue)
                        {
                            msgEnd = $"{chnlTag}:\nDanger 'Over' level must be less than {sigCond.Relay.MaxOverUnderValue}.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }

                        if (alertUnderDub <= dangerUnderDub)
                        {
                            msgEnd = $"{chnlTag}:\nAlert 'Under' level must be between {dangerUnderDub} {sigCond.Units} and {alert} {sigCond.Units}.";
                            tag = "Alert Level";
                            return (false, msgEnd, tag);
                        }

                        // Example with range 0–10 and alert 6: danger under 2 with alert under 3
                        // passes, but danger under 7 with alert under 8 fails here.
                        if (dangerUnderDub < sigCond.RangeStart || dangerUnderDub > alert)
                        {
                            msgEnd = $"{chnlTag}:\nDanger 'Under' level must be between {sigCond.RangeStart} {sigCond.Units} and {alert} {sigCond.Units}.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }
                    }
                }
                else
                {
                    // Rod drop without a position probe bounds both levels by MaxScaleRange
                    // instead of RangeEnd, with strict comparisons: alert must exceed RangeStart,
                    // and danger must exceed alert.
                    if (sigCond.RodDrop.Enabled)
                    {
                        if (alert <= sigCond.RangeStart || alert >= sigCond.RodDrop.MaxScaleRange)
                        {
                            msgEnd = $"{chnlTag}:\nAlert level must be greater than 0 and less than {sigCond.RodDrop.MaxScaleRange} {sigCond.Units}.";
                            tag = "Alert Level";
                            return (false, msgEnd, tag);
                        }
                        if(danger <= alert || danger >= sigCond.RodDrop.MaxScaleRange)
                        {
                            msgEnd = $"{chnlTag}:\nDanger level must be greater than Alert level and less than {sigCond.RodDrop.MaxScaleRange} {sigCond.Units}.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }
                    }
                    else
                    {
                        // In this branch both levels must parse before any range check runs.
                        if (!alertLevelParsed || !dangerLevelParsed)
                        {
                            msgEnd = $"{chnlTag}:\nAlert or danger cannot be empty.";
                            tag = "Relay Inputs";
                            return (false, msgEnd, tag);
                        }


                        if (alert < sigCond.RangeStart || alert > sigCond.RangeEnd)
                        {
                            msgEnd = $"{chnlTag}:\nAlert level must be between {sigCond.RangeStart} - {sigCond.RangeEnd} {sigCond.Units}.";
                            tag = "Alert Level";
                            return (false, msgEnd, tag);
                        }

                        if (danger <= alert)
                        {
                            msgEnd = $"{chnlTag}:\nDanger level must be greater than Alert level.";
                            tag = "Danger Level";
                            return (false, msgEnd, tag);
                        }

                        // The alert half of this test repeats an earlier check, so in practice it
                        // fails when danger exceeds RangeEnd: with range 0–10, alert 4 and danger
                        // 12 end here.
                        if (alert < sigCond.RangeStart || danger > sigCond.RangeEnd)
                        {
                            msgEnd = $"{chnlTag}:\nLevels must be within full scale range {sigCond.RelayDescription}.";
                            tag = "Relay Levels";
                            return (false, msgEnd, tag);
                        }
                    }
                }
            }
            catch
            {
                // Any exception thrown while the unit's members are read becomes this generic
                // failure instead of propagating.
                return (false, "Error - Check alarm & danger inputs.", "Error");
            }
            return (true, "", "");
        }

        /// <summary>
        /// Picks three level strings from two tables, chosen by the sensor output ID; within a
        /// table each full-scale ID shares a case with its counterpart from UnitConversionDict.
        /// </summary>
        public static (string, string, string) GetRPInterval(NormevexUnit sigCond)
        {
            try
            {
                double median = 0.0;
                double high = 0.0;
                double higherThanHigh = 0.0;

                string senOutput = "";
                // A null SensorOutputID leaves senOutput empty, which selects the second table.
                if (sigCond.SensorOutputID != null)
                {
                    // Substring throws if the ID is shorter than three characters, and the catch
                    // below then leads to ("0", "0", "0").
                    senOutput = sigCond.SensorOutputID.Substring(0, 3);
                }

                // Example: an output ID starting "200" with full scale 053P gives ("4", "5", "6").
                // A full-scale ID missing from the chosen table, such as 057P in this one, keeps
                // the 0.0 defaults.
                if (senOutput == "200")
                {
                    switch (sigCond.FullScaleID)
                    {
                        case "050P":
                        case "070P":
                            median = 8; high = 9; higherThanHigh = 10;
                            break;
                        case "051P":
                        case "071P":
                            median = 7.5; high = 9; higherThanHigh = 10.5;
                            break;
                        case "052P":
                        case "072P":
                            median = 7; high = 9; higherThanHigh = 11;
                            break;
                        case "053P":
                        case "073P":
                            median = 4; high = 5; higherThanHigh = 6;
                            break;
                        case "054P":
                        case "074P":
                            median = 6.75; high = 8; higherThanHigh = 9.25;
                            break;
                        case "055P":
                        case "075P":
                            median = 4.75; high = 6; higherThanHigh = 7.25;
                            break;
                    }
                }
                else
                {
                    // 052P, 053P, 055P and their counterparts are absent from this table; 057P and
                    // 058P appear only here.
                    switch (sigCond.FullScaleID)
                    {
                        case "050P":
                        case "070P":
                            median = 3.5; high = 4; higherThanHigh = 4.5;
                            break;
                        case "051P":
                        case "071P":
                            median = 3.25; high = 4; higherThanHigh = 4.75;
                            break;
                        case "054P":
                        case "074P":
                            median = 2.88; high = 3.5; higherThanHigh = 4.13;
                            break;
                        case "057P":
                        case "077P":
                            median = 6.25; high = 8; higherThanHigh = 9.75;
                            break;
                        case "058P":
                        case "078P":
                            median = 7; high = 9; higherThanHigh = 11;

                            break;
                    }
                }
                // Return it - either as defaults or as created.
                return (string.Format("{0}", median), string.Format("{0}", high), string.Format("{0}", higherThanHigh));
            }
            catch (Exception e)
            {
                // The exception is only written to the console, and the method falls through to
                // the zero result.
                Console.WriteLine(e);
            }
            return ("0", "0", "0");

        }

        /// <summary>
        /// Tries, in order, the two special IDs, a forward lookup and a reverse lookup, and returns
        /// "" when none matches. Example: "102V" gives "302V", and "302V" gives back "102V".
        /// </summary>
        public static string FindConversionFSR(NormevexUnit sigCond)
        {
            try
            {
                // Hard to find in the Key set - special cases for those keys.
                if(sigCond.FullScaleID == "023P" || sigCond.FullScaleID == "025P") {
                    // 023P and 025P are neither keys nor values in UnitConversionDict, so they are
                    // mapped here.
                    switch (sigCond.FullScaleID)
                    {
                        case "023P":
                            return "005P";
                        case "025P":
                            return "006P";
                    }
                }

                // First, try direct lookup in case the FSR is a key with its value is a target
                if (UnitConversionDict.TryGetValue(sigCond.FullScaleID, out string conversionValue))
                {
                    return conversionValue;
                }

                // If not a key, search for it as a value and return corresponding associate key.
                var reverseMatch = UnitConversionDict.FirstOrDefault(kv => kv.Value == sigCond.FullScaleID).Key;
                // When nothing matches, FirstOrDefault yields a default pair whose Key is null,
                // and this check rejects it.
                if (!string.IsNullOrEmpty(reverseMatch))
                {
                    return reverseMatch;
                }
            }
            catch (Exception e)
            {
                // A null FullScaleID makes TryGetValue throw ArgumentNullException, which ends up
                // here and gives the empty result.
                Console.WriteLine($"Exception {e} raised in {System.Reflection.MethodBase.GetCurrentMethod().Name}");
            }

            return "";
        }
    }
}
