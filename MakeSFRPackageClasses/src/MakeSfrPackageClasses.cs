/*
 * Collects helper types that prepare stream segment, diversion and cross-section data as text.
 * ElevUpDn turns upstream and downstream elevation strings into numbers for one stream id.
 * FarmDiversion is filled by its two add methods, which share per-farm maximum-segment and
 * diversion-count maps. Collector segments are then registered per farm and read back through
 * lookups that return -1 when nothing matches. GeometryTableInformatiom round-trips a table name
 * and three field names through a save-file text block. It opens that table when first needed and
 * queries it for one id, returning two comma-separated text lines of distances and heights.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesOleDB;
using ESRI.ArcGIS.DataSourcesRaster;

namespace MakeSFRPackageClasses
{
    internal class ElevUpDn
    {
        public ElevUpDn(int streamIdVal, string elevUpValue, string elevDnValue)
        {
            // A failed TryParse leaves the value at 0, so empty or non-numeric text such as "" or
            // "n/a" gives an elevation of 0.0 rather than an error.
            double d, u;
            double.TryParse(elevDnValue, out d);
            double.TryParse(elevUpValue, out u );
            ElevDn = d;
            ElevUp = u;
            StreamId = streamIdVal;
        }
        public double ElevUp { get; set; }
        public double ElevDn { get; set; }
        public int StreamId { get; set; }
    }

    public class FarmDiversion
    {
        /// <summary>
        /// Only AddDiversion fills this list, as (Seg, IUpSeg) pairs in call order; GetMaxSegUpSeg
        /// scans it from the front.
        /// </summary>
        readonly List<DivInfo> diversions;
        /// <summary>
        /// Only AddPSDiversion fills this list, and repeated segments are kept.
        /// </summary>
        public readonly List<int> psDivSegs;
        readonly List<int> psFarms;
        readonly List<int> divFarms;

        /// <summary>
        /// Keyed by farm id; AddColector fills it, and both add methods share the maximum-segment
        /// and count maps below.
        /// </summary>
        readonly Dictionary<int, int> farmColectorSegNum;
        readonly Dictionary<int, int> farmDivCount;
        readonly Dictionary<int, int> farmMaxSeg;

        public List<int> ListOfColectorFarms
        {
            get
            {
                var colectorFarm = new List<int>();
                // A farm counts as a collector when it has more than one diversion of either kind.
                // Any farm with a PS diversion is also added, even if it has only one. Example:
                // farm 3 added twice by AddDiversion and farm 5 once by AddPSDiversion gives [3,
                // 5].
                colectorFarm = farmDivCount.Where(valPair => valPair.Value > 1).Select(valPair => valPair.Key).ToList();
                foreach (var farm in psFarms)
                {
                    if (!colectorFarm.Contains(farm))
                    {
                        colectorFarm.Add(farm);
                    }
                }
                return colectorFarm;
            }
        }

        public FarmDiversion()
        {
            diversions = new List<DivInfo>();
            farmMaxSeg = new Dictionary<int, int>();
            farmDivCount = new Dictionary<int, int>();
            farmColectorSegNum = new Dictionary<int, int>();
            psDivSegs = new List<int>(); 
            psFarms = new List<int>();
            divFarms = new List<int>(); 
        }

        /// <summary>
        /// Records a PS segment and updates the shared per-farm maximum and count. No upstream
        /// segment is stored, so GetMaxSegUpSeg cannot resolve a maximum that came from here.
        /// </summary>
        public void AddPSDiversion(int FarmID, int Seg)
        {
            psDivSegs.Add(Seg);
            if (!psFarms.Contains(FarmID))
            {
                psFarms.Add(FarmID);
            }
            if (farmMaxSeg.ContainsKey(FarmID))
            {
                if (farmMaxSeg[FarmID] < Seg )
                {
                    farmMaxSeg[FarmID] = Seg;
                }
            }
            else
            {
                farmMaxSeg.Add(FarmID, Seg); 
            }

            if (farmDivCount.ContainsKey(FarmID))
            {
                farmDivCount[FarmID]++;
            }
            else
            {
                farmDivCount.Add(FarmID, 1);
            }
        }

        /// <summary>
        /// Stores the segment together with its upstream segment, then updates the same per-farm
        /// maximum and count as AddPSDiversion.
        /// </summary>
        public void AddDiversion(int FarmID, int Seg, int IUpSeg)
        {
            diversions.Add(new DivInfo(Seg, IUpSeg));
            if (!divFarms.Contains(FarmID))
            {
                divFarms.Add(FarmID);
            }
            if (farmMaxSeg.ContainsKey(FarmID))
            {
                if (farmMaxSeg[FarmID] < Seg)
                {
                    farmMaxSeg[FarmID] = Seg;
                }
            }
            else
            {
                farmMaxSeg.Add(FarmID, Seg);
            }

            if (farmDivCount.ContainsKey(FarmID))
            {
                farmDivCount[FarmID]++;
            }
            else
            {
                farmDivCount.Add(FarmID, 1);
            }
        }

        public int[] getPsFarms()
        {
            // Farms that had PS diversions but never a regular diversion.
            return psFarms.Except(divFarms).ToArray();
        }

        public Dictionary<int, int> GetSegColectors()
        {
            // Re-keys by each farm's highest segment, with the collector segment as the value;
            // farms without a collector are dropped. Example: farm 4 with max segment 12 and
            // collector 30 gives {12: 30}. Two farms sharing one max segment make ToDictionary
            // throw.
            var segColectors = farmMaxSeg.Where(kVal => farmColectorSegNum.ContainsKey(kVal.Key)).ToDictionary(kVal => kVal.Value, kVal => farmColectorSegNum[kVal.Key]);
            return segColectors;
        }

        /// <summary>
        /// Returns the upstream segment of the first stored diversion whose segment equals the
        /// farm's maximum. It returns -1 when the farm is unknown or when that maximum has no
        /// DivInfo entry.
        /// </summary>
        public int GetMaxSegUpSeg(int farmID)
        {
            int returnValue = -1;
            if (farmMaxSeg.ContainsKey(farmID))
            {
                foreach (var divInfo in diversions)
                {
                    if (divInfo.Seg == farmMaxSeg[farmID])
                    {
                        returnValue= divInfo.IUpSeg;
                        break;
                    }
                }
            }
            return returnValue;
        }

        public void AddColector(int farmID, int colectorSegNum)
        {
            // Dictionary.Add throws if the farm already has a collector.
            farmColectorSegNum.Add(farmID, colectorSegNum);
        }

        public int GetColector(int farmID)
        {
            int returnValue = -1; 
            if (farmColectorSegNum.ContainsKey(farmID))
            {
                returnValue = farmColectorSegNum[farmID]; 
            }
            return returnValue;
        }
    }

    /// <summary>
    /// Immutable pair of a segment number and its upstream segment, set only through the
    /// constructor.
    /// </summary>
    public struct DivInfo
    {
        private readonly int _IUpSeg;
        private readonly int _seg;

        public DivInfo(int Seg, int IUpSeg)
        {
            _IUpSeg = IUpSeg;
            _seg = Seg;

        }

        public int Seg
        {
            get { return _seg; }
        }

        public int IUpSeg
        {
            get { return _IUpSeg; }
        }
    }

    /// <summary>
    /// Keeps the name of a geometry table, its id, distance and height field names, and a cached
    /// ITable opened from that name.
    /// </summary>
    public class GeometryTableInformatiom
    {
        #region Local Variables

        private ITable _GeometryTable;
        private string _GeometryTableName;
        private string _geomDist;
        private string _geomHeight;
        private string _geomID;

        #endregion

        #region Constructors

        public GeometryTableInformatiom()
        {
            initializeAllLocalVariables();
        }

        #endregion

        #region Properties

        public string GeometryTableName
        {
            get { return _GeometryTableName; }
            set { _GeometryTableName = value; }
        }

        public string GeometryIDField
        {
            get { return _geomID; }
            set { _geomID = value; }
        }

        public string DistanceField
        {
            get { return _geomDist; }
            set { _geomDist = value; }
        }

        public string HeightField
        {
            get { return _geomHeight; }
            set { _geomHeight = value; }
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Sets all local variables to intial value (empty string or null)
        /// </summary>
        private void initializeAllLocalVariables()
        {
            _geomHeight = "";
            _geomDist = "";
            _GeometryTable = null;
            _GeometryTableName = "";
            _geomID = "";
        }

        /// <summary>
        /// Also needs the cached table, so it stays false until GetTable or GetGeometryValues has
        /// opened the table, even when every name is set.
        /// </summary>
        public bool hasRequiredFields()
        {
            bool retVal = true;
            if (_GeometryTable == null)
                retVal = false;
            if (String.IsNullOrEmpty(_geomDist) || String.IsNullOrEmpty(_GeometryTableName) ||
                String.IsNullOrEmpty(_geomHeight) || String.IsNullOrEmpty(_geomID))
                retVal = false;
            return retVal;
        }

        /// <summary>
        /// Loads the values out of the save file and saves them to the local variables.  If the required values are not present, then initialize those variables.
        /// </summary>
        /// <param name="saveFileString"></param>
        /// <param name="saveFileStrings"></param>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            // The header is checked in saveFileString, but the keys are read from every line of
            // saveFileStrings. A key that appears more than once takes its last value.
            if (saveFileString.Contains("###Geometry Table Information"))
            {
                initializeAllLocalVariables();

                foreach (string currentline in saveFileStrings)
                {
                    if (currentline.Contains("="))
                    {
                        // Only the first '=' separates, so a value may hold '='. Keys must match
                        // exactly, with no trimming.
                        var keyValPair = currentline.Split(new[] { '=' }, 2);
                        switch (keyValPair[0])
                        {
                            case "Geometry Table Name":
                                _GeometryTableName = keyValPair[1];
                                break;
                            case "Geometry Id Field":
                                _geomID = keyValPair[1];
                                break;
                            case "Distance Field":
                                _geomDist = keyValPair[1];
                                break;
                            case "Height Field":
                                _geomHeight = keyValPair[1];
                                break;
                        }
                    }
                }

                // If the name is not an existing file path, every setting is cleared, field names
                // included. A missing name is handled the same way.
                if (!File.Exists(_GeometryTableName))
                {
                    initializeAllLocalVariables();
                }
            }
        }

        public string MakeSaveString()
        {
            // Writes the same keys LoadSaveFile reads. Empty values are left out, and a later load
            // leaves them as empty strings.
            var ostream = "###Geometry Table Information" + "\n";
            ostream += saveString("Geometry Table Name", _GeometryTableName);
            ostream += saveString("Geometry Id Field", _geomID);
            ostream += saveString("Distance Field", _geomDist);
            ostream += saveString("Height Field", _geomHeight);
            return ostream;
        }

        private string saveString(string firstPart, string secondPart)
        {
            string retVal = "";
            if (!String.IsNullOrEmpty(secondPart))
            {
                retVal = firstPart + "=" + secondPart + "\n";
            }
            return retVal;
        }

        /// <summary>
        /// An empty name clears the cache. Otherwise the table is opened once and the cached
        /// instance is returned on later calls.
        /// </summary>
        public ITable GetTable()
        {
            if (string.IsNullOrEmpty(_GeometryTableName))
                _GeometryTable = null;
            else if (_GeometryTable == null)
            {
                _GeometryTable = GISBrowseUtilities.GetTable(_GeometryTableName);
            }
            return _GeometryTable;
        }

        /// <summary>
        /// Queries table for values and creates a contatinated string of values
        /// </summary>
        /// <param name="GeomID"> GeomID to query based of</param>
        /// <param name="AddDocumentation"> boolean of whether to add cooresponding part 6 documentation </param>
        /// <param name="useLongDoc"> boolean weather to use the long documentation or the short</param>
        /// <returns>String of Part 6, Item4 D</returns>
        public string GetGeometryValues(string GeomID, bool AddDocumentation, bool useLongDoc)
        {
            if (_GeometryTable == null)
            {
                GetTable();
            }
            string retVal = "";
            if (!String.IsNullOrEmpty(GeomID.Trim()))
            {
                IQueryFilter distQF = new QueryFilterClass();
                // The field name is double-quoted and the id single-quoted, with embedded quotes
                // doubled. Example: id O'Neil becomes 'O''Neil'.
                distQF.WhereClause = "\"" + _geomID + "\"" + " = " + "'" + GeomID.Replace("'", "''") + "'";
                //With a query filter defined, open a table sort object to perform an internal sort on the distance column
                ITableSort pSort = new TableSortClass();
                // Sorting ascending on distance makes the points come out in cross-section order,
                // which pairs each distance with its height by position.
                pSort.Fields = _geomDist;
                pSort.set_Ascending(_geomDist, true);
                pSort.QueryFilter = distQF;
                pSort.Table = _GeometryTable;
                //Sort the table and return that first cursor to the table.
                pSort.Sort(null);
                ICursor c = pSort.Rows;
                var dRow = c.NextRow();

                //Create some local variables to store this information in
                string distStr = "";
                string heightStr = "";

                while (dRow != null)
                {
                    // Each value is followed by a comma, and the trailing comma is trimmed after
                    // the loop. Example: rows (0,3), (5,1), (10,3) give "0,5,10" and "3,1,3".
                    distStr += dRow.Value[dRow.Fields.FindField(_geomDist)] + ",";
                    heightStr += dRow.Value[dRow.Fields.FindField(_geomHeight)] + ",";
                    dRow = c.NextRow();
                }
                // Releases the COM cursor right after reading, without waiting for garbage
                // collection.
                if (System.Runtime.InteropServices.Marshal.IsComObject(c)) System.Runtime.InteropServices.Marshal.ReleaseComObject(c);
                distStr = distStr.Trim(',');
                heightStr = heightStr.Trim(',');

                // When no row matches, both strings are empty and an empty string is returned with
                // no documentation.
                if (!String.IsNullOrEmpty(distStr))
                {
                    if (AddDocumentation)
                    {
                        if (useLongDoc)
                        {
                            // Left-aligns the values in an 80-character column, or 60 for the
                            // short form, before the label. Longer value lists are not cut, so the
                            // label just moves right.
                            distStr = string.Format("{0,-80} {1}", distStr, "*** (Part 6d) XCPT1 XCPT2 XCPT3 XCPT4 XCPT5 XCPT6 XCPT7 XCPT8");
                            heightStr = string.Format("{0,-80} {1}", heightStr, "*** (Part 6d) ZCPT1 ZCPT2 ZCPT3 ZCPT4 ZCPT5 ZCPT6 ZCPT7 ZCPT8");
                        }
                        else
                        {
                            distStr = string.Format("{0,-60} {1}", distStr, "*** (Part 6d) XCPT1 XCPT2 XCPT3 XCPT4 XCPT5 XCPT6 XCPT7 XCPT8");
                            heightStr = string.Format("{0,-60} {1}", heightStr, "*** (Part 6d) ZCPT1 ZCPT2 ZCPT3 ZCPT4 ZCPT5 ZCPT6 ZCPT7 ZCPT8");
                        }
                    }
                    // Each of the two lines is indented three spaces and ends with a newline.
                    retVal = "   " + distStr + "\n";
                    retVal += "   " + heightStr + "\n";
                }
            }
            return retVal;
        }

        #endregion 
        #endregion
    }
}
