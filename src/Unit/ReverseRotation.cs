/*
 * Holds one channel's reverse-rotation settings and reports whether the parent unit allows them,
 * based on its speed probe, pulse ID and full-scale ID.
 */
using System;
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Unit
{
    public class ReverseRotation : BaseClass
    {
        public int Angle { get; set; } = 90;
        private readonly NormevexUnit _sigCond;

        public ReverseRotation(string channel, NormevexUnit sigCond)
        {
            Channel = channel;
            _sigCond = sigCond;
        }
        public string Channel { get; set; }
        public bool Enabled { get; set; }
        public int DirectionValue { get; set; }
        public string Direction
        {
            get
            {
                // Only 1 maps to "CCW"; 0 and every other value read as "CW".
                switch (DirectionValue)
                {
                    case 0: return "CW";
                    case 1: return "CCW";
                    default: return "CW";
                }
            }
        }
        private bool SpeedEnable => _sigCond.HasSpeedProbe();
        private bool ValidPulseID => _sigCond.PulseID == "1";

        /// <summary>
        /// True only when the unit has a speed probe and a PulseID of exactly "1".
        /// </summary>
        public bool Compatible => SpeedEnable && ValidPulseID;

        public bool ValidRPM()
        {
            // FullScaleID must match one of these four IDs exactly, including case.
            string[] rpmFullScale = { "501P", "202P", "362P", "402P" };
            return Array.Exists(rpmFullScale, element => element == _sigCond.FullScaleID);
        }
    }
}
