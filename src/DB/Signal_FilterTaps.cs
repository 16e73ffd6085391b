using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using _5580_Signal_Conditioner.Unit;

namespace _5580_Signal_Conditioner.DB
{
    /*
 Indexes (name, columns):
     Index(1)
     IDX_SIGNAL_FILTERTAPS_FILTERTAPID_VALUE, [FilterId,Value]

 DDL:
 Table: Signal_FilterTaps
 CREATE TABLE [Signal_FilterTaps] (
   [ID] INTEGER IDENTITY(1,1) NOT NULL
 , [FilterId] INTEGER NULL
 , [Value] INTEGER NULL
 , CONSTRAINT [sqlite_master_PK_Signal_FilterTaps] PRIMARY KEY ([ID])
 , FOREIGN KEY ([FilterId])
   REFERENCES [Signal_FilterRangeToTaps] ([ID])
     ON DELETE NO ACTION
     ON UPDATE NO ACTION
     NOT DEFERRABLE
 );
 CREATE INDEX [IDX_SIGNAL_FILTERTAPS_FILTERTAPID_VALUE]
 ON [Signal_FilterTaps] (
   [FilterId] ASC
 , [Value] ASC
 );
 */
    public class Signal_FilterTaps
    {
        /// <summary>
        /// Entity for one FIR coefficient. The rows belong to Signal_FilterRangeToTaps through
        /// FilterId.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// This is a double here but an INTEGER column in the table. DBConnection compares it
        /// against a double built from the parent ID.
        /// </summary>
        public double FilterId { get; set; }

        /// <summary>
        /// The channel checksums add these values together into a long.
        /// </summary>
        public long Value { get; set; }
    }
}
