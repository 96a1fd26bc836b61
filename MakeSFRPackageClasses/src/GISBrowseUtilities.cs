/*
 * Wraps ArcObjects calls for a Windows Forms front end in three groups: modal catalog dialogs that
 * return the full path of one picked item, lookups that turn paths or map layer names into
 * workspaces, feature classes, tables, layers, rasters and spatial references, and fillers that
 * put names of layers, tables, feature classes, fields or unique values into a list object. Path
 * lookups split a path with getPathPieces, open the workspace with GetWorkSpace, which tries
 * several workspace factories in turn, and then search that workspace's datasets by name. Map
 * lookups walk the map's top-level layers and descend depth-first into group layers, taking the
 * first valid layer whose name matches. Geometry and field type filters go through EQParam, and a
 * filter holding only esriGeometryAny turns geometry filtering off. The fillers accept any object
 * but act only when it implements IList, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using System.Runtime.InteropServices;

using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;

using ESRI.ArcGIS.Geoprocessor;

using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;

using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesOleDB;

using ESRI.ArcGIS.Geometry;

using ESRI.ArcGIS.Carto;

using ESRI.ArcGIS.Geodatabase;

namespace MakeSFRPackageClasses
{
    // Class GISBrowseUtilities - Utility interface for the Arc Geodatabase

    public static class GISBrowseUtilities
    {
        /// <summary>
        /// Builds the dialog's filter set and returns the chosen workspace's full path, or an empty
        /// string when nothing is picked. With OnlyAllowGeodatabase false the dialog offers generic
        /// workspaces, file geodatabases and personal geodatabases; with true the personal
        /// geodatabase filter is left out, so only generic workspaces and file geodatabases are
        /// offered.
        /// </summary>
        public static string BrowseForWorkspace(Boolean OnlyAllowGeodatabase)
        {
            IGxObjectFilter[] gxf;

            // Browse for a workspace.

            if (OnlyAllowGeodatabase == false)
                gxf = new IGxObjectFilter[] { new GxFilterWorkspacesClass(), new GxFilterFileGeodatabasesClass(), new GxFilterPersonalGeodatabasesClass() };
            else
                gxf = new IGxObjectFilter[] { new GxFilterWorkspacesClass(), new GxFilterFileGeodatabasesClass() };

            return gxBrowse(gxf);
        }

        /// <summary>
        /// Same pattern for feature classes: false adds shapefile and coverage feature class
        /// filters beside the generic feature class filter, true keeps only the generic one. The
        /// returned full path can be passed to GetFeatureClass(string), which splits it back into
        /// workspace, optional feature dataset and class name.
        /// </summary>
        public static string BrowseForFeatureClass(Boolean OnlyAllowGeodatabase)
        {
            IGxObjectFilter[] gxf;

            // Browse for a feature class.
            if (OnlyAllowGeodatabase == false)
                gxf = new IGxObjectFilter[] { new GxFilterFeatureClassesClass(), new GxFilterShapefilesClass(), new GxFilterCoverageFeatureClassesClass() };
            else
                gxf = new IGxObjectFilter[] { new GxFilterFeatureClassesClass() };

            return gxBrowse(gxf);
        }

        /// <summary>
        /// Restricts the dialog to point feature classes; the result is the full path of the picked
        /// class or an empty string.
        /// </summary>
        public static string BrowseForPointFeatureClass()
        {
            // Browse for a point feature class.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterPointFeatureClassesClass() };
            return gxBrowse(gxf);
        }

        /// <summary>
        /// GetRaster takes the folder and the dataset name as separate arguments, so a caller has
        /// to split the returned full path before opening the raster.
        /// </summary>
        public static string BrowseForRaster()
        {

            // Browse for a raster dataset
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterRasterDatasetsClass() };
            return gxBrowse(gxf);
        }

        /// <summary>
        /// The only browse method that hands a caller's window handle to the dialog, so the dialog
        /// is owned by that window; every other browse method goes through the overload that passes
        /// 0.
        /// </summary>
        public static string BrowseForTableAndFeatureClasses(int hWnd)
        {

            // Browse for tables and feature classes
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterTablesAndFeatureClassesClass() };
            return gxBrowse(hWnd, gxf);
        }

        /// <summary>
        /// Uses the same single tables filter as BrowseForTable, so both return the same kind of
        /// path.
        /// </summary>
        public static string BrowseForTablesOnly()
        {
            // Browse for tables
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterTablesClass() };
            return gxBrowse(gxf);
        }

        /// <summary>
        /// Only polyline feature classes pass the filter; the result is a full path or an empty
        /// string.
        /// </summary>
        public static string BrowseForPolylineFeatureClass()
        {
            // Browse for a polyline feature class.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterPolylineFeatureClassesClass() };
            return gxBrowse(gxf);
        }

        /// <summary>
        /// Both filters are registered separately, and the shapefile filter accepts shapefiles of
        /// any shape type, so the user can switch to it and pick a shapefile that is not a
        /// polyline.
        /// </summary>
        public static string BrowseForPolylineShapefile()
        {
            // Browse for a polyline shapefile.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterPolylineFeatureClassesClass(), new GxFilterShapefilesClass() };
            return gxBrowse(gxf);
        }

        public static string BrowseForShapefile()
        {
            // Single shapefile filter; the returned path ends in the shapefile's name as the
            // catalog shows it.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterShapefilesClass() };
            return gxBrowse(gxf);
        }

        public static string BrowseForPolygonFeatureClass()
        {
            // Only polygon feature classes pass the filter.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterPolygonFeatureClassesClass() };
            return gxBrowse(gxf);
        }

        public static string BrowseForTable()
        {
            // Tables only, identical in effect to BrowseForTablesOnly.
            IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterTablesClass() };
            return gxBrowse(gxf);
        }

        public static string BrowseForDBFTable()
        {
            // The extra catch shows the error and rethrows, so a failure in the dBASE browse
            // reaches the caller only after the message boxes from both gxBrowse overloads and
            // from here.
            try
            {
                IGxObjectFilter[] gxf = new IGxObjectFilter[] { new GxFilterdBASEFilesClass() };
                return gxBrowse(gxf);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Shared worker for every browse method: creates a fresh dialog, turns off multiple
        /// selection, registers each filter, opens the dialog modally under hWnd and returns the
        /// FullName of the picked object. Any exception is shown in a message box and then rethrown
        /// with its original stack.
        /// </summary>
        static string gxBrowse(int hWnd, params IGxObjectFilter[] filters)
        {
            try
            {
                IEnumGxObject ieObject;
                IGxDialog ieDialog = new GxDialogClass();
                
                ieDialog.AllowMultiSelect = false;

                // The dialog object itself exposes the filter collection, so the cast reaches the
                // same instance that is about to be shown rather than a separate list.
                IGxObjectFilterCollection filterCollection = (IGxObjectFilterCollection)ieDialog;

                foreach (IGxObjectFilter filter in filters)
                {
                    // Filters appear in array order; passing false as the default flag marks none
                    // of them as the preselected choice.
                    filterCollection.AddFilter(filter, false);
                }

                // Blocks until the user closes the dialog; ieObject receives the selection
                // enumerator.
                ieDialog.DoModalOpen(hWnd, out ieObject);

                // With single selection only the first object matters. An empty string means
                // nothing was picked; a cancelled dialog gives no enumerator at all.
                IGxObject gxObject = ieObject == null ? null : ieObject.Next();
                if (gxObject == null)
                {
                    return "";
                }
                else
                    return gxObject.FullName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Convenience overload that passes 0 as the owner handle. Because both overloads catch,
        /// show and rethrow, an error raised inside the dialog produces a message box at each level
        /// before it reaches the caller.
        /// </summary>
        static string gxBrowse(params IGxObjectFilter[] filters)
        {
            try
            {
                return gxBrowse(0, filters);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Probes workspace factories in a fixed order: Access personal geodatabase, file
        /// geodatabase, shapefile folder, ArcInfo coverage, text file. The first factory whose
        /// IsWorkspace accepts the path opens it, with 0 as the window handle; later factories are
        /// not tried. Returns null when no factory accepts the path, and every path-based lookup in
        /// this class funnels through here, so that null is their common not-found signal.
        /// </summary>
        public static IWorkspace GetWorkSpace(string WSPath)
        {
            IWorkspace inWorkspace = null;
            IWorkspaceFactory inFact = new AccessWorkspaceFactoryClass();

            if (inFact.IsWorkspace(WSPath))
                inWorkspace = inFact.OpenFromFile(WSPath, 0);
            else
            {
                inFact = null;
                // Reached only when the Access factory rejected the path; the variable is reused
                // for the next factory in the chain.
                inFact = new FileGDBWorkspaceFactoryClass();
                if (inFact.IsWorkspace(WSPath))
                    inWorkspace = inFact.OpenFromFile(WSPath, 0);
                else
                {
                    inFact = null;
                    inFact = new ShapefileWorkspaceFactoryClass();
                    if (inFact.IsWorkspace(WSPath))
                        inWorkspace = inFact.OpenFromFile(WSPath, 0);
                    else
                    {
                        inFact = null;
                        // Coverage workspaces are tried only after shapefile folders have been
                        // rejected, so the order decides which factory opens a path more than one
                        // would accept.
                        inFact = new ArcInfoWorkspaceFactoryClass();
                        if (inFact.IsWorkspace(WSPath))
                            inWorkspace = inFact.OpenFromFile(WSPath, 0);
                        else
                        {
                            inFact = null;
                            inFact = new TextFileWorkspaceFactoryClass();
                            if (inFact.IsWorkspace(WSPath))
                                inWorkspace = inFact.OpenFromFile(WSPath, 0);
                        }
                    }
                }
            }
            // Null when nothing accepted the path; callers such as GetFeatureClass(IWorkspace,
            // string) and PopulateDbTablesList check for null instead of failing.
            return inWorkspace;
        }

        /// <summary>
        /// Opens a layer file from disk and returns the layer it holds; a path that is not a layer
        /// file gives null. Only the layer is returned, not the LayerFile object that opened it.
        /// </summary>
        public static ILayer GetLayer(string LayerPath)
        {
            ILayerFile inLayerFile = new LayerFileClass();

            if (inLayerFile.get_IsLayerFile(LayerPath))
            {
                inLayerFile.Open(LayerPath);
                return inLayerFile.Layer;
            }
            else
                return null;
        }
        
        /// <summary>
        /// Depth-first search of a group layer for a valid feature layer with exactly this name.
        /// Children are visited in index order and nested groups are searched as they are reached,
        /// so the first match in that order wins. Invalid layers are skipped together with
        /// everything under them, and null means no match anywhere below cplyr.
        /// </summary>
        static IFeatureLayer GetGroupFeatureLayer(string name, ICompositeLayer cplyr)
        {
            ILayer inLayer;
            IFeatureLayer outFCLayer = null;

            for (Int32 i = 0; i < cplyr.Count; i++)
            {
                inLayer = cplyr.get_Layer(i);
                if (inLayer.Valid)
                {
                    // A child whose name matches but which is not a feature layer is still
                    // descended into when it is a group, so a group that shares the target's name
                    // does not end the search.
                    if (inLayer.Name == name && inLayer is IFeatureLayer)
                        outFCLayer = inLayer as IFeatureLayer;
                    else if (inLayer is ICompositeLayer)
                        outFCLayer = GetGroupFeatureLayer(name, inLayer as ICompositeLayer);

                    // Returning here stops at the first hit; a null from an empty or non-matching
                    // subgroup just lets the loop move on to the next sibling.
                    if (outFCLayer != null)
                        return outFCLayer;
                }
            }
            return outFCLayer;
        }

        /// <summary>
        /// Same walk as GetGroupFeatureLayer, but a match must implement IGeoFeatureLayer;
        /// GetGeoFeatureLayer relies on it for the group part of its search.
        /// </summary>
        static IGeoFeatureLayer GetGroupGeoFeatureLayer(string name, ICompositeLayer cplyr)
        {
            ILayer inLayer;
            IGeoFeatureLayer outFCLayer = null;

            for (Int32 i = 0; i < cplyr.Count; i++)
            {
                inLayer = cplyr.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == name && inLayer is IGeoFeatureLayer)
                        outFCLayer = inLayer as IGeoFeatureLayer;
                    else if (inLayer is ICompositeLayer)
                        outFCLayer = GetGroupGeoFeatureLayer(name, inLayer as ICompositeLayer);

                    if (outFCLayer != null)
                        return outFCLayer;
                }
            }
            return outFCLayer;
        }

        /// <summary>
        /// Same depth-first search returning ILayer; a match still has to be a feature layer.
        /// inLayer is overwritten by the recursive result, so a null from a subgroup means nothing
        /// was found below it and the loop continues.
        /// </summary>
        static ILayer GetGroupLayer(string inLayerName, ICompositeLayer cplyr)
        {
            ILayer inLayer;

            for (Int32 i = 0; i < cplyr.Count; i++)
            {
                inLayer = cplyr.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == inLayerName && inLayer is IFeatureLayer)
                        return inLayer;
                    else
                    {
                        if (inLayer is ICompositeLayer)
                            inLayer = GetGroupLayer(inLayerName, inLayer as ICompositeLayer);

                        if (inLayer != null)
                            return inLayer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits a path on either slash or backslash into its names in order, dropping empty names
        /// made by a leading or doubled separator. Example "C:\data\roads": thePos 2 adds "C:", the
        /// rest "data\roads" adds "data", and "roads" has no separator so it is added last, giving
        /// ["C:","data","roads"]. A path ending in a separator gives an empty last piece; a path
        /// with no separator gives a single piece, which callers read as having no workspace part.
        /// </summary>
        private static ArrayList getPathPieces(string pathName)
        {

            // Create an array of strings which contains all of the names in the input path.

            ArrayList thePieces = new ArrayList();

            // start at the front of the full name and get each name in the string separated by the delimiter.

            int thePos = pathName.IndexOfAny(new char[] { '/', '\\' });

            string theString = pathName;

            // Each pass peels off the text before the first separator and keeps the rest for the
            // next search.
            while (thePos >= 0)
            {
                // A separator at position 0 comes from a leading or repeated separator; it is
                // stepped over without adding an empty name.
                if (thePos != 0)
                    thePieces.Add(theString.Substring(0, thePos));

                if (thePos == theString.Length)
                    return thePieces;

                // Keeps everything after the separator; the length argument is exactly what
                // remains, so no characters are lost.
                theString = theString.Substring(thePos + 1, theString.Length - thePos - 1);

                thePos = theString.IndexOfAny(new char[] { '/', '\\' });
            }
            // The text after the last separator, or the whole input when it had none, is always
            // added as the final piece.
            thePieces.Add(theString);
            return thePieces;
        }

        /// <summary>
        /// Resolves the path with GetFeatureClass(string) and places the class in a new feature
        /// layer that is not added to any map; where the layer goes is left to the caller.
        /// </summary>
        public static IFeatureLayer2 GetFeatureLayerFromFeatureClass(string FeatureClassPathName)
        {
            IFeatureClass inFeatureClass = GetFeatureClass(FeatureClassPathName);
            FeatureLayerClass inFeatureLayer = new FeatureLayerClass();
            inFeatureLayer.FeatureClass = inFeatureClass;
            return inFeatureLayer;
        }

        /// <summary>
        /// Resolves a full path to a feature class by trying two layouts. First the last piece is
        /// the class name and everything before it the workspace; if that finds nothing, the piece
        /// before the class is taken as a feature dataset and the rest as the workspace. Example
        /// "C:\d\x.gdb\ds\roads": the first try opens "C:\d\x.gdb\ds" as a workspace, and when that
        /// yields no class the second opens dataset "ds" in "C:\d\x.gdb" and asks it for "roads".
        /// An empty path or one with no separator returns null.
        /// </summary>
        public static IFeatureClass GetFeatureClass(string FeatureClassPathName)
        {
            if (FeatureClassPathName != "")
            {
                ArrayList theArray = new ArrayList();

                theArray = getPathPieces(FeatureClassPathName);

                if (theArray.Count == 1)
                    return null;

                string fc, fd, wsp;
                fc = (string)theArray[theArray.Count - 1];
                // Cuts the class name and the separator before it from the original string instead
                // of rejoining pieces, so the workspace path keeps its own separators. Example
                // "C:\d\roads.shp": length 14, fc "roads.shp" length 9, Substring(0, 14-9-1=4)
                // gives "C:\d".
                wsp = FeatureClassPathName.Substring(0, FeatureClassPathName.Length - fc.Length - 1);

                // This first attempt also finds classes inside the workspace's feature datasets,
                // because GetFeatureClass(IWorkspace, string) searches those too.
                IFeatureClass theFC = GetFeatureClass(wsp, fc);
                if (theFC != null)
                    return theFC;
                   
                theArray = getPathPieces(wsp);
                // A parent with no separator (a drive such as "C:") has no workspace above it.
                if (theArray.Count == 1)
                    return null;
                fd = (string)theArray[theArray.Count - 1];
                // Same trimming one level up: removing fd and its separator from wsp leaves the
                // workspace path, the named dataset is opened there and then asked for fc. A
                // missing dataset comes back as null, which GetFeatureClass(IFeatureDataset,
                // string) turns into a null result.
                theFC = GetFeatureClass(GetFeatureDataset(wsp.Substring(0, wsp.Length - fd.Length - 1),fd), fc);
                return theFC;
            }
            return null;
        }

        /// <summary>
        /// A path that GetWorkSpace cannot open becomes a null workspace, and the overload below
        /// returns null for it.
        /// </summary>
        public static IFeatureClass GetFeatureClass(string WSPath, string InFeatureClassName)
        {
            return GetFeatureClass(GetWorkSpace(WSPath), InFeatureClassName);
        }

        /// <summary>
        /// Only datasets that act as feature class containers are searched; the name lookup itself
        /// is left to get_ClassByName.
        /// </summary>
        public static IFeatureClass GetFeatureClass(IFeatureDataset inDataset, string InFeatureClassName)
        {
            if (inDataset != null)
            {
                IFeatureClassContainer inFC = inDataset as IFeatureClassContainer;
                if (inFC != null)
                    return inFC.get_ClassByName(InFeatureClassName);
            }
            return null;
        }

        /// <summary>
        /// Two-phase search that returns the first match. Phase one checks top-level feature
        /// classes by exact, case-sensitive name; phase two checks classes inside every feature
        /// dataset. A null workspace or no match gives null.
        /// </summary>
        public static IFeatureClass GetFeatureClass(IWorkspace dbWorkspace, string InFeatureClassName)
        {
            if (dbWorkspace != null)
            {
               IEnumDataset datasetCol;
               datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
               IDataset inDataset = datasetCol.Next();

               while (inDataset != null)
               {
                   // The shapefile case lets a file name with its extension match the dataset name
                   // without it. Example: a shapefile dataset named "roads" matches both "roads"
                   // and "roads.shp", the latter being what getPathPieces yields from a full file
                   // path.
                   if (inDataset.Name == InFeatureClassName || (inDataset.Category == "Shapefile Feature Class" && inDataset.Name + ".shp" == InFeatureClassName))
                    {
                        return inDataset as IFeatureClass;
                    }
                    else
                        inDataset = datasetCol.Next();
               }

               // Phase two starts a fresh enumeration, this time of feature datasets, after no
               // top-level class matched.
               datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
               inDataset = datasetCol.Next();

               while (inDataset != null)
               {
                   IFeatureClassContainer inFC = inDataset as IFeatureClassContainer;

                   if (inFC != null)
                   {
                       IEnumFeatureClass enumFC = inFC.Classes;
                       IFeatureClass myFC = enumFC.Next();
                       while (myFC != null)
                       {
                           IDataset myDataset = myFC as IDataset;
                           Console.WriteLine(myDataset.Name + " - " + InFeatureClassName);
                           if (myDataset.Name == InFeatureClassName)
                           {
                               return myFC;
                           }
                           else
                               myFC = enumFC.Next();
                       }
                   }
                   inDataset = datasetCol.Next();
               }
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match over the workspace's feature datasets; nested datasets are
        /// not searched, and a null workspace or no match gives null.
        /// </summary>
        public static IFeatureDataset GetFeatureDataset(IWorkspace dbWorkspace, string InFeatureDatasetName)
        {
            if (dbWorkspace != null)
           {
               IEnumDataset datasetCol;
               datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
               IDataset inDataset = datasetCol.Next();

               while (inDataset != null)
               {
                   if (inDataset.Name == InFeatureDatasetName)
                   {
                       return inDataset as IFeatureDataset;
                   }
                   else
                       inDataset = datasetCol.Next();
               }
            }
            return null;
        }

        /// <summary>
        /// Opens the workspace by path first; a path GetWorkSpace rejects yields null through the
        /// overload above.
        /// </summary>
        public static IFeatureDataset GetFeatureDataset(string WSPath, string InFeatureDatasetName)
        {
            return GetFeatureDataset(GetWorkSpace(WSPath), InFeatureDatasetName);
        }

        /// <summary>
        /// Splits a full table path into workspace and table name, also dropping a feature dataset
        /// piece when the piece two above the name looks like a geodatabase. Without that match,
        /// everything before the last separator is used as the workspace path.
        /// </summary>
        public static ITable GetTable(string TablePath)
        {
            ArrayList theArray = new ArrayList();

            theArray = getPathPieces(TablePath);
            string fc;
            fc = (string)theArray[theArray.Count - 1];

            int theSub = 0;

            // At least three pieces are needed for the element at Count-3 to exist.
            if (theArray.Count > 2)
            {
                string test = theArray[theArray.Count - 3].ToString();
                // Case-insensitive substring test, so any piece containing ".gdb" or ".mdb"
                // anywhere in its name counts as a geodatabase.
                if (test.ToLower().IndexOf(".gdb") > -1 || test.ToLower().IndexOf(".mdb") > -1)
                {
                    theSub = theArray[theArray.Count - 2].ToString().Length + 1;
                }
            }

            // Example "C:\data\x.gdb\ds\tbl": pieces ["C:","data","x.gdb","ds","tbl"], the piece
            // at Count-3 is "x.gdb", so theSub is len("ds")+1=3; with fc length 3 and path length
            // 20, Substring(0, 20-3-3-1=13) gives "C:\data\x.gdb".
            return GetTable(TablePath.Substring(0, TablePath.Length - theSub - fc.Length - 1),fc);
            
        }

        /// <summary>
        /// Opens the workspace by path. A feature workspace is asked directly with OpenTable; any
        /// other workspace has its table datasets enumerated and compared by name ignoring case.
        /// Null when the workspace cannot be opened or no table matches.
        /// </summary>
        public static ITable GetTable(string WSPath, string InTableName)
        {
            // Define a workspace unit.
            IWorkspace inWorkspace = GetWorkSpace(WSPath);

            if (inWorkspace != null)
            {
                IFeatureWorkspace inFWS = inWorkspace as IFeatureWorkspace;

                if (inFWS != null)
                {
                    try
                    {
                        // Any exception from OpenTable becomes null, the same not-found result the
                        // enumeration branch gives.
                        return inFWS.OpenTable(InTableName);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    IEnumDataset inTableCol;

                    inTableCol = inWorkspace.get_Datasets(esriDatasetType.esriDTTable);

                    IDataset inTableDataset = inTableCol.Next();

                    while (inTableDataset != null)
                    {
                        // Both sides are upper-cased, so "Flows" and "FLOWS" match in this branch,
                        // while the OpenTable branch leaves name matching to the workspace.
                        if (inTableDataset.Name.ToUpper() == InTableName.ToUpper())
                        {
                            return inTableDataset as ITable;
                        }
                        else
                            inTableDataset = inTableCol.Next();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reopens the workspace from its PathName rather than using the object passed in, so the
        /// workspace must have a path that GetWorkSpace recognises.
        /// </summary>
        public static ITable GetTable(IWorkspace inWorkspace, string inTableName)
        {
            return GetTable(inWorkspace.PathName, inTableName);
        }

        /// <summary>
        /// Both lookups run on the same name; a feature dataset called InName takes precedence over
        /// a feature class of that name. When neither exists, the feature class overload receives
        /// null and the result is null.
        /// </summary>
        public static ISpatialReference GetSpatialReference(string WSPath, string InName)
        {
            IFeatureDataset inFTDataset = GetFeatureDataset(WSPath, InName);
            IFeatureClass inFClass = GetFeatureClass(WSPath, InName);

            if (inFTDataset != null)
                return GetSpatialReference(inFTDataset);
            
            return GetSpatialReference(inFClass);
        }
        
        public static ISpatialReference GetSpatialReference(IFeatureClass InFeatureClass)
        {
            // The as-cast turns a class that is not a geodataset into null, which the last
            // overload returns as null.
            return GetSpatialReference(InFeatureClass as IGeoDataset);
        }

        public static ISpatialReference GetSpatialReference(IFeatureDataset InFeatueDataset)
        {
            // Same as-cast for feature datasets, ending in the null-safe overload below.
            return GetSpatialReference(InFeatueDataset as IGeoDataset);
        }

        /// <summary>
        /// Final step for every GetSpatialReference overload; null input gives a null reference
        /// instead of an exception.
        /// </summary>
        public static ISpatialReference GetSpatialReference(IGeoDataset InGeodataset)
        {
            if (InGeodataset != null)
                return InGeodataset.SpatialReference;
            else
                return null;
        }
       
        /// <summary>
        /// Opens WorkspaceName as a raster workspace and RasterName as a dataset in it, then
        /// returns a raster built with the dataset's default properties. Nothing here catches, so
        /// an invalid folder or dataset name surfaces as an exception from the library calls.
        /// </summary>
        public static IRaster GetRaster(string WorkspaceName, string RasterName)
        {
            IRasterWorkspace rasterWorkspace;
            IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
            // Hard cast: a workspace that does not implement IRasterWorkspace raises an
            // InvalidCastException here.
            rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(WorkspaceName, 0);

            // Open the dataset and create its default raster.
            IRasterDataset rasterDataset = rasterWorkspace.OpenRasterDataset(RasterName);
            return rasterDataset.CreateDefaultRaster();
        }

        /// <summary>
        /// Searches the map's standalone tables for an exact, case-sensitive name and returns the
        /// first match as ITable, or null when none matches.
        /// </summary>
        public static ITable GetTable(IMap pMap, string tableName)
        {
            
            IStandaloneTableCollection tblCol = pMap as IStandaloneTableCollection;
            IStandaloneTable inTable;
            ITable outTable = null;

           for (int i = 0; i < tblCol.StandaloneTableCount; i++)
           {
               inTable = tblCol.get_StandaloneTable(i);
               if (inTable.Name == tableName)
               {
                   outTable = (ITable)inTable;
                   return outTable;
               }
           }
           return outTable;
        }
                
        /// <summary>
        /// Top-level layers match by name alone, whatever their type, and a top-level match returns
        /// before any group is searched. Inside groups only feature layers can match, because the
        /// group search is delegated to GetGroupFeatureLayer.
        /// </summary>
        public static ILayer GetLayer(IMap pMap, string inLayerName)
        {
            ILayer inLayer;

            for (int i = 0; i < pMap.LayerCount; i++)
            {
                inLayer = pMap.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == inLayerName)
                    {
                        return inLayer;
                    }
                    else
                    {
                        // Non-group layers whose name differs yield null here and the loop moves
                        // on to the next top-level layer.
                        inLayer = inLayer is ICompositeLayer ? GetGroupFeatureLayer(inLayerName, inLayer as ICompositeLayer) : null;

                        if (inLayer != null)
                            return inLayer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first valid feature layer with this name; top-level layers are visited in
        /// order and each group is searched completely before the next top-level layer is looked
        /// at.
        /// </summary>
        public static IFeatureLayer GetFeatureLayer(IMap pMap, string name)
        {
            ILayer inLayer;
            IFeatureLayer outFCLayer = null;

            for (int i = 0; i < pMap.LayerCount; i++)
            {
                inLayer = pMap.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == name && inLayer is IFeatureLayer)
                        outFCLayer = inLayer as IFeatureLayer;
                    else if (inLayer is ICompositeLayer)
                        outFCLayer = GetGroupFeatureLayer(name, inLayer as ICompositeLayer);

                    if (outFCLayer != null)
                        return outFCLayer;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetFeatureLayer but requiring IGeoFeatureLayer, with group layers handled
        /// by GetGroupGeoFeatureLayer.
        /// </summary>
        public static IGeoFeatureLayer GetGeoFeatureLayer(IMap pMap, string name)
        {
            ILayer inLayer;
            IGeoFeatureLayer outFCLayer = null;

            for (int i = 0; i < pMap.LayerCount; i++)
            {
                inLayer = pMap.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == name && inLayer is IGeoFeatureLayer)
                        outFCLayer = inLayer as IGeoFeatureLayer;
                    else if (inLayer is ICompositeLayer)
                        outFCLayer = GetGroupGeoFeatureLayer(name, inLayer as ICompositeLayer);

                    if (outFCLayer != null)
                        return outFCLayer;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the feature class behind the first feature layer with this name, searching
        /// top-level layers in order and groups depth-first.
        /// </summary>
        public static IFeatureClass GetFeatureClass(IMap pMap, string name)
        {
            ILayer inLayer;
            IFeatureClass fc = null;

            for (int i = 0; i < pMap.LayerCount; i++)
            {
                inLayer = pMap.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == name && inLayer is IFeatureLayer2)
                        fc = (inLayer as IFeatureLayer2).FeatureClass;
                    else if (inLayer is ICompositeLayer)
                        fc = GetGroupFeatureClass(name, inLayer as ICompositeLayer);

                    // Only a non-null class ends the search, so a matching layer that has no
                    // feature class lets the loop go on to later layers.
                    if (fc != null)
                        return fc;
                }
            }
            return null;
        }

        /// <summary>
        /// Group counterpart of GetFeatureClass(IMap, string), with the same first-match order and
        /// the same continuation past layers without a class.
        /// </summary>
        static IFeatureClass GetGroupFeatureClass(string name, ICompositeLayer cplyr)
        {
            ILayer inLayer;
            IFeatureClass outFC = null;

            for (Int32 i = 0; i < cplyr.Count; i++)
            {
                inLayer = cplyr.get_Layer(i);
                if (inLayer.Valid)
                {
                    if (inLayer.Name == name && inLayer is IFeatureLayer2)
                        outFC = (inLayer as IFeatureLayer2).FeatureClass;
                    else if (inLayer is ICompositeLayer)
                        outFC = GetGroupFeatureClass(name, inLayer as ICompositeLayer);

                    if (outFC != null)
                        return outFC;
                }
            }
            return outFC;
        }
        
        /// <summary>
        /// Appends the names of valid feature layers whose shape type is in geometryType, recursing
        /// into groups; the list is not cleared first, so repeated calls accumulate names. Layers
        /// that are neither feature layers nor groups are ignored.
        /// </summary>
        public static void PopulateMapLayersList(object listItems, IMap pMap, params esriGeometryType[] geometryType)
        {
            if (listItems is IList)
            {
                ILayer inLayer;
                Boolean GetAnyInstead = false;
                // The flag is set only for exactly one value equal to esriGeometryAny. With
                // {esriGeometryAny, esriGeometryPoint} it stays false and each layer is tested by
                // EQParam against both values.
                if (geometryType.Length == 1 && geometryType[0] == esriGeometryType.esriGeometryAny)
                   GetAnyInstead = true;

                IList theList = (IList)listItems;

                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    inLayer = pMap.get_Layer(i);
                    if (inLayer.Valid)
                    {
                        if (inLayer is IFeatureLayer2)
                        {
                            if (EQParam((inLayer as IFeatureLayer2).ShapeType, geometryType) || GetAnyInstead)
                                theList.Add(inLayer.Name);
                        }
                        else if (inLayer is ICompositeLayer)
                            PopulateGroupFCList(listItems, inLayer as ICompositeLayer, geometryType);
                    }
                }
            }
        }

        /// <summary>
        /// Default overload: a lone esriGeometryAny makes every valid feature layer in the map
        /// qualify.
        /// </summary>
        public static void PopulateMapLayersList(object listItems, IMap pMap)
        {
            PopulateMapLayersList(listItems, pMap, new esriGeometryType[] { esriGeometryType.esriGeometryAny });
        }
        /// <summary>
        /// Adds the name of every standalone table in the map, with no name filter and no validity
        /// check; ClearList decides whether earlier entries are removed first.
        /// </summary>
        public static void PopulateMapTablesList(object listItems, IMap pMap, Boolean ClearList)
        {
            if (listItems is IList)
            {
                IStandaloneTableCollection tblCol = pMap as IStandaloneTableCollection;
                IStandaloneTable inTable;

                IList theList = (IList)listItems;

                // With ClearList false the new names follow whatever the list already holds.
                if (ClearList)
                    theList.Clear();
                
                for (int i = 0; i < tblCol.StandaloneTableCount; i++)
                {
                    inTable = tblCol.get_StandaloneTable(i);
                    theList.Add(inTable.Name);
                }
            }
        }

        /// <summary>
        /// Looks up a standalone table when getTable is true, otherwise the feature class behind a
        /// layer, and fills the list with fields whose type is in fieldType. The list ends up
        /// cleared either way: by the callee when the lookup succeeds, here when it fails.
        /// </summary>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, Boolean getTable, params esriFieldType[] fieldType)
        {
            IList theList;

            if (listItems is IList)
            {
                theList = listItems as IList;
                ITable inTable;

                if (getTable)
                {
                    inTable = GetTable(pMap, inName);
                    if (inTable != null)
                        PopulateFieldsList(listItems, inTable, fieldType);
                    else
                        theList.Clear();
                }
                else
                {
                    IFeatureClass inFC = GetFeatureClass(pMap, inName);
                    if (inFC != null)
                        PopulateFieldsList(listItems, inFC, fieldType);
                    else
                        theList.Clear();
                }
            }   
        }

        /// <summary>
        /// Same lookup as the overload above but lists every field without a type filter.
        /// </summary>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, Boolean getTable)
        {
            IList theList;

            if (listItems is IList)
            {
                theList = listItems as IList;
                ITable inTable;

                if (getTable)
                {
                    inTable = GetTable(pMap, inName);
                    if (inTable != null)
                        PopulateFieldsList(listItems, inTable);
                    else
                        theList.Clear();
                }
                else
                {
                    IFeatureClass inFC = GetFeatureClass(pMap, inName);
                    if (inFC != null)
                        PopulateFieldsList(listItems, inFC);
                    else
                        theList.Clear();
                }
            }
        }

        /// <summary>
        /// intNumber true keeps small integer and integer fields, false keeps double and single
        /// fields. Example: a Double field appears only when intNumber is false.
        /// </summary>
        public static void PopulateFieldsList(object listItems, IMap pMap, string inName, Boolean getTable, Boolean intNumber)
        {
            if (intNumber == true)
                PopulateFieldsList(listItems, pMap, inName, getTable, esriFieldType.esriFieldTypeSmallInteger, esriFieldType.esriFieldTypeInteger);
            else
                PopulateFieldsList(listItems, pMap, inName, getTable, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle);
        }

        /// <summary>
        /// Recursive group part of PopulateMapLayersList; geometryType is passed down unchanged, so
        /// the any-geometry flag is recomputed identically at each level.
        /// </summary>
        static void PopulateGroupFCList(object listItems, ICompositeLayer cplyr, params esriGeometryType[] geometryType)
        {
            if (listItems is IList)
            {
                ILayer inLayer;
                IList theList = (IList)listItems;

                Boolean GetAnyInstead = false;
                if (geometryType.Length == 1 && geometryType[0] == esriGeometryType.esriGeometryAny)
                  GetAnyInstead = true;

                for (int i = 0; i < cplyr.Count; i++)
                {
                    inLayer = cplyr.get_Layer(i);
                    if (inLayer.Valid)
                    {
                        if (inLayer is IFeatureLayer2)
                        {
                            if (EQParam((inLayer as IFeatureLayer2).ShapeType, geometryType) || GetAnyInstead)
                                theList.Add(inLayer.Name);
                        }
                        else if (inLayer is ICompositeLayer)
                            PopulateGroupFCList(listItems, inLayer as ICompositeLayer, geometryType);
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty leaves the current selection untouched.
        /// </summary>
        public static void SetComboBoxIndex(System.Windows.Forms.ComboBox cboBox, string value)
        {
            if (value == null || value == "")
                return;

            // IndexOf compares with the item objects' equality, so value must equal an item
            // exactly; when absent it returns -1, and setting SelectedIndex to -1 clears the
            // selection.
            cboBox.SelectedIndex = cboBox.Items.IndexOf(value);            
        }

        /// <summary>
        /// Passing a null query filter makes the search cover every feature.
        /// </summary>
        public static int PopulateUniqueValsList(object listItems, IFeatureClass featureClass, string fieldName)
        {
            return PopulateUniqueValsList(listItems, featureClass, fieldName, null);
        }
        /// <summary>
        /// Clears the list, then adds the field's unique values as strings for the features the
        /// filter selects. Returns the number added, 0 when the field is not found, and
        /// int.MinValue when listItems is not an IList, so callers can tell the three apart.
        /// </summary>
        public static int PopulateUniqueValsList(object listItems, IFeatureClass featureClass, string fieldName, IQueryFilter queryFilter)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                theList.Clear();

                int count = 0;

                IFeatureCursor fCursor;

                // The second argument false asks for a non-recycling cursor.
                fCursor = featureClass.Search(queryFilter, false);

                // The field is checked through the cursor before DataStatistics sees it, and the
                // cursor is released on this early return as well.
                if (fCursor.FindField(fieldName) == -1)
                {
                    if (Marshal.IsComObject(fCursor)) Marshal.ReleaseComObject(fCursor);
                    return 0;
                }
                // DataStatistics reads rows from the cursor it is given and collects the distinct
                // values of Field.
                DataStatisticsClass dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                dataStatistics.Cursor = (ICursor)fCursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;

                // With no unique values the enumeration is skipped and count stays 0.
                if (dataStatistics.UniqueValueCount > 0)
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        theList.Add(enumerator.Current.ToString());
                        count++;
                    }
                }
                // Releases the COM cursor immediately instead of leaving it for garbage
                // collection.
                Marshal.ReleaseComObject(fCursor);
                return count;
            }
            else
                return int.MinValue;
        }

        /// <summary>
        /// Table version of the unique value filler: all rows, no field existence check, same
        /// return values as the feature class version.
        /// </summary>
        public static int PopulateUniqueValsList(object listItems, ITable table, string fieldName)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                theList.Clear();

                int count = 0;

                // A null filter passes every row of the table to the statistics.
                ICursor cursor = table.Search(null, false);

                DataStatisticsClass dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                dataStatistics.Cursor = cursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;

                if (dataStatistics.UniqueValueCount > 0)
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        theList.Add(enumerator.Current.ToString());
                        count++;
                    }
                }
                Marshal.ReleaseComObject(cursor);

                return count;
            }
            else
                return int.MinValue;
        }

        /// <summary>
        /// Same as the table overload but wraps each value. Example: LeadingCharacter "'" and
        /// TrailingCharacter "'" turn the value ABC into 'ABC'.
        /// </summary>
        public static int PopulateUniqueValsList(object listItems, ITable table, string fieldName, string LeadingCharacter, string TrailingCharacter)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                theList.Clear();

                int count = 0;

                ICursor cursor = table.Search(null, false);

                DataStatisticsClass dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = fieldName;
                dataStatistics.Cursor = cursor;

                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;

                if (dataStatistics.UniqueValueCount > 0)
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        // String concatenation converts Current to text, so no explicit ToString
                        // is needed here.
                        theList.Add(LeadingCharacter + enumerator.Current + TrailingCharacter);
                        count++;
                    }
                }
                Marshal.ReleaseComObject(cursor);

                return count;
            }
            else
                return int.MinValue;
        }

        /// <summary>
        /// Uses the layer's feature class with no query filter, so every feature of the class
        /// contributes values.
        /// </summary>
        public static int PopulateUniqueValsList(object listItems, IFeatureLayer InFeatueLayer, string fieldName)
        {
            return PopulateUniqueValsList(listItems, InFeatueLayer.FeatureClass, fieldName);
        }
              
        
        /// <summary>
        /// Opens the workspace by path and lists feature classes of every geometry type.
        /// </summary>
        public static void PopulateDbFeatureClassList(object listItems, string WSPath, Boolean showDataSetFCToo)
        {
            PopulateDbFeatureClassList(listItems, WSPath, showDataSetFCToo, new esriGeometryType[] { esriGeometryType.esriGeometryAny });
        }

        public static void PopulateDbFeatureClassList(object listItems, string WSPath, Boolean showDataSetFCToo, params esriGeometryType[] geometryType)
        {
            PopulateDbFeatureClassList(listItems, GetWorkSpace(WSPath), showDataSetFCToo, geometryType);
        }

        public static void PopulateDbFeatureClassList(object listItems, IWorkspace dbWorkspace, Boolean showDataSetFCToo)
        {
            PopulateDbFeatureClassList(listItems, dbWorkspace, showDataSetFCToo, new esriGeometryType[] { esriGeometryType.esriGeometryAny });
        }

        /// <summary>
        /// Clears the list, adds top-level feature classes whose shape type is in geometryType,
        /// then, when showDataSetFCToo is true, classes inside each feature dataset. Names follow
        /// enumeration order with top-level classes first; a null workspace leaves the list empty.
        /// </summary>
        public static void PopulateDbFeatureClassList(object listItems, IWorkspace dbWorkspace, Boolean showDataSetFCToo, params esriGeometryType[] geometryType)
        {
           if (listItems is IList)
           {
               IList theList = (IList)listItems;

               theList.Clear();
           
               Boolean GetAnyInstead = false;
               if (geometryType.Length == 1 && geometryType[0] == esriGeometryType.esriGeometryAny)
                  GetAnyInstead = true;
            
               if (dbWorkspace != null)
               {
                   IEnumDataset datasetCol;
                   datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                   IDataset inDataset = datasetCol.Next();

                   while (inDataset != null)
                   {
                       // Datasets enumerated with esriDTFeatureClass are read as feature classes
                       // to get their shape type.
                       if (EQParam((inDataset as IFeatureClass).ShapeType, geometryType) || GetAnyInstead)
                        {
                            theList.Add(inDataset.Name);
                        }
                        inDataset = datasetCol.Next();
                    }

                    // With false only top-level classes are listed, so classes stored inside
                    // feature datasets are left out.
                    if (showDataSetFCToo == true)
                    {
                        datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                        inDataset = datasetCol.Next();

                        while (inDataset != null)
                        {
                            IFeatureClassContainer inFC = inDataset as IFeatureClassContainer;

                            if (inFC != null)
                            {
                                IEnumFeatureClass enumFC = inFC.Classes;
                                IFeatureClass myFC = enumFC.Next();
                                while (myFC != null)
                                {
                                    IDataset myDataset = myFC as IDataset;
                                    if (EQParam(myFC.ShapeType, geometryType) || GetAnyInstead)
                                    {
                                        theList.Add(myDataset.Name);
                                    }
                                    myFC = enumFC.Next();
                                }
                            }
                            inDataset = datasetCol.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the feature dataset by name and lists all its classes; when the dataset is missing
        /// the list is cleared and stays empty.
        /// </summary>
        public static void PopulateDSFeatureClassList(object listItems, string WSPath, string InFeatureDatasetName)
        {
            IDataset inFTDataset = GetFeatureDataset(WSPath, InFeatureDatasetName);
            PopulateDSFeatureClassList(listItems, inFTDataset, new esriGeometryType[] { esriGeometryType.esriGeometryAny });
        }

        public static void PopulateDSFeatureClassList(object listItems, string WSPath, string InFeatureDatasetName, params esriGeometryType[] geometryType)
        {
            IDataset inFTDataset = GetFeatureDataset(WSPath, InFeatureDatasetName);
            PopulateDSFeatureClassList(listItems, inFTDataset, geometryType);
        }

        public static void PopulateDSFeatureClassList(object listItems, IDataset inDataset)
        {
            PopulateDSFeatureClassList(listItems, inDataset, new esriGeometryType[] { esriGeometryType.esriGeometryAny });
        }

        /// <summary>
        /// Clears the list, then adds the names of classes in the dataset whose shape type is in
        /// geometryType. A null or non-container dataset leaves the list empty.
        /// </summary>
        public static void PopulateDSFeatureClassList(object listItems, IDataset inDataset, params esriGeometryType[] geometryType)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;
                theList.Clear();

                Boolean GetAnyInstead = false;
                if (geometryType.Length == 1 && geometryType[0] == esriGeometryType.esriGeometryAny)
                  GetAnyInstead = true;
            
                if (inDataset != null)
                {
                    IFeatureClassContainer inFC = inDataset as IFeatureClassContainer;

                    if (inFC != null)
                    {
                        IEnumFeatureClass enumFC = inFC.Classes;
                        IFeatureClass myFC = enumFC.Next();
                        while (myFC != null)
                        {
                            IDataset myDataset = myFC as IDataset;
                            if (EQParam(myFC.ShapeType, geometryType) || GetAnyInstead)
                            {
                                theList.Add(myDataset.Name);
                            }
                            myFC = enumFC.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the list and adds the name of every table dataset in the workspace; a null
        /// workspace leaves it empty.
        /// </summary>
        public static void PopulateDbTablesList(object listItems, IWorkspace dbWorkspace)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;
                theList.Clear();
                
                if (dbWorkspace != null)
                {
                    IEnumDataset datasetCol;

                    datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTTable);

                    IDataset inDataset = datasetCol.Next();

                    while (inDataset != null)
                    {
                        theList.Add(inDataset.Name);
                        inDataset = datasetCol.Next();
                    }
                }
            }
        }

        public static void PopulateDbTablesList(object listItems, string WSPath)
        {
            PopulateDbTablesList(listItems, GetWorkSpace(WSPath));
        }

        /// <summary>
        /// Same as PopulateDbTablesList but for feature datasets.
        /// </summary>
        public static void PopulateDbFeatureDatasetList(object listItems, IWorkspace dbWorkspace)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;
                theList.Clear();

                if (dbWorkspace != null)
                {
                    IEnumDataset datasetCol;

                    datasetCol = dbWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);

                    IDataset inDataset = datasetCol.Next();

                    while (inDataset != null)
                    {
                        theList.Add(inDataset.Name);
                        inDataset = datasetCol.Next();
                    }
                }
            }
        }

        public static void PopulateDbFeatureDatasetList(object listItems, string WSPath)
        {
            PopulateDbFeatureDatasetList(listItems, GetWorkSpace(WSPath));
        }

        /// <summary>
        /// Defaults ClearItems to true.
        /// </summary>
        public static void PopulateFieldsList(object listItems, string WSPath, string InName, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, WSPath, InName, fieldType);    
        }

        /// <summary>
        /// Treats InName first as a feature class and then as a table; the feature class lookup
        /// also searches feature datasets, the table lookup does not. When neither exists the list
        /// is cleared even if ClearItems is false.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, string WSPath, string InName, params esriFieldType[] fieldType)
        {
            if (listItems is IList)
            {
                IFeatureClass inFC = GetFeatureClass(WSPath, InName);
                if (inFC != null)
                    PopulateFieldsList(listItems, ClearItems, inFC, fieldType);
                else
                {
                    // Reached only when no feature class of that name exists in the workspace.
                    ITable inTable = GetTable(WSPath, InName);
                    if (inTable != null)
                        PopulateFieldsList(listItems, ClearItems, inTable, fieldType);
                    else
                        (listItems as IList).Clear();
                }
            }
        }

        public static void PopulateFieldsList(object listItems, string WSPath, string InName)
        {
            PopulateFieldsList(listItems, true, WSPath, InName);    
        }

        /// <summary>
        /// Same resolution order as the overload above but lists every field without a type filter.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, string WSPath, string InName)
        {
            if (listItems is IList)
            {
                IFeatureClass inFC = GetFeatureClass(WSPath, InName);
                if (inFC != null)
                    PopulateFieldsList(listItems, ClearItems, inFC);
                else
                {
                    ITable inTable = GetTable(WSPath, InName);
                    if (inTable != null)
                        PopulateFieldsList(listItems, ClearItems, inTable);
                    else
                        (listItems as IList).Clear();
                }
            }
        }

        public static void PopulateFieldsList(object listItems, string WSPath, string InName, Boolean intNumber)
        {
             PopulateFieldsList(listItems, true, WSPath, InName, intNumber);
        }

        /// <summary>
        /// intNumber chooses the field types: small integer and integer for true, double and single
        /// for false.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, string WSPath, string InName, Boolean intNumber)
        {
            if (intNumber == true)
                PopulateFieldsList(listItems, ClearItems, WSPath, InName, esriFieldType.esriFieldTypeSmallInteger, esriFieldType.esriFieldTypeInteger);
            else
                PopulateFieldsList(listItems, ClearItems, WSPath, InName, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle);
        }

        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, InFeatueClass, fieldType);
        }

        /// <summary>
        /// Adds, in field order, the names of fields whose type is in fieldType. An empty fieldType
        /// array adds nothing because EQParam never matches; a null class leaves the list cleared
        /// or unchanged depending on ClearItems.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureClass InFeatueClass, params esriFieldType[] fieldType)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                if (ClearItems)
                    theList.Clear();
            
                if (InFeatueClass != null)
                {
                    IField inField;

                    for (int i = 0; i < InFeatueClass.Fields.FieldCount; i++)
                    {
                        inField = InFeatueClass.Fields.get_Field(i);
                        // Example: fieldType {esriFieldTypeDouble, esriFieldTypeSingle} lists a
                        // Double field but not an Integer one.
                        if (EQParam(inField.Type, fieldType))
                        {
                            theList.Add(inField.Name);
                        }
                    }
                }
            }
        }

        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatureLayer)
        {
            PopulateFieldsList(listItems, true, InFeatureLayer);
        }

        /// <summary>
        /// Resolves to the IFeatureClass overload without a type filter, so every field of the
        /// layer's class is listed.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureLayer InFeatueLayer)
        {
            PopulateFieldsList(listItems, ClearItems, InFeatueLayer.FeatureClass);
        }

        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureLayer2 InFeatueLayer)
        {
            PopulateFieldsList(listItems, ClearItems, InFeatueLayer.FeatureClass);
        }

        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatueLayer, Boolean intNumber)
        {
            PopulateFieldsList(listItems, true, InFeatueLayer, intNumber);
        }

        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureLayer InFeatueLayer, Boolean intNumber)
        {
            PopulateFieldsList(listItems, ClearItems, InFeatueLayer.FeatureClass, intNumber);
        }

        public static void PopulateFieldsList(object listItems, IFeatureLayer InFeatueLayer, params esriFieldType[] fieldType)
        {
           PopulateFieldsList(listItems, true, InFeatueLayer, fieldType);
        }

        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureLayer InFeatueLayer, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, ClearItems, InFeatueLayer.FeatureClass, fieldType);
        }    
 
        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass)
        {
            PopulateFieldsList(listItems, true, InFeatueClass);
        }
        
        /// <summary>
        /// Lists every field of the class in order; a null class adds nothing.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureClass InFeatueClass)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                if (ClearItems)
                    theList.Clear();
            
                if (InFeatueClass != null)
                {
                    IField inField;

                    for (int i = 0; i < InFeatueClass.Fields.FieldCount; i++)
                    {
                        inField = InFeatueClass.Fields.get_Field(i);
                        theList.Add(inField.Name);
                    }
                }
            }
        }

        public static void PopulateFieldsList(object listItems, IFeatureClass InFeatueClass, Boolean intNumber)
        {
            PopulateFieldsList(listItems, true, InFeatueClass, intNumber);
        }

        public static void PopulateFieldsList(object listItems, Boolean ClearItems, IFeatureClass InFeatueClass, Boolean intNumber)
        {
            if (intNumber == true)
                PopulateFieldsList(listItems, ClearItems, InFeatueClass, esriFieldType.esriFieldTypeSmallInteger, esriFieldType.esriFieldTypeInteger);
            else
                PopulateFieldsList(listItems, ClearItems, InFeatueClass, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle);
        }

        public static void PopulateFieldsList(object listItems, ITable InTable, params esriFieldType[] fieldType)
        {
            PopulateFieldsList(listItems, true, InTable, fieldType);
        }

        /// <summary>
        /// Table equivalent of the typed feature class filler, with the same ClearItems and
        /// empty-array behaviour.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, ITable InTable, params esriFieldType[] fieldType)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                if (ClearItems)
                    theList.Clear();
            
                if (InTable != null)
                {
                    IField inField;

                    for (int i = 0; i < InTable.Fields.FieldCount; i++)
                    {
                        inField = InTable.Fields.get_Field(i);
                        if (EQParam(inField.Type,fieldType))
                        {
                            theList.Add(inField.Name);
                        }
                    }
                }
            }
        }

        public static void PopulateFieldsList(object listItems, ITable InTable)
        {
            PopulateFieldsList(listItems, true, InTable);
        }

        /// <summary>
        /// Appends without clearing, wrapping each field name. Example: LeadingCharacter "[" and
        /// TrailingCharacter "]" turn field NAME into "[NAME]".
        /// </summary>
        public static void PopulateFieldsList(object listItems, ITable InTable, string LeadingCharacter, string TrailingCharacter)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                IField inField;

                for (int i = 0; i < InTable.Fields.FieldCount; i++)
                {
                    inField = InTable.Fields.get_Field(i);
                    theList.Add(LeadingCharacter + inField.Name + TrailingCharacter);
                }
            }
        }

        /// <summary>
        /// Lists every field of the table in order; a null table adds nothing.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, ITable InTable)
        {
            if (listItems is IList)
            {
                IList theList = (IList)listItems;

                if (ClearItems)
                    theList.Clear();
            
                if (InTable != null)
                {
                    IField inField;

                    for (int i = 0; i < InTable.Fields.FieldCount; i++)
                    {
                        inField = InTable.Fields.get_Field(i);
                        theList.Add(inField.Name);
                    }
                }
            }
        }

        public static void PopulateFieldsList(object listItems, ITable InTable, Boolean intNumber)
        {
            PopulateFieldsList(listItems, true, InTable, intNumber);
        }

        /// <summary>
        /// Same integer versus floating choice as the other intNumber overloads, applied to a
        /// table.
        /// </summary>
        public static void PopulateFieldsList(object listItems, Boolean ClearItems, ITable InTable, Boolean intNumber)
        {
            if (intNumber == true)
                PopulateFieldsList(listItems, ClearItems, InTable, esriFieldType.esriFieldTypeSmallInteger, esriFieldType.esriFieldTypeInteger);
            else
                PopulateFieldsList(listItems, ClearItems, InTable, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeSingle);
        }

        /// <summary>
        /// Splits a full path into workspace, optional feature dataset and class name using the
        /// same rule as GetTable(string). Example "C:\x.gdb\ds\roads": pieces
        /// ["C:","x.gdb","ds","roads"], the piece at Count-3 is "x.gdb", so FDName is "ds" and
        /// nameLen 3; FCName is "roads"; path length 17 gives Substring(0, 17-3-5-1=8) =
        /// "C:\x.gdb".
        /// </summary>
        public static void ParseTextName(string path, ref string WSName, ref string FDName, ref string FCName)
        {
            ArrayList theArray = new ArrayList();
            
            theArray = getPathPieces(path);
            // The last piece is always taken as the class name.
            FCName = (string)theArray[theArray.Count - 1];

            int nameLen = 0;

            // Example without a dataset, "C:\x.gdb\roads": three pieces, the piece at Count-3 is
            // "C:" with no geodatabase extension, so nameLen stays 0 and WSName becomes
            // Substring(0, 14-0-5-1=8) = "C:\x.gdb".
            if (theArray.Count > 2)
            {
                string test = theArray[theArray.Count - 3].ToString();
                if (test.ToLower().IndexOf(".gdb") > -1 || test.ToLower().IndexOf(".mdb") > -1)
                {
                    nameLen = theArray[theArray.Count - 2].ToString().Length + 1;
                    FDName = theArray[theArray.Count - 2].ToString();
                }
            }

            // FDName is assigned only when the dataset layout is detected; otherwise it keeps
            // whatever value the caller passed in by ref.
            WSName = path.Substring(0, path.Length - nameLen - FCName.Length - 1);
        }

         /// <summary>
         /// Returns true when checkObj equals any element of checkParams read as an Array, and
         /// false for an empty array.
         /// </summary>
         private static Boolean EQParam(object checkObj, Object checkParams)
        {
            foreach (object item in (checkParams as Array))
            {
                // Boxed enum values compare by enum type and value, so esriFieldTypeInteger
                // matches only an esriFieldTypeInteger element, never another enum's member with
                // the same number.
                if (checkObj.Equals(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
