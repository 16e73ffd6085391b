/*
 * Entity Framework 6 context over a SQLite file at a fixed path, exposing the four filter and
 * full-scale tables as sets; DBConnection creates and disposes one for each load.
 */
namespace _5580_Signal_Conditioner.DB
{
    using System.Data.Entity;
    using System.Data.SQLite;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;

    internal class DatabaseContext : DbContext
    {
        public string homepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// Passing true lets the context own the connection, so disposing the context also disposes
        /// the connection.
        /// </summary>
        public DatabaseContext():base(new SQLiteConnection()
        {
            ConnectionString = new SQLiteConnectionStringBuilder()
            {
                DataSource = $@"c:\users\public\documents\normevex\Normevex5580_SW5580.db",
                ForeignKeys = true,
            }.ConnectionString
        }, true)
        {
            // A null initializer stops Entity Framework from creating or checking the schema, so
            // the tables must already exist in the file.
            Database.SetInitializer<DatabaseContext>(null);
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without pluralizing, each entity class maps to a table of the same name;
            // Signal_FIlterRangeToTap uses a Table attribute for its differing name.
            modelBuilder.Conventions.Remove
                            <System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
        }
        public virtual DbSet<Signal_FilterRange> Signal_FilterRange { get; set; }
        public virtual DbSet<Signal_FIlterRangeToTap> Signal_FilterRangeToTap { get; set; }
        public virtual DbSet<Signal_FilterTaps> Signal_FilterTaps { get; set; }
        public virtual DbSet<Signal_FullScaleRange> Signal_FullScaleRange { get; set; }
    }
}
