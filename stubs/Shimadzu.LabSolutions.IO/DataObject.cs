// Stand-in for the instrument vendor's .lcd reader, which is not served here. The real .lcd format
// cannot be had, so this small working replacement reads a plain-text stand-in of one run instead.
// Blank lines are skipped; every other line is one of:
//
//   event <segment> <event> <startMz> <endMz> <channel> <ce> <analysisMode> [compound name]
//   time <ms> <ms> ...
//   intensity <v> <v> ...
//
// An event line opens a mass event: m/z values are whole numbers in units of 1/10000, the compound
// name is the rest of the line (spaces allowed) and may be left out. The time (retention times in
// milliseconds) and intensity lines that follow belong to that event. Numbers use '.' as the
// decimal point. A file with any other line, or with a time or intensity line before the first
// event, is not loaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Shimadzu.LabSolutions.IO.Generic;
using Shimadzu.LabSolutions.IO.Generic.Param.MS;

namespace Shimadzu.LabSolutions.IO
{
    public enum IoModuleResult
    {
        Success,
        Failure,
        NoData
    }
}

namespace Shimadzu.LabSolutions.IO.Generic.Param.MS
{
    public class MassEventInfo
    {
        public int Segment { get; set; }
        public int Event { get; set; }
        public int StartMz { get; set; }
        public int EndMz { get; set; }
        public int Channel { get; set; }
        public double CE { get; set; }
        public string AnalysisMode { get; set; }
    }
}

namespace Shimadzu.LabSolutions.IO.Generic
{
    public class MzTransition
    {
        public int Segment { get; set; }
        public int Event { get; set; }
        public int StartMass { get; set; }
        public int StartMassRaw { get; set; }
        public int EndMass { get; set; }
        public int EndMassRaw { get; set; }
        public int Channel { get; set; }
    }

    public class MassCompoundResults
    {
        public string Name { get; set; }
    }
}

namespace Shimadzu.LabSolutions.IO.Data
{
    /// <summary>
    /// One loaded run: IO loads the file, MS and Quantitative answer from what was loaded.
    /// </summary>
    public class DataObject
    {
        private readonly List<RunEvent> events = new List<RunEvent>();

        public DataObject()
        {
            IO = new DataIO(events);
            MS = new MassSpectrometry(events);
            Quantitative = new Quantitation(events);
        }

        public DataIO IO { get; }
        public MassSpectrometry MS { get; }
        public Quantitation Quantitative { get; }
    }

    /// <summary>
    /// A mass event as read from the file, with its compound name and chromatogram.
    /// </summary>
    internal class RunEvent
    {
        public MassEventInfo Info;
        public string Name;
        public double[] Times;
        public double[] Intensities;

        public static RunEvent Find(List<RunEvent> events, int segment, int eventNo)
        {
            return events.FirstOrDefault(e => e.Info.Segment == segment && e.Info.Event == eventNo);
        }
    }

    public class DataIO
    {
        private readonly List<RunEvent> events;

        internal DataIO(List<RunEvent> events)
        {
            this.events = events;
        }

        /// <summary>
        /// Answers Success only when the whole file was read; otherwise nothing is kept.
        /// </summary>
        public IoModuleResult LoadData(string filePath)
        {
            events.Clear();
            try
            {
                foreach (var line in File.ReadAllLines(filePath))
                {
                    var tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (tokens.Length == 0)
                    {
                        continue;
                    }
                    if (tokens[0] == "event")
                    {
                        events.Add(ReadEvent(line, tokens));
                    }
                    else if (tokens[0] == "time")
                    {
                        events.Last().Times = ReadNumbers(tokens);
                    }
                    else if (tokens[0] == "intensity")
                    {
                        events.Last().Intensities = ReadNumbers(tokens);
                    }
                    else
                    {
                        throw new InvalidDataException("Unknown line: " + line);
                    }
                }
            }
            catch (Exception)
            {
                events.Clear();
                return IoModuleResult.Failure;
            }
            return IoModuleResult.Success;
        }

        private static RunEvent ReadEvent(string line, string[] tokens)
        {
            var info = new MassEventInfo
            {
                Segment = int.Parse(tokens[1], CultureInfo.InvariantCulture),
                Event = int.Parse(tokens[2], CultureInfo.InvariantCulture),
                StartMz = int.Parse(tokens[3], CultureInfo.InvariantCulture),
                EndMz = int.Parse(tokens[4], CultureInfo.InvariantCulture),
                Channel = int.Parse(tokens[5], CultureInfo.InvariantCulture),
                CE = double.Parse(tokens[6], CultureInfo.InvariantCulture),
                AnalysisMode = tokens[7]
            };
            // The name is what follows the eighth field, with its inner spaces kept.
            string name = null;
            if (tokens.Length > 8)
            {
                name = Regex.Match(line, @"^\s*(?:\S+\s+){8}(.*?)\s*$").Groups[1].Value;
            }
            return new RunEvent { Info = info, Name = name };
        }

        private static double[] ReadNumbers(string[] tokens)
        {
            return tokens.Skip(1).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
        }
    }

    public class MassSpectrometry
    {
        internal MassSpectrometry(List<RunEvent> events)
        {
            Parameters = new MassParameters(events);
            Chromatogram = new MassChromatograms(events);
        }

        public MassParameters Parameters { get; }
        public MassChromatograms Chromatogram { get; }
    }

    public class MassParameters
    {
        private readonly List<RunEvent> events;

        internal MassParameters(List<RunEvent> events)
        {
            this.events = events;
        }

        /// <summary>
        /// The mass events in file order.
        /// </summary>
        public void GetEventInfo(out List<MassEventInfo> eventInfos)
        {
            eventInfos = events.Select(e => e.Info).ToList();
        }

        /// <summary>
        /// The start and end m/z of the event, in units of 1/10000; unchanged for an unknown event.
        /// </summary>
        public void GetMassRawRange(ref int rawStart, ref int rawEnd, int segment, int eventNo)
        {
            var found = RunEvent.Find(events, segment, eventNo);
            if (found != null)
            {
                rawStart = found.Info.StartMz;
                rawEnd = found.Info.EndMz;
            }
        }
    }

    public class MassChromatograms
    {
        private readonly List<RunEvent> events;

        internal MassChromatograms(List<RunEvent> events)
        {
            this.events = events;
        }

        /// <summary>
        /// Finds the event of the transition's segment and event; answers NoData when there is none
        /// or it has no time and intensity lines. The two flags change nothing here.
        /// </summary>
        public IoModuleResult GetChromatogrambyEvent(out MassChromatogramObject chromatogram, MzTransition transition, bool flag1, bool flag2)
        {
            chromatogram = null;
            var found = RunEvent.Find(events, transition.Segment, transition.Event);
            if (found == null || found.Times == null || found.Intensities == null)
            {
                return IoModuleResult.NoData;
            }
            chromatogram = new MassChromatogramObject { RetTimeList = found.Times, ChromIntList = found.Intensities };
            return IoModuleResult.Success;
        }
    }

    public class MassChromatogramObject
    {
        /// <summary>
        /// Retention times in milliseconds.
        /// </summary>
        public double[] RetTimeList { get; set; }
        public double[] ChromIntList { get; set; }
    }

    public class Quantitation
    {
        internal Quantitation(List<RunEvent> events)
        {
            MS = new MassQuantitation(events);
        }

        public MassQuantitation MS { get; }
    }

    public class MassQuantitation
    {
        private readonly List<RunEvent> events;

        internal MassQuantitation(List<RunEvent> events)
        {
            this.events = events;
        }

        /// <summary>
        /// The compound result of the event: its name, or null for an event without a name.
        /// </summary>
        public void GetCompoundTableAndResult(out MassCompoundResults result, MassEventInfo eventInfo)
        {
            var found = RunEvent.Find(events, eventInfo.Segment, eventInfo.Event);
            result = found?.Name == null ? null : new MassCompoundResults { Name = found.Name };
        }
    }
}
