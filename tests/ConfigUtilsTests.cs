/*
 * Pins the expected outputs of the relay delay and full-scale range helpers.
 */
using System.Globalization;
using _5580_Signal_Conditioner.Utils;
using Xunit;

namespace _5580_Signal_Conditioner.Tests
{
    /// <summary>
    /// The relay screen's delays and the full-scale range text behind the relay and home screens.
    /// </summary>
    public class ConfigUtilsTests
    {
        [Fact]
        public void RelayDelayIsShownInSeconds()
        {
            // Pins the culture so the expected "2.5" does not depend on the machine's decimal
            // separator.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // 250 becomes 2.5 and 300 becomes 3, so a whole result is written without a decimal
            // part.
            Assert.Equal("2.5", ConfigUtils.ConvertToSeconds("250"));
            Assert.Equal("3", ConfigUtils.ConvertToSeconds("300"));
        }

        [Fact]
        public void FullScaleTextGivesRangeAndUnits()
        {
            Assert.Equal((0, 10, "mils"), ConfigUtils.GetFSRInfo("0 - 10 mils"));
            // A lone value is read as the top of the range, with 0 as the bottom.
            Assert.Equal((0, 10, "mils"), ConfigUtils.GetFSRInfo("10 mils"));
            // The bracketed text after the units is left out of the units string.
            Assert.Equal((2, 3.5, "in/s"), ConfigUtils.GetFSRInfo("2 - 3.5 in/s (Integrated)"));
        }
    }
}
