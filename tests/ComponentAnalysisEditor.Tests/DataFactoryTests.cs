/*
 * Runs DataFactory end to end on files in a fresh temporary folder. Text dumps and .lcd runs are
 * read into Sample objects, and areas are written to .xlsx and read back through NPOI. Failures
 * come back as null or false rather than as exceptions. The constructor registers the readers and
 * writers on DataFactory.Instance before each test, and Dispose removes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace ComponentAnalysisEditor.Tests
{
    /// <summary>
    /// Goes through DataFactory as the program does, with the readers and writers registered under
    /// the extensions that MainWindow.InitializeChart uses.
    /// </summary>
    public class DataFactoryTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps repeated or parallel runs from writing into, or deleting, each
        /// other's folders.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cae-tests-" + Guid.NewGuid().ToString("N"));

        public DataFactoryTests()
        {
            Directory.CreateDirectory(folder);
            // Return values are ignored: when an extension already has a reader, the registration
            // is refused and the earlier reader stays, as FirstRegistrationForAnExtensionWins
            // checks.
            DataFactory.Instance.RegisterDataReader(".txt", new SimpleDataReader());
            DataFactory.Instance.RegisterDataReader(".lcd", new LcdDataReader());
            DataFactory.Instance.RegisterAreaReader(".xlsx", new SimpleAreaReader());
            DataFactory.Instance.RegisterAreaWriter(".xlsx", new SimpleAreaWriter());
        }

        public void Dispose()
        {
            // Recursive, so every file a test wrote, the .xlsx exports included, goes with the
            // folder.
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The two chromatograms give their time arrays in different units, seconds for the first
        /// and minutes for the second, so the reader has to bring both to minutes.
        /// </summary>
        private const string TextDump =
            "run:\n" +
            "  chromatogramList (count: 2):\n" +
            "    cvParam: 64-bit float\n" +
            "    chromatogram:\n" +
            "      index: 0\n" +
            "      id: SRM SIC Q1=100 Q3=50\n" +
            "      defaultArrayLength: 3\n" +
            "      binaryDataArray:\n" +
            "        cvParam: time array, second\n" +
            "        binary: [3] 60 90 120\n" +
            "      binaryDataArray:\n" +
            "        cvParam: intensity array, number of counts\n" +
            "        binary: [3] 10 25 5\n" +
            "    chromatogram:\n" +
            "      index: 1\n" +
            "      id: SRM SIC Q1=200 Q3=80\n" +
            "      defaultArrayLength: 2\n" +
            "      binaryDataArray:\n" +
            "        cvParam: time array, minute\n" +
            "        binary: [2] 1.5 2.5\n" +
            "      binaryDataArray:\n" +
            "        cvParam: intensity array, number of counts\n" +
            "        binary: [2] 7 8\n";

        [Fact]
        public void TextDumpIsReadIntoSample()
        {
            var sample = DataFactory.Instance.ReadSample(WriteFile("run1.txt", TextDump));

            // The sample takes its name from the file name without its extension.
            Assert.Equal("run1", sample.Name);
            Assert.Equal(2, sample.Data.Count);
            var first = sample.GetCompoundData(0);
            Assert.Equal("SRM SIC Q1=100 Q3=50", first.Compound.Name.Trim());
            // 60, 90 and 120 seconds become 1.0, 1.5 and 2.0 minutes, while the second trace's
            // minute values pass through unchanged.
            Assert.Equal(new[] { 1.0, 1.5, 2.0 }, Array.ConvertAll(first.SeriesPoints, p => p.X));
            Assert.Equal(new[] { 10.0, 25.0, 5.0 }, Array.ConvertAll(first.SeriesPoints, p => p.Y));
            var second = sample.GetCompoundData(1);
            Assert.Equal("SRM SIC Q1=200 Q3=80", second.Compound.Name.Trim());
            Assert.Equal(new[] { 1.5, 2.5 }, Array.ConvertAll(second.SeriesPoints, p => p.X));
            Assert.Equal(new[] { 7.0, 8.0 }, Array.ConvertAll(second.SeriesPoints, p => p.Y));
        }

        [Fact]
        public void LcdRunIsReadThroughTheInstrumentReader()
        {
            // The second event has no time or intensity lines and is dropped, so only two traces
            // come out, and the third event has no name of its own.
            var path = WriteFile("run2.lcd",
                "event 1 1 1234567 567890 1 25.6 MRM Compound A\n" +
                "time 60000 90000 120000\n" +
                "intensity 10 20 30\n" +
                "event 1 2 2000000 1000000 2 30 MRM Skipped without data\n" +
                "event 1 3 3000000 1500000 3 12.2 MRM\n" +
                "time 30000 60000\n" +
                "intensity 5 6\n");

            var sample = DataFactory.Instance.ReadSample(path);

            Assert.Equal("run2", sample.Name);
            Assert.Equal(2, sample.Data.Count);
            var named = sample.GetCompoundData(0);
            // Q1 and Q3 are the raw integers divided by 10000, and CE 25.6 appears as 25, cut to a
            // whole number.
            Assert.Equal("Compound A ##MRM Q1=" + (1234567 / 10000.0) + " Q3=" + (567890 / 10000.0) + " Channel=1 CE=25",
                named.Compound.Name);
            // Times are divided by 60000, so 60000, 90000 and 120000 give 1.0, 1.5 and 2.0.
            Assert.Equal(new[] { 1.0, 1.5, 2.0 }, Array.ConvertAll(named.SeriesPoints, p => p.X));
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Array.ConvertAll(named.SeriesPoints, p => p.Y));
            var unnamed = sample.GetCompoundData(1);
            // An unnamed event takes the last name seen with nn_qual added. Here 3000000 / 10000 =
            // 300, 1500000 / 10000 = 150, and CE 12.2 gives 12.
            Assert.Equal("Compound A nn_qual##MRM Q1=300 Q3=150 Channel=3 CE=12", unnamed.Compound.Name);
            Assert.Equal(new[] { 0.5, 1.0 }, Array.ConvertAll(unnamed.SeriesPoints, p => p.X));
        }

        [Fact]
        public void AreasAreExportedOneSheetPerSample()
        {
            var data = new CompoundData(new Compound("Compound A", 0))
            {
                TimeFrom = 1.2, TimeTo = 1.8, RT = 1.5, Maxvalue = 300, Integral = 120,
                Comment = "PC 34:1", Chromato_color = "Red", Ja = "3", ISTD = "IS", Alignment = 0.1
            };
            var other = new Sample("other", new List<CompoundData>());
            var path = Path.Combine(folder, "areas.xlsx");

            // The sample with no compounds still gets its own sheet, the second one, holding only
            // its header.
            Assert.True(DataFactory.Instance.WriteArea(new List<Sample> { new Sample("run1", new List<CompoundData> { data }), other }, path));

            using (var stream = File.OpenRead(path))
            {
                var workbook = new XSSFWorkbook(stream);
                Assert.Equal(2, workbook.NumberOfSheets);
                // Row 0 is the header, with the sample name in column 0 and the column titles
                // after it, each checked exactly as written.
                var header = workbook.GetSheetAt(0).GetRow(0);
                Assert.Equal("run1", header.GetCell(0).StringCellValue);
                Assert.Equal(new[] { "Start", "End", "RT", "Height", "Area" },
                    new[] { 1, 2, 3, 4, 5 }.Select(i => header.GetCell(i).StringCellValue));
                Assert.Equal("ID", header.GetCell(9).StringCellValue);
                Assert.Equal("Jadgement", header.GetCell(16).StringCellValue);
                var row = workbook.GetSheetAt(0).GetRow(1);
                // Data rows start at row 1 with the compound id in column 0, and name, comment,
                // colour, alignment, judgement and ISTD sit at fixed columns further right.
                Assert.Equal(0, row.GetCell(0).NumericCellValue);
                Assert.Equal(1.2, row.GetCell(1).NumericCellValue);
                Assert.Equal(1.8, row.GetCell(2).NumericCellValue);
                Assert.Equal(1.5, row.GetCell(3).NumericCellValue);
                Assert.Equal(300, row.GetCell(4).NumericCellValue);
                Assert.Equal(120, row.GetCell(5).NumericCellValue);
                Assert.Equal("Compound A", row.GetCell(9).StringCellValue);
                Assert.Equal("PC 34:1", row.GetCell(10).StringCellValue);
                Assert.Equal("Red", row.GetCell(11).StringCellValue);
                Assert.Equal(0.1, row.GetCell(15).NumericCellValue);
                Assert.Equal("3", row.GetCell(16).StringCellValue);
                Assert.Equal("IS", row.GetCell(17).StringCellValue);
                Assert.Equal("other", workbook.GetSheetAt(1).GetRow(0).GetCell(0).StringCellValue);
            }
        }

        [Fact]
        public void FailedExportIsReported()
        {
            // The folder gone is never created, so opening the file fails. WriteArea must report
            // false instead of throwing, and leave no file behind.
            var path = Path.Combine(folder, "gone", "areas.xlsx");

            Assert.False(DataFactory.Instance.WriteArea(new List<Sample> { new Sample("run1", new List<CompoundData>()) }, path));
            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// A missing file, a dump with no chromatogram list and an .lcd with an unknown line each
        /// give null.
        /// </summary>
        [Theory]
        [InlineData("missing.txt", null)]
        [InlineData("nochromatograms.txt", "run:\n  spectrumList (count: 0):\n")]
        [InlineData("missing.lcd", null)]
        [InlineData("badline.lcd", "event 1 1 1000000 500000 1 20 MRM A\nspectrum 1 2\n")]
        public void MissingOrMalformedFileGivesNoSample(string name, string text)
        {
            var path = text == null ? Path.Combine(folder, name) : WriteFile(name, text);

            Assert.Null(DataFactory.Instance.ReadSample(path));
        }

        [Fact]
        public void ExtensionWithoutReaderOrWriterIsRefused()
        {
            var samples = new List<Sample>();
            var csv = WriteFile("run.csv", TextDump);

            // .csv has no reader and .xls no writer, so reading gives null or false and no file is
            // written. WriteArea's own result is not checked here.
            Assert.Null(DataFactory.Instance.ReadSample(csv));
            Assert.False(DataFactory.Instance.ReadArea(ref samples, csv));
            DataFactory.Instance.WriteArea(samples, Path.Combine(folder, "areas.xls"));
            Assert.False(File.Exists(Path.Combine(folder, "areas.xls")));
        }

        /// <summary>
        /// Names every sample replacement, so a result named run3 shows this reader was never used.
        /// </summary>
        private class NamingReader : IDataReader
        {
            public Sample ReadSample(string filePath) => new Sample("replacement", new List<CompoundData>());
        }

        [Fact]
        public void FirstRegistrationForAnExtensionWins()
        {
            Assert.False(DataFactory.Instance.RegisterDataReader(".txt", new NamingReader()));
            Assert.Equal("run3", DataFactory.Instance.ReadSample(WriteFile("run3.txt", TextDump)).Name);
        }
    }
}
