/*
 * Loads an instrument data file through the vendor IO library and turns each mass-spectrometry
 * event into one CompoundData that holds its chromatogram as chart points. ReadSample opens the
 * file and lists the event info. For each event it builds an MzTransition to fetch that event's
 * chromatogram, then passes the chromatogram and the event's compound result to ReadCompoundData,
 * which names the compound and converts the time and intensity lists. Compound ids run
 * consecutively from zero over the events whose chromatogram was retrieved. Any exception makes
 * ReadSample log to the console and return null.
 */
using Arction.Wpf.Charting;
using Shimadzu.LabSolutions.IO;
using Shimadzu.LabSolutions.IO.Generic.Param.MS;
using Shimadzu.LabSolutions.IO.Generic;
using System;
using System.Collections.Generic;
using System.IO;
using Shimadzu.LabSolutions.IO.Data;

namespace ComponentAnalysisEditor
{
    class LcdDataReader : IDataReader {
        /// <summary>
        /// Holds the last non-empty compound name plus a trailing space. ReadSample never resets
        /// it, so a nameless first event in a new file takes its name from the previous file read
        /// by this instance.
        /// </summary>
        public String previousName = "";
        public Sample ReadSample(string filePath)
        {
            string sampleName = Path.GetFileNameWithoutExtension(filePath);
            List<CompoundData> dataList = new List<CompoundData>();
            try
            {
                // A missing file throws here, and the catch below turns that into a null result.
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException();
                }
                DataObject dataObject = new DataObject();
                IoModuleResult ret = dataObject.IO.LoadData(filePath);
                // Any load result other than Success is turned into an exception, and so into a
                // null sample.
                if (ret != IoModuleResult.Success)
                {
                    throw new InvalidDataException();
                }
                List<MassEventInfo> eventInfos;
                dataObject.MS.Parameters.GetEventInfo(out eventInfos);
                // Starts at 1 because ReadCompoundData subtracts one, so the first stored compound
                // gets id 0, the next 1, and so on.
                short uniqueId = 1;
                foreach (var eventInfo in eventInfos)
                {
                    int rawStart = 0;
                    int rawEnd = 0;
                    // Fills the raw start and end for this segment and event pair; these go into
                    // the transition that selects the chromatogram below.
                    dataObject.MS.Parameters.GetMassRawRange(ref rawStart, ref rawEnd, eventInfo.Segment, eventInfo.Event);
                    MzTransition transition = new MzTransition();
                    transition.Segment = eventInfo.Segment;
                    transition.Event = eventInfo.Event;
                    transition.StartMass = eventInfo.StartMz;
                    transition.StartMassRaw = rawStart;
                    transition.EndMass = -eventInfo.EndMz;
                    transition.EndMassRaw = rawEnd;
                    transition.Channel = eventInfo.Channel;
                    MassCompoundResults result;
                    // The compound result may be null; ReadCompoundData then falls back to the
                    // carried-over name.
                    dataObject.Quantitative.MS.GetCompoundTableAndResult(out result, eventInfo);
                    MassChromatogramObject chromatogramObject;
                    // Events whose chromatogram lookup does not succeed are skipped and do not use
                    // up an id.
                    if (dataObject.MS.Chromatogram.GetChromatogrambyEvent(out chromatogramObject, transition, true, false) == IoModuleResult.Success)
                    {
                        var data = ReadCompoundData(chromatogramObject, eventInfo, result, uniqueId);
                        if (data != null)
                        {
                            dataList.Add(data);
                            uniqueId++;
                        }
                    }
                }
                
                } catch (Exception e) {
                // Everything collected so far is discarded; the caller only gets null.
                System.Console.WriteLine("Failure LoadSample():" + e.Message);
                return null;
            }
            Sample sample = new Sample(sampleName, dataList);
            // Builds the id lookup that GetCompoundData relies on; the ids made here are distinct,
            // so the map's Add does not meet a duplicate.
            sample.UpdateMap();
            return sample;
        }

        private CompoundData ReadCompoundData(
            MassChromatogramObject massChrom, 
            MassEventInfo eventInfo,
            MassCompoundResults massResult,
            short compId)
        {
            // With a result named "AcidX" the name becomes "AcidX " and previousName is updated.
            // With an empty name or no result, the trimmed name is empty, so the next branch gives
            // "AcidX nn_qual" from the carried-over name.
            string name = "";
            if (massResult != null)
            {
                name = massResult.Name + " ";
                if (massResult.Name != "") 
                {
                    previousName = name;
                }

            }
            if (name.Trim() == "") 
            {
                name = previousName + "nn_qual";
            }
            int id = compId - 1;
            // Intensities are read at the same index as times, so ChromIntList needs at least as
            // many entries as RetTimeList; otherwise the loop throws and ReadSample returns null.
            SeriesPoint[] seriesPoints = new SeriesPoint[massChrom.RetTimeList.Length];
            // Appends "##" and the generated transition text; SimpleAreaReader later splits the
            // stored name at "##" and parses the Q1=, Q3= and CE= parts.
            name = name + "##" + GenerateID(eventInfo);
            for (int i = 0; i < massChrom.RetTimeList.Length; i++)
            {
                seriesPoints[i] = new SeriesPoint();
                // A retention time of 120000 becomes an X of 2.0.
                seriesPoints[i].X = massChrom.RetTimeList[i] / 60000.0;
                seriesPoints[i].Y = massChrom.ChromIntList[i];
            }
            Compound compound = new Compound(name, id);
            
            CompoundData data = new CompoundData(compound);
            data.SeriesPoints = seriesPoints;
            return data;
        }

        /// <summary>
        /// Builds "&lt;mode&gt; Q1=&lt;start&gt; Q3=&lt;end&gt; Channel=&lt;channel&gt;
        /// CE=&lt;floored CE&gt;". For example, a StartMz of 1234560 gives "Q1=123.456" and a CE of
        /// 25.7 gives "CE=25". The numbers use the current culture's decimal separator.
        /// </summary>
        private string GenerateID(MassEventInfo eventInfo)
        {            
            double ion1 = eventInfo.StartMz / 10000.0;
            double ion3 = eventInfo.EndMz / 10000.0;

            return eventInfo.AnalysisMode.ToString() + " Q1=" + ion1.ToString() + " Q3=" + ion3.ToString() + " Channel=" + eventInfo.Channel.ToString() + " CE=" + Math.Floor(eventInfo.CE).ToString();
        }
    }
}
