/*
 * Holds a channel's firmware version and serial number as text, both "0" until set.
 */
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Unit
{
    public class UnitInfo : BaseClass
    {
        public string FirmwareVersion { get; set; } = "0";
        public string SerialNo { get; set; } = "0";

        public UnitInfo(string channel) => Channel = channel;
        public string Channel { get; set; }
    }
}
