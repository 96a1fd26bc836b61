/*
 * Writes a MODFLOW SFR2 stream input file from the gridded stream feature class and a lookup
 * table. The header and Part 1c counts come first, then reach and stress-period data. Those last
 * two are written cell by cell or by reach, depending on _streamInfo.DoCellByCell. When point
 * source diversion info is present, a second CSV file is written after the main file is closed,
 * pairing diversion IDs with segments. MakeUZSFRFile writes an unsaturated-zone variant when
 * _streamInfo.DoUZ is set and otherwise falls back to MakeSFRFile. The writers share the optional
 * info objects, _lut and _griddedStreamFc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

namespace MakeSFRPackageClasses
{
    public partial class SFROutput
    {
        public void MakeSFRFile(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                string ISTCB2Value, bool AddDocumentation, string OutputFileName, string MinLength)
        {
            // An empty or unparseable MinLength becomes 1.0. For example, "abc" gives 1.0. The
            // parse uses the current culture, so "2,5" may fail where the decimal separator is a
            // point.
            double minLen;
            if (string.IsNullOrEmpty(MinLength) || !double.TryParse(MinLength, out minLen))
            {
                minLen = 1.0;
            }
            // The false argument overwrites any existing file. The try/finally closes it even if a
            // writer throws partway.
            TextWriter otTxtStream = new StreamWriter(OutputFileName, false);
            try
            {
                // The header must come first because it writes the TABFILES and Part 1c lines,
                // which precede the reach records.
                makeHeader(numOfStresses, CONSTValue, DLEAKValue, ISTCB1Value, ISTCB2Value, AddDocumentation, minLen, ref otTxtStream);

                // Cell-by-cell mode uses its own reach and stress-period writers. The other path
                // uses minLen to skip short reaches, matching the NSTRM filter in makeHeader.
                if (_streamInfo.DoCellByCell)
                {
                    makeStreamReachCellByCell(AddDocumentation, ref otTxtStream);
                    makeForEachStrssPeriodCellByCell(numOfStresses, AddDocumentation, ref otTxtStream);
                }
                else
                {
                    makeStreamReach(minLen, AddDocumentation, ref otTxtStream);
                    makeForEachStrssPeriod(numOfStresses, AddDocumentation, ref otTxtStream);
                }
                otTxtStream.Flush();
            }
            finally
            {
                otTxtStream.Close();
                otTxtStream.Dispose();
            }
            // The table is written only after the main file has been closed, so a failure here
            // leaves the SFR file complete.
            if (_psDiversionInfo != null)
            {

                string outputTableFileName = "";
                // The table name is the output path with its extension removed plus
                // "_PSTable.txt". For example, "out\model.sfr" becomes "out\model_PSTable.txt",
                // and "out\model" becomes "out\model_PSTable.txt".
                string ext = Path.GetExtension(OutputFileName);
                if (string.IsNullOrEmpty(ext))
                {
                    outputTableFileName = OutputFileName + "_PSTable.txt";
                }
                else
                {
                    outputTableFileName = Path.ChangeExtension(OutputFileName, null) + "_PSTable.txt";
                }
                TextWriter psTextWriter = new StreamWriter(outputTableFileName, false);
                try
                {
                    psTextWriter.WriteLine("DiversionID,Segment");
                    IQueryFilter queryFilter = new QueryFilterClass();
                    // Only lookup rows whose DivOID equals -3 are listed. Each row gives one CSV
                    // line of trimmed DivId and Seg values under the header line.
                    queryFilter.WhereClause = "DivOID = -3";
                    ICursor cursor = _lut.Search(queryFilter, false);
                    // The column positions come from LUTFieldIndexes built over this cursor. They
                    // are looked up once and reused for every row.
                    LUTFieldIndexes lutFields = new LUTFieldIndexes(cursor);
                    IRow row = cursor.NextRow();
                    while (row != null)
                    {
                        string divId = row.get_Value(lutFields.DivId).ToString().Trim();
                        string seg = row.get_Value(lutFields.Seg).ToString().Trim();
                        psTextWriter.WriteLine(divId + "," + seg);
                        row = cursor.NextRow();
                    }
                    psTextWriter.Flush();
                }
                finally
                {
                    psTextWriter.Close();
                }
            }
        }

        public void MakeUZSFRFile(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                  string ISTCB2Value, bool AddDocumentation, string OutputFileName, string ISFROPT,
                                  string NSTRAIL, string ISUZN, string NSFRESETS, string minLen)
        {
            // Only the UZ branch passes ISFROPT and the other UZ values through. That branch
            // always uses the reach-based stress-period writer, whatever DoCellByCell says. The
            // fallback ignores those values and uses minLen instead.
            if (_streamInfo.DoUZ)
            {
                TextWriter otTxtStream = new StreamWriter(OutputFileName, false);
                try
                {
                    // The literal "0" is passed in the argument slot after NSFRESETS.
                    makeUZHeader(CONSTValue, DLEAKValue,
                                 ISTCB1Value, ISTCB2Value, AddDocumentation, ISFROPT, NSTRAIL, ISUZN, NSFRESETS, "0",
                                 ref otTxtStream);

                    makeUZStreamReach(AddDocumentation, ISFROPT, ref otTxtStream);

                    makeForEachStrssPeriod(numOfStresses, AddDocumentation, ref otTxtStream);
                    otTxtStream.Flush();
                }
                finally
                {
                    otTxtStream.Close();
                    otTxtStream.Dispose();
                }
            }
            else
            {
                MakeSFRFile(numOfStresses, CONSTValue, DLEAKValue, ISTCB1Value, ISTCB2Value, AddDocumentation,
                            OutputFileName, minLen);
            }
        }
        /// <summary>
        /// Builds the comment block, then an optional TABFILES line, then the Part 1c line. As side
        /// effects, it stores ID lists and stress-period counts on the inflow and diversion info
        /// objects and runs their table writers. Those side effects must happen before the main
        /// file's stress-period data is written.
        /// </summary>
        private void makeHeader(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                string ISTCB2Value, bool AddDocumentation, double minLen, ref TextWriter otTxtStream)
        {
            // The timestamp uses the current culture's long date and time formats.
            string header = "# SFR2 file created on " + DateTime.Now.ToLongDateString() + " at " +
                            DateTime.Now.ToLongTimeString() + "\n";

            if (_modelInfo != null)
            {
                header += "# Using model polygon shapefile " + _modelInfo.GridShapefileName + "\n";
            }

            if (_streamInfo != null)
            {
                header += "# Using stream line shapefile " + _streamInfo.StreamShapefileName + "\n";
            }

            if (_inflowInfo != null)
            {
                header += "# Using inflow point shapefile " + _inflowInfo.InflowShapefileName + " and inflow table " +
                          _inflowInfo.InflowTableName + "\n";
            }

            if (_diversionInfo != null)
            {
                header += "# Using diversion point shapefile " + _diversionInfo.DiversionShapefileName +
                          " and diversion table " + _diversionInfo.DiversionTableName + "\n";
            }

            if (_psDiversionInfo != null)
            {
                header += "# Using point source diversion lookup table " + _psDiversionInfo.LUFileName +
                          " and point source diversion table " + _psDiversionInfo.TableFileName + "\n";
            }

            if (_ratingTableInfo != null)
            {
                header += "# Using rating table " + _ratingTableInfo.RatingTableName + "\n";
            }

            if (_lakeInfo != null)
            {
                header += "# Using lake point shapefile " + _lakeInfo.ShapefileName + "\n";
            }

            // This line is written whether or not a gridded stream name was set.
            header += "# Using gridded stream polygon shapefile " + _griddedStreamName + "\n";

            header += "#\n";
            otTxtStream.Write(header);

            // The three tab blocks exclude one another: inflow tables only, diversion tables only,
            // or both. Exactly one runs when either UseTab flag is on, and none runs otherwise.
            if (((_inflowInfo != null) && _inflowInfo.InflowUseTab) &&
                ((_diversionInfo == null) || !_diversionInfo.DiversionUseTab))
            {
                var inflowIds = new List<string>();
                IQueryFilter queryFilter = new QueryFilterClass();
                // Lookup rows with an empty inflow ID are skipped. Each remaining ID, including a
                // repeated one, adds one entry and one to NUMTAB.
                queryFilter.WhereClause = "InFlowID <> ''";
                ICursor cursor = _lut.Search(queryFilter, false);
                IRow row = cursor.NextRow();
                int index = cursor.FindField("InFlowId");
                while (row != null)
                {
                    string inflowString = row.get_Value(index).ToString().Trim();
                    inflowIds.Add(inflowString);
                    row = cursor.NextRow();
                }
                // The ID list and stress-period count are stored on the info object before its
                // table writer is called.
                _inflowInfo.InflowTableFieldlist = inflowIds;
                _inflowInfo.NumberOfSp = numOfStresses;
                // NUMTAB is the number of IDs collected, and MAXVAL is the number of stress
                // periods. For example, 4 IDs and 12 periods give "TABFILES 4 12".
                string tabString = "TABFILES " + inflowIds.Count.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    // When documentation is on, the data is left-aligned in a 56-character field,
                    // followed by the part label.
                    tabString = string.Format("{0,-56} {1} ", tabString, documentation);
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _inflowInfo.MakeFlowTables();
            }
            if (((_diversionInfo != null) && _diversionInfo.DiversionUseTab) &&
                ((_inflowInfo == null) || !_inflowInfo.InflowUseTab))
            {
                var divIds = new List<string>();
                IQueryFilter queryFilter = new QueryFilterClass();
                // This mirrors the inflow block, collecting non-empty DivID values from the lookup
                // table instead.
                queryFilter.WhereClause = "DivID <> ''";
                ICursor cursor = _lut.Search(queryFilter, false);
                IRow row = cursor.NextRow();
                int index = cursor.FindField("DivID");
                while (row != null)
                {
                    string divString = row.get_Value(index).ToString().Trim();
                    divIds.Add(divString);
                    row = cursor.NextRow();
                }
                _diversionInfo.DiversionTableFieldlist = divIds;
                _diversionInfo.NumberOfSp = numOfStresses;
                string tabString = "TABFILES " + divIds.Count.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    tabString = string.Format("{0,-56} {1} ", tabString, documentation);
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _diversionInfo.MakeDiversionTables();
            }
            if (((_inflowInfo != null) && (_diversionInfo != null)) && _inflowInfo.InflowUseTab &&
                _diversionInfo.DiversionUseTab)
            {
                var inflowIds = new List<string>();
                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = "InFlowID <> ''";
                ICursor cursor = _lut.Search(queryFilter, false);
                IRow row = cursor.NextRow();
                int index = cursor.FindField("InFlowId");
                while (row != null)
                {
                    string inflowString = row.get_Value(index).ToString().Trim();
                    inflowIds.Add(inflowString);
                    row = cursor.NextRow();
                }
                _inflowInfo.InflowTableFieldlist = inflowIds;
                _inflowInfo.NumberOfSp = numOfStresses;
                var divIds = new List<string>();
                queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = "DivID <> ''";
                cursor = _lut.Search(queryFilter, false);
                row = cursor.NextRow();
                index = cursor.FindField("DivID");
                while (row != null)
                {
                    string divString = row.get_Value(index).ToString().Trim();
                    divIds.Add(divString);
                    row = cursor.NextRow();
                }
                _diversionInfo.DiversionTableFieldlist = divIds;
                _diversionInfo.NumberOfSp = numOfStresses;
                // With both kinds of table, NUMTAB is the sum of the two lists. For example, 3
                // inflow IDs, 2 diversion IDs and 12 periods give "TABFILES 5 12". Both table
                // writers then run, inflow first.
                int numTab = inflowIds.Count + divIds.Count;
                string tabString = "TABFILES " + numTab.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    tabString = string.Format("{0,-56} {1} ", tabString, documentation);
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _inflowInfo.MakeFlowTables();
                _diversionInfo.MakeDiversionTables();
            }

            IQueryFilter filter = new QueryFilterClass();
            // Cell-by-cell counts every feature whose length is not exactly 1. Otherwise, a
            // feature must also be longer than minLen. minLen is formatted with the invariant
            // culture so the where clause always uses a point. For example, 2.5 gives "StrLength
            // <> 1 AND StrLength > 2.5".
            filter.WhereClause = _streamInfo.DoCellByCell ? "StrLength <> 1" : "StrLength <> 1 AND StrLength > " + minLen.ToString(CultureInfo.InvariantCulture);
            int NSTRM = _griddedStreamFc.FeatureCount(filter);
            filter = new QueryFilterClass { WhereClause = _streamInfo.DoCellByCell ? "StrLength = 1" : "StrLength = 1 AND Reach = 1" };
            // NSTRM counts every feature whose StrLength is exactly 1 three times, because the
            // reach writer expands such a feature into three reach lines. Without cell-by-cell,
            // makeStreamReach writes a length-1 feature only as reach 1 with no override fields,
            // and any other feature only when it is longer than minLen. Example: 40 features of
            // other lengths plus 5 of length 1 give 40 + 15 = 55.
            NSTRM += _streamInfo.OverRideFields && !_streamInfo.DoCellByCell ? 0 : (_griddedStreamFc.FeatureCount(filter))*3;
            // Cell-by-cell mode writes NSTRM as negative. It is paired with the trailing ISFROPT
            // value of 1 appended below.
            if (_streamInfo.DoCellByCell)
            {
                NSTRM *= -1;
            }
            string topstring = NSTRM.ToString() + ", ";
            // NSS is the number of distinct Seg values in the gridded stream features.
            int NSS = getUniqueCount(_griddedStreamFc, "Seg");
            topstring += NSS + ", ";
            // NSFRPAR and NPARSEG are always written as 0. For example, a reach-based file might
            // produce "55, 7, 0, 0, CONST, DLEAK, ISTCB1, ISTCB2".
            topstring += "0" + ", " + "0" + ", ";
            topstring += CONSTValue + ", ";
            topstring += DLEAKValue + ", ";
            topstring += ISTCB1Value + ", ";
            topstring += ISTCB2Value;
            if (_streamInfo.DoCellByCell)
            {
                topstring += ", 1";
            }

            if (AddDocumentation)
            {
                string documentation = "*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2";
                if (_streamInfo.DoCellByCell)
                {
                    documentation += ", ISFROPT";
                    // The cell-by-cell line is longer, so it is padded to 80 characters before the
                    // label instead of 56.
                    topstring = string.Format("{0,-80} {1} ", topstring, documentation);
                }
                else
                {
                    topstring = string.Format("{0,-56} {1} ", topstring, documentation);
                }
            }
            topstring += "\n";
            otTxtStream.Write(topstring);
        }

    }
}
