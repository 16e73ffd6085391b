/*
 * Holds a channel's impact-option settings as strings, derives cycle frequency, cycle time, blank
 * time and reset time from an RPM, and checks user entries against fixed ranges. Each calculation
 * takes an optional RPM that replaces the stored RPM only when it is non-null, non-empty and
 * different. Values are parsed with int.Parse, so a non-numeric RPM throws FormatException in the
 * calculations.
 */
namespace _5580_Signal_Conditioner.Unit
{
    using System;
    using System.Runtime.InteropServices;
    using Utils;

    public class Impact : BaseClass
    {
        public string InputType { get; set; } = "";

        public Impact(string channel)
        {
            Channel = channel;
        }

        public string Channel { get; set; }

        public string Range { get; set; }

        public string Period { get; set; }

        public string Threshold { get; set; }

        public string RPM { get; set; }

        public string CycleTime { get; set; }

        public string BlankTime { get; set; }

        public string Delta { get; set; }

        public string MaxEvents { get; set; }

        public bool Enabled { get; set; }

        public bool Checked { get; set; }

        #region Calculations

        /// <summary>
        /// Integer division gives whole revolutions per second: 1800 RPM gives "30", and any RPM
        /// below 60 gives "0".
        /// </summary>
        public string ImpactCycleFreq([Optional]string rpmIn)
        {
            return rpmIn != RPM && rpmIn != null && rpmIn != ""
                ? $"{int.Parse(rpmIn) / 60}"
                : $"{int.Parse(RPM) / 60}";
        }

        /// <summary>
        /// Cycle time in milliseconds is 1000 divided by the frequency: 1800 RPM gives 1000 / 30 =
        /// "33". The override branch returns "0" when the frequency is zero.
        /// </summary>
        public string ImpactCycleTime([Optional]string rpmIn)
        {
            if (rpmIn != RPM && rpmIn != null && rpmIn != "")
            {
                return int.Parse(ImpactCycleFreq(rpmIn)) != 0
                        ? $"{1000 / int.Parse(ImpactCycleFreq(rpmIn))}"
                        : "0";
            }
            else
            {
                return $"{1000 / int.Parse(ImpactCycleFreq(RPM))}";
            }
        }

        /// <summary>
        /// Halving is integer division, and adding 0.5 makes Math.Round see a midpoint, which
        /// rounds to even: a cycle of 33 gives 16.5, so "16", while 34 gives 17.5, so "18".
        /// </summary>
        public string ImpactBlankTime([Optional]string rpmIn)
        {
            return rpmIn != RPM && rpmIn != null && rpmIn != ""
                ? $"{Math.Round((int.Parse(ImpactCycleTime(rpmIn)) / 2) + 0.5)}"
                : $"{Math.Round((int.Parse(ImpactCycleTime(RPM)) / 2) + 0.5)}";
        }

        public string ImpactResetTime([Optional]string rpmIn)
        {
            if (rpmIn != RPM && rpmIn != null && rpmIn != "")
            {
                // 960000 / RPM is integer division before the 0.5 is added: 1800 RPM gives 533,
                // then 533.5, which rounds to even as "534".
                return $"{Math.Round(960_000 / int.Parse(rpmIn) + 0.5)}";
            }
            else
            {
                return $"{Math.Round(960_000 / int.Parse(RPM) + 0.5)}";
            }
        }
        #endregion

        /// <summary>
        /// Check if Blank Time value is within range. Returns TRUE if it is.
        /// </summary>
        public bool ValidateBlankTime(string bTime, [Optional]string rpmIn)
        {
            if (bTime == string.Empty) return false;
            int minEventFreq;
            int postBlankMin = 1;
            if (rpmIn != RPM && rpmIn != null && rpmIn != "")
            {
                minEventFreq = int.Parse(rpmIn) / 60;
            }
            else
            {
                minEventFreq = int.Parse(RPM) / 60;
            }
            // The upper bound is one cycle in milliseconds: 1800 RPM gives 33, so blank times from
            // 1 to 33 pass. An RPM below 60 makes the frequency zero and the division throws.
            int postBlankMax = 1000 / minEventFreq;
            return int.Parse(bTime) < postBlankMin || int.Parse(bTime) > postBlankMax ? false : true;
        }

        /// <summary>
        /// Check if Delta value is within range. Returns TRUE if it is.
        /// </summary>
        public bool ValidateDelta(string delta)
        {
            if (delta == string.Empty) return false;
            // Accepts 0 to 15 inclusive; a non-numeric entry throws, since there is no catch here.
            return int.Parse(delta) < 0 || int.Parse(delta) > 15 ? false : true;
        }

        /// <summary>
        /// Check if Max Events value is within range. Returns TRUE if it is.
        /// </summary>
        public bool ValidateMaxEvents(string maxEvents)
        {
            if (maxEvents == string.Empty) return false;
            // Accepts 1 to 1023 inclusive.
            return int.Parse(maxEvents) < 1 || int.Parse(maxEvents) > 1023 ? false : true;
        }

        /// <summary>
        /// Check if RPM input is within range. Returns TRUE if it is.
        /// </summary>
        public bool ValidateRPM(string rpmInput)
        {
            int rpm;
            int minRPM = 120;
            int maxRPM = 6000;
            // A non-numeric or overflowing entry is caught and reported as invalid instead of
            // throwing.
            try
            {
                if (rpmInput == string.Empty) return false;
                rpm = int.Parse(rpmInput);
                return rpm < minRPM || rpm > maxRPM ? false : true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check if Threshold input is valid. Returns TRUE if it is.
        /// </summary>
        public bool ValidateThreshold(string thresholdIn)
        {
            // Parsed as a double, so fractional entries such as "12.5" pass when they are between
            // 1 and 4095 inclusive.
            double min = 1;
            double max = 4095;
            try
            {
                if (thresholdIn == string.Empty) 
                    return false;
                double threshold = double.Parse(thresholdIn);
                return threshold < min || threshold > max ? false : true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
