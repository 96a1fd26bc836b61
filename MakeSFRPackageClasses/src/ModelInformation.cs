/*
 * Holds the chosen model grid shapefile and the names of its layer, row, column and elevation
 * fields, and can build a trimmed working copy of that grid. The settings are written to, and read
 * back from, "key=value" lines under a "###Model Information" header. The grid's feature class is
 * opened on first need and cached in _ModelGridFC, and setting a new grid path drops that cache.
 * MakeGridCopy replaces any earlier copy, copies the shapefile, deletes from the copy every field
 * it does not need, and opens the copy. GetCopyFeatureClass returns null until MakeGridCopy has
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;

namespace MakeSFRPackageClasses
{
    public class ModelInformation
    {
        private string _LayerFieldName;
        private string _ColumnFieldName;
        /// <summary>
        /// Not written by MakeSaveString, and LoadSaveFile resets it to false, so it does not
        /// survive a save and load.
        /// </summary>
        private bool _ElevationByReach;
        private string _ElevationFieldName;
        private string _GridShapefileName;
        /// <summary>
        /// Path of the trimmed copy; null until MakeGridCopy sets it.
        /// </summary>
        public string copyShapefileName;
        /// <summary>
        /// Cache of the original grid's feature class, filled by GetFeatureClass or MakeGridCopy
        /// and cleared whenever the grid path changes or the fields are reset.
        /// </summary>
        private IFeatureClass _ModelGridFC;
        /// <summary>
        /// Feature class of the trimmed copy, assigned only at the end of MakeGridCopy.
        /// </summary>
        private IFeatureClass _CopyFC;
        private string _RowFieldName;

        /// <summary>
        /// Field names start as empty strings, so the Length checks in hasRequiredFields work
        /// before anything is set; the grid path stays null until it is assigned or loaded.
        /// </summary>
        public ModelInformation()
        {
            initializeAllLocalVariables();
        }

        /// <summary>
        /// Needs _GridShapefileName to be set. The copy is always named Grid.shp and goes in the
        /// temp folder, or beside the original grid when a debugger is attached, so each call
        /// overwrites the copy made by the one before.
        /// </summary>
        public string MakeGridCopy()
        {
            Geoprocessor geoprocessor = new Geoprocessor();

            // Copy the Grid Shapefile so we can modify it without modifying the original...
            copyShapefileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Grid.shp");
            if (System.Diagnostics.Debugger.IsAttached)
            {
                string pth = System.IO.Path.GetDirectoryName(_GridShapefileName);
                copyShapefileName = System.IO.Path.Combine(pth, "Grid.shp"); // When debugging, just put it in the same location.
            }

            // Delete the copy shapefile if it exists...
            if (System.IO.File.Exists(copyShapefileName))
            {
                // Removes a copy left by an earlier call so that the Copy step below writes a
                // fresh one.
                geoprocessor.Execute(new Delete(copyShapefileName), null);
            }

            // copy over to the temporary folder...
            geoprocessor.Execute(new Copy(_GridShapefileName, copyShapefileName), null);

            // Get the feature class for the copy and delete all of the fields except those needed...

            // First fields to keep...
            List<string> FieldsToKeep = new List<string>();
            FieldsToKeep.Add(_LayerFieldName);
            FieldsToKeep.Add(_RowFieldName);
            FieldsToKeep.Add(_ColumnFieldName);
            FieldsToKeep.Add(_ElevationFieldName);
            if (_ModelGridFC == null)
            {
                _ModelGridFC = GISBrowseUtilities.GetFeatureClass(_GridShapefileName);
            }
            // The object-ID and shape fields are kept as well, so only attribute fields can end up
            // on the delete list.
            FieldsToKeep.Add(_ModelGridFC.OIDFieldName);
            FieldsToKeep.Add(_ModelGridFC.ShapeFieldName);
            string strTDF = "";
            // Field names are read from the original grid, which has the same fields as the copy
            // just made, and are matched case-sensitively. For example, with fields FID, Shape,
            // LAY, ROW, COL, TOP and AREA, and LAY/ROW/COL/TOP kept, strTDF becomes "AREA;" and
            // then "AREA".
            for (int i = 0; i < _ModelGridFC.Fields.FieldCount; i++)
            {
                if (!FieldsToKeep.Contains(_ModelGridFC.Fields.get_Field(i).Name))
                {
                    strTDF += _ModelGridFC.Fields.get_Field(i).Name + ";";
                }
            }
            // DeleteField is run only when at least one field must go.
            if (!string.IsNullOrEmpty(strTDF))
            {
                strTDF = strTDF.Trim(';');
                geoprocessor.Execute(new DeleteField(copyShapefileName, strTDF), null);
            }

            // Get the copy's Feature Class...
            _CopyFC = GISBrowseUtilities.GetFeatureClass(copyShapefileName);

            return copyShapefileName;
        }

        public string GridShapefileName
        {
            get { return _GridShapefileName; }
            // A path to a file that does not exist is ignored, and the previous value stays. A new
            // path drops the grid opened from the old one.
            set
            {
                if (File.Exists(value))
                {
                    _GridShapefileName = value;
                    _ModelGridFC = null;
                }
            }
        }

        public string LayerFieldName
        {
            get { return _LayerFieldName; }
            set { _LayerFieldName = value; }
        }

        public string RowFieldName
        {
            get { return _RowFieldName; }
            set { _RowFieldName = value; }
        }

        public string ColumnFieldName
        {
            get { return _ColumnFieldName; }
            set { _ColumnFieldName = value; }
        }

        public string ElevationFieldName
        {
            get { return _ElevationFieldName; }
            set { _ElevationFieldName = value; }
        }

        public bool ElevationByReach
        {
            get { return _ElevationByReach; }
            set { _ElevationByReach = value; }
        }

        private void initializeAllLocalVariables()
        {
            _ModelGridFC = null;
            _ElevationByReach = false;
            _LayerFieldName = "";
            _RowFieldName = "";
            _ColumnFieldName = "";
            _ElevationFieldName = "";
        }

        /// <summary>
        /// True only when a grid path is present and all four field names are non-empty. Whether
        /// the file exists and the value of ElevationByReach are not checked.
        /// </summary>
        public bool hasRequiredFields()
        {
            // Must have the Grid shapefile

            bool returnValue = !string.IsNullOrEmpty(_GridShapefileName);

            if (_LayerFieldName.Length == 0 || _RowFieldName.Length == 0 || _ColumnFieldName.Length == 0 || _ElevationFieldName.Length == 0)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns null when no grid path is set. Otherwise it returns a clone of the grid's
        /// spatial reference, so a caller can change the result without changing the grid's own.
        /// </summary>
        public ISpatialReference2 GetSpatialReference()
        {
            ISpatialReference2 spatialReference = null;
            if (!String.IsNullOrEmpty(_GridShapefileName))
            {
                if (_ModelGridFC == null)
                {
                    // Called for its side effect of filling _ModelGridFC; the return value is not
                    // needed here.
                    this.GetFeatureClass();
                }

                spatialReference = ((_ModelGridFC as IGeoDataset).SpatialReference as ESRI.ArcGIS.esriSystem.IClone).Clone() as ISpatialReference2;
            }

            return spatialReference;
        }

        public ESRI.ArcGIS.Geodatabase.IFeatureClass GetCopyFeatureClass()
        {
            return _CopyFC;
        }
        /// <summary>
        /// Opens the grid only on first call and returns the cached class after that. An empty path
        /// clears the cache and returns null.
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IFeatureClass GetFeatureClass()
        {
            if (_GridShapefileName == "")
            {
                _ModelGridFC = null;
            }
            else if (_ModelGridFC == null)
            {
                _ModelGridFC = GISBrowseUtilities.GetFeatureClass(_GridShapefileName);
            }
            return _ModelGridFC;
        }

        /// <summary>
        /// Empty settings are left out, and if all of them are empty the result is "" with no
        /// header. For example, a grid of grid.shp with only Layer Field LAY set gives "###Model
        /// Information\nModel Shapefile Name=grid.shp\nLayer Field=LAY\n".
        /// </summary>
        public string MakeSaveString()
        {
            string SaveString = "";


            SaveString += saveString("Model Shapefile Name", _GridShapefileName);
            SaveString += saveString("Layer Field", _LayerFieldName);
            SaveString += saveString("Row Field", _RowFieldName);
            SaveString += saveString("Column Field", _ColumnFieldName);
            SaveString += saveString("Elevation Field", _ElevationFieldName);

            if (SaveString.Length > 0)
            {
                SaveString = "###Model Information\n" + SaveString;
            }
            return SaveString;
        }

        /// <summary>
        /// Gives "key=value\n", or "" when the value is null or empty, so unset settings add
        /// nothing.
        /// </summary>
        private string saveString(string firstPart, string secondPart)
        {
            string TempString = "";

            if (!string.IsNullOrEmpty(secondPart))
            {
                TempString = firstPart + "=" + secondPart + "\n";
            }

            return TempString;
        }

        /// <summary>
        /// saveFileString is only tested for the header; the values come from every line in
        /// saveFileStrings. Keys from other sections fall into the default case and are ignored. If
        /// a key appears twice, the later line wins.
        /// </summary>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            if (saveFileString.Contains("###Model Information"))
            {
                // First initialize all of the variables so we are working with blanks...
                initializeAllLocalVariables();

                foreach (string modelLine in saveFileStrings)
                {
                    if (modelLine.Contains("="))
                    {
                        // This is one of our lines...
                        string[] SplitString = modelLine.Split(new[] { '=' }, 2);
                        switch (SplitString[0])
                        {
                            case "Model Shapefile Name":
                                _GridShapefileName = SplitString[1];
                                break;
                            case "Layer Field":
                                _LayerFieldName = SplitString[1];
                                break;
                            case "Row Field":
                                _RowFieldName = SplitString[1];
                                break;
                            case "Column Field":
                                _ColumnFieldName = SplitString[1];
                                break;
                            case "Elevation Field":
                                _ElevationFieldName = SplitString[1];
                                break;
                            default:
                                break;
                        }
                    }
                }

                // When the loaded grid file does not exist, every setting is reset, including the
                // field names just read.
                if (!File.Exists(_GridShapefileName))
                {
                    initializeAllLocalVariables();
                }
            }
        }
    }
}
