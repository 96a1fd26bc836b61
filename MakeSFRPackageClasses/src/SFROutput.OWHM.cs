using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;

namespace MakeSFRPackageClasses
{
    /// <summary>
    /// Writes the stream-routing input file from the gridded stream feature class and its _LUT
    /// table. It also writes an optional point-source diversion table and a semi-routed delivery
    /// table.
    /// </summary>
    public partial class SFROutput
    {
        #region private variables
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
        /// <summary>
        /// Set once, from the first sorted gridded-stream row seen by whichever reach writer runs
        /// first, and never reset. A later call on the same instance reuses it for rows whose Layer
        /// starts with "-1".
        /// </summary>
        private string _firstLay;
        private string _firstRow;
        private string _firstCol;
        #endregion

        #region constructor

        /// <summary>
        /// Opens the gridded-stream feature class and its LUT at construction. Most info arguments
        /// may be null and are checked where used. streamInfo is read without a check when the file
        /// is written, so it must be set for MakeSFR_OWHMFile.
        /// </summary>
        public SFROutput(string griddedStreamName, StreamInformation streamInfo,
            ModelInformation modelInfo, InflowInformation InflowInfo, DiversionInformation DiversionInfo,
            RatingTableInformation RatingTableInfo, GeometryTableInformatiom GeometryTableInfo, PSDiversionInformation PSDiversion, LakeInformation lakeInformation)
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
            // The LUT sits beside the gridded shapefile: "dir\streams.shp" gives
            // "dir\streams_LUT.dbf".
            _griddedStreamLutName = Path.Combine(Path.GetDirectoryName(griddedStreamName), Path.GetFileNameWithoutExtension(griddedStreamName) + "_LUT" + ".dbf");

            _griddedStreamFc = GISBrowseUtilities.GetFeatureClass(_griddedStreamName);
            _lut = GISBrowseUtilities.GetTable(Path.GetDirectoryName(_griddedStreamLutName), Path.GetFileName(_griddedStreamLutName));
        }

        #endregion

        #region public methods

        public string CheckLUT()
        {
            var fields = new LUTFieldIndexes(_lut);
            return fields.allFieldsValid();
        }

        /// <summary>
        /// Sections are written in file-layout order: header comments, an optional OPTIONS block,
        /// Parts 1bb-1 to 1bb-4, Part 1c, Data Set 2, then Part 5 and Part 6 for each stress
        /// period.
        /// </summary>
        public void MakeSFR_OWHMFile(int numOfStresses, string CONSTValue, string DLEAKValue, string ISTCB1Value,
            string ISTCB2Value, bool AddDocumentation, string OutputFileName, string MinLength, string Options)
        {
            // An empty or unparsable MinLength falls back to 1.
            double minLen;
            if (string.IsNullOrEmpty(MinLength) || !double.TryParse(MinLength, out minLen))
                minLen = 1;

            TextWriter otTxtStream = new StreamWriter(OutputFileName, false);
            try
            {
                // write interim header lines
                makeHeaderComments(ref otTxtStream);

                //write Options if not null or empty
                if (!string.IsNullOrEmpty(Options))
                    otTxtStream.Write($"BEGIN OPTIONS\n{Options.Trim()}\nEND\n#\n");

                //make Part1bb 1
                makePart1bb_1(numOfStresses, AddDocumentation, ref otTxtStream);

                //make Part1bb 2,3,4
                makePart1bb_2_3_4(AddDocumentation, ref otTxtStream);

                // Make Data Set 1c
                makePart1c(minLen, CONSTValue, DLEAKValue, ISTCB1Value, ISTCB2Value, AddDocumentation, ref otTxtStream);

                // DoCellByCell selects both the reach writer and the per-period writer. Part 1c has
                // already set the sign of NSTRM from the same flag.
                if (_streamInfo.DoCellByCell)
                {
                    // Make Data Set 2
                    makeStreamReachCellByCell(AddDocumentation, ref otTxtStream);

                    // Make For EACH Stress Period
                    makeForEachStrssPeriodCellByCell(numOfStresses, AddDocumentation, ref otTxtStream);
                }
                else
                {
                    // Make Data Set 2
                    makeStreamReach(minLen, AddDocumentation, ref otTxtStream);

                    // Make For EACH Stress Period
                    makeForEachStrssPeriod(numOfStresses, AddDocumentation, ref otTxtStream);
                }

                //flush file (the finally block closes it)
                otTxtStream.Flush();
            }
            finally
            {
                otTxtStream.Close();
                otTxtStream.Dispose();
            }

            // write ps div table
            if (_psDiversionInfo != null)
            {
                // The table name is built from the output name: "model.sfr" becomes
                // "model_PSTable.txt", and a name without an extension gets "_PSTable.txt"
                // appended.
                var tabfName = "";
                var ext = Path.GetExtension(OutputFileName);
                if (string.IsNullOrEmpty(ext))
                    tabfName = OutputFileName + "_PSTable.txt";
                else
                    tabfName = Path.ChangeExtension(OutputFileName, null) + "_PSTable.txt";

                TextWriter wr = new StreamWriter(tabfName, false);
                try
                {
                    //heading
                    wr.WriteLine("DiversionID,Segment");                             

                    // Only LUT rows with DivOID -3 are listed, one "DiversionID,Segment" line each.
                    var qf = new QueryFilterClass
                    {
                        WhereClause = "DivOID = -3"
                    };
                    var qcur = _lut.Search(qf, false);
                    var lutFields = new LUTFieldIndexes(qcur);
                    var row = qcur.NextRow();
                    while (row != null)
                    {
                        var diversionid = row.Value[lutFields.DivId].ToString().Trim();
                        var seg = row.Value[lutFields.Seg].ToString().Trim();
                        wr.WriteLine(diversionid + "," + seg);
                        row = qcur.NextRow();
                    }

                    wr.Flush();
                }
                finally
                {
                    wr.Close();
                }
            }
        }

        /// <summary>
        /// Writes one line for each farm from 1 to maxFarmCount. A maxFarmCount of 0 or less gives
        /// an empty file.
        /// </summary>
        public void MakeSemiRoutedDeliveriesTable(string outSRDTableName, int maxFarmCount)
        {
            // Without diversion info, every farm gets "farm,0,0,0,0".
            if (_diversionInfo == null)
            {
                //all delivaeries to farm are not semi-routed, so write zeros
                TextWriter streamRefsStream = new StreamWriter(outSRDTableName, false);
                for (var i = 1; i < maxFarmCount + 1; i++)
                {
                    streamRefsStream.WriteLine(i + ",0,0,0,0");
                }
                streamRefsStream.Close();
                return;
            }

            var farm2SegDict = new Dictionary<int, int>();
            var qf = new QueryFilterClass();
            qf.WhereClause = "FarmID > -1";
            var qcur = _lut.Search(qf, false);

            var row = qcur.NextRow();

            while (row != null)
            {
                // Convert.ToInt32 throws on a DBNull or non-numeric FarmID or Seg, which stops the
                // table.
                var farmid = Convert.ToInt32(row.Value[row.Fields.FindField("FarmID")]);
                var segid = Convert.ToInt32(row.Value[row.Fields.FindField("Seg")]);
                // Keys are farm ids and values are the highest Seg seen for that farm. Farm 2 on
                // segments 7 and 12 is written as "2,0,0,12,3".
                if (farm2SegDict.ContainsKey(farmid))
                {
                    if (farm2SegDict[farmid] < segid)
                        farm2SegDict[farmid] = segid;
                }
                else
                    farm2SegDict.Add(farmid, segid);

                row = qcur.NextRow();
            }

            TextWriter stream = new StreamWriter(outSRDTableName, false);
            // Farm ids in the LUT outside 1 to maxFarmCount are never written. Farms in that range
            // with no LUT row get zeros.
            for (var i = 1; i < maxFarmCount + 1; i++)
            {
                if (farm2SegDict.ContainsKey(i))
                    stream.WriteLine(i + ",0,0," + farm2SegDict[i] + ",3");
                else
                    stream.WriteLine(i + ",0,0,0,0");
            }
            stream.Close();
        }

        #endregion

        #region private methods

        /// <summary>
        ///     Creates interim comment lines that give some basic information about the
        ///     input layers used to create this file.
        /// </summary>
        /// <param name="otTxtStream">TextWriter Stream</param>
        private void makeHeaderComments(ref TextWriter otTxtStream)
        {
            // The date and time use the current culture's long formats, so the header differs
            // between runs and machines.
            var comments = "# SFR2-OWHM file created on " + DateTime.Now.ToLongDateString() + " at " + DateTime.Now.ToLongTimeString() +
                           "\n";
            // Each source line appears only when that input was given. The gridded stream line
            // always appears.
            if (_modelInfo != null )
                comments += "# Using model polygon shapefile " + _modelInfo.GridShapefileName + "\n";
            if (_streamInfo != null)
                comments += "# Using stream line shapefile " + _streamInfo.StreamShapefileName + "\n";
            if (_inflowInfo != null)
                comments += "# Using inflow point shapefile " + _inflowInfo.InflowShapefileName + " and inflow table " +
                            _inflowInfo.InflowTableName + "\n";
            if (_diversionInfo != null)
                comments += "# Using diversion point shapefile " + _diversionInfo.DiversionShapefileName +
                            " and diversion table " + _diversionInfo.DiversionTableName + "\n";
            if (_psDiversionInfo != null)
                comments += "# Using point source diversion lookup table " + _psDiversionInfo.LUFileName +
                            " and point source diversion table " + _psDiversionInfo.TableFileName + "\n";
            if (_ratingTableInfo != null)
                comments += "# Using rating table " + _ratingTableInfo.RatingTableName + "\n";
            if (_lakeInfo != null)
                comments += "# Using lake point shapefile " + _lakeInfo.ShapefileName + "\n";
            comments += "# Using gridded stream polygon shapefile " + _griddedStreamName + "\n";
            comments += "#\n";
            otTxtStream.Write(comments);
        }

        private void makePart1bb_1(int numOfStresses, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            string tabString;
            // The three blocks are exclusive: inflow tables only, diversion tables only, or both.
            // Each side counts only when its UseTab flag is set, and a null partner counts as not
            // tabbed.
            if ((_inflowInfo != null && _inflowInfo.InflowUseTab && _diversionInfo == null) ||
                (_inflowInfo != null && _inflowInfo.InflowUseTab && !_diversionInfo.DiversionUseTab))
            {
                var indxList = new List<string>();
                // get Inflow ids from table
                var qf = new QueryFilterClass();
                qf.WhereClause = "InFlowID <> ''";
                var qcur = _lut.Search(qf, false);
                var row = qcur.NextRow();
                var inFlowFieldIndex = qcur.FindField("InFlowId");
                while (row != null)
                {
                    var id = row.Value[inFlowFieldIndex].ToString().Trim();
                    indxList.Add(id);
                    row = qcur.NextRow();
                }
                // The ID list and stress-period count are assigned before MakeFlowTables is
                // called.
                _inflowInfo.InflowTableFieldlist = indxList;
                _inflowInfo.NumberOfSp = numOfStresses;
                // NTAB is one table per LUT row whose InFlowID is not empty, so the same ID on two
                // rows counts twice.
                tabString = $"TABFILE {indxList.Count} 0 IGNORE_TIME SPBASIS";
                if (AddDocumentation)
                {
                    var commentString = "*** (Part 1bb-1) TABFILES NTAB FILEIO TIMEOPTION";
                    tabString = $"{tabString,-56} {commentString} ";
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _inflowInfo.MakeFlowTables();
            }
            if ((_diversionInfo != null && _diversionInfo.DiversionUseTab && _inflowInfo == null) ||
                (_diversionInfo != null && _diversionInfo.DiversionUseTab && !_inflowInfo.InflowUseTab))
            {
                var indxList = new List<string>();
                // get diversion ids from table
                var qf = new QueryFilterClass();
                qf.WhereClause = "DivID <> '' AND DivOID <> -3";
                var qcur = _lut.Search(qf, false);
                var row = qcur.NextRow();
                var divFieldIndex = qcur.FindField("DivID");
                while (row != null)
                {
                    var id = row.Value[divFieldIndex].ToString().Trim();
                    indxList.Add(id);
                    row = qcur.NextRow();
                }
                // The ID list and stress-period count are assigned before MakeDiversionTables is
                // called.
                _diversionInfo.DiversionTableFieldlist = indxList;
                _diversionInfo.NumberOfSp = numOfStresses;
                tabString = $"TABFILE {indxList.Count} 0 IGNORE_TIME SPBASIS";
                if (AddDocumentation)
                {
                    var commentString = "*** (Part 1bb-1) TABFILES NTAB FILEIO TIMEOPTION";
                    tabString = $"{tabString,-56} {commentString} ";
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _diversionInfo.MakeDiversionTables();
            }
            if (_inflowInfo !=null && _diversionInfo != null && _inflowInfo.InflowUseTab && _diversionInfo.DiversionUseTab) //Write joint tables
            {
                var inflowIndxList = new List<string>();
                var diversionIndxList = new List<string>();
                // get Inflow ids from table
                var qf = new QueryFilterClass();
                qf.WhereClause = "InFlowID <> ''";
                var qcur = _lut.Search(qf, false);
                var row = qcur.NextRow();
                var inFlowFieldIndex = qcur.FindField("InFlowId");
                while (row != null)
                {
                    var id = row.Value[inFlowFieldIndex].ToString().Trim();
                    inflowIndxList.Add(id);
                    row = qcur.NextRow();
                }
                _inflowInfo.InflowTableFieldlist = inflowIndxList;
                _inflowInfo.NumberOfSp = numOfStresses;
                // get diversion ids from table
                qf = new QueryFilterClass();
                qf.WhereClause = "DivID <> '' AND DivOID <> -3";
                qcur = _lut.Search(qf, false);
                row = qcur.NextRow();
                var divFieldIndex = qcur.FindField("DivID");
                while (row != null)
                {
                    var id = row.Value[divFieldIndex].ToString().Trim();
                    diversionIndxList.Add(id);
                    row = qcur.NextRow();
                }
                _diversionInfo.DiversionTableFieldlist = diversionIndxList;
                _diversionInfo.NumberOfSp = numOfStresses;
                // This counts LUT rows with a non-empty ID on either side, point-source rows left out.
                // For example, 3 inflow rows and 2 diversion rows give "TABFILE 5 0 IGNORE_TIME SPBASIS".
                var nTab = inflowIndxList.Count + diversionIndxList.Count;
                tabString = $"TABFILE {nTab} 0 IGNORE_TIME SPBASIS";
                if (AddDocumentation)
                {
                    var commentString = "*** (Part 1bb-1) TABFILES NTAB FILEIO TIMEOPTION";
                    tabString = $"{tabString,-60} {commentString} ";
                }
                tabString += "\n";
                otTxtStream.Write(tabString);
                _inflowInfo.MakeFlowTables();
                _diversionInfo.MakeDiversionTables();
            }
        }

        private void makePart1bb_2_3_4(bool AddDocumentation, ref TextWriter otTxtStream)
        {
            // sort on stream segment, ascending
            var sort = new TableSortClass();
            sort.Table = _lut;
            sort.Fields = "Seg";
            sort.set_Ascending("Seg", true);
            sort.Sort(null);

            var cur = sort.Rows;
            var fields = new LUTFieldIndexes(cur);

            var row = cur.NextRow();
            var stringBuilder = new StringBuilder();
            int j =0;
            while (row != null)
            {
                var inflowId = row.Value[fields.InFlowId].ToString().Trim();
                var divId = row.Value[fields.DivId].ToString().Trim();

                // A row carrying both an inflow and a diversion ID adds two tables under the same
                // segment number and counts twice in j.
                if (_inflowInfo != null && _inflowInfo.InflowUseTab && !string.IsNullOrEmpty(inflowId))
                {
                    var seg = row.Value[fields.Seg].ToString();
                    var tabFilelineString = string.Format("{0,-5} EXTERNAL {1,-5}", seg,_inflowInfo.GetIUnit(inflowId));
                    // The segment number serves as both ISEG and table name, with a scale factor
                    // of 1.0. Segment 12 gives "12    12       1.0".
                    var factorfileLineString = string.Format("{0,-5} {0,-8} 1.0", seg);
                    if (AddDocumentation)
                    {
                        var doc = " (Part 1bb-2) TABNAM TABLOCATION IUNIT (" + inflowId + ")";
                        tabFilelineString = string.Format("{0,-60} ***{1} ", tabFilelineString, doc);
                        doc = " (Part 1bb-4) ISEG TABNAM TSFAC (" + inflowId + ")";
                        factorfileLineString = string.Format("{0,-60} ***{1} ", factorfileLineString, doc);

                    }
                    j++;
                    otTxtStream.Write(tabFilelineString + "\n");
                    stringBuilder.Append(factorfileLineString + "\n");
                }

                // Point-source rows (DivOID "-3") take their flow from the point-source table in Part 6.
                if (_diversionInfo != null && _diversionInfo.DiversionUseTab && !string.IsNullOrEmpty(divId) &&
                    !row.Value[fields.DivOID].ToString().Trim().StartsWith("-3"))
                {
                    var seg = row.Value[fields.Seg].ToString();
                    var tabFilelineString = string.Format("{0,-5} EXTERNAL {1,-5}", seg, _diversionInfo.GetDUnit(divId));
                    var factorfileLineString = string.Format("{0,-5} {0,-8} 1.0", seg);
                    if (AddDocumentation)
                    {
                        var doc = " (Part 1bb-2) TABNAM, TABLOCATION, IUNIT (" + divId + ")";
                        tabFilelineString = string.Format("{0,-60} ***{1} ", tabFilelineString, doc);
                        doc = " (Part 1bb-4) ISEG TABNAM TSFAC (" + divId + ")";
                        factorfileLineString = string.Format("{0,-60} ***{1} ", factorfileLineString, doc);
                    }
                    j++;
                    otTxtStream.Write(tabFilelineString + "\n");
                    stringBuilder.Append(factorfileLineString + "\n");
                }

                row = cur.NextRow();
            }

            // make Part 3 heading lne and write it
            var part3Data = $"TABNOPRINT {j}";
            var part3Comment = " (Part 1bb-3) PrintOption NLNK";
            if (AddDocumentation)
                part3Data = $"{part3Data,-60} ***{part3Comment}\n";
            else
                part3Data += "\n";
            otTxtStream.Write(part3Data);

            // write factor files data for Part 4
            otTxtStream.Write(stringBuilder.ToString());
        }

        private void makePart1c(double minLen, string CONSTValue, string DLEAKValue, string ISTCB1Value, string ISTCB2Value, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            //Determine NSTRM: the reach lines that Data Set 2 writes
            var otherLengthFilter = new QueryFilterClass();
            otherLengthFilter.WhereClause = _streamInfo.DoCellByCell ? "StrLength <> 1" : "StrLength <> 1 AND StrLength > " + minLen.ToString(CultureInfo.InvariantCulture);

            var nReaches = _griddedStreamFc.FeatureCount(otherLengthFilter);

            var lengthOneFilter = new QueryFilterClass();
            lengthOneFilter.WhereClause = _streamInfo.DoCellByCell ? "StrLength = 1" : "StrLength = 1 AND Reach = 1";

            // Each gridded feature whose StrLength is exactly 1 is written as three reaches in
            // Data Set 2, so it counts three times here. Without cell-by-cell, makeStreamReach
            // writes a length-1 feature only as reach 1 with no override fields, and any other
            // feature only when it is longer than minLen. With 40 features of other lengths and 5
            // of length 1, NSTRM is 40 + 15 = 55, or -55 when DoCellByCell is set.
            var nLengthOneReaches = _streamInfo.OverRideFields && !_streamInfo.DoCellByCell ? 0 : _griddedStreamFc.FeatureCount(lengthOneFilter) * 3;   // 1-meter lengths report as three reaches

            nReaches += nLengthOneReaches;

            // The negative NSTRM and the trailing ISFROPT value of 1 go with the cell-by-cell
            // writers chosen in MakeSFR_OWHMFile. Both switch on DoCellByCell, so they stay in
            // step only while they read the same flag.
            if (_streamInfo.DoCellByCell)
                nReaches *= -1;

            var line = nReaches + ", ";

            // NSS is the number of distinct Seg values over all gridded features.
            var uniqueSegmentCount = getUniqueCount(_griddedStreamFc, "Seg");

            line = _streamInfo.DoCellByCell
                ? $"{nReaches} {uniqueSegmentCount} 0 0 {CONSTValue} {DLEAKValue} {ISTCB1Value} {ISTCB2Value} 1"
                : $"{nReaches} {uniqueSegmentCount} 0 0 {CONSTValue} {DLEAKValue} {ISTCB1Value} {ISTCB2Value}";

            if (AddDocumentation)
                line = _streamInfo.DoCellByCell ? $"{line,-60} {"*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2, ISFROPT"}" : $"{line,-60} {"*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2"}";
            otTxtStream.Write(line + "\n");
        }

        private void makeUZHeader(string CONSTValue, string DLEAKValue, string ISTCB1Value, string ISTCB2Value,
            bool AddDocumentation, string ISFROPT, string NSTRAIL, string ISUZN, string NSFRSETS, string IRTFLG,
            ref TextWriter otTxtStream)
        {
            //create comments
            var comments = "# SFR2 file created on " + DateTime.Now.ToLongDateString() + " at " +
                           DateTime.Now.ToLongTimeString() + "\n";
            if (_modelInfo != null)
                comments += "# Using model polygon shapefile " + _modelInfo.GridShapefileName + "\n";
            if (_streamInfo != null)
                comments += "# Using stream line shapefile " + _streamInfo.StreamShapefileName + "\n";
            if (_inflowInfo != null)
                comments += "# Using inflow point shapefile " + _inflowInfo.InflowShapefileName + " and inflow table " +
                            _inflowInfo.InflowTableName + "\n";
            if (_diversionInfo != null)
                comments += "# Using diversion point shapefile " + _diversionInfo.DiversionShapefileName +
                            " and diversion table " + _diversionInfo.DiversionTableName + "\n";
            if (_ratingTableInfo != null)
                comments += "# Using rating table " + _ratingTableInfo.RatingTableName + "\n";
            if (_lakeInfo != null)
                comments += "# Using lake point shapefile " + _lakeInfo.ShapefileName + "\n";
            comments += "# Using gridded stream polygon shapefile " + _griddedStreamName + "\n";
            comments += "#\n";
            otTxtStream.Write(comments);

            // write Data Set 1a
            var line = "REACHINPUT";
            if (AddDocumentation)
                line = $"{line,-80} {"*** (Part 1a) REACHINPUT"} ";
            line += "\n";
            otTxtStream.Write(line);

            // Data Set 1c

            //determine number of reaches: makeUZStreamReach writes one line for each feature
            var nReaches = _griddedStreamFc.FeatureCount(null);

            line = nReaches + ", ";

            var uniqueSegmentCount = getUniqueCount(_griddedStreamFc, "Seg");

            line += uniqueSegmentCount + ", ";
            line += "0, 0";
            line += ", ";
            line += CONSTValue + ", ";
            line += DLEAKValue + ", ";
            line += ISTCB1Value + ", ";
            line += ISTCB2Value + ", ";
            line += ISFROPT + ", ";
            line += NSTRAIL + ", ";
            line += ISUZN + ", ";
            line += NSFRSETS + ", ";
            line += IRTFLG;

            if (AddDocumentation)
                line = $"{line,-80} {"*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2, ISFROPT, NSTRAIL, ISUZN, NSFRSETS, IRTFLG"} ";
            line += "\n";
            otTxtStream.Write(line);
        }

        // Data Set 2
        private void makeStreamReach(double minLen, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            var table = _griddedStreamFc as ITable;
            var sort = new TableSortClass();
            sort.Fields = "Seg, Reach";
            sort.set_Ascending("Seg", true);
            sort.set_Ascending("Reach", true);
            sort.Table = table;
            sort.Sort(null);

            var stringBuilder = new StringBuilder();
            var cursor = sort.Rows;
            int counter = 0;
            var row = cursor.NextRow();
            while (row != null)
            {
                var sb = new StringBuilder();
                var reach = row.Value[row.Fields.FindField("Reach")].ToString();
                int.TryParse(reach, out var reachNumber);

                var reachLength = row.Value[row.Fields.FindField("StrLength")].ToString();
                double.TryParse(reachLength, out var reachLengthDouble);

                var elevation = row.Value[row.Fields.FindField("Elevation")].ToString();
                double.TryParse(elevation, out var elevationDouble);

                // The first row in Seg/Reach order fixes the fallback cell. Any later row whose
                // Layer text starts with "-1" is placed in that cell instead of its own.
                if (_firstLay == null)
                {
                    _firstLay = row.Value[row.Fields.FindField("Layer")].ToString();
                    _firstRow = row.Value[row.Fields.FindField("Row")].ToString();
                    _firstCol = row.Value[row.Fields.FindField("Col")].ToString();
                }

                string location;
                // The test is on text, so any Layer value that begins with "-1" takes the fallback
                // cell.
                if (row.Value[row.Fields.FindField("Layer")].ToString().StartsWith("-1"))
                {
                    location = _firstLay + " ";
                    location = location + _firstRow + " ";
                    location = location + _firstCol + " ";
                }
                else
                {
                    location = row.Value[row.Fields.FindField("Layer")] + " ";
                    location = location + row.Value[row.Fields.FindField("Row")] + " ";
                    location = location + row.Value[row.Fields.FindField("Col")] + " ";
                }

                location = location + row.Value[row.Fields.FindField("Seg")] + " ";

                // This holds the StrLength value, which is written as RCHLEN after IREACH.
                var segAndReach = row.Value[row.Fields.FindField("StrLength")] + " ";

                counter++;
                // Prints a running row count to the console as progress.
                Console.WriteLine(counter);
                    // Segment with length greater than 1
                    if (reachLengthDouble > minLen && reachLengthDouble != 1)
                    {
                        var line = location + reach + " " + segAndReach + elevationDouble;
                        if (AddDocumentation)
                            line = $"{line,-60} {"*** (Part 2) KRCH IRCH JRCH ISEG IREACH RCHLEN Elevation"} ";
                        sb.AppendLine(line);
                    }
                    // 1-meter segments
                    else if (!_streamInfo.OverRideFields && reachNumber == 1 && reachLengthDouble == 1)
                    {
                        for (var j = 1; j < 4; j++)
                        {
                            // Elevation drops by 0.5 before each of the three lines. A length-1
                            // reach at elevation 100 is written as reaches 1, 2 and 3 at 99.5, 99
                            // and 98.5.
                            elevationDouble -= 0.5;
                            var line = location + j + " " + segAndReach + elevationDouble;
                            if (AddDocumentation)
                                line = $"{line,-60} {"*** (Part 2) KRCH IRCH JRCH ISEG IREACH RCHLEN Elevation"} ";
                            sb.AppendLine(line);
                        }
                    }

                stringBuilder.Append(sb.ToString());

                row = cursor.NextRow();
            }

            otTxtStream.Write(stringBuilder.ToString());
        }

        /// <summary>
        /// Every row writes exactly one comma-separated line; length-1 reaches are not split here.
        /// </summary>
        private void makeUZStreamReach(bool AddDocumentation, string ISFROPT, ref TextWriter otTxtStream)
        {
            // Any '3' character in ISFROPT adds the UHC column to both the data and the
            // documentation list.
            var useUhc = ISFROPT.Trim().ToCharArray().Contains('3');
            var table = _griddedStreamFc as ITable;
            var sort = new TableSortClass();
            sort.Fields = "Seg, Reach";
            sort.set_Ascending("Seg", true);
            sort.set_Ascending("Reach", true);
            sort.Table = table;
            sort.Sort(null);

            var stringBuilder = new StringBuilder();
            var cursor = sort.Rows;
            var row = cursor.NextRow();
            while (row != null)
            {
                var sb = new StringBuilder();
                var reach = row.Value[row.Fields.FindField("Reach")].ToString();

                var reachLength = row.Value[row.Fields.FindField("StrLength")].ToString();
                double.TryParse(reachLength, out var reachLengthDouble);

                if (_firstLay == null)
                {
                    _firstLay = row.Value[row.Fields.FindField("Layer")].ToString();
                    _firstRow = row.Value[row.Fields.FindField("Row")].ToString();
                    _firstCol = row.Value[row.Fields.FindField("Col")].ToString();
                }

                string location;
                if (row.Value[row.Fields.FindField("Layer")].ToString().StartsWith("-1"))
                {
                    location = _firstLay + ", ";
                    location = location + _firstRow + ", ";
                    location = location + _firstCol + ", ";
                }
                else
                {
                    location = row.Value[row.Fields.FindField("Layer")] + ", ";
                    location = location + row.Value[row.Fields.FindField("Row")] + ", ";
                    location = location + row.Value[row.Fields.FindField("Col")] + ", ";
                }

                location = location + row.Value[row.Fields.FindField("Seg")] + ", ";

                var segAndReach = row.Value[row.Fields.FindField("StrLength")] + ", ";

                segAndReach = segAndReach + row.Value[row.Fields.FindField("Elevation")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("Slope")] + ", ";

                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRTHICK")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRHC1")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("THTS")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("THTI")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("EPS")];
                if (useUhc) segAndReach = segAndReach + ", " + row.Value[row.Fields.FindField("UHC")];

                    var line = location + reach + ", " + segAndReach;
                    if (AddDocumentation)
                    {
                        var com = "*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1, THTS, THTI, EPS";
                        if (useUhc) com = com + ", UHC";
                        line = $"{line,-80} {com} ";
                    }
                    sb.AppendLine(line);
                stringBuilder.Append(sb.ToString());

                row = cursor.NextRow();
            }

            otTxtStream.Write(stringBuilder.ToString());
        }

        /// <summary>
        /// The Part 5 text is built once and reused for each period. Part 6 re-sorts the LUT each
        /// period because flows depend on the period index.
        /// </summary>
        private void makeForEachStrssPeriod(int numOfStresses, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            var data = makePart5(AddDocumentation);
            for (var i = 0; i < numOfStresses; i++)
            {
                var tmp = data;
                if (data.Contains('('))
                {
                    // Only the documented Part 5 line contains "(", so the stress-period label is
                    // added only with AddDocumentation. For the second period the comment reads
                    // "*** SP 2 (Part 5) ...". Every "(" in the text would receive the label.
                    tmp = data.Replace("(", "SP " + (i + 1) + " (");
                }
                otTxtStream.Write(tmp);
                makePart6(AddDocumentation, i, ref otTxtStream);
            }
        }

        private void makePart6(bool AddDocumentation, int stressNumber, ref TextWriter otTxtStream)
        {
            Console.WriteLine("makePart 6 - " + stressNumber);
            var sort = new TableSortClass();
            sort.Table = _lut;
            sort.Fields = "Seg";
            sort.set_Ascending("Seg", true);
            sort.Sort(null);

            var cur = sort.Rows;
            var fields = new LUTFieldIndexes(cur);
            var stringBuilder = new StringBuilder();
            var sFR2HydTableBuilder = new StringBuilder();
            var row = cur.NextRow();
            while (row != null)
            {
                var rv = "";
                var nstrpts = 0;
                double inflow = 0;
                var inflowDebug = "";

                if (_inflowInfo != null)
                {
                    var idName = row.Value[fields.InFlowId].ToString().Trim();
                    if (!string.IsNullOrEmpty(idName))
                    {
                        inflow = _inflowInfo.GetInflowValue(stressNumber, idName);
                        inflowDebug = " INFLOW " + idName;
                    }
                }
                // A diversion value replaces an inflow value found above, and a point-source value
                // replaces both. Rows whose DivOID text starts with "-3" are left to the
                // point-source branch and skipped here.
                if (_diversionInfo != null)
                {
                    var idName = row.Value[fields.DivId].ToString().Trim();
                    var divOID = row.Value[fields.DivOID].ToString().Trim();
                    var farmid = row.Value[fields.FarmID].ToString().Trim();
                    if (!string.IsNullOrEmpty(idName) && !divOID.StartsWith("-3"))
                    {
                        inflow = _diversionInfo.GetDiversionValue(stressNumber, idName);
                        inflowDebug = " DIVERSION " + idName;
                    }
                    // A DivOID of "-2" with a farm id changes only the documentation label to a
                    // farm collector segment. The flow value is left as it is.
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmid))
                        inflowDebug = " FARM " + farmid + " COLLECTOR SEGMENT";
                }
                if (_psDiversionInfo != null)
                {
                    var idName = row.Value[fields.DivId].ToString().Trim();
                    var divOID = row.Value[fields.DivOID].ToString().Trim();
                    var farmid = row.Value[fields.FarmID].ToString().Trim();
                    if (!string.IsNullOrEmpty(idName) && divOID.StartsWith("-3"))
                    {
                        inflow = _psDiversionInfo.GetPSDiversionValue(stressNumber, idName);
                        inflowDebug = " PS DIVERSION " + idName;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmid))
                        inflowDebug = " FARM " + farmid + " COLLECTOR SEGMENT";
                }

                // Without a rating table, nstrpts stays 0 and rv stays empty. An ICALC 4 segment
                // then writes NSTRPTS 0 and no table rows.
                if (_streamInfo.HasRatingTable && _ratingTableInfo != null)
                {
                    var rateId = row.Value[fields.RateID].ToString();
                    rv = _ratingTableInfo.GetRatingValues(rateId, AddDocumentation, false, out nstrpts);
                }

                var geomValues = "";

                // The geometry text is fetched only for the first stress period. ICALC 2 segments
                // therefore carry their cross-section data only there, and later periods write
                // just the 6a line.
                if (_streamInfo.HasGeometryTable && _geomTableInfo != null && stressNumber == 0)
                {
                    var id = row.Value[fields.GeomID].ToString();
                    geomValues = _geomTableInfo.GetGeometryValues(id, AddDocumentation, false);
                }

                var iCalc = row.Value[fields.ICalc].ToString();

                // A segment whose ICALC text is not 0, 1, 2 or 4 writes no lines in this period.
                switch (iCalc)
                {
                    case "0":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            line = line + row.Value[fields.IUPSEG] + " ";
                            line = line + row.Value[fields.IPRIOR] + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW];
                            if (AddDocumentation)
                            {
                                var doc = inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR FLOW RUNOFF ETSW PPTSW";
                                line = $"{line,-60} ***{doc} ";
                            }
                            stringBuilder.AppendLine(line);
                            //output 6b
                            line = row.Value[fields.HCOND1] + " ";
                            line = line + row.Value[fields.THICKM1] + " ";
                            line = line + row.Value[fields.ELEVUP] + " ";
                            line = line + row.Value[fields.WIDTH1] + " ";
                            // DEPTH1 is written as a fixed 1 in this writer, and DEPTH2 below
                            // likewise.
                            line = line + "1";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6b) HCOND1 THICKM1 ELEVUP WIDTH1 DEPTH1"} ";
                            stringBuilder.AppendLine("   " + line);
                            //output 6c
                            line = row.Value[fields.HCOND2] + " ";
                            line = line + row.Value[fields.THICKM2] + " ";
                            line = line + row.Value[fields.ELEVDN] + " ";
                            line = line + row.Value[fields.WIDTH2] + " ";
                            line = line + "1";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6c) HCOND2 THICKM2 ELEVDN WIDTH2 DEPTH2"} ";
                            stringBuilder.AppendLine("   " + line);
                            break;
                        }
                    case "1":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            var iupseg = row.Value[fields.IUPSEG].ToString();
                            // IPRIOR is written only when the IUPSEG text is not exactly "0". The
                            // documented field list follows the same test.
                            if (iupseg != "0")
                            {
                                line = line + iupseg + " ";
                                line = line + row.Value[fields.IPRIOR] + " ";
                            }
                            else
                                line = line + iupseg + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW] + " ";
                            line = line + row.Value[fields.ROUGHCH];
                            if (AddDocumentation)
                            {
                                var doc = iupseg == "0"
                                    ? inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG FLOW RUNOFF ETSW PPTSW ROUGHCH"
                                    : inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR FLOW RUNOFF ETSW PPTSW ROUGHCH";
                                line = $"{line,-60} ***{doc} ";
                            }
                            stringBuilder.AppendLine(line);
                            // Both branches leave the 6c line in line, and the shared AppendLine
                            // after the if/else writes it. Each branch must end with 6c prepared.
                            if (_streamInfo.DoUZ)
                            {
                                line = row.Value[fields.WIDTH1].ToString();
                                if (AddDocumentation)
                                    line = $"{line,-60} ***{" (Part 6b) WIDTH1"} ";
                                stringBuilder.AppendLine("   " + line);
                                line = row.Value[fields.WIDTH2].ToString();
                                if (AddDocumentation)
                                    line = $"{line,-60} ***{" (Part 6c) WIDTH2"} ";
                            }
                            else
                            {
                                line = row.Value[fields.HCOND1] + " ";
                                line = line + row.Value[fields.THICKM1] + " ";
                                line = line + row.Value[fields.ELEVUP] + " ";
                                line = line + row.Value[fields.WIDTH1];
                                if (AddDocumentation)
                                    line = $"{line,-60} ***{" (Part 6b) HCOND1 THICKM1 ELEVUP WIDTH1"} ";
                                stringBuilder.AppendLine("   " + line);
                                line = row.Value[fields.HCOND2] + " ";
                                line = line + row.Value[fields.THICKM2] + " ";
                                line = line + row.Value[fields.ELEVDN] + " ";
                                line = line + row.Value[fields.WIDTH2];
                                if (AddDocumentation)
                                    line = $"{line,-60} ***{" (Part 6c) HCOND2 THICKM2 ELEVDN WIDTH2"} ";
                            }
                            stringBuilder.AppendLine("   " + line);
                            break;
                        }
                    case "2":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            var iupseg = row.Value[fields.IUPSEG].ToString();
                            if (iupseg != "0")
                            {
                                line = line + iupseg + " ";
                                line = line + row.Value[fields.IPRIOR] + " ";
                            }
                            else
                                line = line + iupseg + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW] + " ";
                            line = line + row.Value[fields.ROUGHCH] + " ";
                            line = line + row.Value[fields.ROUGHBK];
                            if (AddDocumentation)
                            {
                                var doc = iupseg == "0"
                                    ? inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG FLOW RUNOFF ETSW PPTSW ROUGHCH ROUGHBK"
                                    : inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR FLOW RUNOFF ETSW PPTSW ROUGHCH ROUGHBK";
                                line = $"{line,-60} ***{doc} ";
                            }
                            stringBuilder.AppendLine(line);
                            // geomValues is empty outside the first stress period, so nothing
                            // follows the 6a line then.
                            stringBuilder.Append(geomValues);
                            break;
                        }
                    case "4":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            var iupseg = row.Value[fields.IUPSEG].ToString();
                            if (iupseg != "0")
                            {
                                line = line + iupseg + " ";
                                line = line + row.Value[fields.IPRIOR] + " ";
                            }
                            else
                                line = line + iupseg + " ";
                            // NSTRPTS goes after IUPSEG/IPRIOR and before FLOW for ICALC 4.
                            line = line + nstrpts + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW];
                            if (AddDocumentation)
                            {
                                var doc = iupseg == "0"
                                    ? inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG NSTRPTS FLOW RUNOFF ETSW PPTSW"
                                    : inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR NSTRPTS FLOW RUNOFF ETSW PPTSW";
                                line = $"{line,-60} ***{doc} ";
                            }
                            stringBuilder.AppendLine(line);
                            line = row.Value[fields.HCOND1] + " ";
                            line = line + row.Value[fields.THICKM1] + " ";
                            line = line + row.Value[fields.ELEVUP];
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6b) HCOND1 THICKM1 ELEVUP"} ";
                            stringBuilder.AppendLine("   " + line);
                            line = row.Value[fields.HCOND2] + " ";
                            line = line + row.Value[fields.THICKM2] + " ";
                            line = line + row.Value[fields.ELEVDN];
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6c) HCOND2 THICKM2 ELEVDN"} ";
                            stringBuilder.AppendLine("   " + line);
                            // The rating-table rows follow the 6c line.
                            stringBuilder.Append(rv);
                            break;
                        }
                }
                row = cur.NextRow();
            }
            otTxtStream.Write(stringBuilder.ToString());
            if (sFR2HydTableBuilder.Length>0)
                otTxtStream.Write(sFR2HydTableBuilder.ToString());
        }

        /// <summary>
        /// Writes each row's own Layer, Row and Col even when Layer is -1, and sends
        /// comma-separated lines straight to the file.
        /// </summary>
        private void OLDmakeStreamReachCellByCell(bool AddDocumentation, ref TextWriter otTxtStream)
        {
            var table = _griddedStreamFc as ITable;
            var sort = new TableSortClass();
            sort.Fields = "Seg, Reach";
            sort.set_Ascending("Seg", true);
            sort.set_Ascending("Reach", true);
            sort.Table = table;
            sort.Sort(null);

            var cursor = sort.Rows;
            var row = cursor.NextRow();
            while (row != null)
            {
                var reach = row.Value[row.Fields.FindField("Reach")].ToString();

                var reachLength = row.Value[row.Fields.FindField("StrLength")].ToString();
                double.TryParse(reachLength, out var reachLengthDouble);

                var location = row.Value[row.Fields.FindField("Layer")] + ", ";
                location = location + row.Value[row.Fields.FindField("Row")] + ", ";
                location = location + row.Value[row.Fields.FindField("Col")] + ", ";
                location = location + row.Value[row.Fields.FindField("Seg")] + ", ";

                var segAndReach = row.Value[row.Fields.FindField("StrLength")] + ", ";

                segAndReach = segAndReach + row.Value[row.Fields.FindField("Elevation")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("Slope")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRTHICK")] + ", ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRHC1")];
                if (reachLengthDouble > 1)
                {
                    var line = location + reach + ", " + segAndReach;
                    if (AddDocumentation)
                        line = $"{line,-80} {"*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1"} ";
                    otTxtStream.WriteLine(line);
                }
                else
                {
                    for (var j = 1; j < 4; j++)
                    {
                        var line = location + j + ", " + segAndReach;
                        if (AddDocumentation)
                            line = $"{line,-80} {"*** (Part 2) KRCH, IRCH, JRCH, ISEG, IREACH, RCHLEN, STRTOP, SLOPE, STRTHICK, STRHC1"} ";
                        otTxtStream.WriteLine(line);
                    }
                }
                row = cursor.NextRow();
            }
        }

        private void makeStreamReachCellByCell(bool AddDocumentation, ref TextWriter otTxtStream)
        {
            var table = _griddedStreamFc as ITable;
            var stringBuilder = new StringBuilder();
            var sort = new TableSortClass();
            sort.Fields = "Seg, Reach";
            sort.set_Ascending("Seg", true);
            sort.set_Ascending("Reach", true);
            sort.Table = table;
            sort.Sort(null);

            var cursor = sort.Rows;
            var row = cursor.NextRow();
            while (row != null)
            {
                var reach = row.Value[row.Fields.FindField("Reach")].ToString();

                var reachLength = row.Value[row.Fields.FindField("StrLength")].ToString();
                double.TryParse(reachLength, out var reachLengthDouble);

                if (_firstLay == null)
                {
                    _firstLay = row.Value[row.Fields.FindField("Layer")].ToString();
                    _firstRow = row.Value[row.Fields.FindField("Row")].ToString();
                    _firstCol = row.Value[row.Fields.FindField("Col")].ToString();
                }

                string location;
                if (row.Value[row.Fields.FindField("Layer")].ToString().StartsWith("-1"))
                {
                    location = _firstLay + " ";
                    location = location + _firstRow + " ";
                    location = location + _firstCol + " ";
                }
                else
                {
                    location = row.Value[row.Fields.FindField("Layer")] + " ";
                    location = location + row.Value[row.Fields.FindField("Row")] + " ";
                    location = location + row.Value[row.Fields.FindField("Col")] + " ";
                }

                location = location + row.Value[row.Fields.FindField("Seg")] + " ";

                var segAndReach = row.Value[row.Fields.FindField("StrLength")] + " ";

                segAndReach = segAndReach + row.Value[row.Fields.FindField("Elevation")] + " ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("Slope")] + " ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRTHICK")] + " ";
                segAndReach = segAndReach + row.Value[row.Fields.FindField("STRHC1")];
                // In cell-by-cell mode, a reach of any length other than 1 writes one line. A
                // length-1 reach is split into reaches 1 to 3 with the same length and elevation.
                if (reachLengthDouble != 1)
                {
                    var line = location + reach + " " + segAndReach;
                    if (AddDocumentation)
                        line = $"{line,-60} {"*** (Part 2) KRCH IRCH JRCH ISEG IREACH RCHLEN STRTOP SLOPE STRTHICK STRHC1"} ";
                    stringBuilder.AppendLine(line);
                }
                else
                {
                    for (var j = 1; j < 4; j++)
                    {
                        var line = location + j + " " + segAndReach;
                        if (AddDocumentation)
                            line = $"{line,-60} {"*** (Part 2) KRCH IRCH JRCH ISEG IREACH RCHLEN STRTOP SLOPE STRTHICK STRHC1"} ";
                        stringBuilder.AppendLine(line);
                    }
                }
                row = cursor.NextRow();
            }

            otTxtStream.Write(stringBuilder.ToString());
        }

        /// <summary>
        /// Same loop as makeForEachStrssPeriod, with the cell-by-cell Part 6 writer.
        /// </summary>
        private void makeForEachStrssPeriodCellByCell(int numOfStresses, bool AddDocumentation, ref TextWriter otTxtStream)
        {
            var data = makePart5(AddDocumentation);
            for (var i = 0; i < numOfStresses; i++)
            {
                var tmp = data;
                if (data.Contains('('))
                {
                    tmp = data.Replace("(", "SP " + (i + 1) + " (");
                }
                otTxtStream.Write(tmp);
                makePart6CellByCell(AddDocumentation, i, ref otTxtStream);
            }
        }

        private string makePart5(bool AddDocumentation)
        {
            // ITMP is the total row count of the LUT, and Part 6 visits every LUT row. Part 6
            // writes a block only for the ICALC values it has a case for.
            var data = _lut.RowCount(null) + " 0 0";
            Console.WriteLine("makePart 5");

            if (AddDocumentation)
                data = $"{data,-59} {"*** (Part 5) ITMP IRDFLG IPTFLG"} ";
            return data + "\n";
        }

        //Part6
        private void makePart6CellByCell(bool AddDocumentation, int stressNumber, ref TextWriter otTxtStream)
        {
            var stringBuilder = new StringBuilder();
            var sort = new TableSortClass();
            sort.Table = _lut;
            sort.Fields = "Seg";
            sort.set_Ascending("Seg", true);
            sort.Sort(null);

            var cur = sort.Rows;
            var fields = new LUTFieldIndexes(cur);
            var row = cur.NextRow();
            while (row != null)
            {
                var rv = "";
                var nstrpts = 0;
                double inflow = 0;
                var inflowDebug = "";
                if (_inflowInfo != null)
                {
                    var inflowId = row.Value[fields.InFlowId].ToString().Trim();
                    if (!string.IsNullOrEmpty(inflowId))
                    {
                        inflow = _inflowInfo.GetInflowValue(stressNumber, inflowId);
                        inflowDebug = " INFLOW " + inflowId;
                    }
                }

                // The flow precedence here matches makePart6: diversion over inflow, and
                // point-source over both for DivOID "-3" rows.
                if (_diversionInfo != null)
                {
                    var idName = row.Value[fields.DivId].ToString().Trim();
                    var divOID = row.Value[fields.DivOID].ToString().Trim();
                    var farmid = row.Value[fields.FarmID].ToString().Trim();
                    if (!string.IsNullOrEmpty(idName) && !divOID.StartsWith("-3"))
                    {
                        inflow = _diversionInfo.GetDiversionValue(stressNumber, idName);
                        inflowDebug = " DIVERSION " + idName;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmid))
                        inflowDebug = " FARM " + farmid + " COLLECTOR SEGMENT";
                }
                if (_psDiversionInfo != null)
                {
                    var idName = row.Value[fields.DivId].ToString().Trim();
                    var divOID = row.Value[fields.DivOID].ToString().Trim();
                    var farmid = row.Value[fields.FarmID].ToString().Trim();
                    if (!string.IsNullOrEmpty(idName) && divOID.StartsWith("-3"))
                    {
                        inflow = _psDiversionInfo.GetPSDiversionValue(stressNumber, idName);
                        inflowDebug = " PS DIVERSION " + idName;
                    }
                    if (divOID.StartsWith("-2") && !string.IsNullOrEmpty(farmid))
                        inflowDebug = " FARM " + farmid + " COLLECTOR SEGMENT";
                }

                if (_streamInfo.HasRatingTable && _ratingTableInfo != null)
                {
                    var rateId = row.Value[fields.RateID].ToString();
                    rv = _ratingTableInfo.GetRatingValues(rateId, AddDocumentation, true, out nstrpts);
                }
                var reaches = new StringBuilder();
                var iCalc = row.Value[fields.ICalc].ToString();
                // This switch has no ICALC 2 case, so such segments write nothing in cell-by-cell
                // mode.
                switch (iCalc)
                {
                    case "0":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            line = line + row.Value[fields.IUPSEG] + " ";
                            line = line + row.Value[fields.IPRIOR] + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW];
                            if (AddDocumentation)
                            {
                                var doc = inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR FLOW RUNOFF ETSW PPTSW";
                                line = $"{line,-60} ***{doc} ";
                            }
                            reaches.AppendLine(line);
                            //output 6b
                            if (fields.DEPTH1 >= 0)
                                line = row.Value[fields.WIDTH1] + " " + row.Value[fields.DEPTH1];
                            else
                                line = row.Value[fields.WIDTH1] + " 1";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6b) WIDTH1 DEPTH1"} ";
                            reaches.AppendLine("   " + line);
                            //output 6c
                            if (fields.DEPTH2 >= 0)
                                line = row.Value[fields.WIDTH2] + " " + row.Value[fields.DEPTH2];
                            else
                                line = row.Value[fields.WIDTH2] + " 1";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6c) WIDTH2 DEPTH2"} ";
                            reaches.AppendLine("   " + line);
                            break;
                        }
                    case "1":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            var iupseg = row.Value[fields.IUPSEG].ToString();
                            if (iupseg != "0")
                            {
                                line = line + iupseg + " ";
                                line = line + row.Value[fields.IPRIOR] + " ";
                            }
                            else
                                line = line + iupseg + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW] + " ";
                            line = line + row.Value[fields.ROUGHCH];
                            if (AddDocumentation)
                            {
                                var doc = iupseg == "0"
                                    ? inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG FLOW RUNOFF ETSW PPTSW ROUGHCH"
                                    : inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR FLOW RUNOFF ETSW PPTSW ROUGHCH";
                                line = $"{line,-60} ***{doc} ";
                            }
                            reaches.AppendLine(line);
                            // In cell-by-cell mode, ICALC 1 writes only the widths on the 6b and
                            // 6c lines.
                            line = row.Value[fields.WIDTH1] + "";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6b) WIDTH1"} ";
                            reaches.AppendLine("   " + line);
                            line = row.Value[fields.WIDTH2] + "";
                            if (AddDocumentation)
                                line = $"{line,-60} ***{" (Part 6c) WIDTH2"} ";
                            reaches.AppendLine("   " + line);
                            break;
                        }
                    case "4":
                        {
                            var line = row.Value[fields.Seg] + " ";
                            line = line + iCalc + " ";
                            line = line + row.Value[fields.OutSeg] + " ";
                            var iupseg = row.Value[fields.IUPSEG].ToString();
                            if (iupseg != "0")
                            {
                                line = line + iupseg + " ";
                                line = line + row.Value[fields.IPRIOR] + " ";
                            }
                            else
                                line = line + iupseg + " ";
                            line = line + nstrpts + " ";
                            line = line + inflow + " ";
                            line = line + row.Value[fields.RUNOFF] + " ";
                            line = line + row.Value[fields.ETSW] + " ";
                            line = line + row.Value[fields.PPTSW];
                            if (AddDocumentation)
                            {
                                var doc = iupseg == "0"
                                    ? inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG NSTRPTS FLOW RUNOFF ETSW PPTSW ROUGHCH"
                                    : inflowDebug + " (Part 6a) NSEG ICALC OUTSEG IUPSEG IPRIOR NSTRPTS FLOW RUNOFF ETSW PPTSW ROUGHCH";
                                line = $"{line,-60} ***{doc} ";
                            }
                            reaches.AppendLine(line);
                            reaches.Append(rv);
                            break;
                        }
                }
                stringBuilder.Append(reaches.ToString());
                row = cur.NextRow();
            }
            otTxtStream.Write(stringBuilder.ToString());

        }
        #endregion

        #region utilities

        /// <summary>
        /// Counts distinct values of the field over every feature through DataStatistics. An empty
        /// feature class gives 0.
        /// </summary>
        private int getUniqueCount(IFeatureClass fc, string fieldName)
        {
            var featCursor = fc.Search(null, false);

            var dataStat = new DataStatisticsClass();
            dataStat.Field = fieldName;
            dataStat.Cursor = featCursor as ICursor;

            var enumUnique = dataStat.UniqueValues;
            enumUnique.Reset();
            var theCount = 0;
            while (enumUnique.MoveNext())
            {
                theCount++;
            }
            return theCount;
        }
        #endregion
    }
}
