/*
 * Gathers the settings for turning a stream line shapefile into stream package input. These are a
 * field-or-constant pair for each stream parameter, plus segment, geometry, rating table,
 * elevation and override field names, a length tolerance and two mode flags. It checks the
 * settings for completeness, writes them as "name=value" lines under a "###Stream Information"
 * header and reads them back, and makes a copy of the shapefile holding only the fields in use.
 * The source feature class is opened on first need from the shapefile name and cached in
 * _StreamFC; a new name or a loaded settings file drops that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataManagementTools;
using System.IO;
using System.Runtime.InteropServices;

namespace MakeSFRPackageClasses
{
    public class StreamInformation
    {

        #region Variables

        private FieldValuePair _BankRoughness;
        private FieldValuePair _Conductivity;
        /// <summary>
        /// Chooses which set of parameters hasRequiredFields demands. It is not cleared by
        /// initializeAllLocalVariables, so a load keeps the old value unless the file has a "Cell
        /// By Cell" line.
        /// </summary>
        private bool _DoCellByCell;
        /// <summary>
        /// Hides the rating table field from readers and from saving when true. Like _DoCellByCell,
        /// it survives initializeAllLocalVariables.
        /// </summary>
        private bool _DoUZ;
        private FieldValuePair _DownstreamConductivity;
        private FieldValuePair _DownstreamDepth;
        private FieldValuePair _DownstreamThickness;
        private FieldValuePair _DownstreamWidth;
        private FieldValuePair _EPS;
        private FieldValuePair _ET;
        /// <summary>
        /// A plain attribute field name with no "Field:" prefix, so makeSaveFieldList keeps it as
        /// given; empty means unset. The segment, rating table and elevation field names below work
        /// the same way.
        /// </summary>
        private string _GeometryIDField;
        private string _OutSegmentField;
        private FieldValuePair _Precipitation;
        private string _RatingTableIDField;
        private FieldValuePair _Roughness;
        private FieldValuePair _Runnoff;
        /// <summary>
        /// Cache of the source feature class, filled on first use by GetFeatureClass,
        /// hasSubMinStreams or MakeStreamCopy. It is set back to null whenever the shapefile name
        /// changes or the settings are reset.
        /// </summary>
        private IFeatureClass _StreamFC;
        /// <summary>
        /// The reduced copy opened at the end of MakeStreamCopy. It stays null until that runs and
        /// is not cleared by initializeAllLocalVariables.
        /// </summary>
        private IFeatureClass _CopyFC;
        private string _StreamShapefileName;
        /// <summary>
        /// Path of the last copy made; empty until MakeStreamCopy sets it.
        /// </summary>
        public string copyShapefileName;
        /// <summary>
        /// Minimum line length used by hasSubMinStreams. NaN means unset and makes
        /// hasRequiredFields fail.
        /// </summary>
        private double _StreamTolerance;
        private FieldValuePair _THTI;
        private FieldValuePair _THTS;
        private FieldValuePair _Thickness;
        private FieldValuePair _UHC;
        private string _UpSegmentField;
        private FieldValuePair _UpstreamConductivity;
        private FieldValuePair _UpstreamDepth;
        private FieldValuePair _UpstreamThickness;
        private FieldValuePair _UpstreamWidth;
        private string _ElevUpField;
        private string _ElevDnField;

        #endregion

        #region Properties

        /// <summary>
        /// True only when both the upstream and downstream elevation fields are named; one alone is
        /// not enough.
        /// </summary>
        public bool HasElev => !string.IsNullOrEmpty(_ElevUpField) && !string.IsNullOrEmpty(_ElevDnField);

        public string StreamShapefileName
        {
            get { return _StreamShapefileName; }
            set
            {
                // A path to a file that does not exist is ignored, and the previous name is kept.
                // A new name drops the layer opened for the old one.
                if (File.Exists(value))
                {
                    _StreamShapefileName = value;
                    _StreamFC = null;
                }
            }
        }

        public double StreamTolerance
        {
            get { return _StreamTolerance; }
            set { _StreamTolerance = value; }
        }

        public FieldValuePair Runnoff
        {
            get { return _Runnoff; }
            set { _Runnoff = value; }
        }

        public FieldValuePair ET
        {
            get { return _ET; }
            set { _ET = value; }
        }

        public FieldValuePair Precipitation
        {
            get { return _Precipitation; }
            set { _Precipitation = value; }
        }

        public FieldValuePair Roughness
        {
            get { return _Roughness; }
            set { _Roughness = value; }
        }

        public FieldValuePair BankRoughness
        {
            get { return _BankRoughness; }
            set { _BankRoughness = value; }
        }

        /// <summary>
        /// Reads as empty while DoUZ is on, but the stored name is kept and shows again once DoUZ
        /// is turned off.
        /// </summary>
        public string RatingTableIDField
        {
            get
            {
                if (_DoUZ == false)
                {
                    return _RatingTableIDField;
                }
                else
                {
                    return "";
                }
            }
            set { _RatingTableIDField = value; }
        }
        public string ElevUpField
        {
            get { return _ElevUpField; }
            set { _ElevUpField = value; }

        }
        public string ElevDnField
        {
            get { return _ElevDnField; }
            set { _ElevDnField = value; }
        }

        public string GeometryIDField
        {
            get { return _GeometryIDField; }
            set { _GeometryIDField = value; }
        }

        public string OutSegmentField
        {
            get { return _OutSegmentField; }
            set { _OutSegmentField = value; }
        }

        public string UpSegmentField
        {
            get { return _UpSegmentField; }
            set { _UpSegmentField = value; }
        }

        /// <summary>
        /// False while DoUZ is on; otherwise true when the stored rating table field name is
        /// non-empty.
        /// </summary>
        public bool HasRatingTable
        {
            get
            {
                if (_DoUZ == false)
                {
                    return _RatingTableIDField.Length > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Needs a geometry ID field and a valid bank roughness pair, meaning exactly one of its
        /// field or constant is filled. A pair with both filled or both empty gives false.
        /// </summary>
        public bool HasGeometryTable => (_GeometryIDField.Length > 0 && !_BankRoughness.notValid());

        public FieldValuePair UpstreamConductivity
        {
            get { return _UpstreamConductivity; }
            set { _UpstreamConductivity = value; }
        }

        public FieldValuePair UpstreamThickness
        {
            get { return _UpstreamThickness; }
            set { _UpstreamThickness = value; }
        }

        public FieldValuePair UpstreamWidth
        {
            get { return _UpstreamWidth; }
            set { _UpstreamWidth = value; }
        }

        public FieldValuePair UpstreamDepth
        {
            get { return _UpstreamDepth; }
            set { _UpstreamDepth = value; }
        }

        public FieldValuePair DownstreamConductivity
        {
            get { return _DownstreamConductivity; }
            set { _DownstreamConductivity = value; }
        }

        public FieldValuePair DownstreamThickness
        {
            get { return _DownstreamThickness; }
            set { _DownstreamThickness = value; }
        }

        public FieldValuePair DownstreamWidth
        {
            get { return _DownstreamWidth; }
            set { _DownstreamWidth = value; }
        }

        public FieldValuePair DownstreamDepth
        {
            get { return _DownstreamDepth; }
            set { _DownstreamDepth = value; }
        }


      // Additional SFR Package properties

      public FieldValuePair Conductivity
       {
           get { return _Conductivity; }
           set { _Conductivity = value; }
       }

      public FieldValuePair Thickness
      {
          get { return _Thickness; }
          set { _Thickness = value; }
     }

      public FieldValuePair THTS
      {
          get { return _THTS; }
          set { _THTS = value; }
     }

      public FieldValuePair THTI
     {
         get { return _THTI; }
         set { _THTI = value; }
    }

      public FieldValuePair EPS
     {
         get { return _EPS; }
         set { _EPS = value; }
    }

      public FieldValuePair UHC
      {
          get { return _UHC; }
          set { _UHC = value; }
     }


      public bool DoCellByCell
      {
          get { return _DoCellByCell; }
          set { _DoCellByCell = value; }
      }

      public bool DoUZ
      {
          get { return _DoUZ; }
          set { _DoUZ = value; }
     }


        #endregion

        #region Constructor

        /// <summary>
        /// The override properties start null and OverRideFields starts false, so
        /// hasRequiredOverrideFields passes until overrides are switched on.
        /// </summary>
        public StreamInformation()
        {
            initializeAllLocalVariables();
            copyShapefileName = "";

        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Needs StreamShapefileName to be set. The copy always goes to a file named Stream.shp, so
        /// each call replaces the previous copy.
        /// </summary>
        public string MakeStreamCopy()
        {

            var gp = new Geoprocessor();
            copyShapefileName = Path.Combine(Path.GetTempPath(), "Stream.shp");

            // if debugging copy next to the source shapefile
            if (System.Diagnostics.Debugger.IsAttached)
            {
                string BaseDir = Path.GetDirectoryName(_StreamShapefileName);
                copyShapefileName = Path.Combine(BaseDir, "Stream.shp");
            }

            //delete if exists
            if (File.Exists(copyShapefileName))
            {
                gp.Execute(new Delete(copyShapefileName), null);
          }

            //copy the input class
            gp.Execute(new Copy(_StreamShapefileName, copyShapefileName), null);

            // delete extra fields
            // first make list of fields 

            var fieldsToKeep = makeSaveFieldList();
            // The names to remove are read from the source class's fields and then deleted from
            // the copy. The OID and shape fields are always kept, whatever the settings say.
            if (_StreamFC == null) _StreamFC = GISBrowseUtilities.GetFeatureClass(_StreamShapefileName);
            fieldsToKeep.Add(_StreamFC.OIDFieldName);
            fieldsToKeep.Add(_StreamFC.ShapeFieldName);
           //find fields to remove
            string rmlist = "";
            // Names are matched exactly, case included. For example, fields FID, Shape, SEG, K and
            // NOTE, with SEG and K in use, build "NOTE;", which is trimmed to "NOTE" below.
            for (int i = 0; i < _StreamFC.Fields.FieldCount; i++)
            {
                if (fieldsToKeep.Contains(_StreamFC.Fields.get_Field(i).Name) == false)
                {
                    rmlist += _StreamFC.Fields.get_Field(i).Name + ";";
                }
            }

            // The tool runs only when something is left to remove, and the semicolon-separated
            // list lets one call drop every unused field.
            if (String.IsNullOrEmpty(rmlist) == false)
            {
                rmlist = rmlist.Trim(';');
                gp.Execute(new DeleteField(copyShapefileName, rmlist), null);
            }

            // keep the copied feature class for later updates
            _CopyFC = GISBrowseUtilities.GetFeatureClass(copyShapefileName);

            return copyShapefileName;
        }

        /// <summary>
        /// Null until MakeStreamCopy has run.
        /// </summary>
        public IFeatureClass GetCopyFeatureClass()
        {
            return _CopyFC;
        }
        /// <summary>
        /// Resets every setting to unset: names to empty, tolerance to NaN, the cache to null, and
        /// each pair to the default struct. A default pair has both strings null, so it is invalid
        /// and saves as an empty string. The two mode flags, OverRideFields, the override names,
        /// _CopyFC and copyShapefileName are not touched.
        /// </summary>
        private void initializeAllLocalVariables()
        {
            _RatingTableIDField = "";
            _GeometryIDField = "";
            _OutSegmentField = "";
            _UpSegmentField = "";

            _StreamFC = null;
            _StreamShapefileName = "";
            _ElevDnField = ""; _ElevUpField = "";

            // ---------------------------
            // Uzflow


            _Runnoff = new FieldValuePair();

            _ET = new FieldValuePair();

            _Precipitation = new FieldValuePair();

            _Roughness = new FieldValuePair();

            _BankRoughness = new FieldValuePair();




            // ----------------------------
            // GW Flow




            _UpstreamConductivity = new FieldValuePair();
            _UpstreamThickness = new FieldValuePair();
            _UpstreamWidth = new FieldValuePair();
            _UpstreamDepth = new FieldValuePair();


            _DownstreamConductivity = new FieldValuePair();
            _DownstreamThickness = new FieldValuePair();
            _DownstreamWidth = new FieldValuePair();
            _DownstreamDepth = new FieldValuePair();


            // Stream
            _StreamTolerance = double.NaN;

            // Initialize additional SFR variables

            _THTS = new FieldValuePair();
            _THTI = new FieldValuePair();
            _EPS = new FieldValuePair();
            _UHC = new FieldValuePair();
            _Conductivity = new FieldValuePair();
            _Thickness = new FieldValuePair();
        }

        /// <summary>
        /// Returns true when there is no feature class to read, when it has no features, or as soon
        /// as one line is no longer than _StreamTolerance. It returns false only when every line is
        /// longer. With tolerance 10 and lengths 25 then 8, the second line ends the scan with
        /// true. A NaN tolerance makes every comparison false.
        /// </summary>
        public bool hasSubMinStreams()
        {
            bool res = true;

            // An empty name clears the cache; otherwise the class is opened only if it is not
            // cached yet.
            if (_StreamShapefileName == "")
            {
                _StreamFC = null;
            }
            else if (_StreamFC == null)
            {
                _StreamFC = GISBrowseUtilities.GetFeatureClass(_StreamShapefileName);
            }

            if (_StreamFC != null)
            {
                // see if any lines are too short
                IFeatureCursor getshape = _StreamFC.Search(null, false);
                IFeature currfeature;
                while ((currfeature = getshape.NextFeature()) != null)
                {
                    // ShapeCopy returns a copy of each geometry, so measuring it leaves the stored
                    // shape alone.
                    if ((currfeature.ShapeCopy as ESRI.ArcGIS.Geometry.IPolyline).Length <= _StreamTolerance)
                    {
                        res = true;
                        break;
                    }
                    else
                    {
                        res = false;
                    }
                }
                // Releases the COM cursor now rather than leaving it to garbage collection.
                if (Marshal.IsComObject(getshape)) Marshal.ReleaseComObject(getshape);
            }

            return res;
        }

      // check override fields if override checked

      public bool hasRequiredOverrideFields()
      {
       // Always true while OverRideFields is off. Once it is on, all seven override names must be
       // non-empty, and any one null or empty gives false.
       bool res ;

       res = true ;

       if (OverRideFields)
       {
         if (string.IsNullOrEmpty(Or_Dnelev) || string.IsNullOrEmpty(Or_Iupseg) || string.IsNullOrEmpty(Or_Outseg) || string.IsNullOrEmpty(Or_Segid) || string.IsNullOrEmpty(Or_Upelev) ||  string.IsNullOrEmpty(Or_DivID) || string.IsNullOrEmpty(Or_InflowID))
           {
           res = false;
           }

       }

       return res;
      }


       /// <summary>
       /// Runs every check without stopping early, so res ends false if any one fails. It checks
       /// names and values only; it does not test whether the shapefile exists or holds those
       /// fields.
       /// </summary>
       public bool hasRequiredFields()
        {
            bool res = true;


          if (String.IsNullOrEmpty(_StreamShapefileName)) res = false;


      // requirements for some variables depend on cell by cell / UZ / none


            if (_DoCellByCell)
            {
                // Cell by cell needs the single Conductivity and Thickness pairs plus upstream and
                // downstream depth and width. The other mode needs separate upstream and
                // downstream conductivity, thickness and width instead, and no depths. Both modes
                // need ET, Precipitation, Roughness and Runnoff.
                if (_ET.notValid() || _Precipitation.notValid() || _Thickness.notValid()|| _Roughness.notValid() || _Runnoff.notValid() || _Conductivity.notValid() ||  _DownstreamDepth.notValid() || _UpstreamDepth.notValid() || _DownstreamWidth.notValid() || _UpstreamWidth.notValid())
                {
                    res = false;
                }

            }
            else
            {
                if (_DownstreamConductivity.notValid() || _DownstreamThickness.notValid() || _DownstreamWidth.notValid() || _ET.notValid() || _Precipitation.notValid() || _Roughness.notValid() || _Runnoff.notValid() || _UpstreamConductivity.notValid() || _UpstreamThickness.notValid() || _UpstreamWidth.notValid())
                {
                    res = false;
                }
            }

            // Pretty standard let's always require the Stream Tolerance
            if (double.IsNaN(_StreamTolerance))
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// May return null, either for an empty name or when the lookup finds nothing. In the
        /// second case nothing is cached, so the next call looks again.
        /// </summary>
        public IFeatureClass GetFeatureClass()
        {

            if (_StreamShapefileName == "")
            {
                _StreamFC = null;
            }
            else if (_StreamFC == null)
            {
                _StreamFC = GISBrowseUtilities.GetFeatureClass(_StreamShapefileName);
            }



            return _StreamFC;
        }

        public ESRI.ArcGIS.Geometry.ISpatialReference2 GetSpatialReference()
        {
            ESRI.ArcGIS.Geometry.ISpatialReference2 res = null;

            if (!String.IsNullOrEmpty(_StreamShapefileName))
            {
                if (_StreamFC == null) GetFeatureClass();

                // Returns a clone, so a caller that edits the reference does not change the one
                // held by the feature class. With an empty shapefile name the result is null.
                res = ((_StreamFC as IGeoDataset).SpatialReference as ESRI.ArcGIS.esriSystem.IClone).Clone() as ESRI.ArcGIS.Geometry.ISpatialReference2;


            }


            return res;
        }


        /// <summary>
        /// Collects the attribute field names the current settings read from, for MakeStreamCopy to
        /// keep. Pairs go in through their ToString form, so constants drop out and "Field:" is
        /// stripped. Override names are included whenever set, even with OverRideFields off.
        /// Duplicates are harmless because the list is only searched.
        /// </summary>
        List<string> makeSaveFieldList()
        {
            List<string> FieldList = new List<string>();

            addField(ref FieldList, _Runnoff.ToString());
            addField(ref FieldList, _ET.ToString());
            addField(ref FieldList, _Precipitation.ToString());
            addField(ref FieldList, _Roughness.ToString());

            addField(ref FieldList, _BankRoughness.ToString());


            // uzflow
            addField(ref FieldList, _RatingTableIDField);

            addField(ref FieldList, _GeometryIDField);

            addField(ref FieldList, _OutSegmentField);

            addField(ref FieldList, _UpSegmentField);

            addField(ref FieldList, _UpstreamConductivity.ToString());
            addField(ref FieldList, _UpstreamThickness.ToString());
            addField(ref FieldList, _UpstreamWidth.ToString());
            addField(ref FieldList, _UpstreamDepth.ToString());

            addField(ref FieldList, _ElevUpField);

            addField(ref FieldList, _DownstreamConductivity.ToString());
            addField(ref FieldList, _DownstreamThickness.ToString());
            addField(ref FieldList, _DownstreamWidth.ToString());
            addField(ref FieldList, _DownstreamDepth.ToString());

            addField(ref FieldList, _ElevDnField);


      // Add additional SFR Package fields

            addField(ref FieldList, _Conductivity.ToString());
            addField(ref FieldList, _Thickness.ToString());
            addField(ref FieldList, _THTS.ToString());
            addField(ref FieldList, _THTI.ToString());
            addField(ref FieldList, _EPS.ToString());
            addField(ref FieldList, _UHC.ToString());


      // add the override fields

            addField(ref FieldList, Or_Segid);
            addField(ref FieldList, Or_Iupseg);
            addField(ref FieldList, Or_Outseg);
            addField(ref FieldList, Or_Upelev);
            addField(ref FieldList, Or_Dnelev);
            addField(ref FieldList, Or_DivID);
            addField(ref FieldList, Or_InflowID);

    return FieldList;
        }

        /// <summary>
        /// Null or empty values are skipped. A value with a colon is kept only if it holds
        /// "Field:", and then its first six characters, the length of "Field:", are cut off:
        /// "Field:COND" adds "COND" and "Constant:0.5" adds nothing. A value without a colon is a
        /// plain field name and is added as it is.
        /// </summary>
        void addField(ref List<string> inList, string inval)
        {
            if (!String.IsNullOrEmpty(inval))
            {
                //check for field
                if (inval.Contains(":"))
                {
                    if (inval.Contains("Field:"))
                    {
                        inList.Add(inval.Substring(6));
                    }
                    else
                    {
                        // nothing don't add
                    }
                }
                else
                {
                    inList.Add(inval);
                }
            }
        }
        /// <summary>
        /// Builds one "key=value" line per set item, each ending in "\n", such as "ET=Field:ET_MM"
        /// or "Roughness=Constant:0.035". saveString drops any item whose value is empty, so unset
        /// names and default pairs leave no line. The keys here must match the case labels in
        /// LoadSaveFile exactly for settings to round-trip.
        /// </summary>
        public string MakeSaveString()
        {
            string res = "";
            res += saveString("Stream Shapefile Name", _StreamShapefileName);
            res += saveString("Runnoff", _Runnoff.ToString());
            res += saveString("ET", _ET.ToString());
            res += saveString("Precipitation", _Precipitation.ToString());
            res += saveString("Roughness", _Roughness.ToString());

            if (!string.IsNullOrEmpty(_BankRoughness.ToString()))
              res += saveString("Bank Roughness", _BankRoughness.ToString());


        // check if UZ is being used before adding the rating table ID field
            if (_DoUZ == false)
            {
              // With UZ on, the rating table field is left out, matching what RatingTableIDField
              // reports.
              res += saveString("Rating Table ID Field", _RatingTableIDField);
            }

            res += saveString("Geometry ID Field", _GeometryIDField);
            res += saveString("Out Stream Segment Field", _OutSegmentField);
            res += saveString("Up Stream Segment Field", _UpSegmentField);
            res += saveString("Upstream Conductivity", _UpstreamConductivity.ToString());
            res += saveString("Upstream Thickness", _UpstreamThickness.ToString());
            res += saveString("Upstream Width", _UpstreamWidth.ToString());
            res += saveString("Upstream Depth", _UpstreamDepth.ToString());

            res += saveString("Upstream Elevation Field", _ElevUpField);
            res += saveString("Downstream Conductivity", _DownstreamConductivity.ToString());
            res += saveString("Downstream Thickness", _DownstreamThickness.ToString());
            res += saveString("Downstream Width", _DownstreamWidth.ToString());
            res += saveString("Downstream Depth", _DownstreamDepth.ToString());

            res += saveString("Downstream Elevation Field", _ElevDnField);
            // The tolerance is written in the current culture's number format, and LoadSaveFile
            // parses it the same way. An unset tolerance is still written, as the text of
            // double.NaN.
            res += saveString("Stream Tolerance", _StreamTolerance.ToString());

          // save fields for Cells and UZ

            res += saveString("Cell By Cell", _DoCellByCell.ToString());
            // Booleans are written as "True" or "False" and are never empty, so these two lines
            // are always present.
            res += saveString("UZ", _DoUZ.ToString());

          // save fields for SFR Package

            res += saveString("Conductivity", _Conductivity.ToString());
            res += saveString("Thickness", _Thickness.ToString());
            res += saveString("THTS", _THTS.ToString());
            res += saveString("THTI", _THTI.ToString());
            res += saveString("EPS", _EPS.ToString());
            res += saveString("UHC", _UHC.ToString());


          // save override fields if used

            if (OverRideFields)
            {
            // Override lines are written only while OverRideFields is on. On load, any one of them
            // turns it back on.
            res += saveString("Override SegID Field", Or_Segid); 
            res += saveString("Override IUPSEG Field", Or_Iupseg);
            res += saveString("Override OutSeg Field", Or_Outseg);
            res += saveString("Override UpElev Field", Or_Upelev);
            res += saveString("Override DnElev Field", Or_Dnelev);
            res += saveString("Override DivID Field", Or_DivID); // new SFR variable
            res += saveString("Override InflowID Field", Or_InflowID); // new SFR variable
            }

            // Since the mode flags are always written, res is never empty here and the header is
            // always added. LoadSaveFile looks for this header before reading any line.
            if (!String.IsNullOrEmpty(res))
            {
                res = "###Stream Information\n" + res;
            }
            return res;
        }

        /// <summary>
        /// saveFileString is only searched for the header, and the settings come from
        /// saveFileStrings, one "key=value" per item. Without the header nothing changes. Otherwise
        /// the settings are reset first, so any key missing from the lines stays unset, except the
        /// mode flags and override names, which the reset leaves alone.
        /// </summary>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            // check file string
            if (saveFileString.Contains("###Stream Information"))
            {
              // Cleared here and set again by any override line below, so a file without override
              // lines loads with overrides off.
              OverRideFields = false ; // assume no override

                 //start fresh
                initializeAllLocalVariables();

               string[] wrksplt;

                foreach (string exp in saveFileStrings)
                {
                    if (exp.Contains("="))
                    {
                        // Only the first "=" separates, so a value may hold "=". A line with "="
                        // always yields two parts.
                        wrksplt = exp.Split(new[] { '=' }, 2);

                        // Keys are compared exactly, with case and spaces as written. Unknown keys
                        // and lines without "=" are skipped.
                        switch (wrksplt[0])
                        {
                      #region Switch Cases

                            case "Upstream Elevation Field":
                                _ElevUpField = wrksplt[1];
                                break;
                            case "Downstream Elevation Field":
                                _ElevDnField = wrksplt[1];
                                break;
                            case "Stream Shapefile Name":
                                _StreamShapefileName = wrksplt[1];
                                break;
                            case "Rating Table ID Field":
                                _RatingTableIDField = wrksplt[1];
                                break;
                            case "Geometry ID Field":
                                _GeometryIDField = wrksplt[1];
                                break;
                            case "Out Stream Segment Field":
                                _OutSegmentField = wrksplt[1];
                                break;
                            case "Up Stream Segment Field":
                                _UpSegmentField = wrksplt[1];
                                break;
                            case "Runnoff":
                                // LoadValue is called on the fields themselves. FieldValuePair is
                                // a struct, so calling it through a property getter would only
                                // change a copy.
                                _Runnoff.LoadValue(wrksplt[1]);
                                break;
                            case "ET":
                                _ET.LoadValue(wrksplt[1]);
                                break;
                            case "Precipitation":
                                _Precipitation.LoadValue(wrksplt[1]);
                                break;
                            case "Roughness":
                                _Roughness.LoadValue(wrksplt[1]);
                                break;
                            case "Bank Roughness":
                                _BankRoughness.LoadValue(wrksplt[1]);
                                break;
                            case "Upstream Conductivity":
                                _UpstreamConductivity.LoadValue(wrksplt[1]);
                                break;
                            case "Upstream Thickness":
                                _UpstreamThickness.LoadValue(wrksplt[1]);
                                break;
                            case "Upstream Width":
                                _UpstreamWidth.LoadValue(wrksplt[1]);
                                break;
                            case "Upstream Depth":
                                _UpstreamDepth.LoadValue(wrksplt[1]);
                                break;
                            case "Downstream Conductivity":
                                _DownstreamConductivity.LoadValue(wrksplt[1]);
                                break;
                            case "Downstream Thickness":
                                _DownstreamThickness.LoadValue(wrksplt[1]);
                                break;
                            case "Downstream Width":
                                _DownstreamWidth.LoadValue(wrksplt[1]);
                                break;
                            case "Downstream Depth":
                                _DownstreamDepth.LoadValue(wrksplt[1]);
                                break;
                            case "Stream Tolerance":
                                // TryParse leaves 0 on failure, so NaN is set back explicitly to
                                // keep a bad value counted as unset.
                                if (!double.TryParse(wrksplt[1], out _StreamTolerance))
                                {
                                    _StreamTolerance = double.NaN;
                                }
                                break;                

                      case "Cell By Cell":
                                 // The check is case-sensitive: any value containing "True" turns
                                 // the flag on, while "False", "true" or other text turns it off.
                                 if (wrksplt[1].Contains("True"))
                                {
                                    _DoCellByCell = true;
                                }
                                else
                                {
                                    _DoCellByCell = false;
                                }
                      break;
                      case "UZ":
                          if (wrksplt[1].Contains("True"))
                          {
                              _DoUZ = true;
                          }
                          else
                          {
                              _DoUZ = false;
                          }
                      break;

                      // Load the variables for the SFR Package

                      case "Conductivity":
                                              _Conductivity.LoadValue(wrksplt[1]);
                      break;
                      case "Thickness":
                                             _Thickness.LoadValue(wrksplt[1]);
                      break;
                      case "THTS":
                                        _THTS.LoadValue(wrksplt[1]);
                      break;
                      case "THTI":
                                         _THTI.LoadValue(wrksplt[1]);
                      break;
                      case "EPS":
                                         _EPS.LoadValue(wrksplt[1]);
                      break;

                      case "UHC":
                                        _UHC.LoadValue(wrksplt[1]);
                      break;
                      // override fields

                      case "Override SegID Field":
                            // Each override line stores its name and switches OverRideFields on.
                            Or_Segid = wrksplt[1];
                            OverRideFields = true;
                      break;

                      case "Override IUPSEG Field":
                            Or_Iupseg = wrksplt[1];
                            OverRideFields = true;
                      break;
                      case "Override OutSeg Field":
                            Or_Outseg = wrksplt[1];
                            OverRideFields = true;
                      break;
                      case "Override UpElev Field":
                            Or_Upelev = wrksplt[1];
                            OverRideFields = true;
                       break;
                      case "Override DnElev Field":
                            Or_Dnelev = wrksplt[1];
                            OverRideFields = true;
                     break;
                      case "Override InflowID Field":
                            Or_InflowID = wrksplt[1];
                            OverRideFields = true;
                     break;
                      case "Override DivID Field":
                            Or_DivID = wrksplt[1];
                            OverRideFields = true;
                     break;

                      #endregion
                        }
                    }
                }

                // check to see if the stream shapefile was found
                if (!File.Exists(_StreamShapefileName))
                {
                    // A settings file whose shapefile is no longer on disk loads as blank
                    // settings. This reset leaves the mode flags, OverRideFields and the override
                    // names as just read.
                    initializeAllLocalVariables();
                }
            }
        }

        /// <summary>
        /// Returns "" for a null or empty value, so unset items leave no line; otherwise it gives
        /// "key=value\n". For example, ("UZ", "True") gives "UZ=True\n".
        /// </summary>
        string saveString(string firstPart, string secondPart)
        {
            string res = "";

            if (!String.IsNullOrEmpty(secondPart))
            {
                res = firstPart + "=" + secondPart + "\n";
            }

            return res;
        }

      

        #endregion

      // Quick Variables to store and track override fields

      public bool OverRideFields { get; set; }
      /// <summary>
      /// Override names are plain field names and stay null until set. hasRequiredOverrideFields
      /// needs all seven when OverRideFields is on, and makeSaveFieldList keeps whichever are set.
      /// </summary>
      public string Or_Iupseg { get; set; }
      public string Or_Outseg { get; set; }
      public string Or_Segid { get; set; }
      public string Or_Upelev { get; set; }
      public string Or_Dnelev { get; set; }
      public string Or_DivID { get; set; }
      public string Or_InflowID { get; set; }
      
    }

}
