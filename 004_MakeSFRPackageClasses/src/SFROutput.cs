using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

namespace MakeSFRPackageClasses
{
    /// <summary>
    /// Writes the stream-routing input file from the gridded stream features and their lookup
    /// table. It also writes the point-source diversion table and the semi-routed delivery table.
    /// </summary>
    public class SFROutput
    {
        private readonly DiversionInformation _diversionInfo;
        private readonly GeometryTableInformatiom _geomTableInfo;
        private readonly IFeatureClass _griddedStreamFc;
        private readonly string _griddedStreamLutName;
        private readonly string _griddedStreamName;
        private readonly InflowInformation _inflowInfo;
        private readonly ITable _lut;
        private readonly ModelInformation _modelInfo;
        private readonly RatingTableInformation _ratingTableInfo;
        private readonly StreamInformation _streamInfo;
        private readonly PSDiversionInformation _psDiversionInfo;
        private readonly LakeInformation _lakeInfo;
        private string _firstLay = null;
        private string _firstRow = null;
        private string _firstCol = null;

        public SFROutput(string griddedStreamName, StreamInformation streamInfo,
                         ModelInformation modelInfo, InflowInformation InflowInfo, DiversionInformation DiversionInfo,
                         RatingTableInformation RatingTableInfo, GeometryTableInformatiom GeometryTableInfo,
                         PSDiversionInformation PSDiversion, LakeInformation lakeInformation
                         )
        {
            _modelInfo = modelInfo;
            _streamInfo = streamInfo;
            _inflowInfo = InflowInfo;
            _diversionInfo = DiversionInfo;
            _ratingTableInfo = RatingTableInfo;
            _geomTableInfo = GeometryTableInfo;
            _psDiversionInfo = PSDiversion;
            _lakeInfo = lakeInformation;
            _griddedStreamName = griddedStreamName;
            // The lookup table sits next to the gridded features with "_LUT.dbf" added to the base
            // name. For example, "streams.shp" pairs with "streams_LUT.dbf" in the same folder.
            _griddedStreamLutName = Path.Combine(Path.GetDirectoryName(griddedStreamName),
                                                 Path.GetFileNameWithoutExtension(griddedStreamName) +
                                                 "_LUT.dbf");

            // Both data sources are opened here, when the object is constructed, not when a file
            // is written.
            _griddedStreamFc = GISBrowseUtilities.GetFeatureClass(_griddedStreamName);
            _lut = GISBrowseUtilities.GetTable(Path.GetDirectoryName(_griddedStreamLutName),
                                               Path.GetFileName(_griddedStreamLutName));
        }

        public string CheckLUT()
        {
            var luTFieldIndexes = new LUTFieldIndexes(_lut);
            return luTFieldIndexes.allFieldsValid();
        }

        /// <summary>
        /// Writes the header, the reach lines and then the per-period segment lines. The
        /// cell-by-cell option selects the other reach and segment writers.
        /// </summary>
        public void MakeSFRFile(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                string ISTCB2Value, bool AddDocumentation, string OutputFileName, string MinLength)
        {
            double minLen;
            // An empty or unparsable MinLength falls back to 1.0.
            if (string.IsNullOrEmpty(MinLength) || !double.TryParse(MinLength, out minLen))
            {
                minLen = 1.0;
            }
            TextWriter otTxtStream = new StreamWriter(OutputFileName, false);
            makeHeader(numOfStresses, CONSTValue, DLEAKValue, ISTCB1Value, ISTCB2Value, AddDocumentation, ref otTxtStream);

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
            // The main file is closed before the point-source table is written.
            otTxtStream.Flush();
            otTxtStream.Close();
            otTxtStream.Dispose();
            if (_psDiversionInfo != null)
            {

                // The table name replaces the extension with "_PSTable.txt", so "model.sfr"
                // becomes "model_PSTable.txt". A name without an extension simply gets the suffix
                // appended.
                string outputTableFileName = "";
                string ext = Path.GetExtension(OutputFileName);
                if (string.IsNullOrEmpty(ext))
                {
                    outputTableFileName = OutputFileName + "_PSTable.txt";
                }
                else
                {
                    outputTableFileName = OutputFileName.Replace(ext, "_PSTable.txt");
                }
                TextWriter psTextWriter = new StreamWriter(outputTableFileName, false);
                psTextWriter.WriteLine("DiversionID,Segment");
                IQueryFilter queryFilter = new QueryFilterClass();
                // Writes one line per point-source diversion row, giving its DivID and Seg.
                queryFilter.WhereClause = "DivOID = -3";
                ICursor cursor = _lut.Search(queryFilter, false);
                LUTFieldIndexes luTFieldIndexes = new LUTFieldIndexes(cursor);
                IRow row = cursor.NextRow();
                while (row != null)
                {
                    string divOID = row.get_Value(luTFieldIndexes.DivId).ToString().Trim();
                    string seg = row.get_Value(luTFieldIndexes.Seg).ToString().Trim();
                    psTextWriter.WriteLine(divOID + "," + seg);
                    row = cursor.NextRow();
                }
                psTextWriter.Flush();
                psTextWriter.Close();
            }
        }

        public void MakeUZSFRFile(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                  string ISTCB2Value, bool AddDocumentation, string OutputFileName, string ISFROPT,
                                  string NSTRAIL, string ISUZN, string NSFRESETS, string minLen)
        {
            if (_streamInfo.DoUZ)
            {
                TextWriter otTxtStream = new StreamWriter(OutputFileName, false);

                // IRTFLG is always written as 0 from this caller.
                makeUZHeader(CONSTValue, DLEAKValue,
                             ISTCB1Value, ISTCB2Value, AddDocumentation, ISFROPT, NSTRAIL, ISUZN, NSFRESETS, "0",
                             ref otTxtStream);

                makeUZStreamReach(AddDocumentation, ISFROPT, ref otTxtStream);

                // The unsaturated-zone file uses the standard per-period writer, not the
                // cell-by-cell one.
                makeForEachStrssPeriod(numOfStresses, AddDocumentation, ref otTxtStream);
                otTxtStream.Flush();
                otTxtStream.Close();
                otTxtStream.Dispose();
            }
            else
            {
                // Without the unsaturated-zone option this falls back to the plain file, passing
                // minLen on as text.
                MakeSFRFile(numOfStresses, CONSTValue, DLEAKValue, ISTCB1Value, ISTCB2Value, AddDocumentation,
                            OutputFileName, minLen);
            }
        }

        /// <summary>
        /// Writes one line per farm ID from 1 to maxFarmCount, so a maxFarmCount of 0 or less gives
        /// an empty file.
        /// </summary>
        public void MakeSemiRoutedDeliveriesTable(string outSRDTableName, int maxFarmCount)
        {
            // Without diversion info, every farm gets all zeros.
            if (_diversionInfo == null)
            {
                TextWriter outStreamWriter = new StreamWriter(outSRDTableName, false);
                for (int i = 1; i < maxFarmCount + 1; i++)
                {
                    outStreamWriter.WriteLine(i.ToString() + ",0,0,0,0");
                }
                outStreamWriter.Close();
                return;
            }

            Dictionary<int, int> farmSegMaxDic = new Dictionary<int, int>();
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = "FarmID > -1";
            ICursor cursor = _lut.Search(queryFilter, false);

            IRow row = cursor.NextRow();
            while (row != null)
            {
                int farmID = Convert.ToInt32(row.get_Value(row.Fields.FindField("FarmID")));
                int seg = Convert.ToInt32(row.get_Value(row.Fields.FindField("Seg")));
                // Only the highest Seg per FarmID is kept. Example: farm 2 on segments 5 and 9
                // gives "2,0,0,9,3".
                if (farmSegMaxDic.ContainsKey(farmID))
                {
                    if (farmSegMaxDic[farmID] < seg)
                    {
                        farmSegMaxDic[farmID] = seg;
                    }
                }
                else
                {
                    farmSegMaxDic.Add(farmID, seg);
                }
                row = cursor.NextRow();
            }

            TextWriter outStreamWriter2 = new StreamWriter(outSRDTableName, false);
            // Farm IDs in the table that fall outside 1 to maxFarmCount are ignored. Farms with no
            // matching rows get all zeros.
            for (int j = 1; j < maxFarmCount + 1; j++)
            {
                if (farmSegMaxDic.ContainsKey(j))
                {
                    outStreamWriter2.WriteLine(j.ToString() + ",0,0," + farmSegMaxDic[j].ToString() + ",3");
                }
                else
                {
                    outStreamWriter2.WriteLine(j.ToString() + ",0,0,0,0");
                }
            }
            outStreamWriter2.Close();
        }

        /// <summary>
        /// Writes the source comment lines, an optional TABFILES line and the line of counts and
        /// flags. Tabulated flow also stores ID lists on the inflow and diversion info and has them
        /// make their tables.
        /// </summary>
        private void makeHeader(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                string ISTCB2Value, bool AddDocumentation, ref TextWriter otTxtStream)
        {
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

            header += "# Using gridded stream polygon shapefile " + _griddedStreamName + "\n";

            header += "#\n";
            otTxtStream.Write(header);

            // The three tabulated-flow blocks are mutually exclusive: inflow tables only,
            // diversion tables only, or both. NUMTAB is the number of lookup rows with a non-empty
            // ID, summed when both kinds are used, and MAXVAL is the number of stress periods.
            // Example: 4 inflow IDs and 3 diversion IDs over 12 periods give "TABFILES 7 12".
            if (((_inflowInfo != null) && _inflowInfo.InflowUseTab) &&
                ((_diversionInfo == null) || !_diversionInfo.DiversionUseTab))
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
                // The ID list and the period count are stored on the inflow info before its flow
                // tables are made.
                _inflowInfo.InflowTableFieldlist = inflowIds;
                _inflowInfo.NumberOfSp = numOfStresses;
                string torstring = "TABFILES " + inflowIds.Count.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    torstring = string.Format("{0,-56} {1} ", torstring, documentation);
                }
                torstring += "\n";
                otTxtStream.Write(torstring);
                _inflowInfo.MakeFlowTables();
            }
            if (((_diversionInfo != null) && _diversionInfo.DiversionUseTab) &&
                ((_inflowInfo == null) || !_inflowInfo.InflowUseTab))
            {
                var divIds = new List<string>();
                IQueryFilter queryFilter = new QueryFilterClass();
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
                // The ID list and the period count are stored on the diversion info before its
                // diversion tables are made.
                _diversionInfo.DiversionTableFieldlist = divIds;
                _diversionInfo.NumberOfSp = numOfStresses;
                string torstring = "TABFILES " + divIds.Count.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    torstring = string.Format("{0,-56} {1} ", torstring, documentation);
                }
                torstring += "\n";
                otTxtStream.Write(torstring);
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
                int inadd = inflowIds.Count + divIds.Count;
                string torstring = "TABFILES " + inadd.ToString() + " " + numOfStresses.ToString();
                if (AddDocumentation)
                {
                    string documentation = "*** (Part 1b) TABFILES NUMTAB MAXVAL";
                    torstring = string.Format("{0,-56} {1} ", torstring, documentation);
                }
                torstring += "\n";
                otTxtStream.Write(torstring);
                _inflowInfo.MakeFlowTables();
                _diversionInfo.MakeDiversionTables();
            }

            IQueryFilter filter = new QueryFilterClass();
            filter.WhereClause = "StrLength <> 1";
            int NSTRM = _griddedStreamFc.FeatureCount(filter);
            filter = new QueryFilterClass { WhereClause = "StrLength = 1" };
            // NSTRM counts every feature whose StrLength is exactly 1 three times, because the
            // reach writer expands such a feature into three reach lines. Example: 40 features of
            // other lengths plus 5 of length 1 give 40 + 15 = 55.
            NSTRM += (_griddedStreamFc.FeatureCount(filter))*3;
            if (_streamInfo.DoCellByCell)
            {
                // In cell-by-cell mode NSTRM is negated and ISFROPT = 1 is appended to the same
                // line further down. The two changes go together.
                NSTRM *= -1;
            }
            string topstring = NSTRM.ToString() + ", ";
            // NSS counts the distinct Seg values among gridded features, not rows of the lookup
            // table.
            int NSS = getUniqueCount(_griddedStreamFc, "Seg");
            topstring += NSS + ", ";
            // NSFRPAR and NPARSEG are always written as 0.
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


        /// <summary>
        /// Writes the unsaturated-zone header: the source comments, a REACHINPUT line, then counts
        /// and flags that end with ISFROPT, NSTRAIL, ISUZN, NSFRSETS and IRTFLG.
        /// </summary>
        private void makeUZHeader(string CONSTValue, string DLEAKValue, string ISTCB1Value,
                                  string ISTCB2Value, bool AddDocumentation,
                                  string ISFROPT, string NSTRAIL, string ISUZN, string NSFRSETS,
                                  string IRTFLG,
                                  ref TextWriter otTxtStream)
        {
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

            if (_ratingTableInfo != null)
            {
                header += "# Using rating table " + _ratingTableInfo.RatingTableName + "\n";
            }

            if (_lakeInfo != null)
            {
                header += "# Using lake point shapefile " + _lakeInfo.ShapefileName + "\n";
            }
            header += "# Using gridded stream polygon shapefile " + _griddedStreamName + "\n";
            
            header += "#\n";
            otTxtStream.Write(header);

            string line1 = "REACHINPUT";
            if (AddDocumentation)
            {
                line1 = string.Format("{0,-80} {1} ", line1, "*** (Part 1a) REACHINPUT");
            }
            line1 += "\n";
            otTxtStream.Write(line1);

            IQueryFilter filter = new QueryFilterClass();
            filter.WhereClause = "StrLength > 1";

            // The count here includes only features longer than 1, plus three for each feature of
            // length exactly 1.
            int NSTRM = _griddedStreamFc.FeatureCount(filter);
            filter = new QueryFilterClass { WhereClause = "StrLength = 1" };
            NSTRM += (_griddedStreamFc.FeatureCount(filter))*3;
            string topstring = NSTRM.ToString() + ", ";

            int NSS = getUniqueCount(_griddedStreamFc, "Seg");
            topstring += NSS + ", ";
            topstring += "0" + ", " + "0" + ", ";
            topstring += CONSTValue + ", ";
            topstring += DLEAKValue + ", ";
            topstring += ISTCB1Value + ", ";
            topstring += ISTCB2Value + ", ";
            topstring += ISFROPT + ", ";
            topstring += NSTRAIL + ", ";
            topstring += ISUZN + ", ";
            topstring += NSFRSETS + ", ";
            topstring += IRTFLG;

            if (AddDocumentation)
            {
                topstring = string.Format("{0,-80} {1} ", topstring,
                                          "*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2, ISFROPT, NSTRAIL, ISUZN, NSFRSETS, IRTFLG");
            }
            topstring += "\n";
            otTxtStream.Write(topstring);
        }



        /// <summary>
        /// Writes reach lines ordered by Seg and then Reach, both ascending. All lines are built in
        /// memory and written at once.
        /// </summary>
        private void makeStreamReach(double minLen, bool AddDocumentation, ref TextWriter otTxtStream)
        {      
            ITable table = _griddedStreamFc as ITable;
            TableSortClass tableSortClass = new TableSortClass();
            tableSortClass.Fields = "Seg, Reach";
            tableSortClass.set_Ascending("Seg", true);
            tableSortClass.set_Ascending("Reach", true);
            tableSortClass.Table = table;
            tableSortClass.Sort(null);

            var sb = new StringBuilder();
            ICursor cursor = tableSortClass.Rows;
            int count = 0;
            IRow row = cursor.NextRow();
            while (row != null)
            {
                string mainline;
                string reachLoc = row.get_Value(row.Fields.FindField("Reach")).ToString();
                int reachLocNum;
                int.TryParse(reachLoc, out reachLocNum);
                double strLen;
                double.TryParse(row.get_Value(row.Fields.FindField("StrLength")).ToString(), out strLen);
                double elev;
                double.TryParse(row.get_Value(row.Fields.FindField("Elevation")).ToString(), out elev);                
                // The first row in Seg, Reach order supplies the fallback cell. These fields are
                // set only once per instance, so a later reach writer on the same object reuses
                // the cell captured by an earlier one.
                if (_firstLay == null)
                {
                    _firstLay = row.get_Value(row.Fields.FindField("Layer")).ToString();
                    _firstRow = row.get_Value(row.Fields.FindField("Row")).ToString();
                    _firstCol = row.get_Value(row.Fields.FindField("Col")).ToString();
                }
                string mainlineHeader;
                // When Layer begins with "-1", the reach is placed in the fallback cell taken from
                // the first reach instead of its own Layer, Row and Col.
                if (row.get_Value(row.Fields.FindField("Layer")).ToString().StartsWith("-1"))
                {
                    mainlineHeader = _firstLay + ", ";
                    mainlineHeader += _firstRow + ", ";
                    mainlineHeader += _firstCol + ", ";
                }
                else
                {
                    mainlineHeader = row.get_Value(row.Fields.FindField("Layer")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Row")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Col")) + ", ";
                }
                mainlineHeader += row.get_Value(row.Fields.FindField("Seg")) + ", ";
                string lengthStr = row.get_Value(row.Fields.FindField("StrLength")) + ", ";
                count++;
                Console.WriteLine(count);

                // A feature becomes a single reach line only if it is longer than minLen and not
                // exactly 1. Other features with length at most minLen are dropped, and so is one
                // whose StrLength fails to parse, since it is left at 0. The != 1.0 test keeps
                // length-1 features out of this branch even when minLen is below 1.
                if ((strLen > minLen) && (strLen != 1.0))
                {
                    mainline = mainlineHeader + reachLoc + ", " + lengthStr + elev;
                    if (AddDocumentation)
                    {
                        mainline = string.Format("{0,-56} {1} ", mainline,
                                                      "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, Elevation");
                    }
                    sb.AppendLine(mainline);
                }
                else if (!_streamInfo.OverRideFields && (reachLocNum == 1) && (strLen == 1.0))
                {
                    for (int i = 1; i < 4; i++)
                    {
                        
                        // Elevation drops by 0.5 before each line, so a cell at 100 writes 99.5,
                        // 99 and 98.5. Even the first of the three sits below the field value.
                        elev -= 0.5;
                        mainline = mainlineHeader + i.ToString() + ", " + lengthStr + elev;
                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-56} {1} ", mainline,
                                                          "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, Elevation");
                        }
                        sb.AppendLine(mainline);
                    }
                }
                row = cursor.NextRow();
            }
            otTxtStream.Write(sb.ToString());
        }

        /// <summary>
        /// Writes unsaturated-zone reach lines in Seg, Reach order, with slope, thickness,
        /// conductivity and water-content columns.
        /// </summary>
        private void makeUZStreamReach(bool AddDocumentation, string ISFROPT, ref TextWriter otTxtStream)
        {
            // Any '3' in the trimmed ISFROPT adds the UHC column to every reach line and to its
            // label.
            bool addUHC = ISFROPT.Trim().Contains('3');
            ITable table = _griddedStreamFc as ITable;
            TableSortClass tableSortClass = new TableSortClass();
            tableSortClass.Fields = "Seg, Reach";
            tableSortClass.set_Ascending("Seg", true);
            tableSortClass.set_Ascending("Reach", true);
            tableSortClass.Table = table;
            tableSortClass.Sort(null);

            var sb = new StringBuilder();
            ICursor cursor = tableSortClass.Rows;
            IRow row = cursor.NextRow();
            while (row != null)
            {
                string mainline;
                string reachLoc = row.get_Value(row.Fields.FindField("Reach")).ToString();
                double strLen;
                double.TryParse(row.get_Value(row.Fields.FindField("StrLength")).ToString(), out strLen);
                if (_firstLay == null)
                {
                    _firstLay = row.get_Value(row.Fields.FindField("Layer")).ToString();
                    _firstRow = row.get_Value(row.Fields.FindField("Row")).ToString();
                    _firstCol = row.get_Value(row.Fields.FindField("Col")).ToString();
                }
                string mainlineHeader;
                if (row.get_Value(row.Fields.FindField("Layer")).ToString().StartsWith("-1"))
                {
                    mainlineHeader = _firstLay + ", ";
                    mainlineHeader += _firstRow + ", ";
                    mainlineHeader += _firstCol + ", ";
                }
                else
                {
                    mainlineHeader = row.get_Value(row.Fields.FindField("Layer")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Row")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Col")) + ", ";
                }
                mainlineHeader += row.get_Value(row.Fields.FindField("Seg")) + ", ";
                mainline = row.get_Value(row.Fields.FindField("StrLength")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("Elevation")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("Slope")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("STRTHICK")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("STRHC1")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("THTS")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("THTI")) + ", ";
                mainline += row.get_Value(row.Fields.FindField("EPS")).ToString();
                if (addUHC)
                {
                    mainline += ", " + row.get_Value(row.Fields.FindField("UHC"));
                }
                // Every feature writes exactly one reach line here; length-1 features are not
                // expanded.
                string mainline2 = mainlineHeader + reachLoc + ", " + mainline;
                if (AddDocumentation)
                {
                    string documentation =
                        "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1, THTS, THTI, EPS";
                    if (addUHC)
                        documentation += ", UHC";
                    mainline2 = string.Format("{0,-80} {1} ", mainline2, documentation);
                }
                sb.AppendLine(mainline2);
                row = cursor.NextRow();
            }
            otTxtStream.Write(sb.ToString());
        }


        private void makeForEachStrssPeriod(int numOfStresses, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            string line5 = makePart5(AddDocumentation);

            for (int i = 0; i < numOfStresses; i++)
            {
                string templine = line5;
                // Only the documented line contains "(", so each copy gets an "SP n" label only
                // when documentation is on. For example, the second period reads "*** SP 2 (Part
                // 5)"; n is the one-based period number.
                if (templine.Contains('('))
                {
                    templine = line5.Replace("(", "SP " + (i + 1).ToString() + " (");
                }
                otTxtStream.Write(templine);
                makePart6(AddDocumentation, i, ref otTxtStream);
            }
        }

        /// <summary>
        /// Writes the segment lines for one zero-based stress period. The lookup table is sorted by
        /// Seg again on every call, so the lines come out in ascending Seg order.
        /// </summary>
        private void makePart6(bool AddDocumentation, int stressNumber, ref TextWriter otTxtStream)
        {
            Console.WriteLine("makePart 6 - " + stressNumber.ToString());
            TableSortClass tableSortClass = new TableSortClass();
            tableSortClass.Table = _lut;
            tableSortClass.Fields = "Seg";
            tableSortClass.set_Ascending("Seg", true);
            tableSortClass.Sort(null);

            ICursor cursor = tableSortClass.Rows;
            var luTFieldIndexes = new LUTFieldIndexes(cursor);

            var sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            IRow row = cursor.NextRow();
            while (row != null)
            {
                string ratingString = "";
                string geomString = "";
                int numberOfStreamPoints = 0;
                double flowVal = 0;
                string documentation = "";
                string mainline;
                string inflowId = "";

                // Each row's flow and label follow a fixed precedence: inflow first, then
                // diversion, then point-source diversion, with each later source overwriting
                // flowVal and documentation. A farm collector label replaces whatever label came
                // before but leaves the flow unchanged.
                if (_inflowInfo != null)
                {
                    inflowId = row.get_Value(luTFieldIndexes.InFlowId).ToString().Trim();
                    if (!string.IsNullOrEmpty(inflowId))
                    {
                        flowVal = _inflowInfo.GetInflowValue(stressNumber, inflowId);
                        documentation = " INFLOW " + inflowId;
                    }
                }

                string divId = "";
                if (_diversionInfo != null)
                {
                    divId = row.get_Value(luTFieldIndexes.DivId).ToString().Trim();
                    string divOID = row.get_Value(luTFieldIndexes.DivOID).ToString().Trim();
                    string farmId = row.get_Value(luTFieldIndexes.FarmID).ToString().Trim();
                    // A DivOID beginning "-3" marks a point-source diversion. Such rows skip the
                    // diversion table and take their flow from the point-source block below. This
                    // matches the "DivOID = -3" query that builds the _PSTable file.
                    if (!string.IsNullOrEmpty(divId) && !divOID.StartsWith("-3"))
                    {
                        flowVal = _diversionInfo.GetDiversionValue(stressNumber, divId);
                        documentation = " DIVERSION " + divId;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmId))
                    {
                        documentation = " FARM " + farmId + " COLLECTOR SEGMENT";
                    }
                }

                if (_psDiversionInfo != null)
                {
                    string divId2 = row.get_Value(luTFieldIndexes.DivId).ToString().Trim();
                    string divOID = row.get_Value(luTFieldIndexes.DivOID).ToString().Trim();
                    string farmId = row.get_Value(luTFieldIndexes.FarmID).ToString().Trim();
                    if (!string.IsNullOrEmpty(divId2) && divOID.StartsWith("-3"))
                    {
                        flowVal = _psDiversionInfo.GetPSDiversionValue(stressNumber, divId2);
                        documentation = " PS DIVERSION " + divId2;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmId))
                    {
                        documentation = " FARM " + farmId + " COLLECTOR SEGMENT";
                    }
                }

                if (_streamInfo.HasRatingTable && (_ratingTableInfo != null))
                {
                    string rateKey = row.get_Value(luTFieldIndexes.RateID).ToString();
                    ratingString = _ratingTableInfo.GetRatingValues(rateKey, AddDocumentation, false,
                                                                    out numberOfStreamPoints);
                }

                // Geometry lines are fetched only for the first stress period, so an ICALC 2
                // segment carries its cross-section lines once. In later periods geomString stays
                // empty. Rating lines, in contrast, are fetched every period.
                if (_streamInfo.HasGeometryTable && (_geomTableInfo != null) && (stressNumber == 0))
                {
                    string geomId = row.get_Value(luTFieldIndexes.GeomID).ToString();
                    geomString = _geomTableInfo.GetGeometryValues(geomId, AddDocumentation, false);
                }

                string icalc = row.get_Value(luTFieldIndexes.ICalc).ToString();
                // An ICALC value other than 0, 1, 2 or 4 writes no lines for its row.
                switch (icalc)
                {
                    case "0":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.IUPSEG) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW).ToString();

                        if (AddDocumentation)
                        {
                            string doc = documentation +
                                              " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, FLOW, RUNOFF, ETSW, PPTSW";
                            mainline = string.Format("{0,-60} ***{1} ", mainline, doc);
                        }

                        sb.AppendLine(mainline);
                        mainline = row.get_Value(luTFieldIndexes.HCOND1) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.THICKM1) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ELEVUP) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.WIDTH1) + ", ";
                        // DEPTH1 is always written as 1 on this path; no depth column of the
                        // lookup table is read.
                        mainline += "1";

                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-60} ***{1} ", mainline,
                                                          " (Part 6b) HCOND1, THICKM1, ELEVUP, WIDTH1, DEPTH1");
                        }

                        sb.AppendLine("   " + mainline);
                        mainline = row.get_Value(luTFieldIndexes.HCOND2) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.THICKM2) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ELEVDN) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.WIDTH2) + ", ";
                        mainline += "1";

                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-60} ***{1} ", mainline,
                                                          " (Part 6c) HCOND2, THICKM2, ELEVDN, WIDTH2, DEPTH2");
                        }
                        sb.AppendLine("   " + mainline);
                        break;
                    case "1":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        string iupseg = row.get_Value(luTFieldIndexes.IUPSEG).ToString();
                        // When IUPSEG is "0", the IPRIOR value is left out of the line, and the
                        // documentation text below follows the same rule. ICALC 0 always writes
                        // IPRIOR.
                        if (iupseg == "0")
                        {
                            mainline += iupseg + ", ";
                        }
                        else
                        {
                            mainline += iupseg + ", " + row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        }
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ROUGHCH);
                        if (AddDocumentation)
                        {
                            string doc;
                            if (iupseg == "0")
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            else
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            mainline = string.Format("{0,-60} ***{1} ", mainline, doc);
                        }
                        sb.AppendLine(mainline);

                        if (_streamInfo.DoUZ)
                        {
                            mainline = row.get_Value(luTFieldIndexes.WIDTH1).ToString();
                            if (AddDocumentation)
                            {
                                mainline = string.Format("{0,-60} ***{1} ", mainline, " (Part 6b) WIDTH1");
                            }
                            sb.AppendLine("   " + mainline);
                            mainline = row.get_Value(luTFieldIndexes.WIDTH2).ToString();
                            if (AddDocumentation)
                            {
                                mainline = string.Format("{0,-60} ***{1} ", mainline, " (Part 6c) WIDTH2");
                            }
                        }
                        else
                        {
                            mainline = row.get_Value(luTFieldIndexes.HCOND1) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.THICKM1) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.ELEVUP) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.WIDTH1);
                            if (AddDocumentation)
                            {
                                mainline = string.Format("{0,-60} ***{1} ", mainline,
                                                              " (Part 6b) HCOND1, THICKM1, ELEVUP, WIDTH1");
                            }
                            sb.AppendLine("   " + mainline);
                            mainline = row.get_Value(luTFieldIndexes.HCOND2) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.THICKM2) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.ELEVDN) + ", ";
                            mainline += row.get_Value(luTFieldIndexes.WIDTH2);
                            if (AddDocumentation)
                            {
                                mainline = string.Format("{0,-60} ***{1} ", mainline,
                                                              " (Part 6c) HCOND2, THICKM2, ELEVDN, WIDTH2");
                            }
                        }
                        // This append writes the 6c line for both branches: the WIDTH2 line in
                        // unsaturated-zone mode and the HCOND2 line otherwise.
                        sb.AppendLine("   " + mainline);
                        break;
                    case "2":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        string iupseg2 = row.get_Value(luTFieldIndexes.IUPSEG).ToString();
                        if (iupseg2 == "0")
                        {
                            mainline += iupseg2 + ", ";
                        }
                        else
                        {
                            mainline += iupseg2 + ", " + row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        }
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ROUGHCH) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ROUGHBK);
                        if (AddDocumentation)
                        {
                            string doc;
                            if (iupseg2 == "0")
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH, ROUGHBK";
                            }
                            else
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH, ROUGHBK";
                            }
                            mainline = string.Format("{0,-60} ***{1} ", mainline, doc);
                        }
                        sb.AppendLine(mainline);
                        sb.Append(geomString);
                        break;
                    case "4":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        string iupseg3 = row.get_Value(luTFieldIndexes.IUPSEG).ToString();
                        if (iupseg3 == "0")
                        {
                            mainline += iupseg3 + ", ";
                        }
                        else
                        {
                            mainline += iupseg3 + ", " + row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        }
                        // NSTRPTS is the point count returned by the rating lookup. It stays 0
                        // when no rating table is in use.
                        mainline += numberOfStreamPoints.ToString() + ", ";
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW);
                        if (AddDocumentation)
                        {
                            string doc;
                            if (iupseg3 == "0")
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, NSTRPTS, FLOW, RUNOFF, ETSW, PPTSW";
                            }
                            else
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, NSTRPTS, FLOW, RUNOFF, ETSW, PPTSW";
                            }
                            mainline = string.Format("{0,-60} ***{1} ", mainline, doc);
                        }
                        sb.AppendLine(mainline);
                        mainline = row.get_Value(luTFieldIndexes.HCOND1) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.THICKM1) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ELEVUP);
                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-60} ***{1} ", mainline, " (Part 6b) HCOND1, THICKM1, ELEVUP");
                        }
                        sb.AppendLine("   " + mainline);
                        mainline = row.get_Value(luTFieldIndexes.HCOND2) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.THICKM2) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ELEVDN);
                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-60} ***{1} ", mainline, " (Part 6c) HCOND2, THICKM2, ELEVDN");
                        }
                        sb.AppendLine("   " + mainline);
                        sb.Append(ratingString);
                        break;
                }

                // Tabulated-flow lines are gathered only in the first stress period. For each row
                // the inflow line comes before the diversion line.
                if (((_inflowInfo != null) && _inflowInfo.InflowUseTab) &&
                    !string.IsNullOrEmpty(inflowId) && stressNumber == 0)
                {
                    string segmentID = row.get_Value(luTFieldIndexes.Seg).ToString();
                    sb2.Append(_inflowInfo.Get6fValue(inflowId, segmentID, AddDocumentation));
                }

                if (((_diversionInfo != null) && _diversionInfo.DiversionUseTab) &&
                    !string.IsNullOrEmpty(divId) && stressNumber == 0)
                {
                    string segmentID = row.get_Value(luTFieldIndexes.Seg).ToString();
                    sb2.Append(_diversionInfo.Get6fValue(divId, segmentID, AddDocumentation));
                }
                row = cursor.NextRow();
            }
            otTxtStream.Write(sb.ToString());
            // The gathered tabulated-flow lines follow all segment lines of the period rather than
            // sitting under their own segments.
            if (sb2.Length > 0)
            {
                otTxtStream.Write(sb2.ToString());
            }            
        }

        /// <summary>
        /// Writes cell-by-cell reach lines in Seg, Reach order, with top, slope, thickness and
        /// conductivity columns.
        /// </summary>
        private void makeStreamReachCellByCell(bool AddDocumentation, ref TextWriter otTxtStream)
        {
            ITable table = _griddedStreamFc as ITable;

            var sb = new StringBuilder();

            TableSortClass tableSortClass = new TableSortClass();
            tableSortClass.Fields = "Seg, Reach";
            tableSortClass.set_Ascending("Seg", true);
            tableSortClass.set_Ascending("Reach", true);
            tableSortClass.Table = table;
            tableSortClass.Sort(null);

            ICursor cursor = tableSortClass.Rows;
            IRow row = cursor.NextRow();
            while (row != null)
            {
                string mainline;
                string reachLoc = row.get_Value(row.Fields.FindField("Reach")).ToString();
                double strLen;
                double.TryParse(row.get_Value(row.Fields.FindField("StrLength")).ToString(), out strLen);
                if (_firstLay == null)
                {
                    _firstLay = row.get_Value(row.Fields.FindField("Layer")).ToString();
                    _firstRow = row.get_Value(row.Fields.FindField("Row")).ToString();
                    _firstCol = row.get_Value(row.Fields.FindField("Col")).ToString();
                }
                string mainlineHeader;
                if (row.get_Value(row.Fields.FindField("Layer")).ToString().StartsWith("-1"))
                {
                    mainlineHeader = _firstLay + ", ";
                    mainlineHeader += _firstRow + ", ";
                    mainlineHeader += _firstCol + ", ";
                }
                else
                {
                    mainlineHeader = row.get_Value(row.Fields.FindField("Layer")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Row")) + ", ";
                    mainlineHeader += row.get_Value(row.Fields.FindField("Col")) + ", ";
                }
                mainlineHeader += row.get_Value(row.Fields.FindField("Seg")) + ", ";
                string lengthStr = row.get_Value(row.Fields.FindField("StrLength")) + ", ";
                lengthStr += row.get_Value(row.Fields.FindField("Elevation")) + ", ";
                lengthStr += row.get_Value(row.Fields.FindField("Slope")) + ", ";
                lengthStr += row.get_Value(row.Fields.FindField("STRTHICK")) + ", ";
                lengthStr += row.get_Value(row.Fields.FindField("STRHC1")).ToString();
                if (strLen > 1.0)
                {
                    mainline = mainlineHeader + reachLoc + ", " + lengthStr;
                    if (AddDocumentation)
                    {
                        mainline = string.Format("{0,-80} {1} ", mainline,
                                                      "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1");
                    }
                    sb.AppendLine(mainline);
                }
                else
                {
                    // Any feature of length 1 or less becomes three identical reaches numbered 1
                    // to 3, with no elevation offset. This includes a feature whose StrLength
                    // fails to parse. The feature's own Reach value is not written, and
                    // OverRideFields and the reach number play no part here.
                    for (int i = 1; i < 4; i++)
                    {
                        mainline = mainlineHeader + i.ToString() + ", " + lengthStr;
                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-80} {1} ", mainline,
                                                          "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1");
                        }
                        sb.AppendLine(mainline);
                    }
                }
                row = cursor.NextRow();
            }
            otTxtStream.Write(sb.ToString());
        }

        private void makeForEachStrssPeriodCellByCell(int numOfStresses, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            string line5 = makePart5(AddDocumentation);

            for (int i = 0; i < numOfStresses; i++)
            {
                string templine = line5;
                if (templine.Contains('('))
                {
                    templine = line5.Replace("(", "SP " + (i + 1).ToString() + " (");
                }
                otTxtStream.Write(templine);
                makePart6CellByCell(AddDocumentation, i, ref otTxtStream);
            }
        }

        private string makePart5(bool AddDocumentation)
        {
            // ITMP is the lookup table's row count, one segment per row. The same line is repeated
            // in every period, so all segments are read again each period.
            string line5 = _lut.RowCount(null) + ", 0, 0";
            Console.WriteLine("makePart 5");
            if (AddDocumentation)
            {
                string documentation = "*** (Part 5) ITMP, IRDFLG, IPTFLG";
                if (_streamInfo.DoCellByCell)
                {
                    line5 = string.Format("{0,-80} {1} ", line5, documentation);
                }
                else
                {
                    // Documentation pads to 80 columns in cell-by-cell mode and 60 otherwise,
                    // matching the segment lines of each mode.
                    line5 = string.Format("{0,-60} {1} ", line5, documentation);
                }
            }
            line5 += "\n";
            return line5;
        }

        /// <summary>
        /// Cell-by-cell segment lines. There is no ICALC 2 case, so ICALC 2 segments write nothing
        /// here, and no tabulated-flow lines are gathered.
        /// </summary>
        private void makePart6CellByCell(bool AddDocumentation, int stressNumber, ref TextWriter otTxtStream)
        {
            var sb = new StringBuilder();

            TableSortClass tableSortClass = new TableSortClass();
            tableSortClass.Table = _lut;
            tableSortClass.Fields = "Seg";
            tableSortClass.set_Ascending("Seg", true);
            tableSortClass.Sort(null);

            ICursor cursor = tableSortClass.Rows;
            var luTFieldIndexes = new LUTFieldIndexes(cursor);

            IRow row = cursor.NextRow();
            while (row != null)
            {
                string ratingString = "";
                int numberOfStreamPoints = 0;
                double flowVal = 0;
                string documentation = "";
                string mainline;

                if (_inflowInfo != null)
                {
                    string inflowId = row.get_Value(luTFieldIndexes.InFlowId).ToString().Trim();
                    if (!string.IsNullOrEmpty(inflowId))
                    {
                        flowVal = _inflowInfo.GetInflowValue(stressNumber, inflowId);
                        documentation = " INFLOW " + inflowId;
                    }
                }

                if (_diversionInfo != null)
                {
                    string divId = row.get_Value(luTFieldIndexes.DivId).ToString().Trim();
                    string divOID = row.get_Value(luTFieldIndexes.DivOID).ToString().Trim();
                    string farmId = row.get_Value(luTFieldIndexes.FarmID).ToString().Trim();
                    if (!string.IsNullOrEmpty(divId) && !divOID.StartsWith("-3"))
                    {
                        flowVal = _diversionInfo.GetDiversionValue(stressNumber, divId);
                        documentation = " DIVERSION " + divId;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmId))
                    {
                        documentation = " FARM " + farmId + " COLLECTOR SEGMENT";
                    }
                }

                if (_psDiversionInfo != null)
                {
                    string divId = row.get_Value(luTFieldIndexes.DivId).ToString().Trim();
                    string divOID = row.get_Value(luTFieldIndexes.DivOID).ToString().Trim();
                    string farmId = row.get_Value(luTFieldIndexes.FarmID).ToString().Trim();
                    if (!string.IsNullOrEmpty(divId) && divOID.StartsWith("-3"))
                    {
                        flowVal = _psDiversionInfo.GetPSDiversionValue(stressNumber, divId);
                        documentation = " PS DIVERSION " + divId;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmId))
                    {
                        documentation = " FARM " + farmId + " COLLECTOR SEGMENT";
                    }
                }

                if (_streamInfo.HasRatingTable)
                {
                    string rateKey = row.get_Value(luTFieldIndexes.RateID).ToString();
                    ratingString = _ratingTableInfo.GetRatingValues(rateKey, AddDocumentation, true,
                                                                    out numberOfStreamPoints);
                }

                var tempsb = new StringBuilder();
                string icalc = row.get_Value(luTFieldIndexes.ICalc).ToString();
                switch (icalc)
                {
                    case "0":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.IUPSEG) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW).ToString();

                        if (AddDocumentation)
                        {
                            string doc = documentation +
                                              " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, FLOW, RUNOFF, ETSW, PPTSW";
                            mainline = string.Format("{0,-80} ***{1} ", mainline, doc);
                        }

                        tempsb.AppendLine(mainline);

                        // A negative DEPTH1 index is treated as a missing column, and 1 is written
                        // in its place. DEPTH2 below follows the same rule.
                        if (luTFieldIndexes.DEPTH1 >= 0)
                        {
                            mainline = row.get_Value(luTFieldIndexes.WIDTH1) + ", " +
                                       row.get_Value(luTFieldIndexes.DEPTH1);
                        }
                        else
                        {
                            mainline = row.get_Value(luTFieldIndexes.WIDTH1) + ", 1";
                        }

                        if (AddDocumentation)
                        {
                            // A width of 77 plus the three-space indent lines the "***" marker up
                            // with the 80-wide 6a lines.
                            mainline = string.Format("{0,-77} ***{1} ", mainline,
                                                          " (Part 6b) WIDTH1, DEPTH1");
                        }

                        tempsb.AppendLine("   " + mainline);

                        if (luTFieldIndexes.DEPTH2 >= 0)
                        {
                            mainline = row.get_Value(luTFieldIndexes.WIDTH2) + ", " +
                                       row.get_Value(luTFieldIndexes.DEPTH2);
                        }
                        else
                        {
                            mainline = row.get_Value(luTFieldIndexes.WIDTH2) + ", 1";
                        }

                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-77} ***{1} ", mainline,
                                                          " (Part 6c) WIDTH2, DEPTH2");
                        }
                        tempsb.AppendLine("   " + mainline);
                        break;
                    case "1":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        string iupseg = row.get_Value(luTFieldIndexes.IUPSEG).ToString();
                        if (iupseg == "0")
                        {
                            mainline += iupseg + ", ";
                        }
                        else
                        {
                            mainline += iupseg + ", " + row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        }
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ROUGHCH);
                        if (AddDocumentation)
                        {
                            string doc;
                            if (iupseg == "0")
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            else
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            mainline = string.Format("{0,-80} ***{1} ", mainline, doc);
                        }
                        tempsb.AppendLine(mainline);

                        mainline = row.get_Value(luTFieldIndexes.WIDTH1).ToString();

                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-77} ***{1} ", mainline,
                                                          " (Part 6b) WIDTH1");
                        }

                        tempsb.AppendLine("   " + mainline);
                        mainline = row.get_Value(luTFieldIndexes.WIDTH2).ToString();

                        if (AddDocumentation)
                        {
                            mainline = string.Format("{0,-77} ***{1} ", mainline,
                                                          " (Part 6c) WIDTH2");
                        }
                        tempsb.AppendLine("   " + mainline);
                        break;
                    case "4":
                        mainline = row.get_Value(luTFieldIndexes.Seg) + ", ";
                        mainline += icalc + ", ";
                        mainline += row.get_Value(luTFieldIndexes.OutSeg) + ", ";
                        string iupseg3 = row.get_Value(luTFieldIndexes.IUPSEG).ToString();
                        if (iupseg3 == "0")
                        {
                            mainline += iupseg3 + ", ";
                        }
                        else
                        {
                            mainline += iupseg3 + ", " + row.get_Value(luTFieldIndexes.IPRIOR) + ", ";
                        }
                        mainline += numberOfStreamPoints.ToString() + ", ";
                        mainline += flowVal.ToString() + ", ";
                        mainline += row.get_Value(luTFieldIndexes.RUNOFF) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.ETSW) + ", ";
                        mainline += row.get_Value(luTFieldIndexes.PPTSW);
                        if (AddDocumentation)
                        {
                            string doc;
                            if (iupseg3 == "0")
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, NSTRPTS, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            else
                            {
                                doc = documentation +
                                      " (Part 6a) NSEG, ICALC, OUTSEG, IUPSEG, IPRIOR, NSTRPTS, FLOW, RUNOFF, ETSW, PPTSW, ROUGHCH";
                            }
                            mainline = string.Format("{0,-80} ***{1} ", mainline, doc);
                        }
                        tempsb.AppendLine(mainline);
                        tempsb.Append(ratingString);
                        break;
                }
                sb.Append(tempsb.ToString());
                row = cursor.NextRow();
            }
            otTxtStream.Write(sb.ToString());
        }

        /// <summary>
        /// Counts the distinct values of a field over all features, with no filter, using the data
        /// statistics object.
        /// </summary>
        private int getUniqueCount(IFeatureClass fc, string fieldName)
        {
            IFeatureCursor cursor = fc.Search(null, false);
            IDataStatistics dataStatistics = new DataStatisticsClass();
            dataStatistics.Field = fieldName;
            dataStatistics.Cursor = cursor as ICursor;
            IEnumerator vals = dataStatistics.UniqueValues;
            vals.Reset();
            int result = 0;
            while (vals.MoveNext())
            {
                result++;
            }
            return result;
        }
    }
}
