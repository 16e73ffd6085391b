/*
 * Holds shared application settings and an error logger. Common supplies the Entity Framework
 * connection string for a SQLite database under the user's roaming AppData, along with product
 * name and version strings. NormevexErrorLog appends messages to a text file that changes name
 * each day.
 */
using System;
using System.Windows;

namespace _5580_Signal_Conditioner.FS
{
    class Common
    {
        public string homepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// The connection string names three model resources (csdl, ssdl, msl) and the SQLite EF6
        /// provider. The database path is built from the user profile once, when each instance is
        /// created.
        /// </summary>
        public readonly string NewConnectionString = "metadata=res://*/DBModel.csdl|res://*/DBModel.ssdl|res://*/DBModel.msl;provider=System.Data.SQLite.EF6;" +
            @"provider connection string=""data source = " + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\appdata\roaming\normevex\Signal5580_SW5580_Prod\Normevex5580_SW5580.db""";
        public string SoftwareName = "5580/SW5580 Dual Channel Smart Signal Conditioner";
        public static readonly string SoftwareVersion = "2.07.18"; //major.minor.tags
        public static readonly string MCUVersion = "2.6.74"; //major.minor.step
        public string CoName = "Normevex Instrument Co., LP.";
        public string FPGAVersion = "0404";
        public string DefaultMCUVersion = "0";
    }

    class NormevexErrorLog // Class to write error messages to a daily log file.
    {
        public bool Write(string errorMsg)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string baseDir;
            DateTime localDate = DateTime.Today;
            baseDir = path + "\\AppData\\Roaming\\Normevex\\SW5580";

            try // Attempt write to file.
            {
                // The file name embeds the day as MMddyy, so every call on the same day appends to
                // the same file. Each message ends with a bare carriage return. AppendAllText
                // creates a missing file but not a missing directory.
                System.IO.File.AppendAllText(String.Format("{0}\\5580_UserSoftware_ErrorLog_{1:MMddyy}.txt", baseDir, localDate), errorMsg + "\r");
            }
            catch (Exception ex)
            {
                // Failures are reported through the false return and console output rather than
                // thrown, so logging never interrupts the caller.
                Console.WriteLine("Exception occurred in error logging: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
