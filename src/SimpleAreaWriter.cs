/*
 * Writes every sample's compounds into a new workbook, one sheet per sample in list order, using
 * the column layout that SimpleAreaReader reads back. Row 0 of each sheet holds the sample name
 * and the column titles. Each following row holds one compound: id, integration window, RT,
 * height, area, peak start, end and width, ID text, comments, color, Q1 to Q3, alignment,
 * judgement and ISTD. The whole workbook is built in memory and written to disk in one step at the
 * end. Any exception returns false.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentAnalysisEditor
{
    public class SimpleAreaWriter : IAreaWriter {
        public bool WriteArea(List<Sample> samples, string filePath) {
            try {
                IWorkbook workbook;
                // The file format follows the lowercased extension; any other extension throws
                // before the file is touched, so the method returns false.
                var extension = Path.GetExtension(filePath).ToLowerInvariant();
                if (extension == ".xls") {
                    workbook = new HSSFWorkbook();
                }
                else if (extension == ".xlsx") {
                    workbook = new XSSFWorkbook();
                }
                else {
                    throw new ApplicationException("CreateNewBook: invalid extension");
                }
                int count = 0;
                foreach (var sample in samples) {
                    // Sheets are named "0", "1" and so on; the reader finds the sample by the name
                    // in A1, not by the sheet name.
                    var sheet = workbook.CreateSheet(Convert.ToString(count));
                    var header = sheet.CreateRow(0);
                    // Columns: 0 id or sample name, 1 start, 2 end, 3 RT, 4 height, 5 area, 6 to 8
                    // peak start, end and width, 9 ID, 10 comment, 11 color, 12 to 14 Q1 to Q3, 15
                    // alignment, 16 judgement, 17 ISTD, 18 comment2.
                    var sampleNameCell = header.CreateCell(0);
                    var startTimeCell = header.CreateCell(1);
                    var endTimeCell = header.CreateCell(2);
                    var areaCell = header.CreateCell(5);
                    var idCell = header.CreateCell(9);

                    var rtCell = header.CreateCell(3);
                    var heightCell = header.CreateCell(4);
                    var commentCell = header.CreateCell(10);

                    var peakStartCell = header.CreateCell(6);
                    var peakEndCell = header.CreateCell(7);
                    var peakWidthCell = header.CreateCell(8);

                    var q1Cell = header.CreateCell(12);
                    var q2Cell = header.CreateCell(13);
                    var q3Cell = header.CreateCell(14);
                    var alignmentCell = header.CreateCell(15);

                    var chromatoColorCell = header.CreateCell(11);

                    var judgementCell = header.CreateCell(16);

                    var istdCell = header.CreateCell(17);
                    var comment2Cell = header.CreateCell(18);

                    // A1 holds the sample name as the exact string that SimpleAreaReader compares
                    // with Sample.Name.
                    sampleNameCell.SetCellValue(sample.Name);
                    startTimeCell.SetCellValue("Start");
                    endTimeCell.SetCellValue("End");
                    areaCell.SetCellValue("Area");
                    idCell.SetCellValue("ID");

                    rtCell.SetCellValue("RT");
                    heightCell.SetCellValue("Height");
                    commentCell.SetCellValue("Comment");
                    comment2Cell.SetCellValue("Comment2");

                    chromatoColorCell.SetCellValue("Chromato_color");

                    peakStartCell.SetCellValue("Peak_start");
                    peakEndCell.SetCellValue("Peak_end");
                    peakWidthCell.SetCellValue("Peak_width");

                    q1Cell.SetCellValue("Q1");
                    q2Cell.SetCellValue("Q2");
                    q3Cell.SetCellValue("Q3");
                    alignmentCell.SetCellValue("Alignment");

                    judgementCell.SetCellValue("Jadgement");
                    istdCell.SetCellValue("ISTD");

                    count += 1;
                    // Compound k goes to row k+1 in the same order as Data, the rows that the
                    // reader's loop over Data.Count visits.
                    for (int k = 0; k < sample.Data.Count; k++) {
                        var row = sheet.CreateRow(k + 1);

                        // The header's cell variables are reused here to hold this row's cells.
                        sampleNameCell = row.CreateCell(0);
                        startTimeCell = row.CreateCell(1);
                        endTimeCell = row.CreateCell(2);
                        areaCell = row.CreateCell(5);
                        idCell = row.CreateCell(9);

                        rtCell = row.CreateCell(3);
                        heightCell = row.CreateCell(4);
                        commentCell = row.CreateCell(10);
                        chromatoColorCell = row.CreateCell(11);

                        peakStartCell = row.CreateCell(6);
                        peakEndCell = row.CreateCell(7);
                        peakWidthCell = row.CreateCell(8);
                        alignmentCell = row.CreateCell(15);

                        q1Cell = row.CreateCell(12);
                        q2Cell = row.CreateCell(13);
                        q3Cell = row.CreateCell(14);

                        judgementCell = row.CreateCell(16);

                        istdCell = row.CreateCell(17);
                        comment2Cell = row.CreateCell(18);

                        // Column A holds Compound.Id as a number; the reader casts it back to int
                        // to find the compound.
                        sampleNameCell.SetCellValue(sample.Data[k].Compound.Id);
                        startTimeCell.SetCellValue(sample.Data[k].TimeFrom);
                        endTimeCell.SetCellValue(sample.Data[k].TimeTo);
                        areaCell.SetCellValue(sample.Data[k].Integral);
                        // Column 9 holds the full compound name, including any "##" part, which
                        // the reader splits again into Comment and the Q fields.
                        idCell.SetCellValue(sample.Data[k].Compound.Name);
                        rtCell.SetCellValue(sample.Data[k].RT);
                        heightCell.SetCellValue(sample.Data[k].Maxvalue);
                        commentCell.SetCellValue(sample.Data[k].Comment);
                        comment2Cell.SetCellValue(sample.Data[k].Comment2);


                        chromatoColorCell.SetCellValue(sample.Data[k].Chromato_color);


                        peakStartCell.SetCellValue(sample.Data[k].RT_From);
                        peakEndCell.SetCellValue(sample.Data[k].RT_To);
                        peakWidthCell.SetCellValue(sample.Data[k].Peak_Width);

                        q1Cell.SetCellValue(sample.Data[k].Q1);
                        q2Cell.SetCellValue(sample.Data[k].Q2);
                        q3Cell.SetCellValue(sample.Data[k].Q3);
                        alignmentCell.SetCellValue(sample.Data[k].Alignment);

                        judgementCell.SetCellValue(sample.Data[k].Ja);
                        istdCell.SetCellValue(sample.Data[k].ISTD);
                    }
                }
                // FileMode.Create replaces an existing file. The workbook is already complete at
                // this point, so an exception while building it leaves the old file untouched.
                using (var stream = new FileStream(filePath, FileMode.Create)) {
                    workbook.Write(stream);
                }
            }
            catch {
                // Every failure gives false with no message, whether it is a bad extension or a
                // write error.
                return false;
            }
            return true;
        }
    }
}
