using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using _5580_Signal_Conditioner.Unit;

namespace _5580_Signal_Conditioner.DB
{
    /// <summary>
    /// Entity for the Signal_FullScaleRange table, mapped by name once pluralizing is turned off.
    /// Unlike the filter table, its range bounds are integers.
    /// </summary>
    public class Signal_FullScaleRange
    {
        public long ID { get; set; }

        /// <summary>
        /// Description for FSR. Only used for database searching by range values not be unit. (String)
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Starting Range value. (Integer)
        /// </summary>
        public int RangeStart { get; set; }

        /// <summary>
        /// Ending Range value. (Integer)
        /// </summary>
        public int RangeEnd { get; set; }

        /// <summary>
        /// Full scale range formatted to be associated with an OutputMeasure value in the dictionary. (String)
        /// </summary>
        public string OutputMeasure { get; set; }
    }
}
