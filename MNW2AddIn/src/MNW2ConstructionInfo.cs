/*
 * Loads well perforation rows from a table into ConstructionValue objects and returns each well's
 * perforations, ordered from the highest top down. The constructor reads every row once through a
 * cursor, converting each field to text so that ConstructionValue can parse and check it. GetPerfs
 * filters the loaded rows by well id and records a message in errorString when none match, which
 * the well-site setup reads right after a failed lookup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI;
using System.Windows.Forms;



namespace MNW2AddIn
{
    /// <summary>
    /// Field order follows the table's row order; no index by well id is kept, so each lookup scans
    /// the whole list.
    /// </summary>
    class MNW2ConstructionInfo
    {
        private List<ConstructionValue> _constValues;
        private string _errorString;

        public MNW2ConstructionInfo()
        {
            _constValues = new List<ConstructionValue>();
            _errorString = null;
        }

        /// <summary>
        /// Field names are resolved to indices once, then every row is read with a null filter and
        /// a non-recycling cursor.
        /// </summary>
        public MNW2ConstructionInfo(ITable ConstTableVal, string WellidFieldValue, string TopOfPerfFieldValue, string BotOfPerfFieldValue, string WellRadiusFieldValue, string SkinRadiusFieldValue, string SkinKFieldValue)
        {
            _errorString = null;
            int Wellid_i = ConstTableVal.FindField(WellidFieldValue);
            int TopOfPerf_i = ConstTableVal.FindField(TopOfPerfFieldValue);
            int BotOfPerf_i = ConstTableVal.FindField(BotOfPerfFieldValue);
            int WellRadius_i = ConstTableVal.FindField(WellRadiusFieldValue);
            int SkinRadius_i = ConstTableVal.FindField(SkinRadiusFieldValue);
            int SkinK_i = ConstTableVal.FindField(SkinKFieldValue);
            _constValues = new List<ConstructionValue>();
            ICursor cur = ConstTableVal.Search(null, false);
            IRow curRow;
            try
            {
                while ((curRow = cur.NextRow()) != null)
                {
                    curRow.get_Value(TopOfPerf_i);

                    // Rows whose top and bottom fail to parse, or whose top is not above the
                    // bottom, still get added, but with a blank well id, so a lookup by a real
                    // well id skips them.
                    _constValues.Add(new ConstructionValue(curRow.get_Value(Wellid_i).ToString(), curRow.get_Value(TopOfPerf_i).ToString(), curRow.get_Value(BotOfPerf_i).ToString(), curRow.get_Value(WellRadius_i).ToString(), curRow.get_Value(SkinRadius_i).ToString(), curRow.get_Value(SkinK_i).ToString()));
                }
            }
            finally
            {
                // The cursor is a COM object, so it is released here, also when a row fails,
                // rather than left to garbage collection.
                if (Marshal.IsComObject(cur))
                    Marshal.ReleaseComObject(cur);
            }
        }

        /// <summary>
        /// Counts every loaded row, including rows rejected by ConstructionValue.
        /// </summary>
        public int PerfCount
        {
            get
            {
                return _constValues.Count;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no row matches; tops 20 and 50 for one well come
        /// back as 50 then 20.
        /// </summary>
        public List<ConstructionValue> GetPerfs(string wellID)
        {
            IEnumerable<ConstructionValue> theConstVals = from cVals in
                                                              (from perf in _constValues
                                                               where perf.WellId == wellID
                                                               select perf)
                                                          orderby cVals.Top descending
                                                          select cVals;
            List<ConstructionValue> theWellPerfs = null;
            foreach (ConstructionValue perf in theConstVals)
            {
                ConstructionValue con = perf;
                if (con != null)
                {
                    if (theWellPerfs == null)
                        theWellPerfs = new List<ConstructionValue>();
                    theWellPerfs.Add(con);
                }
            }
            // Each failed lookup overwrites the message, so errorString holds only the most recent
            // failing well.
            if (theWellPerfs == null)
                _errorString = wellID + " has bad or no construction information.";

            return theWellPerfs;
        }

        public string errorString
        {
            get
            {
                return _errorString;
            }
        }
    }
}
