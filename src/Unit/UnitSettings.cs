/*
 * Holds a channel's SIL approval text and a flag marking the channel as a SIL device.
 */
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Unit
{
    public class UnitSettings : BaseClass
    {
        public UnitSettings(string channel) => Channel = channel;
        public string Channel { get; set; }
        public string SILApproved { get; set; }
        public bool SILDevice { get; set; }
    }
}
