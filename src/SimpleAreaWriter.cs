using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentAnalysisEditor
{
    /// <summary>
    /// Writes one sheet per sample, named by index. The sample name goes in A1 and headers across
    /// row 0, and the column positions must match those SimpleAreaReader reads.
    /// </summary>
    public class SimpleAreaWriter : IAreaWriter {
        public bool WriteArea(List<Sample> samples, string filePath) {
            try {
                IWorkbook workbook;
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
                    // Sheets are named "0", "1" and so on; the reader matches by A1, not by sheet
                    // name.
                    var sheet = workbook.CreateSheet(Convert.ToString(count));
                    var header = sheet.CreateRow(0);
                    var sampleNameCell = header.CreateCell(0);
                    var startTimeCell = header.CreateCell(1);
                    var endTimeCell = header.CreateCell(2);
                    var areaCell = header.CreateCell(5);
                    var idCell = header.CreateCell(9);

                    var rtCell = header.CreateCell(3);
                    var heightCell = header.CreateCell(4);
                    var commentCell = header.CreateCell(10);

                    var x2 = header.CreateCell(6);
                    var x3 = header.CreateCell(7);
                    var x4 = header.CreateCell(8);

                    var x6 = header.CreateCell(12);
                    var x7 = header.CreateCell(13);
                    var x8 = header.CreateCell(14);
                    var x9 = header.CreateCell(15);

                    var x7b = header.CreateCell(11);

                    var x5 = header.CreateCell(16);

                    var x10 = header.CreateCell(17);
                    var x14 = header.CreateCell(18);

                    sampleNameCell.SetCellValue(sample.Name);
                    startTimeCell.SetCellValue("Start");
                    endTimeCell.SetCellValue("End");
                    areaCell.SetCellValue("Area");
                    idCell.SetCellValue("ID");

                    rtCell.SetCellValue("RT");
                    heightCell.SetCellValue("Height");
                    commentCell.SetCellValue("Comment");
                    x14.SetCellValue("Comment2");

                    x7b.SetCellValue("Chromato_color");

                    x2.SetCellValue("Peak_start");
                    x3.SetCellValue("Peak_end");
                    x4.SetCellValue("Peak_width");

                    x6.SetCellValue("Q1");
                    x7.SetCellValue("Q2");
                    x8.SetCellValue("Q3");
                    x9.SetCellValue("Alignment");

                    // The header text "Jadgement" is kept exactly as it stands; the reader locates
                    // columns by index, not by header.
                    x5.SetCellValue("Jadgement");
                    x10.SetCellValue("ISTD");

                    count += 1;
                    for (int k = 0; k < sample.Data.Count; k++) {
                        var row = sheet.CreateRow(k + 1);

                        sampleNameCell = row.CreateCell(0);
                        startTimeCell = row.CreateCell(1);
                        endTimeCell = row.CreateCell(2);
                        areaCell = row.CreateCell(5);
                        idCell = row.CreateCell(9);

                        rtCell = row.CreateCell(3);
                        heightCell = row.CreateCell(4);
                        commentCell = row.CreateCell(10);
                        x7b = row.CreateCell(11);

                        x2 = row.CreateCell(6);
                        x3 = row.CreateCell(7);
                        x4 = row.CreateCell(8);
                        x9 = row.CreateCell(15);

                        x6 = row.CreateCell(12);
                        x7 = row.CreateCell(13);
                        x8 = row.CreateCell(14);

                        x5 = row.CreateCell(16);

                        x10 = row.CreateCell(17);
                        x14 = row.CreateCell(18);

                        // Column 0 holds the compound id, which the reader uses as the lookup key.
                        sampleNameCell.SetCellValue(sample.Data[k].Compound.Id);
                        startTimeCell.SetCellValue(sample.Data[k].TimeFrom);
                        endTimeCell.SetCellValue(sample.Data[k].TimeTo);
                        areaCell.SetCellValue(sample.Data[k].Integral);
                        idCell.SetCellValue(sample.Data[k].Compound.Name);
                        rtCell.SetCellValue(sample.Data[k].RT);
                        heightCell.SetCellValue(sample.Data[k].Maxvalue);
                        commentCell.SetCellValue(sample.Data[k].Comment);
                        x14.SetCellValue(sample.Data[k].Comment2);


                        x7b.SetCellValue(sample.Data[k].Chromato_color);


                        x2.SetCellValue(sample.Data[k].RT_From);
                        x3.SetCellValue(sample.Data[k].RT_To);
                        x4.SetCellValue(sample.Data[k].Peak_Width);

                        x6.SetCellValue(sample.Data[k].Q1);
                        x7.SetCellValue(sample.Data[k].Q2);
                        x8.SetCellValue(sample.Data[k].Q3);
                        x9.SetCellValue(sample.Data[k].Alignment);

                        x5.SetCellValue(sample.Data[k].Ja);
                        x10.SetCellValue(sample.Data[k].ISTD);
                    }
                }
                // FileMode.Create overwrites any existing file.
                using (var stream = new FileStream(filePath, FileMode.Create)) {
                    workbook.Write(stream);
                }
            }
            catch {
                return false;
            }
            return true;
        }
    }
}
