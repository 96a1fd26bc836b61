using System;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;



namespace MakeSFRPackageClasses
{
    /// <summary>
    /// Holds the lake shapefile settings and writes and reads them as "key=value" lines under the
    /// "###Lake Information" header.
    /// </summary>
    public class LakeInformation
    {
        private IFeatureClass _featureClassFC;
        private string _shapefileName;
        /// <summary>
        /// The field in the shapefile containing the inflow location for the lake.
        /// </summary>
        public string InflowField { get; set; }

        /// <summary>
        /// The field in the shapefile containing the outflow location for the lake.
        /// </summary>
        public string OutflowField { get; set; }
        /// <summary>
        /// The file location of the shapefile containing the lakes. A new path drops the feature
        /// class opened from the old one.
        /// </summary>
        public string ShapefileName
        {
            get { return _shapefileName; }
            set { _shapefileName = value; _featureClassFC = null; }
        }

        /// <summary>
        /// The tolerance in feet the outflow point can be from the stream segment.
        /// </summary>
        public double SearchTolerance { get; set; }
        

        public LakeInformation()
        {
            // The reset sets SearchTolerance to 0, so the default of 10 has to be assigned after
            // it.
            initializeAllLocalVariables();
            SearchTolerance = 10.0;
        }

        /// <summary>
        /// Returns the feature class for the lake shapefile.
        /// </summary>
        /// <returns></returns>
        public ESRI.ArcGIS.Geodatabase.IFeatureClass GetFeatureClass()
        {
            // The feature class is opened once and cached until ShapefileName is set again.
            if (ShapefileName == "")
            {
                _featureClassFC = null;
            }
            else if (_featureClassFC == null)
            {
                _featureClassFC = GISBrowseUtilities.GetFeatureClass(ShapefileName);
            }
            return _featureClassFC;
        }
        /// <summary>
        /// Returns the spatial reference of the files.
        /// </summary>
        /// <returns></returns>
        public ISpatialReference2 GetSpatialReference()
        {
            ISpatialReference2 spatialReference = null;
            if (!string.IsNullOrEmpty(ShapefileName))
            {
                if (_featureClassFC == null)
                {
                  GetFeatureClass();
                }
                // Cloning gives callers a spatial reference they can change without touching the
                // one owned by the feature class.
                IClone clone = (_featureClassFC as IGeoDataset).SpatialReference as IClone;
                spatialReference = clone.Clone() as ISpatialReference2;

            }
            return spatialReference;
        }

        /// <summary>
        /// Whether there are all the required filds to make a Lake file.
        /// </summary>
        /// <returns></returns>
        public bool hasRequiredFields()
        {
            return (!string.IsNullOrEmpty(ShapefileName) &&
                !string.IsNullOrEmpty(InflowField) &&
                !string.IsNullOrEmpty(OutflowField));
        }
        /// <summary>
        /// Reset all local variables of this class.
        /// </summary>
        private void initializeAllLocalVariables()
        {
            _featureClassFC = null;

            InflowField = "";
            OutflowField = "";
            ShapefileName = "";
            SearchTolerance = 0.0;
        }



        /// <summary>
        /// Transform save string list to class variables.
        /// </summary>
        /// <param name="saveFileString"></param>
        /// <param name="saveFileStrings"></param>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            // Only the block carrying this header is read; any other block leaves every setting
            // untouched.
            if (saveFileString.Contains("###Lake Information"))
            {
                // Everything is reset before parsing, so keys missing from the file fall back to
                // empty strings and a tolerance of 0.0, not 10.
                initializeAllLocalVariables();
                foreach (var saveString in saveFileStrings)
                {
                    if (saveString.Contains('='))
                    {
                        var items = saveString.Split(new[] { '=' }, 2);
                        var key = items[0];
                        switch (key)
                        {
                            case "Lake Shapefile Name":
                                ShapefileName = items[1];
                                break;
                            case "Lake Segment Number Into Lake":
                                InflowField = items[1];
                                break;
                            case "Lake Segment Number From Lake":
                                OutflowField = items[1];
                                break;
                            case "Lake Search Tolerance":
                                double val;
                                // A value that fails to parse leaves val at 0, so the tolerance
                                // becomes 0.0.
                                double.TryParse(items[1], out val);
                                SearchTolerance = val;
                                break;
                            default:
                                break;
                        }
                    }
                }
                // If the shapefile path does not exist, every setting is discarded, the field
                // names and tolerance included.
                if (!File.Exists(ShapefileName))
                {
                    initializeAllLocalVariables();
                }
            }
        }

        /// <summary>
        /// Returns all the variables as one line strings.
        /// </summary>
        /// <returns></returns>
        public string MakeSaveString()
        {
            string ret = "###Lake Information\n";
            if (!string.IsNullOrEmpty(ShapefileName))
            {
                ret += saveString("Lake Shapefile Name", ShapefileName);
            }
            if (!string.IsNullOrEmpty(InflowField))
            {
                ret += saveString("Lake Segment Number Into Lake", InflowField);
            }
            if (!string.IsNullOrEmpty(OutflowField))
            {
                ret += saveString("Lake Segment Number From Lake", OutflowField);
            }
            // The tolerance is always written because double.ToString never returns an empty
            // string.
            ret += saveString("Lake Search Tolerance", SearchTolerance.ToString());
            return ret;
        }
        /// <summary>
        /// Returns an empty string for an empty value, so keys with no value never reach the file.
        /// </summary>
        private string saveString(string firstPart, string secondPart)
        {
            string ret = "";
            if (!string.IsNullOrEmpty(secondPart))
            {
                ret =firstPart + "=" + secondPart + "\n";
            }
            return ret;
        }
    }
}
