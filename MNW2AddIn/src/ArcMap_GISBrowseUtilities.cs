using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesOleDB;

namespace MNW2AddIn
{
    /// <summary>
    /// Stateless static helpers. Every list filler takes the list as object and does nothing unless
    /// it implements IList. Name lookups use exact, case-sensitive string equality, except the
    /// table enumeration in GetTable(string, string). Most lookups return null when nothing
    /// matches.
    /// </summary>
    public static class ArcMap_GISBrowseUtilities
    {

        #region *** functions for browsing data ***

        #region *** browser for workspaces and feature classes ***
        /// <summary>
        /// With OnlyAllowGeodatabase true the personal geodatabase filter is left out. The general
        /// workspace filter and the file geodatabase filter are used in both cases.
        /// </summary>
        public static string BrowseForWorkspace(bool OnlyAllowGeodatabase)
        {
            IGxObjectFilter[] filters;
            if (!OnlyAllowGeodatabase) filters = new IGxObjectFilter[] { new GxFilterWorkspacesClass(), 
                                                                     new GxFilterFileGeodatabasesClass(), 
                                                                     new GxFilterPersonalGeodatabasesClass() };
            else filters = new IGxObjectFilter[] { new GxFilterWorkspacesClass(), 
                                                   new GxFilterFileGeodatabasesClass() };
            return gxBrowse(filters);
        }

        /// <summary>
        /// With OnlyAllowGeodatabase true only the feature class filter is used; false adds the
        /// shapefile and coverage feature class filters.
        /// </summary>
        public static string BrowseForFeatureClass(bool OnlyAllowGeodatabase)
        {
            IGxObjectFilter[] filters;
            if (!OnlyAllowGeodatabase) filters = new IGxObjectFilter[] { new GxFilterFeatureClassesClass(),
                                                                     new GxFilterShapefilesClass(),
                                                                     new GxFilterCoverageFeatureClassesClass() };
            else filters = new IGxObjectFilter[] { new GxFilterFeatureClassesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForPointFeatureClass()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterPointFeatureClassesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForRaster()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterRasterDatasetsClass() };
            return gxBrowse(filters);
        }

        /// <summary>
        /// The only browser that takes an owner window handle; the others pass 0.
        /// </summary>
        public static string BrowseForTableAndFeatureClasses(int hWnd)
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterTablesAndFeatureClassesClass() };
            return gxBrowse(hWnd, filters);
        }

        public static string BrowseForTablesOnly()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterTablesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForPolylineFeatureClass()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterPolylineFeatureClassesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForPolylineShapefile()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterPolylineFeatureClassesClass(),
                                                                new GxFilterShapefilesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForShapefile()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterShapefilesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForPolygonFeatureClass()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterPolygonFeatureClassesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForTable()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterTablesClass() };
            return gxBrowse(filters);
        }

        public static string BrowseForDBFTable()
        {
            IGxObjectFilter[] filters = new IGxObjectFilter[] { new GxFilterdBASEFilesClass() };
            return gxBrowse(filters);
        }

        /// <summary>
        /// Shows a modal catalog dialog owned by hWnd, where 0 means no owner, with all the given
        /// filters. At most one item can be picked. Its full name is returned, or "" when no item
        /// comes back.
        /// </summary>
        private static string gxBrowse(int hWnd, params IGxObjectFilter[] filters)
        {
            IGxDialog dialog = new GxDialogClass();
            dialog.AllowMultiSelect = false;

            IEnumGxObject items;
            IGxObjectFilterCollection objFilterCol = (IGxObjectFilterCollection)dialog;

            foreach (IGxObjectFilter filter in filters)
                objFilterCol.AddFilter(filter, false);

            // A cancelled or closed dialog returns false and no enumerator.
            IGxObject item = dialog.DoModalOpen(hWnd, out items) ? items.Next() : null;
            // An empty string, not null, is returned when nothing was selected.
            if (item == null) return "";
            else return item.FullName.ToString();
        }

        private static string gxBrowse(params IGxObjectFilter[] filters)
        {
            return gxBrowse(0, filters);
        }

        #endregion

        #region *** functions to get workspaces, datasets, layers and feature classes ***
        /// <summary>
        /// get a workspace using the pertinent workspace pathname.
        /// iterates through the different factory classes to find the correct type of workspace
        /// </summary>
        /// <param name="WSPath">workspace/geodatabase/dbase pathname</param>
        /// <returns>IWorkspace Object (can be null)</returns>
        public static IWorkspace GetWorkSpace(string WSPath)
        {
            // Factories are tried in a fixed order: Access, file geodatabase, shapefile, ArcInfo,
            // then text file. The first whose IsWorkspace accepts the path opens it. The order
            // therefore decides what kind of workspace a path becomes when several factories
            // accept it. Returns null when none accepts the path.
            IWorkspace ws = null;

            IWorkspaceFactory wsf = new AccessWorkspaceFactoryClass();
            if (wsf.IsWorkspace(WSPath))
            {   // GDB OR PERSONAL DATABASE
                // The 0 is the parent window handle; none is given.
                ws = wsf.OpenFromFile(WSPath, 0);
            }
            else
            {
                wsf = null;
                wsf = new FileGDBWorkspaceFactoryClass();
                if (wsf.IsWorkspace(WSPath))
                {
                    ws = wsf.OpenFromFile(WSPath, 0);
                }
                else
                {
                    wsf = new ShapefileWorkspaceFactoryClass();
                    if (wsf.IsWorkspace(WSPath))
                        ws = wsf.OpenFromFile(WSPath, 0);
                    else
                    {
                        wsf = new ArcInfoWorkspaceFactoryClass();
                        if (wsf.IsWorkspace(WSPath))
                            ws = wsf.OpenFromFile(WSPath, 0);
                        else
                        {
                            wsf = new TextFileWorkspaceFactoryClass();
                            if (wsf.IsWorkspace(WSPath))
                                ws = wsf.OpenFromFile(WSPath, 0);
                        }
                    }
                }
            }
            return ws;
        }
        
        /// <summary>
        /// get a layer from a layer file
        /// returns null if LayerPath is not a valid layer file
        /// </summary>
        /// <param name="LayerPath">path of layer file</param>
        /// <returns>ILayer of a valid layer file; otherwise null</returns>
        public static ILayer GetLayer(string LayerPath)
        {
            // get_IsLayerFile is checked first, so Open is only called on an actual layer file;
            // any other path gives null.
            ILayerFile lyrFile = new LayerFileClass();
            if (lyrFile.get_IsLayerFile(LayerPath))
            {
                lyrFile.Open(LayerPath);
                return lyrFile.Layer;
            }
            return null;
        }
        
        // this function loops thru group layers to find a named feature layer recursively
        private static IFeatureLayer GetGroupFeatureLayer(string name, ICompositeLayer cplyr)
        {
            ILayer lyr;
            IFeatureLayer feaLyr = null;
            for (int j = 0; j < cplyr.Count; j++)
            {
                lyr = cplyr.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IFeatureLayer))
                    {
                        feaLyr = (IFeatureLayer)lyr;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        feaLyr = GetGroupFeatureLayer(name, (ICompositeLayer)lyr);
                    }
                    // Returning as soon as a nested search succeeds keeps the first match in layer
                    // order.
                    if (feaLyr != null) return feaLyr;
                }
            }
            return feaLyr;
        }

        // this function loops thru group layers to find a named GeoFeature layer recursively
        private static IGeoFeatureLayer GetGroupGeoFeatureLayer(string name, ICompositeLayer cplyr)
        {
            ILayer lyr;
            IGeoFeatureLayer geoFeaLyr = null;
            for (int j = 0; j < cplyr.Count; j++)
            {
                lyr = cplyr.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IGeoFeatureLayer))
                    {
                        geoFeaLyr = (IGeoFeatureLayer)lyr;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        geoFeaLyr = GetGroupGeoFeatureLayer(name, (ICompositeLayer)lyr);
                    }
                    if (geoFeaLyr != null) return geoFeaLyr;
                }
            }
            return geoFeaLyr;
        }
        // this function loops thru group layers to find a named layer recursively
        private static ILayer GetGroupLayer(string inLayerName, ICompositeLayer cplyr)
        {
            ILayer lyr;
            for (int j = 0; j < cplyr.Count; j++)
            {
                lyr = cplyr.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == inLayerName) && (lyr is IFeatureLayer)) return lyr;
                    else
                    {
                        if (lyr is ICompositeLayer)
                        {
                            lyr = GetGroupLayer(inLayerName, (ICompositeLayer)lyr);
                            if (lyr != null)
                                return lyr;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// take a path and split it into an ArrayList with the pieces
        /// </summary>
        /// <param name="pathName">file path, \\ delimited</param>
        /// <returns>ArrayList of the path pieces</returns>
        static private System.Collections.ArrayList getPathPieces(string pathName)
        {
            System.Collections.ArrayList sPath = new System.Collections.ArrayList();

            int nIndex = pathName.IndexOfAny(new char[] { '/', '\\' });
            string s1 = pathName;
            while (nIndex >= 0)
            {
                // An index of 0 means the text before the separator is empty, so nothing is added;
                // "\\server\share" yields "server" and "share".
                if (nIndex != 0)
                    sPath.Add(s1.Substring(0, nIndex));

                if (nIndex == s1.Length)
                    return sPath;
                // Keeps only the text after the separator. The piece left once no separator
                // remains is added after the loop.
                s1 = s1.Substring(nIndex + 1, s1.Length - nIndex - 1);
                nIndex = s1.IndexOfAny(new char[] { '/', '\\' });
            }
            sPath.Add(s1);

            return sPath;
        }

        /// <summary>
        /// create a featureLayer from a feature class
        /// </summary>
        /// <param name="FeatureClassPathName">full pathname to a feature class</param>
        /// <returns>feature layer</returns>
        public static IFeatureLayer2 GetFeatureLayerFromFeatureClass(string FeatureClassPathName)
        {
            IFeatureClass feaClass = GetFeatureClass(FeatureClassPathName);
            IFeatureLayer2 feaLyr = new FeatureLayerClass();
            feaLyr.FeatureClass = feaClass;
            return feaLyr;
        }
        
        /// <summary>
        /// get a feature class using the full pathname.
        /// if doesn't work with whole path, takes name off and searches in feature dataset.
        /// </summary>
        /// <param name="FeatureClassPathName">full pathname to a feature class</param>
        /// <returns>feature class object or null</returns>
        public static IFeatureClass GetFeatureClass(string FeatureClassPathName)
        {
            // An empty path gives null. A path without a separator also gives null, since a
            // workspace path is needed. The parent is tried first as the workspace. If that finds
            // nothing, the parent is taken as a feature dataset and its own parent as the
            // workspace.
            if (FeatureClassPathName != "")
            {
                // see if it's a root level feature class
                System.Collections.ArrayList sPath = getPathPieces(FeatureClassPathName);
                if (sPath.Count == 1) return null;
                string InFeatureClassName = (string)sPath[sPath.Count - 1];
                // Example: "C:\w.gdb\Wells" gives workspace "C:\w.gdb" and name "Wells". Cutting
                // the name length plus one assumes a single separator right before the name.
                string WSPath = FeatureClassPathName.Substring(0, FeatureClassPathName.Length - InFeatureClassName.Length - 1);
                IFeatureClass fc = GetFeatureClass(WSPath, InFeatureClassName);
                if (fc != null) return fc;
                else
                {   // FC is inside feature dataset
                    // Example: "C:\w.gdb\FD\Wells" first tries "C:\w.gdb\FD" as a workspace. When
                    // that finds nothing, "FD" becomes the dataset name and "C:\w.gdb" the
                    // workspace.
                    sPath = getPathPieces(WSPath);
                    if (sPath.Count == 1) return null;
                    string InFeatureDatasetName = (string)sPath[sPath.Count - 1];
                    WSPath = WSPath.Substring(0, WSPath.Length - InFeatureDatasetName.Length - 1);
                    IFeatureDataset feaDataset = GetFeatureDataset(WSPath, InFeatureDatasetName);
                    // A feature dataset that is not found arrives here as null, which gives null.
                    fc = GetFeatureClass(feaDataset, InFeatureClassName);
                    return fc;
                }
            }
            else return null;
        }

        /// <summary>
        /// search input feature class across datasets and root level of defined workspace
        /// </summary>
        /// <param name="WSPath">path to workspace</param>
        /// <param name="InFeatureClassName">input feature class name</param>
        /// <returns>found feature class or null</returns>
        public static IFeatureClass GetFeatureClass(string WSPath, string InFeatureClassName)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            return GetFeatureClass(ws, InFeatureClassName);
        }

        /// <summary>
        /// extract a feature class out of a supplied feature dataset
        /// </summary>
        /// <param name="inDataset">inDataset object to look through</param>
        /// <param name="InFeatureClassName">feature class name</param>
        /// <returns>feature class if found; null if not</returns>
        public static IFeatureClass GetFeatureClass(IFeatureDataset inDataset, string InFeatureClassName)
        {
            IFeatureClass fClass;

            if (inDataset != null)
            {
                IFeatureClassContainer fContainer = inDataset as IFeatureClassContainer;
                if (fContainer != null)
                {
                    fClass = fContainer.get_ClassByName(InFeatureClassName);
                    return fClass;
                }
            }
            return null;
        }

        /// <summary>
        /// look through the dbWorkspace for a feature class with a particular name,
        /// searching thru datasets as well
        /// </summary>
        /// <param name="dbWorkspace">workspace to search</param>
        /// <param name="InFeatureClassName">feature class name to look for</param>
        /// <returns>found feature class, null if not found</returns>
        public static IFeatureClass GetFeatureClass(IWorkspace dbWorkspace, string InFeatureClassName)
        {
            if (dbWorkspace != null)
            {
                // first check the root of the workspace for the FC.
                IEnumDataset enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                IDataset ds = enumDs.Next();

                // check to see if we're looking at shapefile
                while (ds != null)
                {
                    // For shapefile feature classes the name may also be given with ".shp"
                    // appended, so "Wells" and "Wells.shp" both match a shapefile dataset named
                    // "Wells". For other categories only the exact name matches.
                    if (ds.Name == InFeatureClassName ||
                        (ds.Category == "Shapefile Feature Class" &&
                        ds.Name + ".shp" == InFeatureClassName))
                    {
                        return ds as IFeatureClass;
                    }

                    ds = enumDs.Next();
                }

                // if we got here, loop thru the feature datasets for our FC
                enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                ds = enumDs.Next();
                while (ds != null)
                {
                    IFeatureClassContainer featDs = ds as IFeatureClassContainer;
                    if (featDs != null)
                    {
                        IEnumFeatureClass enumFC = featDs.Classes;
                        IFeatureClass fc = enumFC.Next();
                        while (fc != null)
                        {
                            IDataset dset = fc as IDataset;
                            System.Console.WriteLine(dset.Name + " - " + InFeatureClassName);
                            if (dset.Name == InFeatureClassName)
                            {
                                return fc;
                            }
                            fc = enumFC.Next();
                        }
                    }
                    ds = enumDs.Next();
                }
            }
            return null;
        }

        /// <summary>
        /// get a feature dataset from a workspace
        /// </summary>
        /// <param name="dbWorkspace">workspace to search thru</param>
        /// <param name="InFeatureDatasetName">feature dataset name</param>
        /// <returns>feature dataset if found.  null if no feature dataset found.</returns>
        public static IFeatureDataset GetFeatureDataset(IWorkspace dbWorkspace, string InFeatureDatasetName)
        {
            if (dbWorkspace != null)
            {
                IEnumDataset enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                IDataset ds = enumDs.Next();
                while (ds != null)
                {
                    if (ds.Name == InFeatureDatasetName)
                    {
                        return ds as IFeatureDataset;
                    }
                    ds = enumDs.Next();
                }
            }
            return null;
        }

        /// <summary>
        /// get a feature dataset using the workspace name and the feature dataset name
        /// </summary>
        /// <param name="WSPath">path to workspace</param>
        /// <param name="InFeatureDatasetName">feature dataset name</param>
        /// <returns>feature dataset if found.  null if no feature dataset found.</returns>
        public static IFeatureDataset GetFeatureDataset(string WSPath, string InFeatureDatasetName)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            return GetFeatureDataset(ws, InFeatureDatasetName);
        }

        /// <summary>
        /// get a table from a full pathname
        /// </summary>
        /// <param name="TablePath">full path to a feature class/shapefile/table</param>
        /// <returns>table class</returns>
        public static ITable GetTable(string TablePath)
        {
            // The last piece is the table name. When the piece two above it contains ".gdb" or
            // ".mdb" in any case, the piece between them is taken as a feature dataset. That piece
            // is dropped from the workspace path, so the table is opened from the geodatabase
            // itself.
            System.Collections.ArrayList sPath = getPathPieces(TablePath);
            string InTableName = (string)sPath[sPath.Count - 1];
            int len = 0;
            if (sPath.Count > 2)
            {
                string wsType = sPath[sPath.Count - 3].ToString();
                // IndexOf matches ".gdb" or ".mdb" anywhere in the piece, not only as its ending.
                if (wsType.ToLower().IndexOf(".gdb") > -1 ||
                    wsType.ToLower().IndexOf(".mdb") > -1)
                    len = sPath[sPath.Count - 2].ToString().Length + 1;
            }
            // Example: "C:\d\w.gdb\FD\T" has 15 characters. len is 3 ("FD" plus its separator) and
            // the name has 1, so 15 - 3 - 1 - 1 = 10 keeps "C:\d\w.gdb". Without a feature dataset
            // len stays 0 and only the name and one separator are cut. The arithmetic assumes
            // exactly one separator before each removed piece. A path with no separator gives a
            // negative length, and Substring throws.
            string WSPath = TablePath.Substring(0, TablePath.Length - len - InTableName.Length - 1);
            return GetTable(WSPath, InTableName);
        }

        /// <summary>
        /// get a table from a workspace
        /// </summary>
        /// <param name="WSPath">Path to a workspace</param>
        /// <param name="InTableName">Input table name</param>
        /// <returns>ITable object (could be null)</returns>
        public static ITable GetTable(string WSPath, string InTableName)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            ITable tt;
            if (ws != null)
            {
                IFeatureWorkspace wss = ws as IFeatureWorkspace;
                if (wss != null)
                {
                    try
                    {
                        tt = wss.OpenTable(InTableName);
                    }
                    catch (Exception ex)
                    {
                        // PopulateFieldsList falls back to this lookup when no feature class is
                        // found. A name that is neither a feature class nor a table therefore
                        // raises this box while a list is being filled.
                        System.Windows.Forms.MessageBox.Show("Error opening table.  " + ex.Message);
                        tt = null;
                    }
                    return tt;
                }
                IEnumDataset DbTables = ws.get_Datasets(esriDatasetType.esriDTTable);
                IDataset ds = DbTables.Next();
                while (ds != null)
                {
                    if (ds.Name.ToUpper () == InTableName.ToUpper ())
                    {
                        tt = ds as ITable;
                        return tt;
                    }
                    ds = DbTables.Next();
                }
            }
            tt = null;
            return tt;
        }

        /// <summary>
        /// return a table object by first grabbing path in workspace, then table name.
        /// Search thru Workspace for Table or ShapeFile
        /// </summary>
        /// <param name="inWorkspace">input worskpace</param>
        /// <param name="inTableName">table name</param>
        /// <returns>table (null if no table found)</returns>
        public static ITable GetTable(IWorkspace inWorkspace, string inTableName)
        {
            return GetTable(inWorkspace.PathName, inTableName);
        }

        /// <summary>
        /// get the spatial reference of a feature class or feature dataset
        /// </summary>
        /// <param name="WSPath">path to workspace</param>
        /// <param name="InName">name of the feature class or feature dataset to retrieve</param>
        /// <returns>spatial reference object; null if none found</returns>
        public static ISpatialReference GetSpatialReference(string WSPath, string InName)
        {
            IFeatureDataset fd = GetFeatureDataset(WSPath, InName);
            IFeatureClass fc = GetFeatureClass(WSPath, InName);
            if (fd != null)
            {
                return GetSpatialReference(fd);
            }
            else
            {
                return GetSpatialReference(fc);
            }
        }

        /// <summary>
        /// get the spatial referenect of a feature class
        /// </summary>
        /// <param name="InFeatureClass">IFeatureClass object to get spatial reference of</param>
        /// <returns>spatial reference; null if there is no ISpatialReference object</returns>
        public static ISpatialReference GetSpatialReference(IFeatureClass InFeatureClass)
        {
            if (InFeatureClass != null)
            {
                // A feature class without IGeoDataset becomes null here, which gives null.
                IGeoDataset gd = InFeatureClass as IGeoDataset;
                return GetSpatialReference(gd);
            }
            return null;
        }

        /// <summary>
        /// get the spatial referenect of a feature dataset
        /// </summary>
        /// <param name="InFeatureClass">IFeatureDataset object to get spatial reference of</param>
        /// <returns>spatial reference; null if there is no ISpatialReference object</returns>
        public static ISpatialReference GetSpatialReference(IFeatureDataset InFeatueDataset)
        {
            if (InFeatueDataset != null)
            {
                IGeoDataset gd = InFeatueDataset as IGeoDataset;
                return GetSpatialReference(gd);
            }
            return null;
        }

        /// <summary>
        /// get the spatial referenect of a IGeoDataset
        /// </summary>
        /// <param name="InGeodataset">IGeoDataset object to get spatial reference of</param>
        /// <returns>spatial reference; null if there is no ISpatialReference object</returns>
        public static ISpatialReference GetSpatialReference(IGeoDataset InGeodataset)
        {
            if (InGeodataset != null)
                return InGeodataset.SpatialReference;
            return null;
        }

        /// <summary>
        /// get a raster by opening the workspace and getting the raster out of it
        /// </summary>
        /// <param name="WorkspaceName">path of workspace</param>
        /// <param name="RasterName">raster name</param>
        /// <returns>raster object or null</returns>
        public static IRaster GetRaster(string WorkspaceName, string RasterName)
        {
            IWorkspaceFactory pWSf = new RasterWorkspaceFactoryClass();
            IWorkspace pWS = pWSf.OpenFromFile(WorkspaceName, 0);

            IRasterWorkspace pRWS = (IRasterWorkspace)pWS;
            IRasterDataset pRDS = pRWS.OpenRasterDataset(RasterName);

            return pRDS.CreateDefaultRaster();
        }

        #endregion

        #region *** ArcMap-specific (pMap object) functions ***

        #region *** layer functions ***
        /// <summary>
        /// get table by searching through a map
        /// </summary>
        /// <param name="pMap">map object</param>
        /// <param name="tableName">name of table to search for</param>
        /// <returns>table, null if none found</returns>
        public static ITable GetTable(IMap pMap, string tableName)
        {
            IStandaloneTableCollection tableCol = (IStandaloneTableCollection)pMap;
            IStandaloneTable stt;
            ITable theTable = null;
            for (int i = 0; i < tableCol.StandaloneTableCount; i++)
            {
                stt = tableCol.get_StandaloneTable(i);
                if (stt.Name == tableName)
                {
                    // The standalone table object is used as the table, so it must also expose
                    // ITable.
                    theTable = (ITable)stt;
                    return theTable;
                }
            }
            return theTable;
        }
        /// <summary>
        /// get Layer from map Object by name.  searches thru group layers and groups of group layers (recursive)
        /// </summary>
        /// <param name="pMap">IMap Object</param>
        /// <param name="inLayerName">Layer name</param>
        /// <returns>ILayer with the right name</returns>
        public static ILayer GetLayer(IMap pMap, string inLayerName)
        {
            ILayer lyr;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                lyr = pMap.get_Layer(j);
                if (lyr.Valid)
                {
                    if (lyr.Name == inLayerName) return lyr;
                    else
                    {
                        if (lyr is ICompositeLayer)
                        {
                            lyr = GetGroupFeatureLayer(inLayerName, (ICompositeLayer)lyr);
                            if (lyr != null) return lyr;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// get feature layer by name, including nested group layers
        /// </summary>
        /// <param name="pMap">map object</param>
        /// <param name="name">layer name</param>
        /// <returns>IFeatureLayer if found; null if not</returns>
        public static IFeatureLayer GetFeatureLayer(IMap pMap, string name)
        {
            ILayer lyr;
            IFeatureLayer feaLyr = null;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                lyr = pMap.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IFeatureLayer))
                    {
                        feaLyr = (IFeatureLayer)lyr;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        feaLyr = GetGroupFeatureLayer(name, (ICompositeLayer)lyr);
                    }
                    if (feaLyr != null) return feaLyr;
                }
            }
            return null;
        }

        /// <summary>
        /// get feature layer by name, including nested group layers
        /// </summary>
        /// <param name="pMap">map object</param>
        /// <param name="name">layer name</param>
        /// <returns>IGeoFeatureLayer if found; null if not</returns>
        public static IGeoFeatureLayer GetGeoFeatureLayer(IMap pMap, string name)
        {
            ILayer lyr;
            IGeoFeatureLayer feaLyr = null;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                lyr = pMap.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IGeoFeatureLayer))
                    {
                        feaLyr = (IGeoFeatureLayer)lyr;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        feaLyr = GetGroupGeoFeatureLayer(name, (ICompositeLayer)lyr);
                    }
                    if (feaLyr != null) return feaLyr;
                }
            }
            return null;
        }
        /// <summary>
        /// get feature class of a feature layer using the name of the layer
        /// </summary>
        /// <param name="pMap">IMap object</param>
        /// <param name="name">name of layer</param>
        /// <returns>feature class if found; null if not</returns>
        public static IFeatureClass GetFeatureClass(IMap pMap, string name)
        {
            ILayer lyr;
            IFeatureLayer feaLyr;
            IFeatureClass feaClass = null;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                lyr = pMap.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IFeatureLayer))
                    {
                        feaLyr = (IFeatureLayer)lyr;
                        feaClass = feaLyr.FeatureClass;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        feaClass = GetGroupFeatureClass(name, (ICompositeLayer)lyr);
                    }
                    if (feaClass != null) return feaClass;
                }
            }
            return null;
        }

        /// <summary>
        /// Get dataset with name
        /// </summary>
        /// <param name="pMap">map belonging to data frame (should be current/active data frame one)</param>
        /// <param name="name">name of dataset</param>
        /// <returns>dataset (if found); else null</returns>
        public static IDataset GetDataset(IMap pMap, string name)
        {
            ILayer lyr;
            IDataset dset = null;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                lyr = pMap.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IDataset))
                    {
                        dset = lyr as IDataset;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        dset = GetGroupDataset(name, (ICompositeLayer)lyr);
                    }
                    if (dset != null) return dset;
                }
            }
            return null;
        }

        // this function loops thru group layers to find a named feature class recursively
        private static IFeatureClass GetGroupFeatureClass(string name, ICompositeLayer cplyr)
        {
            ILayer lyr;
            IFeatureLayer2 feaLyr;
            IFeatureClass feaClass = null;
            for (int j = 0; j < cplyr.Count; j++)
            {
                lyr = cplyr.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IFeatureLayer2))
                    {
                        feaLyr = (IFeatureLayer2)lyr;
                        feaClass = feaLyr.FeatureClass;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        feaClass = GetGroupFeatureClass(name, (ICompositeLayer)lyr);
                    }
                    if (feaClass != null) return feaClass;
                }
            }
            return feaClass;
        }
        // this function loops thru group layers to find a named layer recursively
        private static IDataset GetGroupDataset(string name, ICompositeLayer cplyr)
        {
            ILayer lyr;
            IDataset dset = null;
            for (int j = 0; j < cplyr.Count; j++)
            {
                lyr = cplyr.get_Layer(j);
                if (lyr.Valid)
                {
                    if ((lyr.Name == name) && (lyr is IDataset))
                    {
                        dset = lyr as IDataset;
                    }
                    else if (lyr is ICompositeLayer)
                    {
                        dset = GetGroupDataset(name, (ICompositeLayer)lyr);
                    }
                    if (dset != null) return dset;
                }
            }
            return null;
        }

        /// <summary>
        /// populate a string with the feature layers on a specific map
        /// </summary>
        /// <param name="listItems">list on which to populate</param>
        /// <param name="pMap">IMap object</param>
        /// <param name="geometryType">restrict layers to only feature classes having with the geometryTypes stated</param>
        public static void PopulateMapLayersList(object listItems, IMap pMap, params esriGeometryType[] geometryType)
        {
            // Appends to the list without clearing it, and does nothing unless listItems
            // implements IList. Group layers are searched recursively with the same geometry
            // filter.
            if (listItems is System.Collections.IList)
            {
                ILayer lyr;
                IFeatureLayer2 feaLyr;
                bool checkAnnotation = false;

                // handle case of ESRI Geometry type library
                if (geometryType.Length == 1)
                {
                    if (geometryType[0] == esriGeometryType.esriGeometryAny)
                    {
                        checkAnnotation = true;
                    }
                }
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                for (int j = 0; j < pMap.LayerCount; j++)
                {
                    lyr = pMap.get_Layer(j);
                    if (lyr.Valid)
                    {
                        if (lyr is IFeatureLayer2)
                        {
                            feaLyr = (IFeatureLayer2)lyr;
                            if (EQParam(feaLyr.ShapeType, geometryType) || checkAnnotation)
                            {
                                lstItems.Add(lyr.Name);
                            }
                        }
                        else if (lyr is ICompositeLayer)
                        {
                            // Only the feature layers inside the group are added, never the
                            // group's own name.
                            PopulateGroupFCList(listItems, lyr as ICompositeLayer, geometryType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// populate a string with the feature layers on a specific map
        /// </summary>
        /// <param name="listItems">list on which to populate</param>
        /// <param name="pMap">IMap object</param>
        /// <param name="geometryType">restrict layers to only feature classes having with the geometryTypes stated</param>
        public static void PopulateMapLayersList(object listItems, IMap pMap)
        {
            // Passing esriGeometryAny alone selects every feature layer, whatever its shape type.
            PopulateMapLayersList(listItems, pMap, esriGeometryType.esriGeometryAny);
        }

        /// <summary>
        /// populate a list with the tables found on a map
        /// </summary>
        /// <param name="listItems">list on which to populate</param>
        /// <param name="pMap">IMap object</param>
        /// <param name="ClearList">clear list first?</param>
        public static void PopulateMapTablesList(object listItems, IMap pMap, bool ClearList)
        {
            if (listItems is System.Collections.IList)
            {
                IStandaloneTableCollection tableCol = (IStandaloneTableCollection)pMap;
                IStandaloneTable stt;
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                if (ClearList) lstItems.Clear();
                for (int i = 0; i < tableCol.StandaloneTableCount; i++)
                {
                    stt = tableCol.get_StandaloneTable(i);
                    lstItems.Add(stt.Name);
                }
            }
        }

        /// <summary>
        /// populate fields on a layer
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="pMap">
        /// Set this to ActiveDataprame is getting a featureClass or a table.
        /// set it to the map object is getting a table only.
        /// </param>
        /// <param name="inName">name of layer/file-table</param>
        /// <param name="getTable">if the table is a standloae table in a TOC, then true.  If not, false</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, bool getTable, params esriFieldType[] fieldType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList fldList = listItems as System.Collections.IList;
                if (getTable)
                {
                    ITable tble = GetTable(pMap, inName);
                    if (tble != null)
                    {
                        PopulateFieldsList(listItems, tble, fieldType);
                    }
                    else fldList.Clear();
                }
                else
                {
                    IFeatureClass fc = GetFeatureClass(pMap, inName);
                    if (fc != null)
                    {
                        PopulateFieldsList(listItems, fc, fieldType);
                    }
                    else fldList.Clear();
                }
            }
        }
        /// <summary>
        /// Uses the same lookup, but every field is listed with no type filter.
        /// </summary>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, bool getTable)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList fldList = listItems as System.Collections.IList;
                if (getTable)
                {
                    ITable tble = GetTable(pMap, inName);
                    if (tble != null)
                    {
                        PopulateFieldsList(listItems, tble);
                    }
                    else fldList.Clear();
                }
                else
                {
                    IFeatureClass fc = GetFeatureClass(pMap, inName);
                    if (fc != null)
                    {
                        PopulateFieldsList(listItems, fc);
                    }
                    else fldList.Clear();
                }
            }
        }

        /// <summary>
        /// populate fields on a layer
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="pMap">
        /// Set this to ActiveDataprame is getting a featureClass or a table.
        /// set it to the map object is getting a table only.
        /// </param>
        /// <param name="inName">name of layer/file-table</param>
        /// <param name="getTable">if the table is a standloae table in a TOC, then true.  If not, false</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, bool getTable, bool intNumber)
        {
            if (intNumber) PopulateFieldsList(listItems, pMap, inName, getTable, esriFieldType.esriFieldTypeInteger,
                    esriFieldType.esriFieldTypeSmallInteger);
            else PopulateFieldsList(listItems, pMap, inName, getTable, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle);
        }

        // this function loops thru group layers to populate the feature class list
        private static void PopulateGroupFCList(object listItems, ICompositeLayer cplyr, params esriGeometryType[] geometryType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                ILayer lyr;
                IFeatureLayer2 feaLyr;

                bool checkAnnotation = false;
                // Recomputed from the same array, so nested groups follow the same rule as the top
                // level.
                if (geometryType.Length == 1)
                {
                    if (geometryType[0] == esriGeometryType.esriGeometryAny)
                    {
                        checkAnnotation = true;
                    }
                }

                for (int j = 0; j < cplyr.Count; j++)
                {
                    lyr = cplyr.get_Layer(j);
                    if (lyr.Valid)
                    {
                        if (lyr is IFeatureLayer2)
                        {
                            feaLyr = (IFeatureLayer2)lyr;
                            if (EQParam(feaLyr.ShapeType, geometryType) || checkAnnotation)
                            {
                                lstItems.Add(lyr.Name);
                            }
                        }
                        else if (lyr is ICompositeLayer)
                        {
                            PopulateGroupFCList(listItems, lyr as ICompositeLayer, geometryType);
                        }
                    }
                }
            }
        }
        
        #endregion

        #region *** field functions ***

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InName">feature class or shapefile name to retrieve fields from</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, string WSPath, string InName, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, WSPath, InName, fieldType);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InName">feature class or shapefile name to retrieve names from.
        /// On a shapefile input the .shp is taken off of the input before determining the feature class</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, string WSPath, string InName, params esriFieldType[] fieldType)
        {
            if (listItems is System.Collections.IList)
            {
                IFeatureClass fc = GetFeatureClass(WSPath, InName);
                if (fc != null)
                {
                    PopulateFieldsList(listItems, ClearItems, fc, fieldType);
                }
                else
                {
                    ITable tble = GetTable(WSPath, InName);
                    if (tble != null)
                    {
                        PopulateFieldsList(listItems, ClearItems, tble, fieldType);
                    }
                    else
                    {
                        System.Collections.IList lstItems = listItems as System.Collections.IList;
                        lstItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InName">feature class or shapefile name to retrieve fields from</param>
        public static void PopulateFieldsList(object listItems, string WSPath, string InName)
        {
            PopulateFieldsList(listItems, true, WSPath, InName);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase fileutilities</param>
        /// <param name="InName">feature class or shapefile name to retrieve names from.
        /// On a shapefile input the .shp is taken off of the input before determining the feature class</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, string WSPath, string InName)
        {
            if (listItems is System.Collections.IList)
            {
                IFeatureClass fc = GetFeatureClass(WSPath, InName);
                if (fc != null)
                {
                    PopulateFieldsList(listItems, ClearItems, fc);
                }
                else
                {
                    ITable tble = GetTable(WSPath, InName);
                    if (tble != null)
                    {
                        PopulateFieldsList(listItems, ClearItems, tble);
                    }
                    else
                    {
                        System.Collections.IList lstItems = listItems as System.Collections.IList;
                        lstItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InName">feature class or shapefile name to retrieve fields from</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, string WSPath, string InName, bool intNumber)
        {
            PopulateFieldsList(listItems, true, WSPath, InName, intNumber);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InName">feature class or shapefile name to retrieve names from.
        /// On a shapefile input the .shp is taken off of the input before determining the feature class</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, string WSPath, string InName, bool intNumber)
        {
            if (intNumber) PopulateFieldsList(listItems, ClearItems, WSPath, InName, esriFieldType.esriFieldTypeInteger,
                    esriFieldType.esriFieldTypeSmallInteger);
            else PopulateFieldsList(listItems, ClearItems, WSPath, InName, esriFieldType.esriFieldTypeDouble,
                    esriFieldType.esriFieldTypeSingle);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, InFeatueClass, fieldType);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureClass InFeatueClass, params esriFieldType[] fieldType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;

                if (ClearItems) lstItems.Clear();
                if (InFeatueClass != null)
                {
                    IField fld;
                    for (int i = 0; i < InFeatueClass.Fields.FieldCount; i++)
                    {
                        fld = InFeatueClass.Fields.get_Field(i);
                        if (EQParam(fld.Type, fieldType))
                        {
                            lstItems.Add(fld.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InFeatureLayer">featurelayer to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatureLayer)
        {
            PopulateFieldsList(listItems, true, InFeatureLayer);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatueLayer">feature class to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureLayer InFeatueLayer)
        {
            IFeatureClass fc = InFeatueLayer.FeatureClass;
            PopulateFieldsList(listItems, ClearItems, fc);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatueLayer">feature class to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureLayer2 InFeatueLayer)
        {
            IFeatureClass fc = InFeatueLayer.FeatureClass;
            PopulateFieldsList(listItems, ClearItems, fc);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InFeatureLayer">feature class to retrieve fields of</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatueLayer, bool intNumber)
        {
            PopulateFieldsList(listItems, true, InFeatueLayer, intNumber);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatueLayer">feature class to retrieve fields of</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureLayer InFeatueLayer, bool intNumber)
        {
            IFeatureClass fc = InFeatueLayer.FeatureClass;
            PopulateFieldsList(listItems, ClearItems, fc, intNumber);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatureLayer">feature class to retrieve fields of</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatueLayer, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, InFeatueLayer, fieldType);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs feature namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatureLayer">feature class to retrieve fields of</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureLayer InFeatueLayer, params esriFieldType[] fieldType)
        {
            IFeatureClass fc = InFeatueLayer.FeatureClass;
            PopulateFieldsList(listItems, ClearItems, fc, fieldType);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass)
        {
            PopulateFieldsList(listItems, true, InFeatueClass);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureClass InFeatueClass)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;

                if (ClearItems) lstItems.Clear();
                if (InFeatueClass != null)
                {
                    IField fld;
                    for (int i = 0; i < InFeatueClass.Fields.FieldCount; i++)
                    {
                        fld = InFeatueClass.Fields.get_Field(i);
                        lstItems.Add(fld.Name);
                    }
                }
            }
        }

        /// <summary>
        /// populate fields of a FeatureClass
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass, bool intNumber)
        {
            PopulateFieldsList(listItems, true, InFeatueClass, intNumber);
        }

        /// <summary>
        /// populate fields of a FeatureClass
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InFeatureClass">feature class to retrieve fields of</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, IFeatureClass InFeatueClass, bool intNumber)
        {
            if (intNumber) PopulateFieldsList(listItems, ClearItems, InFeatueClass, esriFieldType.esriFieldTypeInteger,
                    esriFieldType.esriFieldTypeSmallInteger);
            else PopulateFieldsList(listItems, ClearItems, InFeatueClass, esriFieldType.esriFieldTypeDouble,
                    esriFieldType.esriFieldTypeSingle);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs table namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InTable">table to populate fields list with</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, ITable InTable, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, InTable, fieldType);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs table namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InTable">table to populate fields list with</param>
        /// <param name="fieldType">esriFieldTypes to retrieve</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, ITable InTable, params esriFieldType[] fieldType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;

                if (ClearItems) lstItems.Clear();
                if (InTable != null)
                {
                    IField fld;
                    for (int i = 0; i < InTable.Fields.FieldCount; i++)
                    {
                        fld = InTable.Fields.get_Field(i);
                        if (EQParam(fld.Type, fieldType))
                        {
                            lstItems.Add(fld.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs table names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InTable">Table to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, ITable InTable)
        {
            PopulateFieldsList(listItems, true, InTable);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (adds leading + trailing characters around name; used for where clauses)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InTable">Table to retrieve fields of</param>
        /// <param name="LeadingCharacter">leading character (usually a \")</param>
        /// <param name="TrailingCharacter">trailing character (usually a \")</param>
        public static void PopulateFieldsList(object listItems, ITable InTable, string LeadingCharacter, string TrailingCharacter)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                IField fld;
                for (int i = 0; i < InTable.Fields.FieldCount; i++)
                {
                    fld = InTable.Fields.get_Field(i);
                    lstItems.Add(LeadingCharacter + fld.Name + TrailingCharacter);
                }
            }
        }

        /// <summary>
        /// populate fields of a table
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InTable">table to retrieve fields of</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, ITable InTable)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;

                if (ClearItems) lstItems.Clear();
                if (InTable != null)
                {
                    IField fld;
                    for (int i = 0; i < InTable.Fields.FieldCount; i++)
                    {
                        fld = InTable.Fields.get_Field(i);
                        lstItems.Add(fld.Name);
                    }
                }
            }
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs table namess)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="InTable">table to populate fields list with</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, ITable InTable, bool intNumber)
        {
            PopulateFieldsList(listItems, true, InTable, intNumber);
        }

        /// <summary>
        /// populate a list object with the fields returned from searching
        /// through a workspace (grabs table names)
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="ClearItems">clear items before populating</param>
        /// <param name="InTable">table to populate fields list with</param>
        /// <param name="intNumber">show integer fields</param>
        public static void PopulateFieldsList(object listItems, bool ClearItems, ITable InTable, bool intNumber)
        {
            if (intNumber) PopulateFieldsList(listItems, ClearItems, InTable, esriFieldType.esriFieldTypeInteger,
                    esriFieldType.esriFieldTypeSmallInteger);
            else PopulateFieldsList(listItems, ClearItems, InTable, esriFieldType.esriFieldTypeDouble,
                    esriFieldType.esriFieldTypeSingle);
        }

        /// <summary>
        /// sets the combo box to the value passed in as index
        /// </summary>
        /// <param name="cboBox">combo box to set</param>
        /// <param name="value">value to search for in combo box</param>
        public static void SetComboBoxIndex(ComboBox cboBox, string value)
        {
            if ((value == null) || (value == "")) return;
            cboBox.SelectedIndex = cboBox.Items.IndexOf(value);
        }
        #endregion

        #region *** unique values ***
        /// <summary>
        /// populate a list with the unique field values of a field based on a featureClass
        /// </summary>
        /// <param name="listItems">list to populate.  Any type that implements IList.</param>
        /// <param name="featureClass">feature class to search in</param>
        /// <param name="fieldName">field to search</param>
        /// <returns>number of unique values found, 0 if none or if fieldName not found</returns>
        public static int PopulateUniqueValsList(object listItems, IFeatureClass featureClass, string fieldName)
        {
            return PopulateUniqueValsList(listItems, featureClass, fieldName, null);
        }

        /// <summary>
        /// populate a list with the unique field values of a field based on a featureClass
        /// </summary>
        /// <param name="listItems">list to populate.  Any type that implements IList.</param>
        /// <param name="featureClass">feature class to search in</param>
        /// <param name="fieldName">field to search</param>
        /// <param name="queryFilter">IQueryFilter to apply to search</param>
        /// <returns>number of unique values found, 0 if none or if fieldName not found</returns>
        public static int PopulateUniqueValsList(object listItems, IFeatureClass featureClass, string fieldName, IQueryFilter queryFilter)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();
                int uVals = 0;

                IFeatureCursor cursor;
                // A null queryFilter searches all features. false asks for a non-recycling cursor.
                cursor = featureClass.Search(queryFilter, false);
                // FindField returns -1 when the field is missing.
                if (cursor.FindField(fieldName) == -1)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(cursor))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                    return 0;
                }

                IDataStatistics dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                // The statistics object reads its values from this cursor.
                dataStatistics.Cursor = cursor as ICursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;
                if (dataStatistics.UniqueValueCount > 0)
                {
                    // Reset positions the enumerator before the first value, so MoveNext starts
                    // from the beginning.
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        // Values are stored as their ToString text, so numbers and dates are
                        // listed as strings.
                        lstItems.Add(enumerator.Current.ToString());
                        uVals++;
                    }
                }
                // Releases the COM cursor at once instead of waiting for garbage collection.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                return uVals;
            }
            return int.MinValue;
        }

        /// <summary>
        /// populate a list with the unique field values of a field
        /// </summary>
        /// <param name="listItems">list to populate.  Any type that implements IList.</param>
        /// <param name="table">table to search in</param>
        /// <param name="fieldName">field to search</param>
        /// <returns>number of unique values found, 0 if none</returns>
        public static int PopulateUniqueValsList(object listItems, ITable table, string fieldName)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();
                int uVals = 0;

                ICursor cursor;
                cursor = table.Search(null, false);

                IDataStatistics dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                dataStatistics.Cursor = cursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;
                if (dataStatistics.UniqueValueCount > 0)
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        lstItems.Add(enumerator.Current.ToString());
                        uVals++;
                    }
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                return uVals;
            }
            return int.MinValue;
        }

        /// <summary>
        /// populate a list with the unique field values of a field
        /// </summary>
        /// <param name="listItems">list to populate.  Any type that implements IList.</param>
        /// <param name="table">table to search in</param>
        /// <param name="fieldName">field to search</param>
        /// <param name="LeadingCharacter">leading character ... number would be "    " probably</param>
        /// <param name="TrailingCharacter">trailing character ... number would be "    " probably</param>
        /// <returns>number of unique values found, 0 if none</returns>
        public static int PopulateUniqueValsList(object listItems, ITable table, string fieldName, string LeadingCharacter, string TrailingCharacter)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();
                int uVals = 0;

                ICursor cursor;
                cursor = table.Search(null, false);

                IDataStatistics dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                dataStatistics.Cursor = cursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;
                if (dataStatistics.UniqueValueCount > 0)
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        lstItems.Add(LeadingCharacter + enumerator.Current.ToString() + TrailingCharacter);
                        uVals++;
                    }
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                return uVals;
            }
            return int.MinValue;
        }

        /// <summary>
        /// populate a list with the unique field values of a field
        /// </summary>
        /// <param name="listItems">list to populate.  Any type that implements IList.</param>
        /// <param name="fieldName">field to search</param>
        /// <param name="table">table to search in</param>
        /// <returns>number of unique values found, 0 if none or if fieldName not found</returns>
        public static int PopulateUniqueValsList(object listItems, IFeatureLayer InFeatueLayer, string fieldName)
        {
            IFeatureClass fc = InFeatueLayer.FeatureClass;
            return PopulateUniqueValsList(listItems, fc, fieldName);
        }
        #endregion

        #region *** datasets/fds-fc/tables in workspace ***

        /// <summary>
        /// populate a list with the feature classes in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">path to workspace</param>
        /// <param name="showDataSetFCToo">shows feature classes in data sets to if true</param>
        public static void PopulateDbFeatureClassList(object listItems, string WSPath, bool showDataSetFCToo)
        {
            PopulateDbFeatureClassList(listItems, WSPath, showDataSetFCToo, esriGeometryType.esriGeometryAny);
        }

        /// <summary>
        /// populate a list with the feature classes in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">path to workspace</param>
        /// <param name="showDataSetFCToo">shows feature classes in data sets to if true</param>
        /// <param name="geometryType">geometry types to search for; else it is all geometries</param>
        public static void PopulateDbFeatureClassList(object listItems, string WSPath, bool showDataSetFCToo, params esriGeometryType[] geometryType)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            PopulateDbFeatureClassList(listItems, ws, showDataSetFCToo, geometryType);
        }

        /// <summary>
        /// populate a list with the feature classes in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="dbWorkspace">workspace object</param>
        /// <param name="showDataSetFCToo">shows feature classes in data sets to if true</param>
        public static void PopulateDbFeatureClassList(object listItems, IWorkspace dbWorkspace, bool showDataSetFCToo)
        {
            PopulateDbFeatureClassList(listItems, dbWorkspace, showDataSetFCToo, esriGeometryType.esriGeometryAny);
        }

        /// <summary>
        /// populate a list with the feature classes in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="dbWorkspace">workspace object</param>
        /// <param name="showDataSetFCToo">shows feature classes in data sets to if true</param>
        /// <param name="geometryType">geometry types to search for; else it is all geometries</param>
        public static void PopulateDbFeatureClassList(object listItems, IWorkspace dbWorkspace, bool showDataSetFCToo, params esriGeometryType[] geometryType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();
                bool checkAnnotation = false;
                if (geometryType.Length == 1)
                {
                    if (geometryType[0] == esriGeometryType.esriGeometryAny)
                    {
                        checkAnnotation = true;
                    }
                }

                if (dbWorkspace != null)
                {
                    IEnumDataset enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                    IDataset ds = enumDs.Next();
                    while (ds != null)
                    {
                        IFeatureClass feaClass = ds as IFeatureClass;
                        if (EQParam(feaClass.ShapeType, geometryType) || checkAnnotation)
                        {
                            lstItems.Add(ds.Name);
                        }
                        ds = enumDs.Next();
                    }
                    if (showDataSetFCToo)
                    {
                        enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                        ds = enumDs.Next();
                        while (ds != null)
                        {
                            IFeatureClassContainer featDs = ds as IFeatureClassContainer;
                            if (featDs != null)
                            {
                                IEnumFeatureClass enumFC = featDs.Classes;
                                IFeatureClass fc = enumFC.Next();
                                while (fc != null)
                                {
                                    IDataset dset = fc as IDataset;
                                    if (EQParam(fc.ShapeType, geometryType) || checkAnnotation)
                                    {
                                        lstItems.Add(dset.Name);
                                    }
                                    fc = enumFC.Next();
                                }
                            }
                            ds = enumDs.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// populate a list with the feature classes in a feature dataset
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InFeatureDatasetName">Feature Dataset Name</param>
        public static void PopulateDSFeatureClassList(object listItems, string WSPath, string InFeatureDatasetName)
        {
            // A feature dataset that is not found gives null, and the list is only cleared.
            // IFeatureDataset converts to IDataset without a cast because it derives from it.
            IFeatureDataset InFeatureDataset = GetFeatureDataset(WSPath, InFeatureDatasetName);
            IDataset dset = InFeatureDataset;
            PopulateDSFeatureClassList(listItems, dset, esriGeometryType.esriGeometryAny);
        }

        /// <summary>
        /// populate a list with the feature classes in a feature dataset
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">full pathname to shapefile, gdb or dbase file</param>
        /// <param name="InFeatureDatasetName">Feature Dataset Name</param>
        /// <param name="geometryType">Geometry Types to retrieve</param>
        public static void PopulateDSFeatureClassList(object listItems, string WSPath, string InFeatureDatasetName, params esriGeometryType[] geometryType)
        {
            IFeatureDataset InFeatureDataset = GetFeatureDataset(WSPath, InFeatureDatasetName);
            IDataset dset = InFeatureDataset;
            PopulateDSFeatureClassList(listItems, dset, geometryType);
        }

        /// <summary>
        /// populate a list with the feature classes in a feature dataset
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="inDataset">input dataset (IFeature Dataset)</param>
        public static void PopulateDSFeatureClassList(object listItems, IDataset inDataset)
        {
            PopulateDSFeatureClassList(listItems, inDataset, esriGeometryType.esriGeometryAny);
        }

        /// <summary>
        /// populate a list with the feature classes in a feature dataset
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="inDataset">input dataset (IFeature Dataset)</param>
        /// <param name="geometryType">Geometry Types to retrieve</param>
        public static void PopulateDSFeatureClassList(object listItems, IDataset inDataset, params esriGeometryType[] geometryType)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();
                bool checkAnnotation = false;
                if (geometryType.Length == 1)
                {
                    if (geometryType[0] == esriGeometryType.esriGeometryAny)
                    {
                        checkAnnotation = true;
                    }
                }

                if (inDataset != null)
                {
                    IFeatureClassContainer featDs = inDataset as IFeatureClassContainer;
                    if (featDs != null)
                    {
                        IEnumFeatureClass enumFC = featDs.Classes;
                        IFeatureClass fc = enumFC.Next();
                        while (fc != null)
                        {
                            IDataset dset = fc as IDataset;
                            if (EQParam(fc.ShapeType, geometryType) || checkAnnotation)
                            {
                                lstItems.Add(dset.Name);
                            }
                            fc = enumFC.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// populate a list with the tables in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="dbWorkspace">workspace object</param>
        public static void PopulateDbTablesList(object listItems, IWorkspace dbWorkspace)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();

                if (dbWorkspace != null)
                {
                    IEnumDataset enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTTable);
                    IDataset ds = enumDs.Next();
                    while (ds != null)
                    {
                        IFeatureClass feaClass = ds as IFeatureClass;
                        lstItems.Add(ds.Name);
                        ds = enumDs.Next();
                    }
                }
            }
        }

        /// <summary>
        /// populate a list with the tables in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">path to workspace</param>
        public static void PopulateDbTablesList(object listItems, string WSPath)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            PopulateDbTablesList(listItems, ws);
        }

        /// <summary>
        /// populate a list with the feature datasets in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="dbWorkspace">workspace object</param>
        public static void PopulateDbFeatureDatasetList(object listItems, IWorkspace dbWorkspace)
        {
            if (listItems is System.Collections.IList)
            {
                System.Collections.IList lstItems = listItems as System.Collections.IList;
                lstItems.Clear();

                if (dbWorkspace != null)
                {
                    IEnumDataset enumDs = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                    IDataset ds = enumDs.Next();
                    while (ds != null)
                    {
                        IFeatureClass feaClass = ds as IFeatureClass;
                        lstItems.Add(ds.Name);
                        ds = enumDs.Next();
                    }
                }
            }
        }

        /// <summary>
        /// populate a list with the feature datasets in a workspace
        /// </summary>
        /// <param name="listItems">object to populate - type of IList</param>
        /// <param name="WSPath">path to workspace</param>
        public static void PopulateDbFeatureDatasetList(object listItems, string WSPath)
        {
            IWorkspace ws = GetWorkSpace(WSPath);
            PopulateDbFeatureDatasetList(listItems, ws);
        }
        #endregion

        #region *** text path names ***
        /// <summary>
        /// parse text into its components
        /// </summary>
        /// <param name="path">path to parse (full file path)</param>
        /// <param name="WSName">workspace name</param>
        /// <param name="FDName">feature dataset name (if any)</param>
        /// <param name="FCName">feature class name</param>
        public static void ParseTextName(string path, ref string WSName, ref string FDName, ref string FCName)
        {
            // Uses the same rules as GetTable(string). FDName is only written when a feature
            // dataset is detected; otherwise it keeps the caller's value. "C:\d\w.gdb\FD\Wells"
            // gives WSName "C:\d\w.gdb", FDName "FD" and FCName "Wells". "C:\d\shp\Wells.shp"
            // gives WSName "C:\d\shp" and FCName "Wells.shp", and leaves FDName unchanged.
            System.Collections.ArrayList sPath = getPathPieces(path);
            FCName = (string)sPath[sPath.Count - 1];
            int len = 0;
            if (sPath.Count > 2)
            {
                string wsType = sPath[sPath.Count - 3].ToString();
                if (wsType.ToLower().IndexOf(".gdb") > -1 ||
                    wsType.ToLower().IndexOf(".mdb") > -1)
                {
                    len = sPath[sPath.Count - 2].ToString().Length + 1;
                    FDName = sPath[sPath.Count - 2].ToString();
                }
            }

            WSName = path.Substring(0, path.Length - len - FCName.Length - 1);
        }
        #endregion

        #region *** generic functions ***
        /// <summary>
        /// True when checkObj equals any element of checkParams. Equals on boxed enums compares
        /// both type and value, so a field type only matches esriFieldType entries and a shape type
        /// only esriGeometryType entries. An empty array gives false, so a params call with no
        /// types matches nothing. checkParams must be an array: "as" yields null otherwise and the
        /// foreach throws. checkObj must not be null.
        /// </summary>
        private static bool EQParam(object checkObj, object checkParams)
        {
            System.Array par = checkParams as System.Array;
            foreach (object val in par)
            {
                if (checkObj.Equals(val))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #endregion

        #endregion
    }
}
