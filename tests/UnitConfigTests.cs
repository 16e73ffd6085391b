using _5580_Signal_Conditioner.Unit;
using Xunit;

namespace _5580_Signal_Conditioner.Tests
{
    /// <summary>
    /// The change-configuration and restore jobs: which probe a channel's input and range mean.
    /// </summary>
    public class UnitConfigTests
    {
        /// <summary>
        /// Builds a channel in which only the input type and the three-digit range code matter to
        /// the probe checks.
        /// </summary>
        private static UnitConfig Channel(string input, string range) =>
            new UnitConfig("ch1", "str1", "ch1", "pwon", "a") { InputSignalType = input, FullScaleRange = range };

        [Fact]
        public void PositionProbeIsRange050To078()
        {
            // With input 3, ranges 050 through 078 inclusive mean a position probe. 049 and 079 do
            // not.
            Assert.False(Channel("3", "049").HasPositionProbe());
            Assert.True(Channel("3", "050").HasPositionProbe());
            Assert.True(Channel("3", "078").HasPositionProbe());
            Assert.False(Channel("3", "079").HasPositionProbe());
        }

        [Fact]
        public void SpeedProbeIsAProximityInputAbove078()
        {
            // A speed probe needs input 3 and a range above 078. The same range on input 1 is not
            // one.
            Assert.True(Channel("3", "501").HasSpeedProbe());
            Assert.False(Channel("3", "078").HasSpeedProbe());
            Assert.False(Channel("1", "501").HasSpeedProbe());
            // Input 1 counts as velocity and input 2 as accelerometer.
            Assert.True(Channel("1", "102").VelocityInput());
            Assert.True(Channel("2", "102").AccelerometerInput());
        }
    }
}
