/*
 * Holds one compound's chromatogram points and peak settings, and computes peak figures from them.
 * CalculateBaseline averages the signal outside a time window, and CalculateAll then finds the
 * retention time, maximum, area, start, end and width inside that window against a baseline. Both
 * methods read SeriesPoints, so it must be assigned before either is called. Neither method writes
 * back to the object's own properties.
 */
using System;
using System.Linq;
using Arction.Wpf.Charting;

namespace ComponentAnalysisEditor
{
    public class Compound
    {
        public Compound(string name, int id)
        {
            this.Name = name;
            this.Id = id;
        }
        public string Name { get; private set; }

        public int Id { get; private set; }
    }

    public class CompoundData
    {
        /// <summary>
        /// Every number starts at 0 except Chromato_line, which starts at 1, and Ja starts as "0".
        /// TimeMiddle and Hantei keep their default 0, and SeriesPoints stays null until set.
        /// </summary>
        public CompoundData(Compound compound)
        {
            this.Compound = compound;
            TimeFrom = 0;
            TimeTo = 0;
            Integral = 0;
            RT = 0;
            Maxvalue = 0;
            RT_From = 0;
            RT_To = 0;
            Peak_Width = 0;
            Baseline = 0;
            Alignment = 0;
            AlignmentUndo = 0;
            Comment = "";
            Comment2 = "";

            Ja = "0";
            Q1 = "";
            Q2 = "";
            Q3 = "";
            Chromato_color = "";
            Chromato_line =1;
            Smoothing = 0;
            ISTD = "";
            Samplename = "";
        }
        public Compound Compound { get; private set; }

        public SeriesPoint[] SeriesPoints { get; set; }

        public double TimeFrom { get; set; }
        public double TimeMiddle { get; set; }
        public double TimeTo { get; set; }
        public double Integral { get; set; }
        public double RT { get; set; }
        public double Maxvalue { get; set; }
        public double RT_From { get; set; }
        public double RT_To { get; set; }
        public double Peak_Width { get; set; }
        public double Baseline { get; set; }

        public int Hantei { get; set; }

        public string Comment { get; set; }
        public string Comment2 { get; set; }
        public string Ja { get; set; } //ピーク判定
        public string Q1 { get; set; }
        public string Q2 { get; set; }
        public string Q3 { get; set; }
        public string Chromato_color { get; set; }
        public double Alignment { get; set; }
        public double AlignmentUndo { get; set; }
        public int Smoothing { get; set; }

        public int Chromato_line { get; set; }
        public string ISTD { get; set; } = "" ;
        public string Samplename { get; set; } = "";



        /// <summary>
        /// ans needs at least eight slots. Results are written into ans as listed below, and the
        /// return value is always 0. If to is 0, only ans[4] and ans[6] get the threshold and the
        /// rest stay 0.
        /// </summary>
        public double CalculateAll(double from, double to, double baseline, double[] ans)
        {
            ans[0] = 0;
            ans[1] = 0;
            ans[2] = 0;
            ans[3] = 0; //積分始め
            // double.Parse throws if the threshold text is not a number.
            ans[4] = double.Parse(UIManager.Instance.threshold.Text);
            bool status = false;
            ans[5] = 0;//積分おわり
            ans[6] = double.Parse(UIManager.Instance.threshold.Text);
            bool end = false;
            ans[7] = 0;  //ピークw
            //ans[0]: 保持時間
            //ans[1]: 最大値
            //ans[2]: 面積
            //ans[3]: 開始時間
            //ans[4]: 開始高さ
            //ans[5]: 終了時間
            //ans[6]: 終了高さ
            //ans[7]: ピークw

            if (to != 0)
            {
                // The last point is never examined, because each step uses the next point's X as
                // its width. An empty array skips the loop.
                for (int i = 0; i < SeriesPoints.Length - 1; i++)
                {
                    if ((from <= SeriesPoints[i].X) && (SeriesPoints[i].X <= to))
                    {
                        // The maximum starts at 0, so only positive Y values can set the retention
                        // time.
                        if(ans[1] < SeriesPoints[i].Y)
                        {
                            ans[1]= SeriesPoints[i].Y;
                            ans[0]= SeriesPoints[i].X;
                        }


                        // Until a point rises above the baseline, the start moves to each positive
                        // point. It ends on the first point above the baseline.
                        if (status==false && SeriesPoints[i].Y > 0)//最初にベースラインに到達した時刻を積分開始時刻とする
                        {
                            ans[3] = SeriesPoints[i].X;
                            ans[4] = SeriesPoints[i].Y;
                           
                        }

                  
                        if (SeriesPoints[i].Y > baseline)
                        {
                            status = true;
                        }
                        if (SeriesPoints[i].Y <= baseline)//ベースラインに到達した場合の積分終了時刻のための記録
                        {
                            if (status == true && end == false)
                            {
                                ans[5] = SeriesPoints[i].X;
                                ans[6] = SeriesPoints[i].Y;
                                end = true;
                            }
                            
                        }

                        // While the signal is still above the baseline, the end follows the
                        // current point. So a peak that never drops back ends at the last point
                        // examined.
                        if (end == false)
                        {
                            if (status == true)
                            {
                                ans[5] = SeriesPoints[i].X;
                               
                            }
                        }

                        // A later rise above the baseline reopens the end, so the end is set where
                        // the signal last returns to the baseline.
                        if (SeriesPoints[i].Y > baseline)
                        {
                            end = false; 

                        }

                        // This is a left-rectangle sum of raw Y, with no baseline taken off. For
                        // example, with X 0,1,2,3, Y 0,5,0,0, baseline 1 and window 0–3, the
                        // results are RT 1, max 5, area 5, start 1, end 2 and width 1.
                        ans[2] = ans[2] + SeriesPoints[i].Y * (SeriesPoints[i+1].X - SeriesPoints[i].X);
                    }
                    ans[7] = ans[5] - ans[3];
                }
                
            }
            return 0;
        }
         
        /// <summary>
        /// Averages Y over the points outside [from, to], leaving out the last point, and returns 0
        /// when no point qualifies.
        /// </summary>
        public double CalculateBaseline(double from, double to)
        {
            double sum = 0;
            int count = 0;
            for (int i = 0; i < SeriesPoints.Length - 1; i++)
            {
                if ((from <= SeriesPoints[i].X) && (SeriesPoints[i].X <= to))
                    continue;
                sum += SeriesPoints[i].Y;
                count++;
            }
            if (count > 0)
            {
                sum /= count;
            }
            else
            {
                sum = 0;
            }

            return sum;
        }
    }
}
