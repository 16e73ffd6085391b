using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using _5580_Signal_Conditioner.Unit;

namespace _5580_Signal_Conditioner.DB
{
    /*
 Indexes (name, columns):
     Index(1)
     IDX_SIGNAL_RANGETOFILTERTAPS_DESCRIPTION_SCALE_FILTERID, [FilterId,Description,Scale]

 DDL:
 Table: Signal_FilterRangeToTaps
 CREATE TABLE [Signal_FilterRangeToTaps] (
   [ID] INTEGER IDENTITY(1,1) NOT NULL
 , [FilterId] INTEGER NULL
 , [Description] VARCHAR(5) NULL
 , [Scale] INTEGER DEFAULT ((0)) NULL
 , CONSTRAINT [sqlite_master_PK_Signal_FilterRangeToTaps] PRIMARY KEY ([ID])
 , FOREIGN KEY ([FilterId])
   REFERENCES [Signal_FilterRange] ([ID])
     ON DELETE NO ACTION
     ON UPDATE NO ACTION
     NOT DEFERRABLE
 );
 CREATE INDEX [IDX_SIGNAL_RANGETOFILTERTAPS_DESCRIPTION_SCALE_FILTERID]
 ON [Signal_FilterRangeToTaps] (
   [FilterId] ASC
 , [Description] ASC
 , [Scale] ASC
 );
 */
    [Table("Signal_FilterRangeToTaps")]
    public class Signal_FIlterRangeToTap
    {

        /// <summary>
        /// Links one Signal_FilterRange row, through FilterId, to a set of taps. Description is
        /// matched by substring against "FIR1" and "FIR2".
        /// </summary>
        public long ID { get; set; }
        public int FilterId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The scale is copied as text into the channel's QFactor for FIR1 or FIR2. The column
        /// defaults to 0.
        /// </summary>
        public int Scale { get; set; }


    }
}
