using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using _5580_Signal_Conditioner.Unit;

namespace _5580_Signal_Conditioner.DB
{
    /*
 Indexes (name, columns):
     Index(2)
     IDX_SIGNAL_FILTERRANGE_BPID_RANGESTART_RANGEEND, [RangeStart,BandPassID,RangeEnd]
     IDX_SIGNAL_FILTERRANGE_BPID_RANGEEND_RANGESTART, [BandPassID,RangeEnd,RangeStart]

 DDL:
 CREATE TABLE [Signal_FilterRange] (
   [ID] INTEGER IDENTITY(1,1) NOT NULL
 , [BandPassID] VARCHAR(3) NULL
 , [RangeStart] VARCHAR(10) NULL
 , [RangeEnd] VARCHAR(10) NULL
 , [Decimation] INTEGER NULL
 , CONSTRAINT [sqlite_master_PK_Signal_FilterRange] PRIMARY KEY ([ID])
 , CONSTRAINT [SIGNAL_FILTERRANGE_BPID_RANGEEND] UNIQUE ([BandPassID],[RangeEnd])
 , CONSTRAINT [SIGNAL_FILTERRANGE_BPID_RANGESTART] UNIQUE ([BandPassID],[RangeStart])
 );
 CREATE UNIQUE INDEX [IDX_SIGNAL_FILTERRANGE_BPID_RANGESTART_RANGEEND]
 ON [Signal_FilterRange] (
   [RangeStart] ASC
 , [BandPassID] ASC
 , [RangeEnd] ASC
 );
 CREATE UNIQUE INDEX [IDX_SIGNAL_FILTERRANGE_BPID_RANGEEND_RANGESTART]
 ON [Signal_FilterRange] (
   [BandPassID] ASC
 , [RangeEnd] ASC
 , [RangeStart] ASC
 );
 */
    public class Signal_FilterRange
    {
        /// <summary>
        /// Entity for the Signal_FilterRange table. RangeStart and RangeEnd are stored as text, so
        /// any ordering or comparison between them is done on strings unless they are parsed first.
        /// </summary>
        public long ID { get; set; }

        public string BandPassID { get; set; }

        public string RangeStart { get; set; }

        public string RangeEnd { get; set; }

        /// <summary>
        /// This value is copied as text into the channel's Decimation when its taps are loaded.
        /// Each BandPassID may use a given RangeStart only once and a given RangeEnd only once.
        /// </summary>
        public int Decimation { get; set; }
    }
}
