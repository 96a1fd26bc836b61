/*
 * Holds the inflow settings: a point shapefile whose ID field names inflow columns, and a table of
 * inflow values. It turns these into per-row flow values or, in tab mode, into one time-series
 * file per inflow ID plus a NameAdd.txt list. The feature class and table are opened lazily on
 * first use and cached until their paths change. Unit numbers are fixed by the
 * InflowTableFieldlist setter, which reads InflowStartUnitNum, so that must be set first;
 * MakeFlowTables, GetIUnit and Get6fValue all read the resulting map. Settings round-trip through
 * MakeSaveString and LoadSaveFile as key=value lines under a section header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;


namespace MakeSFRPackageClasses
{
    public class InflowInformation
    {
        /// <summary>
        /// Cached feature class opened from _InflowShapefileName; null until GetFeatureClass, or a
        /// method that calls it, runs.
        /// </summary>
        private IFeatureClass _InflowFC;
        private string _InflowIDField;
        private string _InflowShapefileName;
        /// <summary>
        /// Cached table opened from _InflowTableName by GetTable; cleared when a new table path is
        /// accepted or settings are reset.
        /// </summary>
        private SFRTableClass _InflowTable;
        private string _InflowTableName;
        /// <summary>
        /// NaN means unset, which hasRequiredFields and MakeSaveString both test.
        /// </summary>
        private double _InflowTolerance;
        private string _InflowTabFolder;
        private bool _InflowUseTab;
        /// <summary>
        /// int.MinValue means unset; hasRequiredFields needs 0 or more in tab mode, and
        /// MakeSaveString needs above 0 to write the tab settings.
        /// </summary>
        private int _InflowStartUnitNum;
        private string _InflowTabTimeField;
        /// <summary>
        /// Zero until NumberOfSp is set; written as the count in each Get6fValue line.
        /// </summary>
        private int _numOfSp;
        /// <summary>
        /// Maps each inflow ID, either a single column name or a comma-joined list of them, to its
        /// unit number as text; built only by the InflowTableFieldlist setter.
        /// </summary>
        private Dictionary<string, string> _InflowTableUnits;

        /// <summary>
        /// Sets all variables to their inital values.
        /// </summary>
        public InflowInformation()
        {
            initializeAllLocalVariables();
        }

        public int NumberOfSp
        {
            set
            {
                _numOfSp = value;
            }
        }
        public List<string> InflowTableFieldlist 
        {
            set
            {
                int i = 0;
                _InflowTableUnits = new Dictionary<string, string>();
                // Sorts the caller's list in place, so unit numbers follow sorted order rather
                // than the order given: with InflowStartUnitNum 50, the list X, W becomes W=50 and
                // X=51. A duplicate ID keeps the later number and leaves a gap in the numbering.
                // The numbers are fixed here, so InflowStartUnitNum must be set before this.
                value.Sort();
                foreach (var item in value)
                {
                    _InflowTableUnits[item] = (_InflowStartUnitNum + i).ToString();
                    i++;
                }
            }
        }

        /// <summary>
        /// Shapefile with the inflows in it.
        /// </summary>
        public string InflowShapefileName
        {
            get { return _InflowShapefileName; }
            set
            {
                // A path to a file that does not exist is ignored, and the previous name is kept.
                if (File.Exists(value))
                {
                    _InflowShapefileName = value;
                }
            }
        }
        /// <summary>
        /// Field in the shapefile containing the name of the inflows.
        /// </summary>
        public string InflowIDField
        {
            get { return _InflowIDField; }
            set { _InflowIDField = value; }
        }

        public string InflowTabTimeField
        {
            get { return _InflowTabTimeField; }
            set
            {
                _InflowTabTimeField = value;
            }

        }

        public string InflowTabFolder
        {
            get { return _InflowTabFolder; }
            set
            {
                _InflowTabFolder = value;
            }
        }
        public bool InflowUseTab
        {
            get { return _InflowUseTab; }
            set
            {
                _InflowUseTab = value;
            }
        }
        public int InflowStartUnitNum
        {
            get { return _InflowStartUnitNum; }
            set
            {
                _InflowStartUnitNum = value;
            }
        }
        /// <summary>
        /// Table name for inflows.
        /// </summary>
        public string InflowTableName
        {
            get { return _InflowTableName; }
            set
            {
                // Only an existing file is accepted; otherwise the old name and cached table stay.
                if (File.Exists(value))
                {
                    _InflowTableName = value;
                    // Dropping the cached table makes the next GetTable open the new file.
                    _InflowTable = null;
                }
            }
        }

        /// <summary>
        /// The tolerance in feet the inflow point can be from the stream segment.
        /// </summary>
        public double InflowTolerance
        {
            get { return _InflowTolerance; }
            set { _InflowTolerance = value; }
        }


        /// <summary>
        /// Reset all local variables of this class.
        /// </summary>
        private void initializeAllLocalVariables()
        {
            // The unit map and _numOfSp are not cleared here, so they keep their values across a
            // LoadSaveFile call.
            _InflowFC = null;
            _InflowIDField = "";
            _InflowTable = null;
            _InflowTolerance = double.NaN;
            
            _InflowShapefileName = "";
            _InflowTableName = "";
            _InflowStartUnitNum = int.MinValue;
            _InflowTabFolder = "";
            _InflowUseTab = false;
            _InflowTabTimeField = "";
        }

        /// <summary>
        /// Returns the feature class for the inflows in the shapefile.
        /// </summary>
        /// <returns></returns>
        public ESRI.ArcGIS.Geodatabase.IFeatureClass GetFeatureClass()
        {
            // An empty name clears the cache; otherwise the feature class is opened once and
            // reused.
            if (_InflowShapefileName == "")
            {
                _InflowFC = null;
            }
            else if (_InflowFC == null)
            {
                _InflowFC = GISBrowseUtilities.GetFeatureClass(_InflowShapefileName);
            }
            return _InflowFC;
        }

        
        /// <summary>
        /// Opens the inflow table on first use and keeps it; an empty table name leaves
        /// _InflowTable null.
        /// </summary>
        private void GetTable()
        {
            if(_InflowTableName == "")
            {
                _InflowTable = null;
                return;
            }
            if (_InflowTable == null)
            {
                _InflowTable = new SFRTableClass(_InflowTableName);
            }
        }
        /// <summary>
        /// Returns the spatial reference of the files.
        /// </summary>
        /// <returns></returns>
        public ISpatialReference2 GetSpatialReference()
        {
            ISpatialReference2 spatialReference = null; 
            if (!string.IsNullOrEmpty(_InflowShapefileName))
            {
                if (_InflowFC == null)
                {
                    GetFeatureClass();
                }
                // The reference is cloned so that a caller changing it does not alter the one held
                // by the cached feature class; with no shapefile name the method returns null.
                IClone clone = (_InflowFC as IGeoDataset).SpatialReference as IClone;
                spatialReference = clone.Clone() as ISpatialReference2;
            }
            return spatialReference;
        }

        /// <summary>
        /// In tab mode, reads every table row, builds a time-sorted series for each inflow ID, and
        /// writes one comma-separated file per ID into the tab folder, then NameAdd.txt. Needs
        /// InflowTableFieldlist, InflowTabTimeField and InflowTabFolder set first; does nothing
        /// outside tab mode.
        /// </summary>
        public void MakeFlowTables()
        {
            if (_InflowUseTab)
            {
                if (_InflowTable == null)//laod the table.
                {
                    GetTable();
                }
                // The outer key is the inflow ID and the inner key the parsed time;
                // SortedDictionary keeps the times ascending in the written files.
                var dict2DFlow = new Dictionary<string, SortedDictionary<double, string>>();
                for (int r = 0; r < _InflowTable.GetRowCount(); r++)//for each row in the table.
                {
                    
                    double time;
                    // A time that fails to parse becomes 0, so all such rows share the time-0
                    // entry.
                    double.TryParse(_InflowTable.GetRowValue(r, _InflowTabTimeField), out time);
                    foreach (var ID in _InflowTableUnits.Keys)// for each inflow ID.
                    {
                        // For a comma-joined ID the listed columns are added together at each
                        // time. A zero entry adds nothing, an entry that fails to parse is
                        // skipped, and a sum so far that fails to parse counts as 0.
                        if (ID.Contains(','))
                        {
                            // For ID A,B at time 1 with A = 2 and B = 3, column A stores the text
                            // 2 and column B turns it into 5. A later row with the same time adds
                            // its values to that sum again, while a single-column ID below takes
                            // the last row's value instead. The first column at a new time is
                            // stored as text without parsing.
                            foreach (var item in ID.Split(','))
                            {
                                if (!dict2DFlow.ContainsKey(ID))
                                {
                                    var val = new SortedDictionary<double, string>();
                                    val[time] = _InflowTable.GetRowValue(r, item);
                                    dict2DFlow[ID] = val;
                                }
                                else if (!dict2DFlow[ID].ContainsKey(time))
                                {
                                    dict2DFlow[ID][time] = _InflowTable.GetRowValue(r, item);
                                }
                                else
                                {
                                    double sum, addValue;
                                    if (_InflowTable.GetRowValue(r, item).Trim() != "0" &&
                                        double.TryParse(_InflowTable.GetRowValue(r, item), out addValue))
                                    {
                                        double.TryParse(dict2DFlow[ID][time], out sum);
                                        sum += addValue;
                                        // ToString uses the current culture, which is why the
                                        // decimal separator is replaced when the file is written.
                                        dict2DFlow[ID][time] = sum.ToString();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!dict2DFlow.ContainsKey(ID))
                            {
                                var val = new SortedDictionary<double, string>();
                                val[time] = _InflowTable.GetRowValue(r, ID);
                                dict2DFlow[ID] = val;
                            }
                            else
                            {
                                // A repeated time overwrites the earlier row's value.
                                dict2DFlow[ID][time] = _InflowTable.GetRowValue(r, ID);
                            }
                        }
                    }
                }
                string newIdFiles = "";
                foreach (var item in dict2DFlow)
                {
                    // Commas become underscores, so "A,B" is written to "A_B.txt" in the tab
                    // folder. An existing file with that name is overwritten. Numbers are written
                    // with a decimal point whatever the culture, since the comma separates them.
                    var fileName = item.Key.Replace(',','_') + ".txt";
                    // For unit 50 and ID A,B the line is: data 50 A_B.txt.
                    newIdFiles += "data " + _InflowTableUnits[item.Key] + " " + fileName + "\n";
                    using (var sw = new StreamWriter(Path.Combine(_InflowTabFolder, fileName)))
                    {
                        foreach (var line in item.Value)
                        {
                            sw.WriteLine(line.Key.ToString(CultureInfo.InvariantCulture) + "," + line.Value.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."));
                        }
                    }
                }
                // NameAdd.txt is overwritten with the full list, and is written empty when there
                // are no IDs.
                using (var sw = new StreamWriter(Path.Combine(_InflowTabFolder,"NameAdd.txt")))
                {
                    sw.Write(newIdFiles);
                }
            }
        }
        /// <summary>
        /// The unit number stored for this inflow ID's tab file.
        /// </summary>
        public string GetIUnit(string inflowID)
        {
            // Throws KeyNotFoundException for an ID that was not given to InflowTableFieldlist.
            return _InflowTableUnits[inflowID];
        }

        /// <summary>
        /// Builds one line of segment number, _numOfSp and the ID's unit: segnum 12, NumberOfSp 24
        /// and unit 50 give "12, 24, 50". With documentation on, the values are left-aligned in 60
        /// characters and followed by *** and a description naming the ID. Throws for an unknown
        /// ID, as GetIUnit does.
        /// </summary>
        public string Get6fValue(string inflowID, string segnum, bool documentation)
        {
            string ret = segnum + ", " + _numOfSp.ToString() + ", " + this._InflowTableUnits[inflowID];
            if (documentation)
            {
                var _docDescription = " (Part 6f) SEGNUM, NUMVAL, IUNIT (" + inflowID + ")";
                ret = string.Format("{0,-60} ***{1} ", ret, _docDescription);
            }
            ret += "\n";
            return ret;
        }

        /// <summary>
        /// Outside tab mode, returns the inflow for table row sp, counting rows from 0. A
        /// comma-joined ID sums its columns; a blank part, a column the table lacks, or a value
        /// that fails to parse adds 0, so A,B with row values 1.5 and x gives 1.5. A single ID that
        /// is blank, missing or unparsable gives 0.
        /// </summary>
        public double GetInflowValue(int sp, string inflowID)
        {
            double dVal = 0.0;
            if (!_InflowUseTab)
            {
                if (_InflowTable == null)
                {
                    GetTable();
                }
                if (inflowID.Contains(","))
                {
                    foreach (var item in inflowID.Split(','))
                    {
                        double regVal = 0.0;
                        if(!string.IsNullOrEmpty(item.Trim()))
                        {
                            if (!_InflowTable.FieldExists(item) || !double.TryParse(_InflowTable.GetRowValue(sp, item), out regVal))
                            {
                                regVal = 0.0;
                            }
                        }
                        dVal += regVal;
                    }
                }
                else
                {
                    // TryParse already sets dVal to 0 on failure; the explicit reset also covers a
                    // missing field, where TryParse never runs.
                    if (!string.IsNullOrEmpty(inflowID.Trim()) && (!_InflowTable.FieldExists(inflowID) || !double.TryParse(_InflowTable.GetRowValue(sp, inflowID), out dVal)))
                    {
                        dVal = 0.0;
                    }
                }
            }
            else
            {
                dVal = 0.1; // when _inflowUseTab is true the times are replaced by the 2D collection.
            }
            return dVal;
        }


        #region Public Methods

        /// <summary>
        /// Whether there are all the required filds to make a inflow file.
        /// </summary>
        /// <returns></returns>
        public bool hasRequiredFields()
        {
            // Direct mode needs all four inputs, with NaN marking an unset tolerance.
            Boolean val = !string.IsNullOrEmpty(_InflowShapefileName) &&
                !string.IsNullOrEmpty(_InflowTableName) &&
                !string.IsNullOrEmpty(_InflowIDField) &&
                !double.IsNaN(_InflowTolerance);
            // atleast one of the reg inflows are entered or all tab entered
            if (_InflowUseTab)
            {
                // In tab mode the table plus a folder and a start unit of 0 or more is enough on
                // its own, even when the other direct inputs are incomplete.
                val = val ||
                    (!string.IsNullOrEmpty(_InflowTableName) &&
                    !string.IsNullOrEmpty(_InflowTabFolder) &&
                    _InflowStartUnitNum >= 0
                    );
            }
            return val;
        }

        /// <summary>
        /// loads all the variables from a save string.
        /// </summary>
        /// <param name="saveFileString"></param>
        /// <param name="saveFileStrings"></param>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            // Acts only when the text holds the section header; otherwise every setting is left as
            // it is.
            if (saveFileString.Contains("###Inflow Information"))
            {
                // Resetting first means any key missing from the lines keeps its default.
                initializeAllLocalVariables();
                foreach (var saveString in saveFileStrings)
                {
                    if (saveString.Contains("="))
                    {
                        // Splitting at the first = only lets a value, such as a path, contain =
                        // itself. Keys must match exactly, with no trimming, and unknown keys are
                        // skipped.
                        var items = saveString.Split(new[] { '=' }, 2);
                        var key = items[0];
                        switch (key)
                        {
                            case "Inflow Shapefile Name":
                                _InflowShapefileName = items[1];
                                break;
                            case "Inflow ID Field":
                                _InflowIDField = items[1];
                                break;
                            case "Inflow Table Name":
                                _InflowTableName = items[1];
                                break;
                            case "Inflow Tolerance":
                                
                                // Parsing uses the current culture, matching the ToString in
                                // MakeSaveString; a value that fails to parse becomes NaN, the
                                // unset marker.
                                if(!double.TryParse(items[1], out _InflowTolerance))
                                {
                                    _InflowTolerance = double.NaN;
                                }
                                break;
                            case "Inflow Use Tab Files":
                                // bool.ToString writes True, so any value containing it turns tab
                                // mode on.
                                _InflowUseTab = items[1].Contains("True");
                                break;
                            case "Inflow Tab Folder Name":
                                _InflowTabFolder = items[1];
                                break;
                            case "Inflow Tab Start Unit Number":
                                if(!int.TryParse(items[1],out _InflowStartUnitNum))
                                {
                                    _InflowStartUnitNum = int.MinValue;
                                }
                                break;
                            case "Inflow Tab Time Field":
                                _InflowTabTimeField = items[1];
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Fields are set directly here, bypassing the existence checks in the property
                // setters, so paths are checked afterwards. A missing table clears its name, and a
                // missing shapefile clears both its name and the ID field read from it.
                if (!File.Exists(_InflowShapefileName) || !File.Exists(_InflowTableName))
                {
                    if (!File.Exists(_InflowTableName))
                    {
                        _InflowTableName = "";
                    }

                    if (!File.Exists(_InflowShapefileName))
                    {
                        _InflowShapefileName = "";
                        _InflowIDField = "";
                    }
                }
            }
        }
        #endregion Public Methods

        /// <summary>
        /// Passes the table's field names to listItems through SFRTableClass; with no table name
        /// nothing happens.
        /// </summary>
        public void PopulateInflowFieldsList(object listItems)
        {
            if (_InflowTable == null)
            {
                GetTable();
            }
            if (_InflowTable != null)
            {
                _InflowTable.PopulateFieldsList(listItems);
            }
        }


        /// <summary>
        /// Checks that the shapefile has the ID field and that each feature's ID names a column of
        /// the inflow table. Returns one comma-separated line per problem, holding the message, the
        /// feature OID where there is one, and the shapefile path; an empty string means no problem
        /// was found.
        /// </summary>
        public string CheckTableAndFC()
        {
            string retString = "";
            if (_InflowFC == null)
            {
                GetFeatureClass();
            }
            if (_InflowTable == null)
            {
                GetTable();
            }

            // A null filter visits every feature; with recycling off, each NextFeature returns its
            // own object.
            IFeatureCursor cur = _InflowFC.Search(null, false);
            int idIndex = cur.FindField(_InflowIDField);
            if (idIndex < 0)
            {
                retString += _InflowIDField + " not it shapefile,," + _InflowShapefileName + "\n";
            }
            else
            {
                var thisFeature = cur.NextFeature();
                while (thisFeature != null)
                {
                    var id = (thisFeature.get_Value(idIndex)).ToString();
                    if (string.IsNullOrEmpty(id.Trim()))
                    {
                        retString += "Missing inflow ID in shapefile," + thisFeature.OID.ToString() + "," + _InflowShapefileName + "\n";
                    }
                    else if (!_InflowTable.FieldExists(id))
                    {
                        retString += "No field " + id + " in inflow Table," + thisFeature.OID.ToString() + "," + _InflowShapefileName + "\n";
                    }
                    thisFeature = cur.NextFeature();
                }
            }
            // Releases the COM cursor now rather than waiting for garbage collection.
            if (Marshal.IsComObject(cur)) Marshal.ReleaseComObject(cur);
            return retString;
        }




        /// <summary>
        /// Returns all the variables as one line strings.
        /// </summary>
        /// <returns></returns>
        public string MakeSaveString()
        {
            // Writes the header that LoadSaveFile looks for, then key=value lines using the same
            // keys; unset values are left out, so loading restores their defaults.
            string ret = "###Inflow Information\n";
            if (!string.IsNullOrEmpty(_InflowShapefileName))
            {
                ret += saveString("Inflow Shapefile Name", _InflowShapefileName);
            }
            if (!string.IsNullOrEmpty(_InflowIDField))
            {
                ret += saveString("Inflow ID Field", _InflowIDField);
            }
            if (!string.IsNullOrEmpty(_InflowTableName))
            {
                ret += saveString("Inflow Table Name", _InflowTableName);
            }
            if (!double.IsNaN(_InflowTolerance))
            {
                ret += saveString("Inflow Tolerance", _InflowTolerance.ToString());
            }
            // Tab settings are written only as a group, and only with tab mode on, a start unit
            // above 0 and a folder set; otherwise a reload leaves tab mode off.
            if (_InflowUseTab && _InflowStartUnitNum > 0 && !string.IsNullOrEmpty(_InflowTabFolder))
            {
                ret += saveString("Inflow Use Tab Files", _InflowUseTab.ToString());
                ret += saveString("Inflow Tab Folder Name", _InflowTabFolder);
                ret += saveString("Inflow Tab Start Unit Number", _InflowStartUnitNum.ToString());
                ret += saveString("Inflow Tab Time Field", _InflowTabTimeField);
            }
            return ret;
        }
        private string saveString(string firstPart, string secondPart)
        {
            string ret = "";
            // An empty value yields no line at all, so the key is omitted.
            if (!string.IsNullOrEmpty(secondPart))
            {
                ret = firstPart + "=" + secondPart + "\n";
            }
            return ret;
        }

        /// <summary>
        /// Returns the inflow table's row count, so valid sp values for GetInflowValue run from 0
        /// to this count minus 1. Opens the table if it is not already open.
        /// </summary>
        public int NumOfSPData()
        {
            if (_InflowTable == null)
            {
                GetTable();
            }
           return  _InflowTable.GetRowCount();
        }
    }
}
