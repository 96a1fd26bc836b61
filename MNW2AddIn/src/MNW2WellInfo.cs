/*
 * Resolves each well in a feature class to a model row and column and its perforations, and writes
 * the MNW2 Part 2 records for the wells that qualify. SetupSiteInfo spatially joins the wells to
 * the grid through a geoprocessor into a temporary shapefile, reads each joined feature, and sorts
 * wells into accepted sites or error messages. WritePart2 and GetNumberOfSites then work from the
 * accepted sites, so they need SetupSiteInfo to run first. The geoprocessor and temporary
 * shapefile stay alive between calls and are cleaned up in the finalizer.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Output;
using System.IO;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Utility;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MNW2AddIn
{
    class MNW2WellInfo
    {
        private IFeatureClass _wellFC;
        private string _wellIdFld;
        private List<MNWSite> _sites;
        private List<string> _badSites;
        private List<string> _allSites;
        private string _tmpShp;
        private Geoprocessor _gp;

        /// <summary>
        /// Names of optional per-well stress-period fields; both must be set for any period limits
        /// to be read.
        /// </summary>
        private string _startSPFld;
        private string _endSPFld;

        public MNW2WellInfo(IFeatureClass WellFCValue, string WellIDFieldVal)
        {
            _wellFC = WellFCValue;
            _wellIdFld = WellIDFieldVal;

            _sites = null;
            _badSites = null;
            _tmpShp = null;
            _gp = null;
            _startSPFld = null;
            _endSPFld = null;
            _allSites = null;
        }

        /// <summary>
        /// Use this form to give each site its own active stress-period range.
        /// </summary>
        public MNW2WellInfo(IFeatureClass WellFCValue, string WellIDFieldVal, string StartSPFieldVal, string EndSPFieldVal)
        {
            _wellFC = WellFCValue;
            _wellIdFld = WellIDFieldVal;

            _startSPFld = StartSPFieldVal;
            _endSPFld = EndSPFieldVal;

            _sites = null;
            _badSites = null;
            _tmpShp = null;
            _gp = null;
            _allSites = null;
        }

        /// <summary>
        /// Deletes the temporary join output and releases COM objects, but only when a join has run
        /// and created a geoprocessor.
        /// </summary>
        ~MNW2WellInfo()
        {
            if (!string.IsNullOrEmpty(_tmpShp) && _gp != null)
            {
                ESRI.ArcGIS.DataManagementTools.Delete del = new ESRI.ArcGIS.DataManagementTools.Delete();
                del.in_data = _tmpShp;
                _gp.Execute(del, null);
                if (Marshal.IsComObject(_gp))
                    Marshal.ReleaseComObject(_gp);
                if (Marshal.IsComObject(_wellFC))
                    Marshal.ReleaseComObject(_wellFC);
            }
        }

        public void SetupSiteInfo(MNW2ConstructionInfo constInfo, MNW2ModelInfo modelInfo)
        {
            // The join output carries the model row and column attributes next to each well's
            // fields.
            _tmpShp = joinTables(modelInfo.ModelFC);
            IFeatureClass tmpFC = ArcMap_GISBrowseUtilities.GetFeatureClass(_tmpShp);

            int wellId_i = tmpFC.FindField(_wellIdFld);
            int rowFld_i = tmpFC.FindField(modelInfo.RowField);
            int colFld_i = tmpFC.FindField(modelInfo.ColField);
            int startSPFld_i = -1;
            int endSPFld_i = -1;

            if (!string.IsNullOrEmpty(_startSPFld) && !string.IsNullOrEmpty(_endSPFld))
            {
                startSPFld_i = tmpFC.FindField(_startSPFld);
                endSPFld_i = tmpFC.FindField(_endSPFld);
            }

            IFeatureCursor cur = tmpFC.Search(null, false);
            IFeature feat;
            while ((feat = cur.NextFeature()) != null)
            {
                string wellID = feat.get_Value(wellId_i).ToString();
                string row = feat.get_Value(rowFld_i).ToString().Trim();
                string col = feat.get_Value(colFld_i).ToString().Trim();
                // MinValue and MaxValue mean no limit; a value that fails to parse becomes 0.
                int startSP = int.MinValue;
                int endSP = int.MaxValue;
                if (!string.IsNullOrEmpty(_startSPFld) && !string.IsNullOrEmpty(_endSPFld))
                {
                    int.TryParse(feat.get_Value(startSPFld_i).ToString(), out startSP);
                    int.TryParse(feat.get_Value(endSPFld_i).ToString(), out endSP);
                }

                List<ConstructionValue> theWellPerfs = constInfo.GetPerfs(wellID);

                // A well qualifies only with perforations and a row and column that are non-empty
                // and do not start with "0", so "0" or "05" is rejected.
                if (theWellPerfs != null && !string.IsNullOrEmpty(row) && !string.IsNullOrEmpty(col) && !row.StartsWith("0") && !col.StartsWith("0"))
                {
                    if (_allSites == null)
                        _allSites = new List<string>();
                    _allSites.Add(wellID);
                    if (_sites == null)
                        _sites = new List<MNWSite>();
                    MNWSite s = null;
                    if (!string.IsNullOrEmpty(_startSPFld) && !string.IsNullOrEmpty(_endSPFld))
                        s = new MNWSite(wellID, theWellPerfs, row, col, startSP, endSP);
                    else
                        s = new MNWSite(wellID, theWellPerfs, row, col);
                    _sites.Add(s);
                }
                else
                {
                    // A well rejected only for its row or column still creates the list without
                    // adding a message, so errorStrings becomes non-null.
                    if (_badSites == null)
                        _badSites = new List<string>();
                    if (theWellPerfs == null)
                        _badSites.Add(constInfo.errorString);
                }
            }
            if (Marshal.IsComObject(cur))
                Marshal.ReleaseComObject(cur);
        }

        /// <summary>
        /// Writes each site's records with no stress-period filtering.
        /// </summary>
        public void WritePart2(bool addDocumentation, ref StreamWriter sw)
        {
            if (_sites == null)
                return;
            foreach (MNWSite s in _sites)
            {
                sw.Write(s.Get2(addDocumentation));
            }
        }

        /// <summary>
        /// Gives 0 before SetupSiteInfo has found any site.
        /// </summary>
        public int GetNumberOfSites()
        {
            int num = 0;

            if (_wellFC != null && _sites != null)
                num = _sites.Count;

            return num;
        }

        private string joinTables(IFeatureClass modelFC)
        {
            try
            {
                // GetTempFileName creates an empty file; it is deleted so that its unique name can
                // be reused as the .shp output path.
                string outFClass = System.IO.Path.GetTempFileName();
                File.Delete(outFClass);
                outFClass = System.IO.Path.ChangeExtension(outFClass, ".shp");

                if (_gp == null)
                {
                    _gp = new Geoprocessor();
                    _gp.AddOutputsToMap = false;
                    _gp.TemporaryMapLayers = true;
                }

                // Any output from an earlier join is deleted before a new one is made.
                if (!string.IsNullOrEmpty(_tmpShp))
                {
                    _gp.Execute(new ESRI.ArcGIS.DataManagementTools.Delete(_tmpShp), null);
                }

                // Wells are the target features, so the output has one feature per well with the
                // attributes of the grid cell it falls in.
                ESRI.ArcGIS.AnalysisTools.SpatialJoin sejoin = new SpatialJoin();
                sejoin.target_features = _wellFC;
                sejoin.join_features = modelFC;
                sejoin.out_feature_class = outFClass;
                _gp.Execute(sejoin, null);

                return outFClass;
            }
            catch (Exception e)
            {
                // The error is shown and then rethrown, so SetupSiteInfo does not continue after a
                // failed join.
                MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace);
                throw;
            }
        }

        public List<string> allSites
        {
            get
            {
                return _allSites;
            }
        }

        public List<string> errorStrings
        {
            get
            {
                return _badSites;
            }
        }
    }
}
