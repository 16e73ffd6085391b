/*
 * Parses a firmware version string into hardware, major, minor and build numbers and sets static
 * feature flags from them. The constructor splits the string on '.' and ':', fills the instance
 * numbers and calls SetFlags. As a result, the static flags reflect the last instance that ran
 * SetFlags.
 */
using System;

namespace _5580_Signal_Conditioner.Utils
{
    public class VersionManager
    {
        /// <summary>
        /// These flags are static. SetFlags starts them from these defaults for each version, so
        /// one device's version does not carry over to the next.
        /// </summary>
        public static bool LegacyFirmware { get; set; } = true;
        public static bool BackwardsCompatibility { get; set; } = false;
        public static bool NotOkAlarmCompatible { get; set; } = false;
        public static bool ImpactCompatible { get; set; } = false;
        public static bool StartupDelayCompatible { get; set; } = false;
        public static bool Power5485C { get; set; } = false;
        public static bool RelaysTwoDecimalPlaces { get; set; } = false;
        public static bool ReverseRotationCompatible { get; set; } = false;
        /// <summary>
        /// Stays 999 when the string has only three parts, which keeps such versions out of the
        /// BackwardsCompatibility branch.
        /// </summary>
        public int Build { get; set; } = 999;

        public string FWVersion { get; set; }
        public int Hardware { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }

        public VersionManager(string fwVersion)
        {
            // Example: "2.6.66:12" gives Hardware 2, Major 6, Minor 66 and Build 12. Fewer than
            // three parts, or a non-numeric part, makes this throw.
            string[] vals = fwVersion.Split('.', ':');
            FWVersion = fwVersion;
            Hardware = int.Parse(vals[0]);
            Major = int.Parse(vals[1]);
            Minor = int.Parse(vals[2]);
            if (vals.Length > 3) Build = int.Parse(vals[3]);
            SetFlags();
        }

        public void SetFlags()
        {
            LegacyFirmware = true;
            BackwardsCompatibility = false;
            NotOkAlarmCompatible = false;
            ImpactCompatible = false;
            StartupDelayCompatible = false;
            Power5485C = false;
            RelaysTwoDecimalPlaces = false;
            ReverseRotationCompatible = false;
            // The first branch needs all four limits at once, as in 1.0.4:50, and returns with
            // every other flag at its default.
            if(Hardware <= 2 && Major == 0 && Minor <= 4 && Build <= 53)
            {
                BackwardsCompatibility = true;
                return;
            } else if(Hardware >= 2 && Major >= 6 && Minor >= 64)
            {
                // Each part is compared on its own against 2, 6 and 64. Features then switch on by
                // Minor, and each higher threshold adds to the ones below it.
                NotOkAlarmCompatible = true;
                // Hardware 102 turns Power5485C on from Minor 64, before the Minor 69 rule that
                // turns it on for any hardware. For example, 102.6.65 sets NotOkAlarmCompatible
                // and Power5485C and clears LegacyFirmware.
                if(Hardware == 102)
                {
                    Power5485C = true;
                }
                if(Minor >= 65)
                {
                    LegacyFirmware = false;
                }
                if(Minor >= 66)
                {
                    ImpactCompatible = true;
                }
                if(Minor >= 68)
                {
                    StartupDelayCompatible = true;
                }
                if(Minor >= 69)
                {
                    Power5485C = true;
                }
                if (Minor >= 71)
                {
                    RelaysTwoDecimalPlaces = true;
                }
                if (Minor >= 73)
                {
                    ReverseRotationCompatible = true;
                }
            } else // (Version < 6.64)
            {
                // LegacyFirmware is already true from the reset above, and no other flag is set
                // here.
                LegacyFirmware = true;
            }
        }
    }
}
