/*
 * Checks the feature flags that VersionManager sets from a firmware version string, and the
 * dash-separated user-model line. The flags are static, so each construction replaces what the one
 * before it set, and every test builds its own version before it asserts.
 */
using _5580_Signal_Conditioner.Utils;
using Xunit;

namespace _5580_Signal_Conditioner.Tests
{
    /// <summary>
    /// The connect job: the unit's firmware version and user-model line as the program reads them.
    /// </summary>
    public class ConnectReplyTests
    {
        [Fact]
        public void CurrentFirmwareTurnsOnItsFeatures()
        {
            // Only the construction matters here, since its results are read back through the
            // static properties.
            new VersionManager("2.6.74");

            Assert.False(VersionManager.LegacyFirmware);
            Assert.False(VersionManager.BackwardsCompatibility);
            Assert.True(VersionManager.NotOkAlarmCompatible);
            Assert.True(VersionManager.ImpactCompatible);
            Assert.True(VersionManager.StartupDelayCompatible);
            Assert.True(VersionManager.Power5485C);
            Assert.True(VersionManager.RelaysTwoDecimalPlaces);
            Assert.True(VersionManager.ReverseRotationCompatible);
        }

        [Fact]
        public void LegacyFirmwareKeepsFeaturesOff()
        {
            // A version with a colon suffix is still accepted and counts as legacy.
            new VersionManager("2.0.4:12");

            Assert.True(VersionManager.BackwardsCompatibility);
            Assert.True(VersionManager.LegacyFirmware);
            Assert.False(VersionManager.NotOkAlarmCompatible);
            Assert.False(VersionManager.ImpactCompatible);
        }

        [Fact]
        public void OlderUnitReadAfterCurrentOneHasItsFeaturesOff()
        {
            new VersionManager("2.6.74");
            // Reading 2.6.64 after 2.6.74 must turn off the features that 2.6.74 had turned on.
            new VersionManager("2.6.64");

            // At 2.6.64 the NotOk alarm is on but impact, startup delay and reverse rotation are
            // off.
            Assert.True(VersionManager.LegacyFirmware);
            Assert.True(VersionManager.NotOkAlarmCompatible);
            Assert.False(VersionManager.ImpactCompatible);
            Assert.False(VersionManager.StartupDelayCompatible);
            Assert.False(VersionManager.ReverseRotationCompatible);

            // One step lower, 2.6.63, also turns off the NotOk alarm, so 2.6.64 is its lowest
            // version.
            new VersionManager("2.6.63");

            Assert.False(VersionManager.NotOkAlarmCompatible);
        }

        [Fact]
        public void UserModelLineSplitsIntoNamedFields()
        {
            // The nine dash-separated values lose their trailing line break. Positions 0, 1, 2, 5
            // and 8 are read back by name.
            var dict = ConfigUtils.ConfigDict("1-2-102-0-0-100-0-0-2\r\n");

            Assert.Equal("1", dict["chConfig"]);
            Assert.Equal("2", dict["inSignal"]);
            Assert.Equal("102", dict["fsRange"]);
            Assert.Equal("100", dict["sensIn"]);
            Assert.Equal("2", dict["relayOut"]);
            // Joining gives back the first eight values without relayOut or the line break.
            Assert.Equal("1-2-102-0-0-100-0-0", ConfigUtils.JoinConfigDict(dict));
        }
    }
}
