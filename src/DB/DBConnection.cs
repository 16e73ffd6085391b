/*
 * Loads the filter ranges, filter taps and full-scale ranges from the SQLite database through
 * DatabaseContext and keeps the latest results in public list fields that callers read after each
 * load. GetFilterTaps links the three filter tables. It finds the range-to-tap rows of the chosen
 * range, then reads the tap rows whose FilterId equals each row's ID. It fills the channel's FIR1
 * or FIR2 tap list, tap count, Q factor and checksum from them. Each method opens and disposes its
 * own context, so calls need no set order.
 */
namespace _5580_Signal_Conditioner.DB
{
using _5580_Signal_Conditioner.Unit;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Collections.Generic;

    internal class DBConnection
    {
        /// <summary>
        /// Holds the context of the latest load; each loading method assigns it in its own using
        /// statement.
        /// </summary>
        protected DatabaseContext DB;
        public IList<Signal_FilterRange> listFilterRange = new List<Signal_FilterRange>();
        /// <summary>
        /// Filled only by GetFilterTaps, with every range-to-tap row and not just those of the
        /// chosen range.
        /// </summary>
        public IList<Signal_FIlterRangeToTap> listRangeToFilterTap = new List<Signal_FIlterRangeToTap>();
        /// <summary>
        /// Filled only by GetFilterTapsData, with every tap row in the table.
        /// </summary>
        public IList<Signal_FilterTaps> listFilterTap = new List<Signal_FilterTaps>();
        public IList<Signal_FullScaleRange> listFSRange = new List<Signal_FullScaleRange>();

        public IList<Signal_FullScaleRange> GetFSRData()
        {
            // A new context is created on every call and disposed once the rows are read.
            using (DB = new DatabaseContext())
            {
                var query = from fsrID in DB.Signal_FullScaleRange select fsrID;
                // ToList runs the query while the context is still open; a deferred query read
                // after the using block would hit a disposed context.
                listFSRange = query.ToList();
            }
            return listFSRange;
        }
        public IList<Signal_FilterRange> GetFilterRangeData()
        {
            using (DB = new DatabaseContext())
            {
                var query = from filterID in DB.Signal_FilterRange select filterID;
                listFilterRange = query.ToList();
            }
            return listFilterRange;
        }

        /// <summary>
        /// Returns nothing; callers read listFilterRange and listFilterTap after the call.
        /// </summary>
        public void GetFilterTapsData()
        {
            using (DB = new DatabaseContext())
            {
                var filterRangeQuery = from filterID in DB.Signal_FilterRange select filterID;
                listFilterRange = filterRangeQuery.ToList();
                var filterTaps = from filterID in DB.Signal_FilterTaps select filterID;
                listFilterTap = filterTaps.ToList();
            }
        }

        /// <summary>
        /// Returns the current user's roaming application data folder.
        /// </summary>
        public string GetHomePath()
        {
            return Environment
                .GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }



        /// <summary>
        /// Loads the FIR1 and FIR2 taps, Q factors and checksums for the chosen filter range into
        /// the channel. Both tap lists are emptied first, so they hold only this filter's taps.
        /// </summary>
        public void GetFilterTaps(UnitConfig Channel, Signal_FilterRange SelectedFilter)
        {
            var filterId = SelectedFilter.ID;
            Channel.listFilterTapFIR1.Clear();
            Channel.listFilterTapFIR2.Clear();

            // This local context hides the DB field, which stays unchanged here.
            using (var DB = new DatabaseContext())
            {
                var queryRangeToFilter = from rangetofilterID in DB.Signal_FilterRangeToTap
                                         select rangetofilterID;
                // All mapping rows are read, and the match on the selected range is done in memory
                // below.
                listRangeToFilterTap = queryRangeToFilter.ToList();

                try
                {
                    foreach (Signal_FIlterRangeToTap item in listRangeToFilterTap)
                    {
                        if (item.FilterId == filterId)
                        {
                            // Tap rows point at the mapping row's ID through their FilterId, which
                            // is a double, so the key is held as a double for the comparison in
                            // the query.
                            double RangeToFilterId = item.ID;
                            // Set on every matching row, always to the same value from the
                            // selected range.
                            Channel.Decimation = SelectedFilter.Decimation.ToString();
                            // Matched by substring, so a description holding both FIR1 and FIR2
                            // fills both lists.
                            if (item.Description.Contains("FIR1"))
                            {
                                var queryTaps = from filterTap in DB.Signal_FilterTaps
                                                where filterTap.FilterId == RangeToFilterId
                                                select filterTap;
                                Channel.QFactorFIR1 = item.Scale.ToString();
                                // Count and the foreach below each send their own query to the
                                // database.
                                Channel.FIR1NumTaps = queryTaps.Count();
                                long chkSumFIR1 = 0L;
                                foreach (var tap in queryTaps)
                                {
                                    // Copies each tap into a new object instead of keeping the
                                    // entity read through the context.
                                    Channel.listFilterTapFIR1.Add(new Signal_FilterTaps { ID = tap.ID, FilterId = tap.FilterId, Value = tap.Value });
                                    // The checksum is the plain sum of the tap values; taps 3, -1
                                    // and 5 give "7".
                                    chkSumFIR1 += tap.Value;
                                }
                                Channel.FIR1CheckSum = chkSumFIR1.ToString();
                            }

                            if (item.Description.Contains("FIR2"))
                            {
                                var queryTaps = from filterTap in DB.Signal_FilterTaps
                                                where filterTap.FilterId == RangeToFilterId
                                                select filterTap;

                                Channel.FIR2NumTaps = queryTaps.Count();
                                Channel.QFactorFIR2 = item.Scale.ToString();
                                long chkSumFIR2 = 0L;
                                foreach (var tap in queryTaps)
                                {
                                    Channel.listFilterTapFIR2.Add(new Signal_FilterTaps { ID = tap.ID, FilterId = tap.FilterId, Value = tap.Value });
                                    chkSumFIR2 += tap.Value;

                                }
                                Channel.FIR2CheckSum = chkSumFIR2.ToString();

                            }

                        }
                    }

                    Console.WriteLine("Filter1Grid source attached");
                }
                catch (Exception ex)
                {
                    // On a failure the tap lists and counts may be only partly filled.
                    System.Windows.MessageBox.Show("ERROR in " + ex, "Error");
                }
            }
        }
    }
}
