/*
 * Keeps one channel's relay alarm settings as text and converts between levels, which are
 * percentages of the parent unit's measuring span, and values in the unit's own range. Setting any
 * of the four threshold levels goes through SetThresholdLevel, which calls ConvertToRangeValue.
 * That method picks a conversion from the unit's state: rod drop first, then position probe, speed
 * probe, and then proximity or impact. ScaleRelayParameters turns four raw inputs into levels,
 * using RelayPositionScale for position probes and RelayScale otherwise. All range and probe reads
 * go through the NormevexUnit given to the constructor.
 */
using System;
using System.Linq;
using System.Windows;
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Unit
{
    public class Relays : BaseClass
    {
        /// <summary>
        /// The parent unit whose RangeStart, RangeEnd, probe type, rod drop and impact settings
        /// drive every conversion here; the constructor sets it once.
        /// </summary>
        private readonly NormevexUnit _sigCond;
        public string AlertContact { get; set; } = "rly2";
        public string DangerContact { get; set; } = "rly1";
        /// <summary>
        /// ConvertToRangeValue divides levels by 100 and applies them to the span, so on a 0–200
        /// range the default alert level 25 converts to 50 and the danger level 50 converts to 100.
        /// </summary>
        private string _alertThresholdLevel = "25";
        private string _alertUnderThresholdLevel = "125";
        private string _dangerThresholdLevel = "50";
        private string _dangerUnderThresholdLevel = "125";
        public string AlertDelayTime { get; set; } = "300";
        public string DangerDelayTime { get; set; } = "300";
        public string NormallyFailSafeContact { get; set; } = "0";
        public string AlertLatch { get; set; } = "d";
        public string DangerLatch { get; set; } = "d";
        public string AlertSensorNotOk { get; set; } = "d";
        public string DangerSensorNotOk { get; set; } = "d";
        public string AlertFSRNotOk { get; set; } = "d";
        public string DangerFSRNotOk { get; set; } = "d";
        public string StartupTimeDelay { get; set; } = "0";
        public string AlertNotOkStatus = "d";
        public string DangerNotOkStatus = "d";
        /// <summary>
        /// SetThresholdLevel writes these alongside each level. The public ...Value properties
        /// convert the level again on every read.
        /// </summary>
        private string _alertThresholdValue;
        private string _alertUnderThresholdValue;
        private string _dangerThresholdValue;
        private string _dangerUnderThresholdValue;

        public Relays(string channel, NormevexUnit sigCond)
        {
            Channel = channel;
            _sigCond = sigCond;
        }

        /// <summary>
        /// The span plus RangeStart reduces to RangeEnd, so this is RangeEnd times 1.25, rounded; a
        /// 20–80 range gives 100.
        /// </summary>
        public double MaxOverUnderValue => Math.Round(((_sigCond.RangeEnd - _sigCond.RangeStart) + _sigCond.RangeStart) * 1.25);
        public string Channel { get; set; }
        public string AlertThresholdLevel
        {
            get => _alertThresholdLevel;
            set => SetThresholdLevel(ref _alertThresholdLevel, ref _alertThresholdValue, value);
        }
        /// <summary>
        /// The value is recomputed from the level on each read, so it follows later changes to the
        /// unit's range or probe type without the level being set again.
        /// </summary>
        public string AlertThresholdValue => $"{ConvertToRangeValue(_alertThresholdLevel)}";

        public string AlertUnderThresholdLevel
        {
            get => _alertUnderThresholdLevel;
            set => SetThresholdLevel(ref _alertUnderThresholdLevel, ref _alertUnderThresholdValue, value);
        }
        public string AlertUnderThresholdValue => $"{ConvertToRangeValue(_alertUnderThresholdLevel)}";
        public string DangerThresholdLevel
        {
            get => _dangerThresholdLevel;
            set => SetThresholdLevel(ref _dangerThresholdLevel, ref _dangerThresholdValue, value);
        }
        public string DangerThresholdValue => $"{ConvertToRangeValue(_dangerThresholdLevel)}";
        public string DangerUnderThresholdLevel
        {
            get => _dangerUnderThresholdLevel;
            set => SetThresholdLevel(ref _dangerUnderThresholdLevel, ref _dangerUnderThresholdValue, value);
        }
        public string DangerUnderThresholdValue => $"{ConvertToRangeValue(_dangerUnderThresholdLevel)}";

        /// <summary>
        /// Both fields are passed by ref so the four properties can share one routine. An equal
        /// value leaves both fields untouched. A new value is stored before it is converted, so a
        /// level that does not parse throws from the setter after the level has already changed.
        /// </summary>
        private void SetThresholdLevel(ref string thresholdLevelField, ref string thresholdValueField,
                                       string value)
        {
            if (thresholdLevelField != value)
            {
                thresholdLevelField = value;
                thresholdValueField = $"{ConvertToRangeValue(thresholdLevelField)}";
            }
        }
        /// <summary>
        /// A level that does not parse as a number is skipped rather than throwing.
        /// </summary>
        public bool HasFiftyPercentTrigger()
        {
            // Rod drop relays depend on this check, since 50 is the midpoint of the 0-100 scale.
            // Levels are compared as numbers, so the two-decimal "50.00" counts too.
            return new[] { AlertThresholdLevel, AlertUnderThresholdLevel,
                    DangerThresholdLevel, DangerUnderThresholdLevel }.Any(level => double.TryParse(level, out var value) && value == 50);
        }
        /// <summary>
        /// Returns the x100 input value to output between 4 to 20 mA.
        /// </summary>
        /// <param name="inputValue"></param>
        public string RelayScale(string inputValue)
        {
            // GetFSRInfo reads the unit's relay description; only the full-scale value and its
            // units are used here.
            var (_, FSValue, FSVUnits) = ConfigUtils.GetFSRInfo(_sigCond.RelayDescription);
            double calcValue = 100 * double.Parse(inputValue);
            // Units of "impacts", in any case, divide by a fixed 16; any other units divide by the
            // full-scale value. For example, input "5" with a full scale of 10 gives 100 × 5 / 10
            // = 50.
            double denominator = FSVUnits.ToLower() == "impacts" ? 16 : FSValue;
            try
            {
                calcValue /= denominator;
                // Dividing a double by zero gives Infinity or NaN rather than an exception, so a
                // zero full-scale value is only logged and the non-finite value is still returned.
                if (double.IsInfinity(calcValue) || double.IsNaN(calcValue))
                {
                    Console.WriteLine($"Relay Scale: denominator is {calcValue}");
                }
            }
            catch
            {
                MessageBox.Show("Scaling Error.", "Relay Settings",
                           MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Math.Round rounds halves to even by default, so 12.5 becomes "12" in whole-number
            // mode. Two-decimal mode formats with F2, giving "50.00".
            return VersionManager.RelaysTwoDecimalPlaces ? $"{Math.Round(calcValue, 2):F2}"
                                                         : $"{Math.Round(calcValue)}";
        }

        /// <summary>
        /// Returns the x100 input value to output between 4 to 20 mA.
        /// Scale does not 0 - 100 %, but full scale range.
        /// </summary>
        /// <param name="inputValue"></param>
        public string RelayPositionScale(string inputValue)
        {
            double calVal = 0;
            try
            {
                // The case is chosen by the range text built from RangeStart and RangeEnd, which
                // must match a listed pair exactly. Any other range leaves the result at 0. An
                // input that fails to parse also gives 0, after a warning.
                switch ($"{_sigCond.RangeStart}-{_sigCond.RangeEnd}")
                {
                    // Each case maps the range linearly onto 0–100. For 30–70, input 30 gives 0,
                    // 50 gives 50 and 70 gives 100 before rounding to a whole number.
                    case "30-70":
                        calVal = (double.Parse(inputValue) * 2.5) - 75;
                        break;
                    case "20-80":
                        // Rounded slopes such as 1.667 land only near the ends (80 gives 100.02);
                        // the final whole-number rounding absorbs the gap.
                        calVal = (double.Parse(inputValue) * 1.667) - 33.34;
                        break;
                    case "10-90":
                        calVal = (double.Parse(inputValue) * 1.250) - 12.50;
                        break;
                    case "10-50":
                        calVal = (double.Parse(inputValue) * 2.5) - 25;
                        break;
                    case "20-70":
                        calVal = (double.Parse(inputValue) * 2.0) - 40;
                        break;
                    case "10-60":
                        calVal = (double.Parse(inputValue) * 2.0) - 20;
                        break;
                    case "20-160":
                        calVal = (double.Parse(inputValue) * 0.714) - 14.24;
                        break;
                    case "20-180":
                        calVal = (double.Parse(inputValue) * 0.625) - 12.50;
                        break;
                    case "750-1750":
                        calVal = (double.Parse(inputValue) * 0.1) - 75;
                        break;
                    case "500-2000":
                        calVal = (double.Parse(inputValue) * 0.0666) - 33.4;
                        break;
                    case "250-2250":
                        calVal = (double.Parse(inputValue) * 0.05) - 12.5;
                        break;
                    case "250-1250":
                        calVal = (double.Parse(inputValue) * 0.1) - 25;
                        break;
                    case "500-1750":
                        calVal = (double.Parse(inputValue) * 0.08) - 40;
                        break;
                    case "250-1500":
                        calVal = (double.Parse(inputValue) * 0.08) - 20;
                        break;
                    case "500-4000":
                        calVal = (double.Parse(inputValue) * 0.0286) - 14.3;
                        break;
                    case "500-4500":
                        calVal = (double.Parse(inputValue) * 0.025) - 12.5;
                        break;
                }
            }
            catch
            {
                MessageBox.Show("Scaling Error.", "Relay Settings - Position",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return $"{Math.Round(calVal, 0)}";
        }

        /// <summary>
        /// This returns the equivalent full scale value from the 100 representation of the input.
        /// </summary>
        /// <param name="relayValue"></param>
        public double ConvertToRangeValue(string relayValue)
        {
            // nominalValue is the level's share of the span, measured from RangeStart. On a 20–80
            // range, "75" gives 60 × 0.75 = 45. Two-decimal mode rounds it to hundredths, except
            // on speed probes.
            double nominalValue;
            if (VersionManager.RelaysTwoDecimalPlaces && !_sigCond.HasSpeedProbe())  // Achtung: Speed Probe should not have decimals
            {
                nominalValue = Math.Round((_sigCond.RangeEnd - _sigCond.RangeStart) * (double.Parse(relayValue) / 100), 2);
            }
            else
            {
                nominalValue = (_sigCond.RangeEnd - _sigCond.RangeStart) * (double.Parse(relayValue) / 100);
            }

            double relayValueField;
            // Rod drop is tested first, so it overrides every probe type below. The result is the
            // distance from the range midpoint, positive above it. On 20–80 (midpoint 50), level
            // 75 gives 45 + 20 = 65, then 50 − 65 = −15, negated to 15.
            if (_sigCond.RodDrop.Enabled)
            {
                // Some Relay Setters might require a negative or positive value.
                relayValueField = -Math.Round(_sigCond.RodDrop.HalfScaleRange - (nominalValue + _sigCond.RangeStart));
            }
            else if (_sigCond.HasPositionProbe())
            {
                // Position values are absolute readings rounded to whole units, so level 75 on
                // 20–80 gives 65.
                relayValueField = Math.Round(nominalValue + _sigCond.RangeStart);
            }
            else if (_sigCond.HasSpeedProbe())
            {
                // Rounded to a whole RPM after the start is added, so 15.9 + 20 gives 36.
                relayValueField = Math.Round(nominalValue + _sigCond.RangeStart, 0);
            }
            else if (_sigCond.ProximityInput() || (!_sigCond.ProximityInput() && !_sigCond.Impact.Enabled))
            {
                // Proximity inputs, and inputs without impact, keep the span-relative value with
                // no RangeStart added, so level 75 on 20–80 returns 45.
                relayValueField = nominalValue;
            }
            else if (!_sigCond.ProximityInput() && _sigCond.Impact.Enabled)
            {
                // Only a non-proximity input with impact enabled reaches this branch. It converts
                // the raw level text and does not use nominalValue.
                relayValueField = ConfigUtils.ConvertToImpactValue(relayValue);
            }
            else
            {
                relayValueField = nominalValue;
            }
            return relayValueField;
        }

        /// <summary>
        /// This method contains the scaling methods, not the definitions, updates relay properties.
        /// </summary>
        /// <param name="DangerLevel"></param>
        /// <param name="AlertLevel"></param>
        /// <param name="DangerUnder"></param>
        /// <param name="AlertUnder"></param>
        public bool ScaleRelayParameters(string DangerLevel, string AlertLevel, string DangerUnder, string AlertUnder)
        {
            // Scales the 0 - 100 values to be acceptable by UI on display.  Depending on the value, either scale is different.
            if (_sigCond.HasPositionProbe())
            {
                DangerThresholdLevel = RelayPositionScale(DangerLevel);
                AlertThresholdLevel = RelayPositionScale(AlertLevel);
                AlertUnderThresholdLevel = RelayPositionScale(AlertUnder);
                DangerUnderThresholdLevel = RelayPositionScale(DangerUnder);
            }
            else
            {
                // Forces Under thresholds to 125, as those thresholds are not used.
                AlertUnderThresholdLevel = "125";
                DangerUnderThresholdLevel = "125";
                AlertThresholdLevel = RelayScale(AlertLevel);
                DangerThresholdLevel = RelayScale(DangerLevel);
            }
            return true;
        }
    }
}
