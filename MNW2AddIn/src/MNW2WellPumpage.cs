/*
 * Loads per-well pumping rates from an ArcGIS table into a dictionary keyed by well ID, with each
 * well's array indexed by stress-period number. It then turns those rates into one text block per
 * period: a count line followed by one "ID rate" line per listed well. One constructor reads a
 * long table, with one row per well and period, and sums repeated rows. The other reads a wide
 * table, with one row per well and a column for each period named SP001, SP002 and so on. A load
 * failure sets the period count to -1 and appends coded messages to errorString instead of
 * throwing. updatePumpageValues must run before GetPumpage(int), which reads the blocks it builds.
 */
using System;
using System.Collections.Generic;

namespace MNW2AddIn
{
    class MNW2WellPumpage
    {
        /// <summary>
        /// Per-period text blocks built by updatePumpageValues, indexed by period number; null
        /// until that method runs.
        /// </summary>
        string[] _pumpageVals;
        /// <summary>
        /// Well ID to rates array; each array has length _maxSPNum + 1 so that a period number can
        /// be used directly as its index.
        /// </summary>
        Dictionary<string, double[]> _pumpValsDict;
        /// <summary>
        /// Highest stress period loaded, or -1 after any load failure.
        /// </summary>
        int _maxSPNum;
        double _nodataVal;
        /// <summary>
        /// Accumulates every coded error message rather than keeping only the first.
        /// </summary>
        string _errorString;
        /// <summary>
        /// Both flags are copied from constructor arguments and control the sign and the annotation
        /// of the text made by updatePumpageValues.
        /// </summary>
        bool _makeNegative;
        bool _addDocumentation;

        string junkStr;

        /// <summary>
        /// Long-table load: each row gives one well's pumpage for one period, and the array size
        /// comes from the largest period value in the table.
        /// </summary>
        public MNW2WellPumpage(ESRI.ArcGIS.Geodatabase.ITable pumpTable,
                                   string WellIDFieldName,
                                   string StressPeriodFieldName,
                                   string PumpageFieldName,
                                   double NodataVal,
                                   bool makeNegative,
                                   bool addDocumentation)
        {
            try
            {
                this._nodataVal = NodataVal;
                this._errorString = "";
                junkStr = "";
                _pumpValsDict = new Dictionary<string, double[]>();

                if (pumpTable == null)
                {
                    this._maxSPNum = -1;
                    this._errorString += "E001 Problem opening table pumpage table.\n";
                }
                else
                {
                    int wellIDFieldNum =
                        pumpTable.FindField(WellIDFieldName);
                    int stressPFieldNum =
                        pumpTable.FindField(StressPeriodFieldName);
                    int pumpageFieldNum =
                        pumpTable.FindField(PumpageFieldName);
                    // Each missing field adds its own message, so all three can be reported at
                    // once.
                    if (wellIDFieldNum == -1 ||
                        stressPFieldNum == -1 ||
                        pumpageFieldNum == -1)
                    {
                        _maxSPNum = -1;
                        if (wellIDFieldNum == -1)
                        {
                            this._errorString += "E002 Problem finding WellID field " +
                                                    WellIDFieldName + " in pumpage table.\n";
                        }
                        if (stressPFieldNum == -1)
                        {
                            this._errorString += "E003 Problem finding StressPeriod field " +
                                                    StressPeriodFieldName + " in pumpage table.\n";
                        }
                        if (pumpageFieldNum == -1)
                        {
                            this._errorString += "E004 Problem finding Pumpage field " +
                                                    PumpageFieldName + " in pumpage table.\n";
                        }

                    }
                    else
                    {
                        ESRI.ArcGIS.Geodatabase.ICursor gwFluxCursor =
                        pumpTable.Search(null, false);
                        ESRI.ArcGIS.Geodatabase.IDataStatistics gwFluxDStats =
                            new ESRI.ArcGIS.Geodatabase.DataStatisticsClass();
                        gwFluxDStats.Field = StressPeriodFieldName;
                        gwFluxDStats.Cursor = gwFluxCursor;
                        ESRI.ArcGIS.esriSystem.IStatisticsResults statsResult = gwFluxDStats.Statistics;
                        // The maximum period number sizes every well's array; for example, a
                        // maximum of 12 gives arrays of length 13.
                        _maxSPNum = Convert.ToInt32(statsResult.Maximum);

                        // A second cursor is opened because the statistics pass has already read
                        // through the first one, which is released first.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(gwFluxCursor))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(gwFluxCursor);
                        gwFluxCursor =
                            pumpTable.Search(null, false);
                        ESRI.ArcGIS.Geodatabase.IRow gwFluxFeature = gwFluxCursor.NextRow();
                        while (gwFluxFeature != null)
                        {
                            string wellID = gwFluxFeature.get_Value(wellIDFieldNum).ToString();
                            int spNum = Convert.ToInt32(gwFluxFeature.get_Value(stressPFieldNum));
                            double pumpage = Convert.ToDouble(gwFluxFeature.get_Value(pumpageFieldNum));
                            // The first row seen for a well creates its array, pre-filled with the
                            // no-data value so that unreported periods stay marked.
                            if (!_pumpValsDict.ContainsKey(wellID))
                            {
                                //Create a new item in the dictionary for this wellid
                                //Fill it with no data values
                                double[] pumpVals = new double[_maxSPNum + 1];
                                for (int i = 0; i <= _maxSPNum; i++)
                                {
                                    pumpVals[i] = NodataVal;
                                }
                                _pumpValsDict.Add(wellID, pumpVals);
                            }
                            // Rows carrying the no-data value are skipped so they cannot overwrite
                            // or add to real values.
                            if (pumpage != NodataVal)
                            {
                                junkStr = wellID + " " +
                                               spNum.ToString() + " " +
                                               pumpage.ToString();
                                // The first real value replaces the sentinel rather than adding to
                                // it; with no-data -999, a first row of 100 stores 100, not -899,
                                // and a second row (W1, period 2, 50) then makes 150.
                                if (_pumpValsDict[wellID][spNum] == NodataVal)
                                {
                                    _pumpValsDict[wellID][spNum] = pumpage;
                                }
                                else
                                {
                                    _pumpValsDict[wellID][spNum] += pumpage;
                                }
                            }
                            gwFluxFeature = gwFluxCursor.NextRow();
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(gwFluxCursor))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(gwFluxCursor);
                        this._makeNegative = makeNegative;
                        this._addDocumentation = addDocumentation;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception discards partly loaded data, so callers see either a full
                // dictionary or an empty one with max -1.
                _maxSPNum = -1;
                _pumpValsDict = new Dictionary<string, double[]>();
                this._errorString += "E000 Error raised\n" + exception.Message + "\n" + exception.Source + "\n" + exception.StackTrace + "\n";
            }
        }

        /// <summary>
        /// Wide-table load: one row per well, with a rate column for each stress period.
        /// </summary>
        public MNW2WellPumpage(ESRI.ArcGIS.Geodatabase.ITable pumpTable,
                                   string WellIDFieldName,
                                   double NodataVal,
                                   bool makeNegative,
                                   bool addDocumentation)
        {
            try
            {
                this._errorString = "";
                this._nodataVal = NodataVal;
                this._pumpValsDict = new Dictionary<string, double[]>();

                if (pumpTable == null)
                {
                    this._maxSPNum = -1;
                    this._errorString += "E101 Problem opening pumpage table \n";
                }
                else
                {
                    int fieldNum = 0;
                    System.Collections.Generic.List<int> stressPFieldNums =
                        new System.Collections.Generic.List<int>();
                    _maxSPNum = 1;
                    // Probes SP001 upward and stops at the first missing name or when the counter
                    // reaches 999; if SP003 is absent, SP004 and later columns are never read.
                    while (_maxSPNum < 999 && fieldNum >= 0)
                    {
                        string fieldName = "SP" + _maxSPNum.ToString("000");
                        fieldNum = pumpTable.FindField(fieldName);
                        if (fieldNum >= 0)
                        {
                            stressPFieldNums.Add(fieldNum);
                        }
                        _maxSPNum++;
                    }
                    stressPFieldNums.TrimExcess();
                    // The found-field count replaces the probe counter; for example, SP001 and
                    // SP002 found with SP003 missing gives 2.
                    _maxSPNum = stressPFieldNums.Count;
                    int wellIDFieldNum =
                        pumpTable.FindField(WellIDFieldName);
                    // A table with no SPnnn fields is treated as a failure just like a missing ID
                    // field.
                    if (wellIDFieldNum == -1 || _maxSPNum == 0)
                    {
                        this._maxSPNum = -1;
                        if (wellIDFieldNum == -1)
                        {
                            this._errorString += "E102 Problem finding WellID field " +
                                                    WellIDFieldName + " in pumpage table.\n";
                        }
                        else
                        {
                            this._errorString += "E103 Problem finding stress period fields (SP###) in pumpage table.\n";
                        }
                    }
                    else
                    {
                        ESRI.ArcGIS.Geodatabase.ICursor gwFluxCursor =
                            pumpTable.Search(null, false);
                        ESRI.ArcGIS.Geodatabase.IRow gwFluxFeature = gwFluxCursor.NextRow();
                        while (gwFluxFeature != null)
                        {
                            string wellID = gwFluxFeature.get_Value(wellIDFieldNum).ToString();
                            // Index 0 stays 0.0 and periods 1..max hold the column values, with
                            // no-data values copied as they are.
                            double[] pumpVals = new double[_maxSPNum + 1];
                            for (int fieldID = 1; fieldID <= _maxSPNum; fieldID++)
                            {
                                pumpVals[fieldID] = Convert.ToDouble(gwFluxFeature.get_Value(stressPFieldNums[fieldID - 1]));
                            }
                            // Dictionary.Add throws on a repeated well ID, which lands in the
                            // catch below, clearing all loaded data and recording E100.
                            _pumpValsDict.Add(wellID, pumpVals);
                            gwFluxFeature = gwFluxCursor.NextRow();
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(gwFluxCursor))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(gwFluxCursor);
                    }
                    // Unlike the long-table constructor, the flags are set here even when the
                    // field lookup failed.
                    this._makeNegative = makeNegative;
                    this._addDocumentation = addDocumentation;
                }
            }
            catch (Exception exception)
            {
                _maxSPNum = -1;
                _pumpValsDict = new Dictionary<string, double[]>();
                this._errorString += "E100 Error raised\n" + exception.Message + "\n" + exception.Source + "\n" + exception.StackTrace + "\n";
            }
        }

        /// <summary>
        /// Empty unless some load step appended a coded message.
        /// </summary>
        public string errorString
        {
            get { return _errorString; }
        }

        /// <summary>
        /// Returns -1 after any load failure, otherwise the highest period number.
        /// </summary>
        public int MaxNumOfSP
        {
            get
            {
                return _maxSPNum;
            }
        }

        /// <summary>
        /// Builds each period's part 3 and 4a text for the given sites, in their order. A site is
        /// listed in a period only when its value there differs from the no-data value.
        /// </summary>
        public void updatePumpageValues(List<string> sites)
        {
            // At least one slot is allocated so that slot sp can match period sp; when max is -1
            // the loop below does not run.
            _pumpageVals = new string[Math.Max(_maxSPNum, 0) + 1];
            for (int sp = 1; sp <= _maxSPNum; sp++)
            {
                int itmp = 0;
                string lines = "";
                // A null site list is treated as empty, so each period gets just "0".
                foreach (string id in sites ?? new List<string>())
                {
                    double[] vals = GetPumpage(id);
                    // Sites missing from the dictionary get an empty array and are skipped by the
                    // length test.
                    if (vals.Length <= sp || vals[sp] == _nodataVal)
                        continue;
                    // With makeNegative set, both 100 and -100 become -100.
                    double q = _makeNegative ? -Math.Abs(vals[sp]) : vals[sp];
                    // Spaces in IDs become underscores so that each ID stays a single
                    // whitespace-separated token.
                    string line = string.Format("{0} {1}", id.Replace(' ', '_'), q);
                    // The entry is left-padded to 60 characters before the label is appended.
                    if (_addDocumentation)
                        line = string.Format("{0,-60} {1}", line, " **(Part 4a) WELLID Qdes");
                    lines += line + "\n";
                    itmp++;
                }
                // The count precedes the lines it counts; two wells listed in period 3 give "2\nW1
                // -100\nW2 -50\n".
                string txt = itmp.ToString();
                if (_addDocumentation)
                    txt = string.Format("{0,-60} {1}", txt, " **(Part 3) ITMP");
                _pumpageVals[sp] = txt + "\n" + lines;
            }
        }

        /// <summary>
        /// Returns the block built for one period; index 0 holds null, and a call before
        /// updatePumpageValues fails because the array is still null.
        /// </summary>
        public string GetPumpage(int spNum)
        {
            return _pumpageVals[spNum];
        }

        /// <summary>
        /// Returns the stored array itself, so changes made by the caller alter the loaded data; an
        /// unknown ID yields an empty array.
        /// </summary>
        public double[] GetPumpage(string WellID)
        {
            if (_pumpValsDict.ContainsKey(WellID))
            {
                return _pumpValsDict[WellID];
            }
            else
            {
                return new double[0];
            }
        }
    }
}
