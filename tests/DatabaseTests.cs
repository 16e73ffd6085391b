using System.Data.SQLite;
using System.IO;
using System.Linq;
using _5580_Signal_Conditioner.DB;
using Xunit;

namespace _5580_Signal_Conditioner.Tests
{
    /// <summary>
    /// The start job: MainWindow loads its range lists from the database the shipped script builds.
    /// </summary>
    public class DatabaseTests
    {
        // On Linux the program's Windows path is a plain file name in the working directory.
        private const string DbFile = @"c:\users\public\documents\normevex\Normevex5580_SW5580.db";

        [Fact]
        public void ShippedScriptBuildsTheDatabaseTheStartReads()
        {
            File.Delete(DbFile);
            using (var connection = new SQLiteConnection($"Data Source={DbFile}"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(File.ReadAllText("Normevex5580_SW5580.sql"), connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            var db = new DBConnection();
            Assert.Empty(db.GetFSRData());
            var ranges = db.GetFilterRangeData();

            Assert.Contains(ranges, r => r.BandPassID == "0-0" && r.RangeStart == "No Filter");
            Assert.Contains(ranges, r => r.BandPassID == "1-2" && r.Decimation == 0);
            Assert.All(ranges.Where(r => r.RangeStart != "No Filter"),
                r => int.Parse(r.RangeStart.Split()[0]));

            // GetFilterTaps reads the link table and the taps through the same context.
            using (var context = new DatabaseContext())
            {
                var link = context.Signal_FilterRangeToTap.First(l => l.FilterId == 2);
                double linkId = link.ID;
                var taps = context.Signal_FilterTaps.Where(t => t.FilterId == linkId).Select(t => t.Value).ToList();
                Assert.Contains("FIR1", link.Description);
                Assert.Equal(new long[] { 2048, 8192, 12288, 8192, 2048 }, taps);
            }
        }
    }
}
