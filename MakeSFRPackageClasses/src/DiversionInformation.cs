/*
 * Holds the diversion settings used to build the SFR file: a point shapefile with ID, priority and
 * farm fields, a table of diversion values per row, a search tolerance and optional tab-file
 * output. The feature class and table are opened from their stored paths when first needed and
 * then cached. Settings are written by MakeSaveString and read back by LoadSaveFile as "key=value"
 * lines under a header. In tab mode, DiversionStartUnitNum and then DiversionTableFieldlist must
 * be set before MakeDiversionTables, GetDUnit or Get6fValue, because the field list builds the map
 * from diversion keys to unit numbers that those methods read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.IO;
using ESRI.ArcGIS.esriSystem;


namespace MakeSFRPackageClasses
{
    public class DiversionInformation
    {

        /// <summary>
        /// Cached feature class, filled by GetFeatureClass.
        /// </summary>
        private IFeatureClass _DiversionFC;
        private string _DiversionIDField;
        private string _DiversionIPRIORField;
        private string _DiversionShapefileName;
        /// <summary>
        /// Cached table; the DiversionTableName setter clears it so the next use reopens the new
        /// file.
        /// </summary>
        private SFRTableClass _DiversionTable;
        private string _DiversionTableName;
        /// <summary>
        /// NaN until set. checkDiversions uses it both as the buffer radius and as the from-point
        /// distance limit.
        /// </summary>
        private double _DiversionTolerance;
        // if diversions are read from tab files.
        private bool _DiversionUseTab;

        private string _DiversionTabFolder;
        private int _DiversionStartUnitNum;
        private string _DiversionTabTimeField;
       
        /// <summary>
        /// Maps each diversion table field name, or comma-joined names, to a unit number stored as
        /// text. It is null until DiversionTableFieldlist is assigned.
        /// </summary>
        private Dictionary<string, string> _DiversionTableUnits ;
        /// <summary>
        /// NUMVAL written in each part 6f line; set only through NumberOfSp.
        /// </summary>
        private int _numOfSp;

        private string _FarmIDField;

        public DiversionInformation()
        {
            initializeAllLocalVariables();
        }

        public string DiversionShapefileName
        {
            get { return _DiversionShapefileName; }
            // A path that does not exist is ignored and the previous value is kept; LoadSaveFile
            // bypasses this by writing the field directly.
            set
            {
                if (File.Exists(value))
                {
                    _DiversionShapefileName = value;
                }
            }
        }

        public string DiversionIDField
        {
            get { return _DiversionIDField; }
            set { _DiversionIDField = value; }
        }

        public string DiversionIPRIORField
        {
            get { return _DiversionIPRIORField; }
            set { _DiversionIPRIORField = value; }
        }

        public string DiversionTableName
        {
            get { return _DiversionTableName; }
            // A path that does not exist is ignored. An existing path drops the cached table, so
            // it is reopened from the new file.
            set
            {
                if (File.Exists(value))
                {
                    _DiversionTableName = value;
                    _DiversionTable = null;
                }
            }
        }

        public double DiversionTolerance
        {
            get { return _DiversionTolerance; }
            set { _DiversionTolerance = value; }
        }

        public string FarmIDField
        {
            get { return _FarmIDField; }
            set { _FarmIDField = value; }
        }

        public string DiversionTabTimeField
        {
            get { return _DiversionTabTimeField; }
            set { _DiversionTabTimeField = value; }
        }

        public string DiversionTabFolder
        {
            get { return _DiversionTabFolder; }
            set { _DiversionTabFolder = value; }
        }

        public bool DiversionUseTab
        {
            get { return _DiversionUseTab; }
            set { _DiversionUseTab = value; }
        }

        public int DiversionStartUnitNum
        {
            get { return _DiversionStartUnitNum; }
            set { _DiversionStartUnitNum = value; }
        }

        /// <summary>
        /// NaN tolerance means "not set" to hasRequiredFields and MakeSaveString; int.MinValue
        /// does the same for the start unit. FarmIDField and the unit map are not reset here.
        /// </summary>
        private void initializeAllLocalVariables()
        {
            _DiversionFC = null;
            _DiversionIDField = "";
            _DiversionIPRIORField = "";
            _DiversionTable = null;
            _DiversionTolerance = Double.NaN;
            _DiversionShapefileName = "";
            _DiversionTableName = "";
            _DiversionUseTab = false;
            _DiversionTabFolder = "";
            _DiversionStartUnitNum = int.MinValue;
            _DiversionTabTimeField = "";
        }

        /// <summary>
        /// An empty name clears the cache and returns null. Otherwise the shapefile is opened once
        /// and the cached object is returned on later calls.
        /// </summary>
        public IFeatureClass GetFeatureClass()
        {

            if (_DiversionShapefileName == "")
            {
                _DiversionFC = null;
            }
            else if (_DiversionFC == null)
            {
                _DiversionFC = GISBrowseUtilities.GetFeatureClass(_DiversionShapefileName);
            }
            return _DiversionFC;
        }

        /// <summary>
        /// Fills _DiversionTable instead of returning it, so callers read the field afterwards. It
        /// stays null when no table name is set.
        /// </summary>
        private void GetTable()
        {
            if (_DiversionTableName == "")
            {
                _DiversionTable = null;
                return;
            }
            if (_DiversionTable == null)
            {
                _DiversionTable = new SFRTableClass(_DiversionTableName);
            }
        }

        /// <summary>
        /// Returns a clone, so a caller can change the returned reference without touching the
        /// dataset's own. Returns null when no shapefile name is set.
        /// </summary>
        public ISpatialReference2 GetSpatialReference()
        {
            ISpatialReference2 result = null;
            if (!string.IsNullOrEmpty(_DiversionShapefileName))
            {
                if (_DiversionFC == null)
                {
                    GetFeatureClass();
                }
                var geoDataset = _DiversionFC as IGeoDataset;
                var clone = geoDataset.SpatialReference as IClone;
                result = clone.Clone() as ISpatialReference2;

            }
            return result;
        }


        /// <summary>
        /// Reads row sp and column diversionID from the table. A blank ID, a missing column or text
        /// that fails to parse with the current culture gives 0. For example, "12.5" in column D1
        /// gives 12.5, and "abc" gives 0. In tab mode the table is not read and 0.1 is returned.
        /// </summary>
        public double GetDiversionValue(int sp, string diversionID)
        {
            double value = 0;
            if (!_DiversionUseTab)
            {
                if (_DiversionTable == null)
                {
                    GetTable();
                }
                if (!string.IsNullOrEmpty(diversionID.Trim()))
                {

                    if (!_DiversionTable.FieldExists(diversionID) ||
                        !Double.TryParse(_DiversionTable.GetRowValue(sp, diversionID), out value))
                    {
                        value = 0;
                    }
                }
            }
            else
            {
                value = 0.1;
            }

            return value;
        }

        /// <summary>
        /// The priority field and every tab-file setting are optional for this test.
        /// </summary>
        public bool hasRequiredFields()
        {
            return !string.IsNullOrEmpty(_DiversionShapefileName) &&
                   !string.IsNullOrEmpty(_DiversionTableName) &&
                   !string.IsNullOrEmpty(_DiversionIDField) &&
                   !string.IsNullOrEmpty(_FarmIDField) &&
                   !Double.IsNaN(_DiversionTolerance);
        }

        /// <summary>
        /// An empty value gives an empty string, so the key is left out of the save text
        /// altogether.
        /// </summary>
        private string saveString(string firstPart, string secondPart)
        {
            string result = "";
            if (!string.IsNullOrEmpty(secondPart))
            {
                result = firstPart + "=" + secondPart + "\n";
            }
            return result;
        }

        /// <summary>
        /// Opens the shapefile and table if needed, then checks that the ID field exists in the
        /// shapefile. If it does, every feature's ID must be non-blank and must name a column of
        /// the table. Each message line is message, OID and shapefile path, separated by commas.
        /// </summary>
        public string CheckTableAndFC()
        {
            string s = "";
            if (_DiversionFC == null)
            {
                GetFeatureClass();
            }
            if (_DiversionTable == null)
            {
                GetTable();
            }
            IFeatureCursor cursor = _DiversionFC.Search(null, false);
            // FindField returns -1 for an absent field; no features are read in that case.
            int fieldIndex = cursor.FindField(_DiversionIDField);
            if (fieldIndex < 0)
            {
                s += _DiversionIDField + " not it shapefile," + "," + _DiversionShapefileName + "\n";
            }
            else
            {
                IFeature diversionFeature = cursor.NextFeature();
                while (diversionFeature != null)
                {
                    // A DBNull ID converts to an empty string and is reported as missing.
                    var diversionid = diversionFeature.get_Value(fieldIndex).ToString();
                    if (string.IsNullOrEmpty(diversionid.Trim()))
                    {
                        s += "Missing diversion ID in shapefile," + diversionFeature.OID + "," + _DiversionShapefileName + "\n";
                    }
                    else if (!_DiversionTable.FieldExists(diversionid))
                    {
                        s += "No field " + diversionid + " in inflow Table," + diversionFeature.OID + "," + _DiversionShapefileName + "\n";
                    }
                    diversionFeature = cursor.NextFeature();
                }
            }
            // Releases the cursor once every feature has been read.
            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
            return s;
        }

        /// <summary>
        /// Writes the header, then one line for each non-empty setting in a fixed order. The
        /// tolerance is formatted with the current culture, which matches the Double.TryParse call
        /// that reads it back.
        /// </summary>
        public string MakeSaveString()
        {
            string resultString = "###Diversion Information\n";
            if (!string.IsNullOrEmpty(_DiversionShapefileName))
            {
                resultString += saveString("Diversion Shapefile Name", _DiversionShapefileName);
            }
            if (!string.IsNullOrEmpty(_DiversionIDField))
            {
                resultString += saveString("Diversion ID Field", _DiversionIDField);
            }
            if (!string.IsNullOrEmpty(_DiversionIPRIORField))
            {
                resultString += saveString("Diversion IPRIOR Field", _DiversionIPRIORField);
            }
            if (!string.IsNullOrEmpty(_FarmIDField))
            {
                resultString += saveString("Diversion Farm ID Field", _FarmIDField);
            }

            if (!string.IsNullOrEmpty(_DiversionTableName))
            {
                resultString += saveString("Diversion Table Name", _DiversionTableName);
            }
            if (!Double.IsNaN(_DiversionTolerance))
            {
                resultString += saveString("Diversion Tolerance", _DiversionTolerance.ToString());
            }

            // The four tab keys are written together or not at all. For example, tab mode on,
            // start unit 40 and an empty folder writes none of them, so loading restores tab mode
            // to off.
            if (_DiversionUseTab && _DiversionStartUnitNum>0 && !string.IsNullOrEmpty(_DiversionTabFolder))
            {

                resultString += saveString("Diversion Use Tab Files", _DiversionUseTab.ToString());
                resultString += saveString("Diversion Tab Folder Name", _DiversionTabFolder);                

                resultString += saveString("Diversion Tab Start Unit Number", _DiversionStartUnitNum.ToString());
                resultString += saveString("Diversion Tab Time Field", _DiversionTabTimeField);
            }


            return resultString;
        }

        /// <summary>
        /// Acts only when the full text contains the header. Each line is split on its first '=', so
        /// "Diversion Table Name=a=b" stores "a=b".
        /// </summary>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            if (saveFileString.Contains("###Diversion Information"))
            {
                // Reset first, so any key missing from the text goes back to its default instead
                // of keeping an earlier value.
                initializeAllLocalVariables();
                foreach (var fileString in saveFileStrings)
                {
                    // Lines without "=", such as the header, are skipped. Keys must match exactly,
                    // including case and spaces; unknown keys are ignored.
                    if (fileString.Contains("="))
                    {
                        var info = fileString.Split(new[] { '=' }, 2);
                        switch (info[0])
                        {
                            case "Diversion Shapefile Name":
                                _DiversionShapefileName = info[1];
                                break;
                            case "Diversion ID Field":
                                _DiversionIDField = info[1];
                                break;
                            case "Diversion IPRIOR Field":
                                _DiversionIPRIORField = info[1];
                                break;
                            case "Diversion Farm ID Field":
                                _FarmIDField = info[1];
                                break;
                            case "Diversion Table Name":
                                _DiversionTableName = info[1];
                                break;
                            case "Diversion Tolerance":
                                // On a parse failure the out parameter becomes 0, so NaN is
                                // restored explicitly to keep the tolerance unset.
                                if(!Double.TryParse(info[1],out _DiversionTolerance))
                                {
                                    _DiversionTolerance=Double.NaN;
                                }
                                break;
                            case "Diversion Use Tab Files":
                                // Any value containing "True" turns tab mode on; "true" in lower
                                // case leaves it off.
                                _DiversionUseTab = info[1].Contains("True");
                                break;
                            case "Diversion Tab Folder Name":
                                _DiversionTabFolder = info[1];
                                break;
                            case "Diversion Tab Start Unit Number":
                                if (!int.TryParse(info[1], out _DiversionStartUnitNum))
                                {
                                    _DiversionStartUnitNum = int.MinValue;
                                }
                                break;
                            case "Diversion Tab Time Field":
                                _DiversionTabTimeField = info[1];
                                break;
                        }
                    }
                }
                // A table path that does not exist is cleared. A shapefile path that does not
                // exist is cleared along with the ID and priority fields, while the farm field and
                // tolerance are kept.
                if (!File.Exists(_DiversionShapefileName)||!File.Exists(_DiversionTableName))
                {
                    if (!File.Exists(_DiversionTableName))
                    {
                        _DiversionTableName = "";
                    }
                    if (!File.Exists(_DiversionShapefileName))
                    {
                        _DiversionShapefileName = "";
                        _DiversionIDField = "";
                        _DiversionIPRIORField = "";                        
                    }
                }
            }
        }

        public void MakeDiversionTables()
        {
            if (_DiversionUseTab)
            {
                if (_DiversionTable == null)
                {
                    GetTable();
                }
                // Each key's SortedDictionary keeps its times in ascending order in the output
                // whatever the row order, and rows with the same time share one entry.
                var filecontent = new Dictionary<string, SortedDictionary<Double, string>>();
                for (Int32 i = 0; i < _DiversionTable.GetRowCount(); i++)
                {
                    Double time;
                    // A time that fails to parse leaves time at 0, so such rows merge under time
                    // 0.
                    Double.TryParse(_DiversionTable.GetRowValue(i, _DiversionTabTimeField),out time);
                    foreach (var unitkey in _DiversionTableUnits.Keys)
                    {
                        // A comma-joined key sums its columns for each time. Example: key "D1,D2"
                        // and a row at time 1 with D1="3" and D2="4": D1 stores "3", then D2 finds
                        // time 1 already present and stores "7".
                        if (unitkey.Contains(","))
                        {
                            foreach (var part in unitkey.Split(','))
                            {
                                if (!filecontent.ContainsKey(unitkey))
                                {
                                    var timevalues = new SortedDictionary<Double, string>();
                                    timevalues[time] = _DiversionTable.GetRowValue(i, part);
                                    filecontent[unitkey] = timevalues;
                                }
                                else
                                {
                                    if (!filecontent[unitkey].ContainsKey(time))
                                    {
                                        filecontent[unitkey][time] = _DiversionTable.GetRowValue(i, part);
                                    }
                                    else
                                    {
                                        Double curvalue, addvalue;
                                        // A "0" or an unparsable value leaves the running sum as
                                        // it is; a running sum that fails to parse counts as 0.
                                        if (_DiversionTable.GetRowValue(i, part).Trim() != "0" && 
                                            Double.TryParse(_DiversionTable.GetRowValue(i,part),out addvalue))
                                        {
                                            Double.TryParse(filecontent[unitkey][time], out curvalue);
                                            curvalue = curvalue + addvalue;
                                            filecontent[unitkey][time] = curvalue.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For a single-column key, a repeated time is overwritten by the later
                            // row instead of being summed.
                            if (!filecontent.ContainsKey(unitkey))
                            {
                                var timevalues = new SortedDictionary<Double, string>();
                                timevalues[time] = _DiversionTable.GetRowValue(i, unitkey);
                                filecontent[unitkey] = timevalues;
                            }
                            else
                            {
                                filecontent[unitkey][time] = _DiversionTable.GetRowValue(i,unitkey);
                            }
                        }
                    }
                }


                var namestring = "";
                foreach (var idvalue in filecontent)
                {
                    // The file is named after the key itself, so "D1,D2" gives "D1,D2.txt".
                    string filename = idvalue.Key + ".txt";
                    // Every key in filecontent comes from _DiversionTableUnits, so this lookup
                    // finds it.
                    namestring += "data " + _DiversionTableUnits[idvalue.Key] + " " + filename + "\n";
                    // Existing files with the same name are overwritten. Numbers are written with a
                    // decimal point whatever the culture, since the comma separates them.
                    using (var sw = new StreamWriter(Path.Combine(_DiversionTabFolder,filename)))
                    {
                        foreach (var time in idvalue.Value)
                        {
                            sw.WriteLine(time.Key.ToString(CultureInfo.InvariantCulture) + "," + time.Value.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."));
                        }
                    }
                }
                // Overwrites NameAdd.txt on each run; its lines follow the dictionary's
                // enumeration order.
                using (var sw = new StreamWriter(Path.Combine(_DiversionTabFolder, "NameAdd.txt")))
                {
                    sw.Write(namestring);
                }
            }
        }

        public List<string> DiversionTableFieldlist
        {
            // Sorts the caller's list in place with the default string comparison, then numbers
            // the entries consecutively from DiversionStartUnitNum. Example: start 50 and
            // ["D2","D1","D1,D3"] give D1→50, D1,D3→51, D2→52. A duplicate name keeps the later,
            // higher number. The previous map is replaced.
            set
            {
                _DiversionTableUnits = new Dictionary<string, string>();
                Int32 sortOrder = 0;
                value.Sort();
                foreach (var s in value)
                {
                        _DiversionTableUnits[s] = (_DiversionStartUnitNum + sortOrder).ToString();
                        sortOrder++;
                }
            }
        }

        /// <summary>
        /// The unit number stored for this diversion ID's tab file.
        /// </summary>
        public string GetDUnit(string DiversionID)
        {
            // Unlike Get6fValue, an unknown ID throws KeyNotFoundException.
            return _DiversionTableUnits[DiversionID];
        }

        /// <summary>
        /// Returns "SEGNUM, NUMVAL, IUNIT"; for example, segnum "12", 24 periods and unit "51" give
        /// "12, 24, 51\n". With documentation, that text is left-aligned in 60 characters and
        /// followed by " ***" and a label. An unknown ID gives an error line instead of an
        /// exception.
        /// </summary>
        public string Get6fValue(string DiversionID, string segnum, bool documentation)
        {
            if (_DiversionTableUnits.ContainsKey(DiversionID))
            {
                String pt6f = segnum + ", " + _numOfSp + ", " + _DiversionTableUnits[DiversionID];
                if (documentation)
                {

                    string pt6fDoc = " (Part 6f) SEGNUM, NUMVAL, IUNIT (" + DiversionID + ")";
                    pt6f = String.Format("{0,-60} ***{1} ", pt6f, pt6fDoc);
                }
                pt6f += "\n";
                return pt6f;
            }
            return "Error in Part 6f Can't find "+DiversionID +"\n";
        }

        /// <summary>
        /// Row count of the diversion table, which is opened first if needed.
        /// </summary>
        public int NumOfSPData()
        {
            if (_DiversionTable == null)
            {
                GetTable();
            }
            return _DiversionTable.GetRowCount();
        }

        /// <summary>
        /// Write-only; read only as NUMVAL in Get6fValue.
        /// </summary>
        public int NumberOfSp { set { _numOfSp = value; } }

        /// <summary>
        /// Fills the given list with the table's fields. Does nothing when no table name is set.
        /// </summary>
        public void PopulateDiversionFieldsList(object listItems)
        {
            if (_DiversionTable == null)
            {
                GetTable();
            }

            if (_DiversionTable != null)
            {
                _DiversionTable.PopulateFieldsList(listItems);
            }
        }
    }
}
