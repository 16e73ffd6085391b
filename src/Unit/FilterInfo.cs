/*
 * Holds one channel's filter selection: high- and low-pass IDs and labels, tap and checksum text
 * for the FIA1, FIA2, FIB1 and FIB2 sets, and a stored flag for each set.
 */
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Unit
{
    public class FilterInfo : BaseClass
    {
        public string HighPassID;
        public string LowPassID;
        public string HighPassFilter;
        public string LowPassFilter;
        public string FIA1Taps { get; set; } = "";
        public string FIA1CheckSum { get; set; } = "";
        public string FIA2Taps { get; set; } = "";
        public string FIA2CheckSum { get; set; } = "";
        public string FIB1Taps { get; set; } = "";
        public string FIB1CheckSum { get; set; } = "";
        public string FIB2Taps { get; set; } = "";
        public string FIB2CheckSum { get; set; } = "";
        public bool TapsStoredFIRA1;
        public bool TapsStoredFIRA2;
        public bool TapsStoredFIRB1;
        public bool TapsStoredFIRB2;

        public FilterInfo(string channel) => Channel = channel;
        public string Channel { get; set; }
        public string FilterDescription => HighPassFilter + " to " + LowPassFilter;
        /// <summary>
        /// The pass values are joined as they stand, so IDs "10" and "1000" give "10-1000". An
        /// unset field is null and joins as empty text, so FilterDescription with neither label set
        /// reads " to ".
        /// </summary>
        public string BandPassID => HighPassID + "-" + LowPassID;
    }
}
