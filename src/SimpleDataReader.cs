/*
 * Parses a text dump of chromatograms, one "key: value" pair per line, into a Sample that has one
 * CompoundData per chromatogram. ReadSample resets the running index and skips the header through
 * ReadSampleMetaData. It then calls ReadCompoundData until that returns null at end of input. Each
 * chromatogram's id text becomes the compound name and its running index the compound id, and its
 * points are filled from the time array and then the intensity array. Any exception, such as a
 * missing file or a malformed number, makes ReadSample log to the console and return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Arction.Wpf.Charting;

namespace ComponentAnalysisEditor {
    class SimpleDataReader : IDataReader {
        const string NameTag = "Name";
        const string IdTag = "Event";
        /// <summary>
        /// Counts "index" lines across the whole file; it is reset in each ReadSample call so that
        /// ids start at 0 for every file.
        /// </summary>
        int index = 0;

        public Sample ReadSample(string filePath) {
            string sampleName = Path.GetFileNameWithoutExtension(filePath);
            List<CompoundData> dataList = new List<CompoundData>();
            try {
                if (!File.Exists(filePath)) {
                    throw new FileNotFoundException();
                }
                using (var reader = File.OpenText(filePath)) {
                    index = 0;
                    SampleMetaData sampleData = ReadSampleMetaData(reader);

                    // read CompoundData
                    for (;;) {
                        CompoundData data = ReadCompoundData(reader);
                        if (data == null) {
                            break;
                        }
                        dataList.Add(data);
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("Failure LoadDefinition():" + e.Message);
                return null;
            }
            Sample sample = new Sample(sampleName, dataList);
            sample.UpdateMap();
            return sample;
        }

        /// <summary>
        /// Moves the reader past the header. It ignores lines until one whose first token contains
        /// "chromatogramList", then keeps going until a line whose first token is exactly
        /// "cvParam". If input ends before that, it throws. The lines it consumes are discarded,
        /// and the returned object is empty.
        /// </summary>
        private SampleMetaData ReadSampleMetaData(TextReader reader) {
            SampleMetaData data = new SampleMetaData();
            bool foundChromato = false;
            // Read MetaData
            while (true) {
                string line = reader.ReadLine();
                if (line == null) {
                    throw new InvalidDataException("Invalid Meta Data");
                }
                // The line is split at every colon, so "id: chrom1" gives "id" and " chrom1".
                string[] tokens = line.Trim().Split(':');

                if(!foundChromato) {
                    if (tokens[0].Contains("chromatogramList")) {
                        foundChromato = true;
                    }
                    continue;
                }
                if (tokens[0] == "cvParam") {
                    break;
                }
            }
            return data;
        }

        private CompoundData ReadCompoundData(TextReader reader) {
            string id = "";
            // This local shadows the field; it takes the field's value when an "index" line is
            // seen, and stays 0 if none appears.
            int index = 0;
            double retTimeScaleToMin = 1.0;
            SeriesPoint[] seriesPoints = null;
            while (true) {
                string line = reader.ReadLine();
                if (line == null) {
                    // End of input before an intensity array returns null, which ends ReadSample's
                    // loop and drops any partly read chromatogram.
                    return null;
                }
                string[] tokens = line.Trim().Split(':');
                if (tokens[0] == "index") {
                    index = this.index;
                    this.index++;
                    continue;
                }
                if (tokens[0] == "id") {
                    // Keeps the space after the colon, so "id: chrom1" gives " chrom1"; text after
                    // a second colon is lost.
                    id = tokens[1];
                    continue;
                }
                if (tokens[0] == "chromatogram") {
                    continue;
                }
                if (tokens[0] == "defaultArrayLength") {
                    int arrayLen = int.Parse(tokens[1]);
                    if (arrayLen == 0) {
                        seriesPoints = new SeriesPoint[arrayLen];
                    }
                    continue;
                }
                // The next line names the array kind and the line after it holds the values; the
                // intensity array closes the chromatogram.
                if (tokens[0] == "binaryDataArray") {
                    string line2 = reader.ReadLine();
                    if (line2 == null) {
                        throw new InvalidDataException("Invalid binaryDataArray");
                    }
                    string[] tokens2 = line2.Trim().Split(':');
                    if (tokens2[1].Contains("time array")) {
                        string line3 = reader.ReadLine();
                        if (line3 == null) {
                            throw new InvalidDataException("Invalid time array");
                        }
                        string[] tokens3 = line3.Trim().Split(':');
                        if (tokens2[1].Contains("time array")) {
                            // A time label mentioning seconds divides by 60, so 90 becomes 1.5;
                            // otherwise values are kept as they are.
                            if (tokens2[1].Contains("second")) {
                                retTimeScaleToMin = 60.0;
                            }
                            // For a values line "binary: [3] 0.1 0.2 0.3", the part after the
                            // colon splits into "", "[3]", "0.1", "0.2" and "0.3". The count comes
                            // from "[3]" and the values from index 2 onward.
                            string[] valueArray = tokens3[1].Split(' ');
                            char[] splitChars = { '[', ']' };
                            int arrayLen = int.Parse(valueArray[1].Trim(splitChars));
                            // Whichever array comes first sizes the points; the other array then
                            // fills the same points.
                            if (seriesPoints == null) {
                                seriesPoints = new SeriesPoint[arrayLen];
                            }
                            for (int k = 2; k < valueArray.Length; k++) {
                                seriesPoints[k - 2].X = double.Parse(valueArray[k]) / retTimeScaleToMin;
                            }
                        }
                    } else if (tokens2[1].Contains("intensity array")) {
                        string line3 = reader.ReadLine();
                        if (line3 == null) {
                            throw new InvalidDataException("Invalid intensity array");
                        }
                        string[] tokens3 = line3.Trim().Split(':');
                        string[] valueArray = tokens3[1].Split(' ');
                        char[] splitChars = { '[', ']' };
                        int arrayLen = int.Parse(valueArray[1].Trim(splitChars));
                        if (seriesPoints == null) {
                            seriesPoints = new SeriesPoint[arrayLen];
                        }
                        for (int k = 2; k < valueArray.Length; k++) {
                            seriesPoints[k - 2].Y = double.Parse(valueArray[k]);
                        }
                        // Leaving the loop here means the following lines belong to the next call.
                        break;
                    }
                }
            }
            // The compound name is the id text as read, leading space included, and its id is the
            // running index.
            Compound compound = new Compound(id, index);
            CompoundData data = new CompoundData(compound);
            data.SeriesPoints = seriesPoints;
            return data;
        }
    }
}
