/*
 * Derives rod drop figures for one channel from four text inputs (Probe, Piston, QMath and Zero),
 * combined with the parent unit's range, full-scale ID and sensor output, and validates user
 * entries with message boxes. The ratio of L2Input to L1Input converts between relay threshold
 * values and rod drop values: the ...RDValue properties multiply by it, and CalculateAlarmLevels
 * divides by it around HalfScaleRange. Relays.ConvertToRangeValue reads HalfScaleRange back when
 * Enabled is set, so both classes share state through the unit. The properties built on the four
 * inputs parse them on every read and throw while they are unset or not numeric. Calculated is the
 * exception, returning 0 instead.
 */
using _5580_Signal_Conditioner.Utils;
using System;
using System.Reflection;
using System.Windows;

namespace _5580_Signal_Conditioner.Unit
{
    public class RodDrop : BaseClass
    {
        private readonly NormevexUnit _sigCond;

        public RodDrop(string channel, NormevexUnit sigCond)
        {
            Channel = channel;
            _sigCond = sigCond;
        }
        public string Channel { get; private set; }
        public bool Enabled { get; set; }
        public string Probe { get; set; }
        public string Piston { get; set; }
        public string QMath { get; set; }
        public string Zero { get; set; }
        /// <summary>
        /// Half the span: 20–80 gives 30, and HalfScaleRange adds RangeStart to reach the midpoint
        /// 50. Dividing by 2d forces floating division, so an odd span such as 0–75 halves to 37.5.
        /// </summary>
        private double HalfRangeInterval => (_sigCond.RangeEnd - _sigCond.RangeStart) / 2d;
        public double HalfScaleRange => HalfRangeInterval + _sigCond.RangeStart;
        /// <summary>
        /// With Ratio 3, MaxScaleRange on 20–80 is 30 × 3 = 90.
        /// </summary>
        public double MaxScaleRange => Math.Round(HalfRangeInterval * Ratio);
        public double MidRangeFSVolts => MidRangeFSV(_sigCond.FullScaleID);
        /// <summary>
        /// Probe "10", Piston "30" and QMath "1" give L1Input 10, L2Input 30 and Ratio 3. Each
        /// input is divided by QMath and rounded to two places before the ratio is rounded to
        /// three. A zero QMath or Probe gives Infinity or NaN, not an exception.
        /// </summary>
        public double Ratio => Math.Round(L2Input / L1Input, 3);
        public double L1Input => Math.Round(double.Parse(Probe) / double.Parse(QMath), 2);
        public double L2Input => Math.Round(double.Parse(Piston) / double.Parse(QMath), 2);
        /// <summary>
        /// Zero "50" with QMath "1" gives 50 / 100 × 16 + 1 = 9, and RPZeroWear reverses it: 9 ×
        /// 6.25 − 6.25 = 50.
        /// </summary>
        public double RPInput => Math.Round(double.Parse(Zero) / double.Parse(QMath) / 100 * 16 + 1, 2);
        public double RPZeroWear => Math.Round(Math.Abs(RPInput * 6.25) - 6.25, 2);

        public string SensorOutput
        {
            get
            {
                // While the unit is enabled, this returns the first three characters of the unit's
                // sensor output description; Substring throws if the description is shorter.
                // Calculated parses the result as a number, and the validators compare it with
                // "200". A disabled unit reads as "100".
                if (_sigCond.IsEnabled())
                {
                    return _sigCond.SensorOutputDescription.Substring(0, 3);
                }
                else
                {
                    return "100";
                }
            }
        }

        /// <summary>
        /// True only when the unit has relays and one of its four relay levels equals 50.
        /// </summary>
        public bool SetRelays => _sigCond.HasRelays() && _sigCond.Relay.HasFiftyPercentTrigger();

        /// <summary>
        /// Relay values already come from Relays.ConvertToRangeValue, and scaling by Ratio turns
        /// them into rod drop values: threshold value 15 with Ratio 3 gives 45. The under values
        /// keep their sign, while the over values below are made positive.
        /// </summary>
        public double UnderDangerRDValue => Math.Round(double.Parse(_sigCond.Relay.DangerUnderThresholdValue) * Ratio);
        public double UnderAlertRDValue => Math.Round(double.Parse(_sigCond.Relay.AlertUnderThresholdValue) * Ratio);
        public double DangerRDValue => Math.Abs(Math.Round(double.Parse(_sigCond.Relay.DangerThresholdValue) * Ratio));
        public double AlertRDValue => Math.Abs(Math.Round(double.Parse(_sigCond.Relay.AlertThresholdValue) * Ratio));
        public double Calculated
        {
            get
            {
                try
                {
                    double multiplier = double.Parse(SensorOutput) * 0.001; // 200 = 0.2
                    // Subtracting the negated magnitude adds |RPInput| to the negative midpoint
                    // value. With output "200", ID "050P" (−9), RPInput 10 and L2/L1 of 3, this is
                    // (−9 + 10) / 0.2 × 3 = 15. It uses the two-place L1Input and L2Input
                    // directly, not the three-place Ratio.
                    double result = (MidRangeFSVolts - -Math.Abs(RPInput)) / multiplier * (L2Input / L1Input);
                    return Math.Round(result, 2);
                }
                catch (Exception)
                {
                    // Failures such as unset inputs or a short sensor output description are
                    // logged and turned into 0, so reading the property does not throw for them.
                    Console.WriteLine($"RodDrop {MethodBase.GetCurrentMethod().Name} is null, returning 0.");
                    return 0;
                }
            }
        }

        /// <summary>
        /// This method calculates the four alarm levels, returns a Tuple Struct, where the first value corresponds to
        /// the Alert alarm, second value related to Danger alarm, third and fourth Under thresholds.
        /// </summary>
        /// <param name="alertInput"></param>
        /// <param name="dangerInput"></param>
        /// <param name="alertUnderInput"></param>
        /// <param name="dangerUnderInput"></param>
        public (string, string, string, string) CalculateAlarmLevels(string alertInput, string dangerInput, string alertUnderInput, string dangerUnderInput)
        {
            // This reverses the ...RDValue properties. Each input is divided by Ratio and rounded,
            // then placed above the midpoint for the over levels or below it for the under levels,
            // whose sign is dropped. With Ratio 3 on 20–80 (midpoint 50), alert "45" gives 65, and
            // alert under "45" or "−45" gives 35.
            string alertALevelField = $"{Math.Round(double.Parse(alertInput) / Ratio) + HalfScaleRange}";
            string dangerALevelField = $"{Math.Round(double.Parse(dangerInput) / Ratio) + HalfScaleRange}";
            string alertUALevelField = $"{HalfScaleRange - Math.Round(Math.Abs(double.Parse(alertUnderInput) / Ratio))}";
            string dangerUALevelField = $"{HalfScaleRange - Math.Round(Math.Abs(double.Parse(dangerUnderInput) / Ratio))}";
            return (alertALevelField, dangerALevelField, alertUALevelField, dangerUALevelField);
        }

        /// <summary>
        /// Checks that the L1 and L2 values are positive and L1 is not greater than L2.
        /// </summary>
        public bool ValidateL1L2Input(string L1InputValue, string L2InputValue)
        {
            // Should not include 0 since it's invalid.
            try
            {
                // Empty text is checked first so a field-specific message can be shown. Null does
                // not equal string.Empty and instead fails in double.Parse, landing in the generic
                // catch. Checks stop at the first failure, so only one message appears.
                if (L1InputValue == string.Empty)
                {
                    MessageBox.Show("Please enter a value for L1.", "Rod Drop",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                if (L2InputValue == string.Empty)
                {
                    MessageBox.Show("Please enter a value for L2.", "Rod Drop",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                double l1InputValue = double.Parse(L1InputValue);
                double l2InputValue = double.Parse(L2InputValue);
                if (l1InputValue <= 0 || l2InputValue <= 0)
                {
                    MessageBox.Show("Please check the values entered are correct.", "Rod Drop",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                // Equal values pass, giving a Ratio of 1.
                if (l1InputValue > l2InputValue)
                {
                    MessageBox.Show("Value for L1 cannot be greater than L2.", "Rod Drop",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            catch
            {
                MessageBox.Show("Please check the values entered are correct.", "Rod Drop",
                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method checks if the RP value is within the range allowed for the sensor output and full scale.
        /// </summary>
        public bool ValidateRPInput(string RPvalue)
        {
            // Limits start at 6–12 and are replaced when the sensor output and full-scale ID match
            // a row. IDs are grouped in pairs that share limits, and unlisted IDs keep 6–12.
            double minValue = 6, maxValue = 12;

            // Output "200" selects the first table; any other output, including the disabled
            // default "100", selects the second.
            if (SensorOutput == "200")
            {
                switch (_sigCond.FullScaleID)
                {
                    case "050P":
                    case "070P":
                        minValue = 8;
                        maxValue = 10;
                        break;
                    case "051P":
                    case "071P":
                        minValue = 7.5;
                        maxValue = 10.5;
                        break;
                    case "052P":
                    case "072P":
                        minValue = 7;
                        maxValue = 11;
                        break;
                    case "053P":
                    case "073P":
                        minValue = 4;
                        maxValue = 6;
                        break;
                    case "054P":
                    case "074P":
                        minValue = 6.75;
                        maxValue = 9.25;
                        break;
                    case "055P":
                    case "075P":
                        minValue = 4.75;
                        maxValue = 7.25;
                        break;
                    default:// Default values will be using (6d, 12 +/- 0)
                        break;
                }
            }
            else
            {
                switch (_sigCond.FullScaleID)
                {
                    case "050P":
                    case "070P":
                        minValue = 3.5;
                        maxValue = 4.5;
                        break;
                    case "051P":
                    case "071P":
                        minValue = 3.25;
                        maxValue = 4.75;
                        break;
                    case "054P":
                    case "074P":
                        minValue = 2.88;
                        maxValue = 4.13;
                        break;
                    case "057P":
                    case "077P":
                        minValue = 6.25;
                        maxValue = 9.75;
                        break;
                    case "058P":
                    case "078P":
                        minValue = 7;
                        maxValue = 11;
                        break;
                    default:// Default values will be using (6d, 12 +/- 0)
                        break;
                }
            }

            try
            {
                if (RPvalue == string.Empty)
                {
                    MessageBox.Show("Please enter a value for RP.", "Rod Drop",
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                // The magnitude is checked, so "−9" passes wherever "9" does, and both bounds are
                // inclusive. For example, output "200" with ID "053P" allows 4–6, so 7 is rejected
                // and the message shows those limits.
                double rpValue = Math.Abs(double.Parse(RPvalue));
                if (rpValue < minValue || rpValue > maxValue)
                {
                    MessageBox.Show($"RP value must be between {minValue} - {maxValue}.", $"CH{_sigCond.CustomChannelID} - Rod Drop",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            catch
            {
                MessageBox.Show("Please check the value entered for RP.", $"CH{_sigCond.CustomChannelID} - Rod Drop",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the negative midpoint value that Calculated offsets by |RPInput|. It splits on
        /// SensorOutput "200" and paired full-scale IDs as ValidateRPInput does, and any unlisted
        /// ID keeps −9.
        /// </summary>
        private double MidRangeFSV(string fullscaleID)
        {
            double midRangeValue = -9;
            if (SensorOutput == "200")
            {
                switch (fullscaleID)
                {
                    case "050P":
                    case "070P":
                    case "051P":
                    case "071P":
                    case "052P":
                    case "072P":
                        midRangeValue = -9;
                        break;
                    case "053P":
                    case "073P":
                        midRangeValue = -5;
                        break;
                    case "054P":
                    case "074P":
                        midRangeValue = -8;
                        break;
                    case "055P":
                    case "075P":
                        midRangeValue = -6;
                        break;
                }
            }
            else
            {
                switch (fullscaleID)
                {
                    case "050P":
                    case "070P":
                        midRangeValue = -4;
                        break;
                    case "051P":
                    case "071P":
                        midRangeValue = -4;
                        break;
                    case "054P":
                    case "074P":
                        midRangeValue = -3.5;
                        break;
                    case "057P":
                    case "077P":
                        midRangeValue = -8;
                        break;
                    case "058P":
                    case "078P":
                        midRangeValue = -9;
                        break;
                }
            }
            return midRangeValue;
        }

        /// <summary>
        /// Uses the same formula as Calculated, but on caller-supplied text and midpoint, without
        /// rounding. With MidRangeFS −9, RP "10", L1 "10", L2 "30" and output "200", it returns 15,
        /// up to floating-point error.
        /// </summary>
        public string RDCalculated(string L1Input, string L2Input, string RPInput, double MidRangeFS)
        {
            try
            {
                double multiplier = double.Parse(SensorOutput) * 0.001; // 200 = 0.2
                double result = (MidRangeFS + Math.Abs(double.Parse(RPInput))) / multiplier * (double.Parse(L2Input) / double.Parse(L1Input));
                Console.WriteLine($"RDValue from RDCalculated - {result}");
                // These log lines read Calculated and RPZeroWear from the stored inputs, not the
                // arguments. RPZeroWear throws on an unset Zero or QMath; the catch below handles
                // that and returns an empty string.
                Console.WriteLine($"Calculated value from Calculated - {Calculated}");
                Console.WriteLine($"ZeroWearRP From Class - {RPZeroWear}");
                return result.ToString();
            }
            catch
            {
                MessageBox.Show("Rod Drop calculation error.", "Rod Drop",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return "";
            }
        }
    }
}
