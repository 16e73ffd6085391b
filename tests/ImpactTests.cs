/*
 * Pins Impact's input checks and the times it derives from RPM, either from the stored RPM or from
 * a typed one that takes its place.
 */
using _5580_Signal_Conditioner.Unit;
using Xunit;

namespace _5580_Signal_Conditioner.Tests
{
    /// <summary>
    /// The impact job: the RPM and threshold inputs it accepts and the times it derives from RPM.
    /// </summary>
    public class ImpactTests
    {
        [Fact]
        public void RpmAndThresholdInputsAreCheckedAgainstTheirRanges()
        {
            var impact = new Impact("ch1");

            // Both limits, 120 and 6000, are accepted. One past either limit, empty text and
            // non-numeric text are rejected.
            Assert.True(impact.ValidateRPM("120"));
            Assert.True(impact.ValidateRPM("6000"));
            Assert.False(impact.ValidateRPM("119"));
            Assert.False(impact.ValidateRPM("6001"));
            Assert.False(impact.ValidateRPM(""));
            Assert.False(impact.ValidateRPM("fast"));

            // The threshold must be a whole number from 1 to 4095. A fraction such as 0.5 is
            // rejected.
            Assert.True(impact.ValidateThreshold("1"));
            Assert.True(impact.ValidateThreshold("4095"));
            Assert.False(impact.ValidateThreshold("0.5"));
            Assert.False(impact.ValidateThreshold("4096"));
            Assert.False(impact.ValidateThreshold(""));
            Assert.False(impact.ValidateThreshold("high"));
        }

        [Fact]
        public void TimesComeFromTheStoredRpm()
        {
            var impact = new Impact("ch1") { RPM = "1200" };

            // At 1200 RPM: 60000 / 1200 = 50. The reset time, 800, is 16 cycles of 50.
            Assert.Equal("50", impact.ImpactCycleTime());
            Assert.Equal("26", impact.ImpactBlankTime(null));
            Assert.Equal("800", impact.ImpactResetTime());
        }

        [Fact]
        public void TimesFollowTheTypedRpmAndStopAtZeroBelowOneHertz()
        {
            var impact = new Impact("ch1") { RPM = "1200" };

            // The typed 1500 is used instead of the stored 1200: 60000 / 1500 = 40, and 16 × 40 =
            // 640.
            Assert.Equal("40", impact.ImpactCycleTime("1500"));
            Assert.Equal("640", impact.ImpactResetTime("1500"));
            // 30 RPM is half a revolution per second and gives 0.
            Assert.Equal("0", impact.ImpactCycleTime("30"));
        }
    }
}
