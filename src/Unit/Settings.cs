/*
 * Builds fixed lookup tables of signal conditioner settings and answers two kinds of query against
 * them: turning a stored code into its display text, and listing the choices a screen can offer
 * for one sensor input. Each table is a list of Itemvalues rows, grouped by InputID (the sensor
 * input, "1" to "3", plus one "4" row) and holding a code in Value. Lookups take the first row
 * whose code contains the given text, some after narrowing by InputID, and a lookup that finds no
 * row comes back as "Invalid value of ..." instead of throwing. The constructor reads the
 * backwards-compatibility flag and the firmware flag once, so the tables keep whatever those flags
 * said when the instance was built. Filter ranges and full-scale rows also come from the database
 * through a DBConnection held by each instance, and two helpers copy a filter band keyed
 * "highPass-lowPass" onto a unit or into a new Signal_FilterRange.
 */
using _5580_Signal_Conditioner.DB;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace _5580_Signal_Conditioner.Unit
{
    /// <summary>
    /// Each instance owns its own tables and its own DBConnection, so two instances built under
    /// different compatibility or firmware flags can offer different full-scale and sensor-output
    /// choices. The tables are written only in the constructor. The list getters hand out filtered
    /// copies, except for input signal types and hazardous areas, where they return the lists
    /// themselves.
    /// </summary>
    internal class Settings
    {
        /// <summary>
        /// Refreshed from UserSettings.MetricUnits at the start of each GetFullScaleRangeList call
        /// and read only inside that method. It stays false until the first call, and between calls
        /// it holds whatever the last call saw.
        /// </summary>
        private bool metricUnits;

        /// <summary>
        /// Several tables repeat a code, or a substring of one, across InputID groups. For example,
        /// "100A" sits under inputs 2 and 4 in SensorOutputItems, and "0" appears in every filter
        /// table. A match on Value alone can therefore land in another group.
        /// </summary>
        private readonly List<Itemvalues> ChannelItems = new List<Itemvalues>();
        private readonly List<Itemvalues> InputSignalTypeItems = new List<Itemvalues>();
        /// <summary>
        /// The largest table: 28 input 1 rows, then 31 or 28 input 2 rows depending on the
        /// compatibility flag, then 46 input 3 rows.
        /// </summary>
        private readonly List<Itemvalues> FullScaleRangeItems = new List<Itemvalues>();
        private readonly List<Itemvalues> HighPassFilterItems = new List<Itemvalues>();
        private readonly List<Itemvalues> LowPassFilterItems = new List<Itemvalues>();
        /// <summary>
        /// Sensitivities for inputs 1 to 3, plus a single row under InputID "4".
        /// </summary>
        private readonly List<Itemvalues> SensorOutputItems = new List<Itemvalues>();
        /// <summary>
        /// Filled with 103 rows: one "00" row each for inputs 1 and 2, then 101 numbered rows for
        /// input 3.
        /// </summary>
        private readonly List<Itemvalues> PulsesPerRevItems = new List<Itemvalues>();
        private readonly List<Itemvalues> HazardousItems = new List<Itemvalues>();
        private readonly List<Itemvalues> RelayItems = new List<Itemvalues>();
        /// <summary>
        /// Created with the instance and used only by GetFilterList and GetFSRList. Each of them
        /// queries it on every call, with no caching.
        /// </summary>
        private readonly DBConnection DB = new DBConnection();

        /// <summary>
        /// Starts as an empty list instead of null, so code that reads it before anything assigns
        /// it can enumerate it without a null check.
        /// </summary>
        public IList<Signal_FilterRange> listFilterRange { get; set; } =
            new List<Signal_FilterRange>();

        /// <summary>
        /// One row of a lookup table. InputID groups rows by sensor input and is left null in
        /// HazardousItems and RelayItems. Value is the code the Descrip methods match by substring.
        /// Description is the main display text, and Description2 is a second line that several
        /// filters test for words such as "English", "Metric", "Position" or "Speed".
        /// </summary>
        public class Itemvalues
        {
            public string InputID { get; set; }
            public string Value { get; set; }
            public string Description { get; set; }
            public string Description2 { get; set; }
        }

        /// <summary>
        /// Describes one filter band: a band-pass key, a start and end of range and a decimation
        /// value. The filter helpers in this class read Signal_FilterRange rows, not this type.
        /// </summary>
        public class Filtervalues
        {
            public long ID { get; set; }
            public string BandPassID { get; set; }
            public string Description { get; set; }
            public int DecimationValue { get; set; }
            public int RangeStart { get; set; }
            public int RangeEnd { get; set; }
        }

        /// <summary>
        /// The explicit values make a cast to int give the channel number, 1 or 2.
        /// </summary>
        public enum Channels { CH1 = 1, CH2 = 2 }

        /// <summary>
        /// The number sent to the unit by "smod s N".
        /// </summary>
        public enum Ch2SensorModes { Single = 1, Dual = 2 }

        #region Constructors

        /// <summary>
        /// Fills every table in a fixed order that later code relies on. The input 1 full-scale
        /// rows must stay in their blocks for GetFullScaleRangeList, and the pulses-per-rev rows
        /// must stay ascending for the substring search in GetPulsesPerRevDescrip.
        /// MainWindow.Get_Backwards_Compatibility() chooses the input 2 full-scale table, and
        /// VersionManager.LegacyFirmware decides whether the 500A sensor output exists. Both are
        /// read only here, so picking up a change in either flag needs a new instance.
        /// </summary>
        public Settings()
        {
            // Channel choices carry their meaning in Description only; Value and Description2 are
            // empty strings. InputID runs from 1 to 3 as the key, the same way as in
            // InputSignalTypeItems.
            ChannelItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "",
                    Description = "Channel 1 Only",
                    Description2 = "",
                }
            );
            ChannelItems.Add(
                new Itemvalues
                {
                    InputID = "2",
                    Value = "",
                    Description = "Channel 1 and Channel 2",
                    Description2 = "",
                }
            );
            ChannelItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "",
                    Description = "Enable Channel 2 On Site",
                    Description2 = "",
                }
            );
            // These three InputIDs are the group keys used by the per-input tables below, apart
            // from one SensorOutputItems row under "4". GetInputSignalTypeDescrip matches against
            // InputID here, not Value, which these rows leave null.
            InputSignalTypeItems.Add(new Itemvalues { InputID = "1", Description = "Velocity Sensor" });
            InputSignalTypeItems.Add(new Itemvalues { InputID = "2", Description = "Accelerometer" });
            InputSignalTypeItems.Add(new Itemvalues { InputID = "3", Description = "Proximity Probe System" });

            // InputID here means the sensor type from InputSignalTypeItems: 1 velocity, 2
            // accelerometer, 3 proximity. Codes repeat across inputs, for example "102V" and
            // "102A", so lookups filter by InputID before Value. The order within each group
            // matters, because GetFullScaleRangeList slices input 1 by position.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "102V",
                    Description = "0 - 1.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            // The pk and rms versions of each range sit next to each other, so the velocity rows
            // of every block run pk, rms, pk, rms in display order.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "132V",
                    Description = "0 - 1.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "103V",
                    Description = "0 - 2.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "133V",
                    Description = "0 - 2.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "104V",
                    Description = "0 - 3.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "134V",
                    Description = "0 - 3.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            // The integrated displacement rows still carry "English" in Description2. The English
            // filter in GetFullScaleRangeList therefore keeps them as indexes 6 and 7 of the first
            // English block, after the six velocity rows.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "105V",
                    Description = "0 - 10 mils, pk-pk (Integrated)",
                    Description2 = "Displacement / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "106V",
                    Description = "0 - 20 mils, pk-pk (Integrated)",
                    Description2 = "Displacement / English System",
                }
            );
            // First metric row of the first block. After the metric filter it becomes index 0, and
            // the six rows from here to 306V are what GetRange(0, 6) returns.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "302V",
                    Description = "0 - 20 mm/s, pk",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "332V",
                    Description = "0 - 20 mm/s, rms",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "303V",
                    Description = "0 - 50 mm/s, pk",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "333V",
                    Description = "0 - 50 mm/s, rms",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "305V",
                    Description = "0 - 200 µm, pk-pk (Integrated)",
                    Description2 = "Displacement / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "306V",
                    Description = "0 - 500 µm, pk-pk (Integrated)",
                    Description2 = "Displacement / Metric System",
                }
            );
            // Start of the second input 1 block. Its text matches the first block row for row, so
            // GetFSRValRange returns the same description for 102V and 502V, and only the code
            // tells the two blocks apart. Here the displacement rows drop the "(Integrated)"
            // suffix.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "502V",
                    Description = "0 - 1.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "532V",
                    Description = "0 - 1.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "503V",
                    Description = "0 - 2.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "533V",
                    Description = "0 - 2.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "504V",
                    Description = "0 - 3.0 ips, pk",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "534V",
                    Description = "0 - 3.0 ips, rms",
                    Description2 = "Velocity / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "505V",
                    Description = "0 - 10 mils, pk-pk",
                    Description2 = "Displacement / English System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "506V",
                    Description = "0 - 20 mils, pk-pk",
                    Description2 = "Displacement / English System",
                }
            );
            // Metric rows of the second block. After the metric filter they are indexes 6 to 11,
            // the span GetRange(6, 6) picks for a fullscaleID above 500.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "702V",
                    Description = "0 - 20 mm/s, pk",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "732V",
                    Description = "0 - 20 mm/s, rms",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "703V",
                    Description = "0 - 50 mm/s, pk",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "733V",
                    Description = "0 - 50 mm/s, rms",
                    Description2 = "Velocity / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "705V",
                    Description = "0 - 200 µm, pk-pk",
                    Description2 = "Displacement / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "706V",
                    Description = "0 - 500 µm, pk-pk",
                    Description2 = "Displacement / Metric System",
                }
            );

            // Chooses one of two input 2 tables. The compatibility table has 31 rows, including
            // 103A, 133A, 303A and 333A and three impact codes. The other has 28 rows, lacks those
            // four codes, adds 004I, and lists 137A and 337A at 35 g and 350 m/s² instead of 50 g
            // and 500 m/s². A code only one table holds, such as 103A when compatibility is off,
            // makes GetFSRValRange return "Invalid value of 103A".
            if (MainWindow.Get_Backwards_Compatibility())
            {
                // English and metric rows are interleaved in this table. GetFullScaleRangeList
                // separates them by the words in Description2, not by position, and never slices
                // input 2, so the order here only sets display order within each unit system.
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "110A",
                        Description = "0 - 1 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "111A",
                        Description = "0 - 2 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "140A",
                        Description = "0 - 1 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "141A",
                        Description = "0 - 2 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "310A",
                        Description = "0 - 10 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "311A",
                        Description = "0 - 20 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "340A",
                        Description = "0 - 10 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "341A",
                        Description = "0 - 20 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "102A",
                        Description = "0 - 10 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "132A",
                        Description = "0 - 10 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "103A",
                        Description = "0 - 20 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "133A",
                        Description = "0 - 20 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "107A",
                        Description = "0 - 50 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "137A",
                        Description = "0 - 50 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                // The integrated velocity rows carry "Velocity / English System". The English list
                // for input 2 therefore includes them, after the acceleration rows that precede
                // them here.
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "105A",
                        Description = "0 - 1.0 ips, pk   (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "135A",
                        Description = "0 - 1.0 ips, rms (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "106A",
                        Description = "0 - 2.0 ips, pk   (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "136A",
                        Description = "0 - 2.0 ips, rms (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "302A",
                        Description = "0 - 100 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "332A",
                        Description = "0 - 100 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "303A",
                        Description = "0 - 200 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "333A",
                        Description = "0 - 200 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "307A",
                        Description = "0 - 500 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "337A",
                        Description = "0 - 500 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "305A",
                        Description = "0 - 20 mm/s, pk   (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "335A",
                        Description = "0 - 20 mm/s, rms (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "306A",
                        Description = "0 - 50 mm/s, pk   (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "336A",
                        Description = "0 - 50 mm/s, rms (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                // Impact rows have a Description2 containing neither "English" nor "Metric". They
                // appear in GetFullScaleRangeList only when impact is true, and FSRIsMetric is
                // false for them.
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "001I",
                        Description = "0 - 16 Impacts",
                        Description2 = "Low, <500 RPM and <500mV Baseline)",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "002I",
                        Description = "0 - 16 Impacts",
                        Description2 = "Medium, 500-1000 RPM and <500mV Baseline",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "003I",
                        Description = "0 - 16 Impacts",
                        Description2 = "High, >1000 RPM or >500mV Baseline",
                    }
                ); //This and Above is Original Sensor Option
            }
            else
            {
                // The acceleration and integrated velocity rows of this table use the same
                // Description2 wording as the compatibility table, so the unit filters and
                // predicates behave the same whichever table was built.
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "110A",
                        Description = "0 - 1 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "111A",
                        Description = "0 - 2 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "140A",
                        Description = "0 - 1 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "141A",
                        Description = "0 - 2 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "310A",
                        Description = "0 - 10 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "311A",
                        Description = "0 - 20 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "340A",
                        Description = "0 - 10 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "341A",
                        Description = "0 - 20 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "102A",
                        Description = "0 - 10 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "132A",
                        Description = "0 - 10 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "107A",
                        Description = "0 - 50 g, pk",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "137A",
                        Description = "0 - 35 g, rms",
                        Description2 = "Acceleration / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "105A",
                        Description = "0 - 1.0 ips, pk   (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "135A",
                        Description = "0 - 1.0 ips, rms (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "106A",
                        Description = "0 - 2.0 ips, pk   (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "136A",
                        Description = "0 - 2.0 ips, rms (Integrated)",
                        Description2 = "Velocity / English System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "302A",
                        Description = "0 - 100 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "332A",
                        Description = "0 - 100 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "307A",
                        Description = "0 - 500 m/s², pk",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "337A",
                        Description = "0 - 350 m/s², rms",
                        Description2 = "Acceleration / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "305A",
                        Description = "0 - 20 mm/s, pk   (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "335A",
                        Description = "0 - 20 mm/s, rms (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "306A",
                        Description = "0 - 50 mm/s, pk   (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "336A",
                        Description = "0 - 50 mm/s, rms (Integrated)",
                        Description2 = "Velocity / Metric System",
                    }
                );
                // The four newer impact rows differ only in Description2, which string.Format
                // builds as "Sensor Range < 1500 mV, pk-pk" and so on up to 9000. FSRIsImpact('2',
                // '004I') is true only when this table was built, because the compatibility table
                // has no 004I.
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "001I",
                        Description = "0 - 16 Impacts",
                        Description2 =
                            string.Format(
                                "Sensor Range < {0} mV, pk-pk",
                                1500
                            ),
                    }
                ); //This is New Sensor Option
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "002I",
                        Description = "0 - 16 Impacts",
                        Description2 =
                            string.Format(
                                "Sensor Range < {0} mV, pk-pk",
                                2500
                            ),
                    }
                ); //This is New Sensor Option
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "003I",
                        Description = "0 - 16 Impacts",
                        Description2 =
                            string.Format(
                                "Sensor Range < {0} mV, pk-pk",
                                5000
                            ),
                    }
                ); //This is New Sensor Option
                FullScaleRangeItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "004I",
                        Description = "0 - 16 Impacts",
                        Description2 =
                            string.Format(
                                "Sensor Range < {0} mV, pk-pk",
                                9000
                            ),
                    }
                ); //This is New Sensor Option
            }

            // English proximity vibration rows carry only "(Vibration)" in Description2, with no
            // "English", so FSRIsMetric is false for them. The metric rows further on, which end
            // in "/ Metric System", give true. GetFullScaleRangeList sorts input 3 by "mils" or
            // "µm" in Description instead.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "002P",
                    Description = "4 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "003P",
                    Description = "5 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "004P",
                    Description = "6 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "005P",
                    Description = "10 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "006P",
                    Description = "15 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "007P",
                    Description = "20 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "008P",
                    Description = "30 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "009P",
                    Description = "40 mils, pk-pk",
                    Description2 = "(Vibration)",
                }
            );
            // There are nine metric vibration rows against eight English ones, so the metric
            // proximity list comes out one row longer.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "021P",
                    Description = "100 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "022P",
                    Description = "150 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "023P",
                    Description = "200 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "024P",
                    Description = "250 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "025P",
                    Description = "300 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "026P",
                    Description = "400 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "027P",
                    Description = "500 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "028P",
                    Description = "750 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "029P",
                    Description = "1000 µm, pk-pk",
                    Description2 = "(Vibration) / Metric System",
                }
            );
            // Position rows also contain "mils" in Description, so the English proximity list
            // holds the vibration rows and then the position rows, in table order.
            // PositionMeasurement detects these rows by "(Position)" in Description2.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "050P",
                    Description = "30-70 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "051P",
                    Description = "20-80 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "052P",
                    Description = "10-90 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "053P",
                    Description = "10-50 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "054P",
                    Description = "20-70 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "055P",
                    Description = "10-60 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "057P",
                    Description = "20-160 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "058P",
                    Description = "20-180 mils, avg gap",
                    Description2 = "(Position)",
                }
            );
            // Metric position rows. Their "µm" in Description puts them after the metric vibration
            // rows in the metric proximity list.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "070P",
                    Description = "750-1750 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "071P",
                    Description = "500-2000 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "072P",
                    Description = "250-2250 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "073P",
                    Description = "250-1250 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "074P",
                    Description = "500-1750 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "075P",
                    Description = "250-1500 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "077P",
                    Description = "500-4000 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "078P",
                    Description = "500-4500 µm, avg gap",
                    Description2 = "(Position) / Metric System",
                }
            );
            // Speed rows name no unit system in either field. GetFullScaleRangeList appends all
            // thirteen of them to both the English and the metric proximity list, after the
            // distance rows, and SpeedMeasurement finds them by "(Speed)".
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "501P",
                    Description = "500 RPM",
                    Description2 = "(Speed)",
                }
            );
            // Substring matching can cross codes here. A getvalue of "02P" under input 3 matches
            // 002P first, because that row comes earlier, not 202P or 502P.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "202P",
                    Description = "2000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "362P",
                    Description = "3600 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "402P",
                    Description = "4000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "502P",
                    Description = "5000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "602P",
                    Description = "6000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "752P",
                    Description = "7500 RPM",
                    Description2 = "(Speed)",
                }
            );
            // The same three digits appear under other inputs ("103V", and "103A" in the
            // compatibility table). A partial getvalue such as "103" would reach whichever row
            // comes first if the rows were not narrowed by input before the Value search.
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "103P",
                    Description = "10000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "153P",
                    Description = "15000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "503P",
                    Description = "50000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "603P",
                    Description = "60000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "753P",
                    Description = "75000 RPM",
                    Description2 = "(Speed)",
                }
            );
            FullScaleRangeItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "104P",
                    Description = "100000 RPM",
                    Description2 = "(Speed)",
                }
            );

            // Each input gets a single "No Filter" row with Value "0". The real band choices are
            // the database rows that GetFilterList returns.
            HighPassFilterItems.Add(new Itemvalues { InputID = "1", Value = "0", Description = "No Filter" });
            HighPassFilterItems.Add(new Itemvalues { InputID = "2", Value = "0", Description = "No Filter" });
            HighPassFilterItems.Add(new Itemvalues { InputID = "3", Value = "0", Description = "No Filter" });

            LowPassFilterItems.Add(new Itemvalues { InputID = "1", Value = "0", Description = "No Filter" });
            LowPassFilterItems.Add(new Itemvalues { InputID = "2", Value = "0", Description = "No Filter" });
            LowPassFilterItems.Add(new Itemvalues { InputID = "3", Value = "0", Description = "No Filter" });

            // Velocity sensor sensitivities for input 1. Lookups filter by InputID before matching
            // Value, so "100V" here is kept apart from "100A" and "100P" whenever an inputID is
            // given.
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "100V",
                    Description = "100 mV/ips (3.9 mV/mm/s)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "105V",
                    Description = "105 mV/ips (4.1 mV/mm/s)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "145V",
                    Description = "145 mV/ips (5.7 mV/mm/s)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "150V",
                    Description = "150 mV/ips (5.9 mV/mm/s)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "200V",
                    Description = "200 mV/ips (7.9 mV/mm/s)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "1",
                    Value = "500V",
                    Description = "500 mV/ips (19.7 mV/mm/s)",
                }
            );
            // Accelerometer sensitivities for input 2: four rows always, and a fifth, 500A, only
            // when the firmware flag is off.
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "2",
                    Value = "010A",
                    Description = "10 mV/g (1 mV/m/s²)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "2",
                    Value = "025A",
                    Description = "25 mV/g (2.55 mV/m/s²)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "2",
                    Value = "050A",
                    Description = "50 mV/g (5.10 mV/m/s²)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "2",
                    Value = "100A",
                    Description = "100 mV/g (10.20 mV/m/s²)",
                }
            );
            // Read once at construction. With legacy firmware, GetSensorOutputList("2") returns
            // four rows, and GetSensorOutputDescrip("2", "500A") returns "Invalid value of 500A".
            if (!VersionManager.LegacyFirmware)
            {
                SensorOutputItems.Add(
                    new Itemvalues
                    {
                        InputID = "2",
                        Value = "500A",
                        Description = "500 mV/g (51.00 mV/m/s²)",
                    }
                );
            }
            // The only row under InputID "4", which no InputSignalTypeItems row has.
            // GetSensorOutputList("4") returns just this row.
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "4",
                    Value = "100A",
                    Description = "100 mV/g (10.20 mV/m/s²)",
                }
            );
            // Proximity sensitivities for input 3. A getvalue of "00P" matches 100P first by
            // substring.
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "100P",
                    Description = "100 mV/mil (3.937 mV/um)",
                }
            );
            SensorOutputItems.Add(
                new Itemvalues
                {
                    InputID = "3",
                    Value = "200P",
                    Description = "200 mV/mil (7.87 mV/um)",
                }
            );

            // Inputs 1 and 2 each get a single "00" row. The input 3 rows that follow use the
            // plain numbers 0 to 100 with no padding, for example "7", not "07". That is why
            // GetPulsesPerRevDescrip strips leading zeros from values under ten before searching.
            PulsesPerRevItems.Add(new Itemvalues { InputID = "1", Value = "00", Description = "0" });
            PulsesPerRevItems.Add(new Itemvalues { InputID = "2", Value = "00", Description = "0" });
            // Range(0, 101) yields 0 through 100 inclusive, in ascending order. Ascending order
            // lets a short value such as "1" find its own row before "10" to "19" or "100".
            Enumerable
                .Range(0, 101)
                .ToList()
                .ForEach(n =>
                {
                    PulsesPerRevItems.Add(
                        new Itemvalues
                        {
                            InputID = "3",
                            Value = string.Format("{0}", n),
                            Description = string.Format("{0}", n),
                        }
                    );
                });

            // InputID stays null in these rows. Any filter that calls Contains on InputID, as the
            // per-input getters do, would throw on them, so this table is searched by Value alone.
            HazardousItems.Add(
                new Itemvalues { Value = "0", Description = "No Hazardous Approval Area" }
            );
            HazardousItems.Add(
                new Itemvalues { Value = "5", Description = "Multiple Hazardous Area Approvals" }
            );

            // Relay choices, also without InputID. Each Value is one character, so GetRelayDescrip
            // only succeeds for "1" or "2"; a longer string such as "12" matches neither row.
            RelayItems.Add(
                new Itemvalues
                {
                    Value = "1",
                    Description = "Solid-state switch (SPST, 100 mA, 120 VAC or 24 VDC)",
                }
            );
            RelayItems.Add(
                new Itemvalues
                {
                    Value = "2",
                    Description =
                        "Electromechanical relay (SPDT, 8A 240/120 VAC resistive load, or 5A 24 VDC resistive load)",
                }
            );
        }
        #endregion

        #region Get Descriptions by Int

        /// <summary>
        /// Searches by InputID, not Value: the first row whose InputID contains getvalue gives its
        /// Description, so "2" returns "Accelerometer". A getvalue of "4" matches no row, Find
        /// returns null, reading Description throws, and the catch returns "Invalid value of 4". A
        /// null getvalue ends the same way, through the exception that Contains throws.
        /// </summary>
        public string GetInputSignalTypeDescrip(string getvalue)
        {
            var descrip = "";
            try
            {
                descrip = InputSignalTypeItems.Find(x => x.InputID.Contains(getvalue)).Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// Narrows FullScaleRangeItems to rows whose InputID contains inputID, then returns the
        /// Description of the first row whose code contains getvalue. With inputID "3" and getvalue
        /// "104P" it returns "100000 RPM". A code the constructor did not add to that input group
        /// yields "Invalid value of" followed by getvalue. FSRIsImpact builds on this result.
        /// </summary>
        public string GetFSRValRange(string inputID, string getvalue)
        {
            var descrip = "";

            try
            {
                // FindAll returns an empty list, not null, when no row has the input. A bad
                // inputID therefore also ends in the caught null read of Description, not in an
                // earlier failure.
                descrip = FullScaleRangeItems
                    .FindAll(x => x.InputID.Contains(inputID))
                    .Find(x => x.Value.Contains(getvalue))
                    .Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// Same search as GetFSRValRange, but returns Description2, the text the unit and
        /// measurement predicates below test. With inputID "1" and getvalue "302V" it returns
        /// "Velocity / Metric System".
        /// </summary>
        public string GetFSRMeasurementType(string inputID, string getvalue)
        {
            var descrip = "";

            try
            {
                descrip = FullScaleRangeItems
                    .FindAll(x => x.InputID.Contains(inputID))
                    .Find(x => x.Value.Contains(getvalue))
                    .Description2;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// True when the row's Description2 contains "Metric System". English proximity rows and
        /// all impact and speed rows lack that phrase and give false. So does a code that finds no
        /// row, because the "Invalid value of" text does not contain the phrase for an ordinary
        /// code.
        /// </summary>
        public bool FSRIsMetric(string inputID, string getvalue)
        {
            return GetFSRMeasurementType(inputID, getvalue).Contains("Metric System");
        }

        /// <summary>
        /// Tests Description, not Description2, for "Impacts". Only the input 2 I-codes of either
        /// accelerometer table carry that word.
        /// </summary>
        public bool FSRIsImpact(string inputID, string getvalue)
        {
            return GetFSRValRange(inputID, getvalue).Contains("Impacts");
        }

        /// <summary>
        /// Tests Description2 for "Position", which only the proximity position rows 050P to 078P
        /// carry.
        /// </summary>
        public bool PositionMeasurement(string inputID, string getvalue)
        {
            return GetFSRMeasurementType(inputID, getvalue).Contains("Position");
        }

        /// <summary>
        /// Tests Description2 for "Vibration", which only the proximity vibration rows carry. Input
        /// 1 and 2 rows say "Velocity", "Displacement" or "Acceleration" instead, so they give
        /// false.
        /// </summary>
        public bool VibrationMeasurement(string inputID, string getvalue)
        {
            return GetFSRMeasurementType(inputID, getvalue).Contains("Vibration");
        }

        /// <summary>
        /// Tests Description2 for "Speed", which only the RPM rows under input 3 carry.
        /// </summary>
        public bool SpeedMeasurement(string inputID, string getvalue)
        {
            return GetFSRMeasurementType(inputID, getvalue).Contains("Speed");
        }

        /// <summary>
        /// Builds the key highPassID + "-" + lowPassID and applies every row of itemsTemp whose
        /// BandPassID equals it exactly. With several matches the last one's values remain; with
        /// none, unit is left as it was. Each match writes RangeStart to both unit.HighPassFilter
        /// and unit.Filter.HighPassFilter, and RangeEnd to both low-pass fields, keeping the two
        /// copies equal, then sets unit.Decimation. An exception, for example from a null itemsTemp
        /// or unit.Filter, sets unit.HighPassFilter to "Invalid value".
        /// </summary>
        public void GetFilterDBDescrip(
            IList<Signal_FilterRange> itemsTemp,
            NormevexUnit unit,
            string highPassID,
            string lowPassID
        )
        {
            try
            {
                // The key is compared with ==, an exact match, unlike the substring matching the
                // table lookups use. A key that is only the start of a longer BandPassID does not
                // match it.
                foreach (
                    var f in itemsTemp.Where(f =>
                        f.BandPassID == highPassID + "-" + lowPassID
                    )
                )
                {
                    unit.HighPassFilter = unit.Filter.HighPassFilter = f.RangeStart;
                    unit.LowPassFilter = unit.Filter.LowPassFilter = f.RangeEnd;
                    unit.Decimation = f.Decimation;
                }
            }
            catch
            {
                unit.HighPassFilter = "Invalid value";
            }
        }

        /// <summary>
        /// Copies ID, BandPassID, RangeStart, RangeEnd and Decimation from the last row whose
        /// BandPassID equals highPassID + "-" + lowPassID into a new Signal_FilterRange and returns
        /// it. With no match the caller gets a freshly constructed object with default values, not
        /// null. If the search throws, an error box is shown and the object is returned as it
        /// stands. Callers can use GetFilterList to supply itemsTemp.
        /// </summary>
        public static Signal_FilterRange GetFactoryFilterDBDescrip(
            IList<Signal_FilterRange> itemsTemp,
            UnitConfig unit,
            string highPassID,
            string lowPassID
        )
        {
            // A new object, so later edits by the caller do not touch the rows in itemsTemp.
            var hz = new Signal_FilterRange();
            try
            {
                foreach (
                    var f in itemsTemp.Where(f =>
                        f.BandPassID == highPassID + "-" + lowPassID
                    )
                )
                {
                    hz.ID = f.ID;
                    hz.BandPassID = f.BandPassID;
                    hz.RangeStart = f.RangeStart;
                    hz.RangeEnd = f.RangeEnd;
                    hz.Decimation = f.Decimation;
                }
            }
            catch
            {
                // MessageBox.Show blocks until the user closes the box, so the method returns only
                // after that.
                MessageBox.Show(
                    "Error: Factory Filters",
                    "Factory Filters",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }

            return hz;
        }

        /// <summary>
        /// Lookup runs against SensorOutputItems by inputID and then by a substring of Value. The
        /// same code can sit under more than one input, for example "100A" under inputs 2 and 4.
        /// The inputID filter picks which one is returned.
        /// </summary>
        public string GetSensorOutputDescrip(string inputID, string getvalue)
        {
            var descrip = "";

            try
            {
                // With inputID "1" and getvalue "145V" the result is "145 mV/ips (5.7 mV/mm/s)".
                // With inputID "3" and getvalue "100A" it is "Invalid value of 100A", because the
                // input 3 rows hold only 100P and 200P.
                descrip = SensorOutputItems
                    .FindAll(x => x.InputID.Contains(inputID))
                    .Find(x => x.Value.Contains(getvalue))
                    .Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// For any inputID other than "3", the answer is fixed at "0: Not Programmed (Speed Only)",
        /// whatever getvalue holds. For "3" the value is searched, and a Description of "0" is
        /// replaced by that same text. getvalue must parse as an int: it is parsed before the try
        /// block, so non-numeric or null input throws to the caller instead of returning the
        /// invalid text.
        /// </summary>
        public string GetPulsesPerRevDescrip(string inputID, string getvalue)
        {
            var descrip = "";
            // Values below ten lose their leading zeros so they can match the unpadded rows: "07"
            // becomes "7" and finds row "7". Negative numbers also pass this test: "-1" stays
            // "-1", finds no row, and returns "Invalid value of -1". Values of ten or more are
            // kept as written.
            if (int.Parse(getvalue) < 10)
            {
                getvalue = int.Parse(getvalue).ToString();
            }
            try
            {
                if (inputID == "3")
                {
                    var getList1 = PulsesPerRevItems.FindAll(x => x.InputID.Contains(inputID));
                    // The search covers the whole PulsesPerRevItems list in insertion order, and
                    // matching is by substring. The "00" entries for inputs 1 and 2 come first, so
                    // "0" finds one of them and yields Description "0". "5" reaches "5" before "50"
                    // because 0–100 is added in ascending order.
                    descrip = PulsesPerRevItems.Find(x => x.Value.Contains(getvalue)).Description;
                    // Zero, whether found through the shared "00" rows or row "0", reads as not
                    // programmed, the same wording used for inputs 1 and 2.
                    if (descrip == "0")
                    {
                        descrip = "0: Not Programmed (Speed Only)";
                    }
                }
                else
                {
                    descrip = "0: Not Programmed (Speed Only)";
                }
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// HazardousItems has no InputID, so the lookup is by substring of Value alone. "0" and "5"
        /// are the only stored codes.
        /// </summary>
        public string GetHazardousDescrip(string getvalue)
        {
            var descrip = "";

            try
            {
                // With getvalue "5" this returns "Multiple Hazardous Area Approvals". With "3" it
                // finds no row and returns "Invalid value of 3".
                descrip = HazardousItems.Find(x => x.Value.Contains(getvalue)).Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }

        /// <summary>
        /// RelayItems holds codes "1" and "2" only, matched by substring of Value.
        /// </summary>
        public string GetRelayDescrip(string getvalue)
        {
            var descrip = "";

            try
            {
                // With "2" it returns the electromechanical relay text. With "3" no row matches
                // and the catch returns "Invalid value of 3".
                descrip = RelayItems.Find(x => x.Value.Contains(getvalue)).Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }
        #endregion

        #region Getting Lists


        /// <summary>
        /// Returns the internal InputSignalTypeItems list itself, not a copy. Adding to or removing
        /// from the result changes what later lookups on this instance see.
        /// </summary>
        public List<Itemvalues> GetInputSignalTypeList()
        {
            var getList = new List<Itemvalues>();

            try
            {
                getList = InputSignalTypeItems;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// Returns the full-scale choices for one input in the current unit system. It reads the
        /// unit setting and narrows the rows to inputID. For inputs other than "3" it keeps either
        /// the impact rows (input 2 with impact true) or the rows whose Description2 names the unit
        /// system, then for input 1 slices one block by fullscaleID. For input "3" it keeps the
        /// distance rows in the unit's length word and appends the speed rows. fullscaleID is read
        /// only for input 1 and impact only for input 2, and the result is always a new list, never
        /// the internal table.
        /// </summary>
        public List<Itemvalues> GetFullScaleRangeList(
            string inputID,
            string fullscaleID,
            bool impact
        )
        {
            var getList = new List<Itemvalues>();
            var getList2 = new List<Itemvalues>();
            var getList3 = new List<Itemvalues>();

            // Reading the setting on every call means a change to UserSettings.MetricUnits shows
            // up on the next call without rebuilding this object.
            metricUnits = UserSettings.MetricUnits;
            try
            {
                // InputID is matched with Contains, so an inputID of "4", or anything absent from
                // the table, yields an empty list that passes through the filters below and comes
                // back empty.
                getList = FullScaleRangeItems.FindAll(x => x.InputID.Contains(inputID));

                if (inputID != "3")
                {
                    if (!metricUnits) //English
                    {
                        if (inputID == "2" && impact)
                        {
                            // The impact entries of both tables read "0 - 16 Impacts" in
                            // Description; only those of the newer table carry "mV, pk-pk".
                            getList2 = getList.FindAll(x =>
                                x.Description.Contains("Impacts")
                            );
                            getList = getList2;
                        }
                        else
                        {
                            // Impact rows drop out here because their Description2 names no unit
                            // system. For input 2 with the newer table this leaves 12 rows: eight
                            // acceleration rows and four integrated velocity rows.
                            getList2 = getList.FindAll(x => x.Description2.Contains("English"));
                        }
                    }
                    else if (inputID == "2" && impact)
                    {
                        // Impact ranges are input 2 ones and have no unit system, as in English.
                        getList2 = getList.FindAll(x => x.Description.Contains("Impacts"));
                    }
                    else
                    {
                        // For input 1 this yields the 12 metric rows of both blocks before
                        // slicing. For input 2 with the newer table it yields another 12: eight
                        // acceleration rows and four integrated velocity rows.
                        getList2 = getList.FindAll(x => x.Description2.Contains("Metric"));
                    }

                    // The input 1 table is stored as two blocks in each unit system, eight
                    // English or six metric codes each: the 1xx/3xx codes first, then the 5xx/7xx
                    // codes. A fullscaleID above 500 keeps the second block, for example 502 gives
                    // English items 8–15 and 702 metric items 6–11. Below 500 keeps the first
                    // block. Exactly 500 keeps both. GetRange throws if the filtered list has
                    // fewer entries than these offsets.
                    var blockSize = metricUnits ? 6 : 8;
                    // fullscaleID must be digits only. A value such as "502V" makes int.Parse
                    // throw, and the catch then returns getList as it stood: filtered by input
                    // only, with both unit systems and both blocks.
                    if (inputID == "1" && int.Parse(fullscaleID) > 500)
                    {
                        // Example: English with fullscaleID "503" gives GetRange(8, 8), the rows
                        // 502V to 506V. Metric with "303" takes the branch below and gives
                        // GetRange(0, 6), the rows 302V to 306V.
                        getList2 = getList2.GetRange(blockSize, blockSize);
                    }
                    else if (inputID == "1" && int.Parse(fullscaleID) < 500)
                    {
                        getList2 = getList2.GetRange(0, blockSize);
                    }
                    // For input 1 with fullscaleID exactly "500", this passes on all 16 English or
                    // all 12 metric rows unsliced.
                    getList = getList2;
                }
                else
                {
                    if (!metricUnits)
                    {
                        // "mils" picks both the English vibration rows and the English position
                        // rows, eight of each, in table order.
                        getList2 = getList.FindAll(x => x.Description.Contains("mils"));
                    }
                    else
                    {
                        // "µm" picks nine metric vibration rows and eight metric position rows.
                        getList2 = getList.FindAll(x => x.Description.Contains("µm"));
                    }

                    // Speed rows are chosen by "RPM" in Description and appended after the
                    // distance rows whatever the unit, so English returns 29 rows and metric
                    // returns 30.
                    getList3 = getList.FindAll(x => x.Description.Contains("RPM"));
                    getList = getList2.Concat(getList3).ToList();
                }
            }
            catch (Exception e)
            {
                // On any exception the method still returns, with getList holding whatever the
                // last completed assignment left, and only the message goes to the console.
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// Asks the database for filter-range rows on each call. If the query throws, the message
        /// goes to the console and the empty list is returned, so callers such as
        /// GetFilterDBDescrip then find no band and change nothing.
        /// </summary>
        public IList<Signal_FilterRange> GetFilterList()
        {
            IList<Signal_FilterRange> getList = new List<Signal_FilterRange>();

            try
            {
                getList = DB.GetFilterRangeData();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// The same pattern for full-scale range rows from the database. These are separate from
        /// the FullScaleRangeItems table built in the constructor, and nothing here merges the two.
        /// </summary>
        public IList<Signal_FullScaleRange> GetFSRList()
        {
            IList<Signal_FullScaleRange> getList = new List<Signal_FullScaleRange>();

            try
            {
                getList = DB.GetFSRData();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }



        /// <summary>
        /// HighPassFilterItems holds only the "No Filter" entry, with Value "0", for each input.
        /// Real high-pass choices come from the database filter ranges.
        /// </summary>
        public List<Itemvalues> GetHighPassFilterList(string inputID)
        {
            var getList = new List<Itemvalues>();

            try
            {
                // With inputID "2" this returns a one-row list holding the "No Filter" entry for
                // input 2.
                getList = HighPassFilterItems.FindAll(x => x.InputID.Contains(inputID));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// LowPassFilterItems holds only the "No Filter" entry, with Value "0", for each input, the
        /// same as the high-pass table.
        /// </summary>
        public List<Itemvalues> GetLowPassFilterList(string inputID)
        {
            var getList = new List<Itemvalues>();

            try
            {
                // As with the high-pass getter, the result has one row for a known input and is
                // empty for any other.
                getList = LowPassFilterItems.FindAll(x => x.InputID.Contains(inputID));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// Returns the new list that FindAll builds, but its rows are the same Itemvalues objects
        /// as the table. Changing a row's properties therefore changes later lookups, while adding
        /// or removing list entries does not. For inputID "2" it holds four or five rows, depending
        /// on the firmware flag read at construction.
        /// </summary>
        public List<Itemvalues> GetSensorOutputList(string inputID)
        {
            var getList = new List<Itemvalues>();

            try
            {
                getList = SensorOutputItems.FindAll(x => x.InputID.Contains(inputID));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// inputID "3" gives the 101 rows for 0 to 100, and "1" or "2" give their single "00" row.
        /// Like the other filtered getters, it returns a new list over shared row objects.
        /// </summary>
        public List<Itemvalues> GetPulsesPerRevList(string inputID)
        {
            var getList = new List<Itemvalues>();

            try
            {
                getList = PulsesPerRevItems.FindAll(x => x.InputID.Contains(inputID));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// Returns the internal HazardousItems list itself, so edits by the caller persist on this
        /// instance.
        /// </summary>
        public List<Itemvalues> GetHazardousList()
        {
            var getList = new List<Itemvalues>();

            try
            {
                getList = HazardousItems;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return getList;
        }

        /// <summary>
        /// The value lookup runs over all HighPassFilterItems regardless of inputID. Every entry
        /// shares Value "0", so the first one is returned whenever the value matches.
        /// </summary>
        public string GetHighPassFilterDescrip(string inputID, string getvalue)
        {
            var descrip = "";
            try
            {
                var getList1 = HighPassFilterItems.FindAll(x => x.InputID.Contains(inputID));
                descrip = HighPassFilterItems.Find(x => x.Value.Contains(getvalue)).Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }
            return descrip;
        }

        /// <summary>
        /// The value lookup runs over all LowPassFilterItems regardless of inputID. As with
        /// high-pass, every entry has Value "0", so the first one is returned whenever the value
        /// matches.
        /// </summary>
        public string GetLowPassFilterDescrip(string inputID, string getvalue)
        {
            var descrip = "";

            try
            {
                var getList1 = LowPassFilterItems.FindAll(x => x.InputID.Contains(inputID));
                descrip = LowPassFilterItems.Find(x => x.Value.Contains(getvalue)).Description;
            }
            catch
            {
                descrip = "Invalid value of " + getvalue;
            }

            return descrip;
        }
        #endregion
    }
}
