namespace _5580_Signal_Conditioner.Unit
{
    using System.Collections.Generic;
    using System.Linq;
    using Utils;

    /// <summary>
    /// Configuration model for one channel. It owns the special-option objects and derives the
    /// model code and probe classification from InputID and FullScaleID.
    /// </summary>
    public class NormevexUnit : BaseClass
    {
        public int DisplayedNumeral { get; set; } = -1;

        // Built on each read, so the range table follows the connected firmware's flag.
        private Settings _settings => new Settings();

        private readonly int _vibProbeHigh = 29;

        private readonly int _posProbeLow = 50;

        private readonly int _posProbeHigh = 78;

        string _formattedModel;

        public string HighPassFilter = "No Filter";

        public string LowPassFilter = "No Filter";

        public NormevexUnit(string channel)
        {
            Channel = channel;
            // Every sub-object is created here with the same channel name. RodDrop, Relays and
            // ReverseRotation also receive this unit.
            Filter = new FilterInfo(channel);
            Impact = new Impact(channel);
            RodDrop = new RodDrop(channel, this);
            Relay = new Relays(channel, this);
            RR = new ReverseRotation(channel, this);
            UnitSettings = new UnitSettings(channel);
            UnitInfo = new UnitInfo(channel);
        }

        public bool AfterReadFlag { get; set; }

        /// <summary>
        /// Is channel 'e' -> enabled or 'd' -> disabled.
        /// </summary>
        public string ChannelIsEnabled { get; set; }

        public string FactoryModel { get; set; }

        public int ChannelID { get; set; }

        /// <summary>
        /// Index of the channel preset
        /// </summary>
        public int CustomChannelID { get; set; }

        public string Channel { get; set; }

        public string InputID { get; set; }

        public string InputType { get; set; }

        public int FailSafe { get; set; }

        public string FullScaleID { get; set; }

        /// <summary>
        /// Full scale range description based on what specific signal conditioner is being configured.
        /// </summary>
        public string FullScaleDescription { get; set; }

        /// <summary>
        /// Beginning of the FSR range.
        /// </summary>
        public double RangeStart { get; set; }

        /// <summary>
        /// End of the FSR range.
        /// </summary>
        public double RangeEnd { get; set; }

        public string HighPassID { get; set; }

        public string LowPassID { get; set; }

        public string Mode { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Decimation factor for the lower bandpass filter. (Number of decimation taps).
        /// </summary>
        public int Decimation { get; set; }

        public string SensorOutputID { get; set; }

        /// <summary>
        /// Sensor output description based on what specific signal conditioner is being configured.
        /// </summary>
        public string SensorOutputDescription { get; set; }

        public string PulseID { get; set; }

        public string PulseDescription { get; set; }

        public string HazardousID { get; set; }

        public string HazardousDescription { get; set; }

        public string Units { get; set; }

        public string RelayID { get; set; }

        /// <summary>
        /// If unit display is currently set to metric units.
        /// </summary>
        public bool MetricUnitsEnabled { get; set; }

        public bool PositionMeasurement { get; set; }

        public string DeviceType { get; set; }

        public string RelayDescription => _settings.GetFSRValRange(InputID, FullScaleID);

        #region Special Options

        public FilterInfo Filter { get; set; }

        public Impact Impact { get; set; }

        public RodDrop RodDrop { get; set; }

        public Relays Relay { get; set; }

        public ReverseRotation RR { get; set; }

        public UnitSettings UnitSettings { get; set; }

        public UnitInfo UnitInfo { get; set; }
        #endregion

        /// <summary>
        /// 'Xyz-A-xyz1-xyz2-xyz3-xyz4-xyz5-xyz6-xyz7-xyz8' Formatted model number for the unit to be configured.
        /// </summary>
        public string FormattedModel
        {
            get
            {
                // Only "ch1" and "ch2" produce a model code; any other channel gives an empty
                // string. The ch2 code leaves out ChannelID, HazardousID and RelayID.
                switch (Channel)
                {
                    case "ch1":
                        return $"{DeviceType}-{ChannelID}-{InputID}-{FullScaleID}-{HighPassID}-{LowPassID}-{SensorOutputID}-{PulseID}-{HazardousID}-{RelayID}";
                    case "ch2":
                        return $"{DeviceType}-{InputID}-{FullScaleID}-{HighPassID}-{LowPassID}-{SensorOutputID}-{PulseID}";
                    default:
                        return "";
                }
            }
            set
            {
                // The getter never reads this field, so a value that is set is not returned.
                if (_formattedModel != value)
                {
                    _formattedModel = value;
                }
            }
        }

        /// <summary>
        /// The parts are joined with no separators.
        /// </summary>
        public string SetModel(string inputSignal, string inputFSR, string filter1, string filter2) => $"{ChannelID}{inputSignal}{inputFSR}{filter1}{filter2}";

        public bool AccelerometerInput() => InputID == "2";

        public bool ProximityInput() => InputID == "3";

        /// <summary>
        /// The probe checks read the first three characters of FullScaleID as a number. They throw
        /// if FullScaleID is shorter than three characters or those characters are not digits.
        /// </summary>
        public bool HasVibrationProbe() => int.Parse(FullScaleID.Substring(0, 3)) <= _vibProbeHigh;

        /// <summary>
        /// A position probe is a proximity input with a code from 50 to 78 inclusive. A speed probe
        /// is a proximity input with a code above 78.
        /// </summary>
        public bool HasPositionProbe() => ProximityInput() && int.Parse(FullScaleID.Substring(0, 3)) >= _posProbeLow && int.Parse(FullScaleID.Substring(0, 3)) <= _posProbeHigh;

        public bool HasSpeedProbe() => ProximityInput() && int.Parse(FullScaleID.Substring(0, 3)) > _posProbeHigh;

        public bool HasRelays() => RelayID != "0";

        public bool IsEnabled() => ChannelIsEnabled == "e";
        public bool IsDisabled() => ChannelIsEnabled == "d";
        
        /// <summary>
        /// A proximity input with a vibration probe is metric above code 20, and one with a
        /// position probe is metric above code 60. For other inputs only the first digit is
        /// checked: 3 and 7 are metric, 1 and 5 English.
        /// </summary>
        public bool IsMetricConfig()
        {
            return ProximityInput()
                ? HasVibrationProbe()
                    ? int.Parse(FullScaleID.Substring(0, 3)) > 20
                    :  HasPositionProbe() && int.Parse(FullScaleID.Substring(0, 3)) > 60
                : int.Parse(FullScaleID.Substring(0, 1)) == 3 || int.Parse(FullScaleID.Substring(0, 1)) == 7;
        }

        public string GetUnits()
        {
            // Unlike UpdateFSRInfo, this returns the units without storing them.
            var fsr = ConfigUtils.GetFSRInfo(_settings.GetFSRValRange(InputID, FullScaleID));
            return fsr.units;
        }

        public void UpdateFSRInfo()
        {
            var fsr = ConfigUtils.GetFSRInfo(_settings.GetFSRValRange(InputID, FullScaleID));
            RangeStart = fsr.min;
            RangeEnd = fsr.max;
            Units = fsr.units;
        }

        public bool HasPositionMeasurement() => _settings.PositionMeasurement(InputID, FullScaleID);

        /// <summary>
        /// True if any of Impact, RodDrop or ReverseRotation is enabled.
        /// </summary>
        public bool SpecialOptionsEnabled() => new List<bool> { Impact.Enabled, RodDrop.Enabled, RR.Enabled }.Any(b => b);
        public bool CH1Only() => ChannelID == 1;
        public bool CH2Compatible() => ChannelID == 2 || ChannelID == 3;
        /// <summary>
        /// Codes 000 to 004 count as impact ranges.
        /// </summary>
        public bool IsImpact() => int.Parse(FullScaleID.Substring(0, 3)) <= 4;

        public bool FSRNotMetricCompatible() => FullScaleID == "104V" || FullScaleID == "504V" || FullScaleID == "134V" || FullScaleID == "534V";
    }
}
