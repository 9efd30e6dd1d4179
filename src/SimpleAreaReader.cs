/*
 * Reads an area workbook in the layout that SimpleAreaWriter produces and applies each row back
 * onto compounds already loaded in memory. Sheets are matched to samples by the sample name in
 * cell A1, and rows to compounds by the numeric id in column A; unmatched sheets and rows are
 * skipped. Each matched compound gets its comments, color, transition fields, alignment,
 * integration window, ISTD and judgement text. Its peak values are then recalculated with
 * CalculateAll, using the threshold typed in the UI. An exception anywhere returns false, and
 * compounds handled before it keep their new values.
 */
using Arction.Wpf.Charting;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;

namespace ComponentAnalysisEditor {
    public class SimpleAreaReader : IAreaReader {
        public bool ReadArea(ref List<Sample> samples, string filePath) {
            IWorkbook workbook;
            // Lowercased so that ".XLS" or ".XLSX" also pick a workbook type, matching the
            // case-insensitive registration in DataFactory.
            var extension = Path.GetExtension(filePath).ToLowerInvariant();
            try {
                // FileShare.ReadWrite lets the file open even while another program still holds it
                // open for writing.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    // ".xls" is read as the older binary format (HSSF) and ".xlsx" as the
                    // XML-based format (XSSF); any other extension throws into the catch and the
                    // method returns false.
                    if (extension == ".xls") {
                        workbook = new HSSFWorkbook(stream);
                    }
                    else if (extension == ".xlsx") {
                        workbook = new XSSFWorkbook(stream);
                    }
                    else {
                        throw new ApplicationException("CreateNewBook: invalid extension");
                    }

                    for (int i = 0; i < workbook.NumberOfSheets; i++) {
                        var sheet = workbook.GetSheetAt(i);
                        // Only the first sample with a matching name is used; a second sheet with
                        // the same A1 text updates that same sample again.
                        Sample existingSample = null;
                        foreach (var sample in samples) {
                            // A sheet whose A1 is missing or not a sample name is skipped.
                            if (sample.Name == sheet.GetRow(0)?.GetCell(0)?.ToString()) {
                                existingSample = sample;
                                break;
                            }
                        }
                        if (existingSample == null) {
                            continue;
                        }
                        // Rows 1 to Data.Count are read, one per compound in memory, whatever the
                        // sheet holds. With 3 compounds, rows 1, 2 and 3 are read. A shorter sheet
                        // gives a null row, which throws and fails the whole read; extra rows are
                        // ignored.
                        for (int k = 0; k < existingSample.Data.Count; k++) {
                            var row = sheet.GetRow(k + 1);
                            // Column A must be a numeric cell; the cast truncates, so 4.0 looks up
                            // compound id 4.
                            var key = (int)row.GetCell(0).NumericCellValue;

                            var compoundData = existingSample.GetCompoundData(key);
                            if (compoundData == null) {
                                continue;
                            }
                            var startTimeCell = row.GetCell(1);
                            var endTimeCell = row.GetCell(2);
                            var idCell = row.GetCell(9);     //idCell
                            var idComment = row.GetCell(10); //Comment
                            var idComment2 = row.GetCell(18);
                            var colorComment = row.GetCell(11); // Color
                            var istdCell = row.GetCell(17);


                            var alignment = row.GetCell(15); //alignment
                            var ja = row.GetCell(16);
                            // The ID cell must exist and hold text. For "AcidX ##..." the comment
                            // becomes "AcidX ", trailing space included. Text without "##", or
                            // starting with it, takes the comment from column 10 instead, or ""
                            // when that cell is absent.
                            string realID = idCell.StringCellValue;
                            if (realID.IndexOf("##") > 0)
                            {
                                compoundData.Comment = realID.Substring(0, realID.IndexOf("##"));
                            }
                            else
                            {
                                if (idComment != null)
                                {
                                    compoundData.Comment = idComment.StringCellValue;
                                }
                                else
                                {
                                    compoundData.Comment = "";
                                }
                            }
                            if (idComment2 != null)
                            {
                                compoundData.Comment2 = idComment2.StringCellValue;
                            }
                            else
                            {
                                compoundData.Comment2 = "";

                            }
                            // A missing color cell falls back to "Yellow".
                            if (colorComment != null)
                            {
                                compoundData.Chromato_color = colorComment.StringCellValue;
                            }
                            else
                            {
                                compoundData.Chromato_color = "Yellow";
                            }
                            string peakID = idCell.StringCellValue;
                            int IDlen;
                            float val;
                            // The Q fields are touched only when "Q1=" appears after the first
                            // character; otherwise they keep their earlier values.
                            if (peakID.IndexOf("Q1=") > 0)
                            {
                                try
                                {
                                    // Q1 is the text between "Q1=" and "Q3=", and Q3 the text
                                    // after "Q3=" up to the next space.
                                    IDlen = peakID.IndexOf("Q3=") - peakID.IndexOf("Q1=") - 3;
                                    // For "MRM Q1=123.456 Q3=78.9 Channel=1 CE=25" the length is
                                    // the distance between the two markers minus three, so Q1
                                    // becomes "123.456 " with its trailing space. Q2 gets the text
                                    // after "CE=", here "25".
                                    compoundData.Q1 = peakID.Substring(peakID.IndexOf("Q1=") + 3, IDlen);
                                    if (peakID.IndexOf("CE=") > 0)
                                    {
                                        compoundData.Q2 = peakID.Substring(peakID.IndexOf("CE=") + 3);
                                    }
                                    else
                                    {
                                        compoundData.Q2 = "ND";
                                    }
                                    // Takes "78.9" from the text after "Q3=". It drops every
                                    // character except digits and dots, so a minus sign is lost,
                                    // then round-trips the value through float.
                                    val = float.Parse(Regex.Replace(peakID.Substring(peakID.IndexOf("Q3=") + 3).Split(' ')[0], @"[^0-9.]", ""));
                                    compoundData.Q3 = val.ToString();

                                }
                                catch
                                {
                                    // If any substring or parse step throws, all three fields are
                                    // blanked together instead of being left half-updated.
                                    compoundData.Q1 = "";
                                    compoundData.Q2 = "";
                                    compoundData.Q3 = "";

                                }
                            }

                            // A non-zero alignment is cleared and the UI refreshed before the
                            // sheet is read, so a cell that is neither text nor a number leaves
                            // the alignment at 0. Column 15 must exist, or the read fails.
                            if (compoundData.Alignment != 0.0)
                            {
                                compoundData.Alignment = 0.0;
                                UIManager.Instance.UpdateChartSingle();
                                UIManager.Instance.UpdateCompoundListParam();
                            }
                            // Text containing "#" counts as 0; other text goes through
                            // double.Parse, and a failure aborts the whole read.
                            if (alignment.CellType == CellType.String)
                            {
                                if (alignment.StringCellValue.Contains("#"))
                                {
                                    compoundData.Alignment = 0;

                                }
                                else
                                {
                                    compoundData.Alignment = double.Parse(alignment.StringCellValue);

                                }
                            }
                            else if (alignment.CellType == CellType.Numeric)
                            {
                                compoundData.Alignment = alignment.NumericCellValue; //filealignment 
                            }

                            // The start and end cells follow the same rules as alignment, except
                            // that a cell of another type, such as blank, keeps the compound's
                            // earlier time instead of zeroing it.
                            if (startTimeCell.CellType == CellType.String)
                            {
                                if (startTimeCell.StringCellValue.Contains("#"))
                                {
                                    compoundData.TimeFrom = 0;

                                }
                                else
                                {
                                    compoundData.TimeFrom = double.Parse(startTimeCell.StringCellValue);

                                }
                            }
                            else if (startTimeCell.CellType == CellType.Numeric)
                            {
                                compoundData.TimeFrom = startTimeCell.NumericCellValue;
                            }
                            if (endTimeCell.CellType == CellType.String)
                            {
                                if (endTimeCell.StringCellValue.Contains("#"))
                                {
                                    compoundData.TimeTo = 0;

                                }
                                else
                                {
                                    compoundData.TimeTo = double.Parse(endTimeCell.StringCellValue);

                                }
                            }
                            else if (endTimeCell.CellType == CellType.Numeric)
                            {
                                compoundData.TimeTo = endTimeCell.NumericCellValue;
                            }

                            // Unlike the comment columns, a missing ISTD cell keeps the previous
                            // ISTD text instead of clearing it.
                            if (istdCell != null)
                            {
                                compoundData.ISTD = istdCell.StringCellValue;
                            }


                            // The window is moved onto the chromatogram's unshifted time axis: a
                            // TimeFrom of 5.0 with an alignment of 0.2 searches from 4.8.
                            double timeFrom = compoundData.TimeFrom - compoundData.Alignment;
                            double timeTo = compoundData.TimeTo - compoundData.Alignment;
                            // Parsed from the UI text for every row; text that is not a number
                            // throws and fails the read.
                            double threshold = Double.Parse(UIManager.Instance.threshold.Text);
                            // Calculate Height, RT, Integral, Peakstart, Peakend, Peakwidth
                            var results = new double[8];
                            // Of the results, index 0 is RT, 1 height, 2 integral, 3 peak start, 5
                            // peak end and 7 width; the time values get the alignment added back
                            // so that they match the shifted window.
                            compoundData.CalculateAll(timeFrom, timeTo, threshold, results);
                            compoundData.RT_From = results[3] + compoundData.Alignment;
                            compoundData.RT_To = results[5] + compoundData.Alignment;
                            compoundData.Peak_Width = results[7];
                            compoundData.RT = results[0] + compoundData.Alignment;
                            compoundData.Maxvalue = results[1];
                            compoundData.Integral = results[2];





                            // A missing judgement cell is stored as "0".
                            if (ja == null)
                            {
                                compoundData.Ja = "0";
                            }
                            else
                            {
                                compoundData.Ja = ja.StringCellValue;
                            }
                        }
                    }

                    // One refresh after all sheets, so charts and the compound list show the
                    // values just loaded.
                    UIManager.Instance.UpdateChartSingle();
                    UIManager.Instance.UpdateCompoundListParam();


                    System.Diagnostics.Debug.WriteLine("ReadArea() success");
                }
            }
            catch {
                // Any failure, such as an unreadable file, a missing cell or a bad number, ends
                // here with false and no undo of earlier rows.
                System.Diagnostics.Debug.WriteLine("ReadArea() failed:");
                return false;
            }
            return true;
        }

    }
}
