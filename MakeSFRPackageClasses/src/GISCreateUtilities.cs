using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoDatabaseDistributed;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using ESRI.ArcGIS.DataSourcesRaster;

namespace MakeSFRPackageClasses
{
    /// <summary>
    /// Most caught failures here are reported through a MessageBox and turned into null, false or
    /// -1 rather than thrown, so callers must check return values.
    /// </summary>
    public static class GISCreateUtilities
    {
        /// <summary>
        /// Creates and returns an in-memory workspace
        /// </summary>
        /// <param name="workspaceNameString"></param>
        /// <returns></returns>
        public static IFeatureWorkspace CreateInMemoryFeatureWorkspace(string workspaceNameString)
        {
            // The parent folder is empty because an in-memory workspace has no location on disk.
            IWorkspaceFactory workspaceFactory = new InMemoryWorkspaceFactoryClass();
            IWorkspaceName workspaceName = workspaceFactory.Create("", workspaceNameString, null, 0);
            return (IFeatureWorkspace)((IName)workspaceName).Open();
        }

        public static IFeatureClass CreateInMemoryFeatureClass(string name, esriGeometryType geometryType)
        {
            //Create an unknown spatial reference with a domain specified
            ISpatialReference spatialReference = new UnknownCoordinateSystemClass();
            // X and Y both range from -10000 to 100000, so a geometry at x = 150000 falls outside
            // the domain and cannot be stored in this class.
            spatialReference.SetDomain(-10000, 100000, -10000, 100000);

            // A new in-memory workspace is requested on every call, always named "tempxWS".
            IFeatureWorkspace featureWorkspace = GISCreateUtilities.CreateInMemoryFeatureWorkspace("tempxWS");

            // Use IFieldsEdit.AddField to add each field needed in the attribute table.
            IFieldsEdit fieldsEdit = new FieldsClass();

            // Create the Shape field.
            IFieldEdit fieldEdit = new FieldClass();
            IGeometryDefEdit geomDef = new GeometryDefClass();

            // Assign geometry type and spatial reference to the geometry definition
            geomDef.GeometryType_2 = geometryType;
            geomDef.SpatialReference_2 = spatialReference;

            fieldEdit = new FieldClass();
            fieldEdit.Name_2 = "SHAPE";
            fieldEdit.AliasName_2 = "SHAPE";
            fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            // This is the class's only field, and its name must match the shape field name passed
            // to CreateFeatureClass below.
            fieldEdit.GeometryDef_2 = geomDef;

            // Add field to fields collection
            fieldsEdit.AddField(fieldEdit);

            // Use IFeatureWorkspace.CreateFeatureClass to create the feature class.
            return featureWorkspace.CreateFeatureClass(name, fieldsEdit, null, null,
                esriFeatureType.esriFTSimple, "SHAPE", "");
        }

        /// <summary>
        /// Returns a workspace to an existing path or creates a new one if it doesn't exist.
        /// </summary>
        /// <param name="FolderName"></param>
        /// <param name="DatabaseName"></param>
        /// <returns></returns>
        public static IWorkspace GetOrCreateGeodatabase(string FolderName, string DatabaseName, string schemaPath, ISpatialReference newSpRef, bool isFileGeodatabase)
        {
            // Folder and name are joined with a backslash, so "C:\models" and "sfr" give
            // "C:\models\sfr"; the extension is added by the overload below.
            return GISCreateUtilities.GetOrCreateGeodatabase(FolderName + @"\" + DatabaseName, schemaPath, newSpRef, isFileGeodatabase);
        }

        /// <summary>
        /// Returns a workspace to an existing path or creates a new one if it doesn't exist.
        /// </summary>
        /// <param name="FullDatabaseName"></param>
        /// <returns></returns>
        public static IWorkspace GetOrCreateGeodatabase(string FullDatabaseName, string schemaPath, ISpatialReference newSpRef, bool isFileGeodatabase)
        {
            // A file geodatabase is a folder ending in ".gdb" and is tested with Directory.Exists.
            // The extension comparison ignores case, so "Model.GDB" keeps its name.
            if (isFileGeodatabase) // file geodatabase must have ".gdb" extension
            {
                // FullDatabaseName must have at least four characters, or Substring throws
                // ArgumentOutOfRangeException. "C:\m\sfr" becomes "C:\m\sfr.gdb".
                if (FullDatabaseName.Substring(FullDatabaseName.Length - 4, 4).ToLower() != ".gdb")
                {
                    FullDatabaseName = FullDatabaseName + ".gdb";
                }
                // Check for geodatabase existence.  If it doesn't exist, create it.
                if (!Directory.Exists(FullDatabaseName))
                {
                    // Creation runs only when the folder is missing; an existing geodatabase is
                    // opened as it is, and schemaPath and newSpRef are ignored. The result of
                    // MakeFileGDB is discarded, so GetWorkSpace runs either way.
                    GISCreateUtilities.MakeFileGDB(FullDatabaseName, schemaPath, newSpRef);
                }
            }
            else
            {
                // personal and SDE geodatabase must have ".mdb" extension
                if (FullDatabaseName.Substring(FullDatabaseName.Length - 4, 4).ToLower() != ".mdb")
                {
                    FullDatabaseName = FullDatabaseName + ".mdb";
                }

                // Check for geodatabase existence.  If it doesn't exist, create it.

                if (!File.Exists(FullDatabaseName))
                {
                    // A personal geodatabase is a single file, hence File.Exists rather than
                    // Directory.Exists. An existing file is opened as it is, without schema or
                    // spatial reference changes.
                    GISCreateUtilities.MakePGDB(FullDatabaseName, schemaPath, newSpRef);
                }
            }
            return GISBrowseUtilities.GetWorkSpace(FullDatabaseName);
        }

        /// <summary>
        /// Generates a database at the named location
        /// </summary>
        /// <param name="FullGeoDatabaseName">Complete path to the new geodatabase - should include extension (.mdb or .gdb)</param>
        /// <param name="isFileGeodatabase">eSRI Geodatabase Type - true for file gdb</param>
        /// <returns></returns>
        public static bool MakeGeoDatabase(string FullGeoDatabaseName, bool isFileGeodatabase)
        {
            // Only isFileGeodatabase selects the format; the extension in the name does not.
            if (isFileGeodatabase)
            {
                return MakeFileGDB(FullGeoDatabaseName);
            }
            else
            {
                return MakePGDB(FullGeoDatabaseName);
            }
        }

        /// <summary>
        /// Generates a database at the named location
        /// </summary>
        /// <param name="FullGeoDatabaseName">Complete path to the new geodatabase - should include extension (.mdb or .gdb)</param>
        /// <param name="FullSchemaPath">The is the XML schema file to load into the new geodatabase.  Can be blank string.</param>
        /// <param name="isFileGeodatabase">ESRI Type: true for file geodatabase</param>
        /// <returns></returns>
        public static bool MakeGeoDatabase(string FullGeoDatabaseName, string FullSchemaPath, ISpatialReference setSpatialReference, bool isFileGeodatabase)
        {
            if (isFileGeodatabase)
            {
                return MakeFileGDB(FullGeoDatabaseName, FullSchemaPath, setSpatialReference);
            }
            else
            {
                return MakePGDB(FullGeoDatabaseName, FullSchemaPath, setSpatialReference);
            }
        }

        public static bool MakeGeoDatabase(string FolderName, string DatabaseName, string schemaPath, ISpatialReference newSpRef, bool isFileGeodatabase)
        {
            if (isFileGeodatabase)
            {
                return MakeFileGDB(FolderName, DatabaseName, schemaPath, newSpRef);
            }
            else
            {
                return MakePGDB(FolderName, DatabaseName, schemaPath, newSpRef);
            }
        }

        /// <summary>
        /// Creates a personal geodatabase.  Returns true if successful.
        /// </summary>
        /// <param name="FullDBPath"></param> A complete way to the database, including the database name.
        /// <returns></returns>
        public static bool MakePGDB(string FullDBPath)
        {
            // FileInfo splits the path, e.g. "C:\models\sfr.mdb" into folder "C:\models" and name
            // "sfr.mdb"; a relative path is first resolved against the current directory.
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            ISpatialReference newSpRef = null;
            // An empty schema path means no import, and the null reference leaves spatial
            // references untouched.
            return MakePGDB(FolderName, DatabaseName, "", newSpRef);
        }

        public static bool MakePGDB(string FullDBPath, string FullSchemaPath)
        {
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            ISpatialReference newSpRef = null;
            return MakePGDB(FolderName, DatabaseName, FullSchemaPath, newSpRef);
        }

        public static bool MakePGDB(string FullDBPath, string FullSchemaPath, ISpatialReference setSpatialReference)
        {
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            return MakePGDB(FolderName, DatabaseName, FullSchemaPath, setSpatialReference);
        }

        /// <summary>
        /// Creates a personal geodatabase.  Returns true if successful.
        /// </summary>
        /// <param name="FolderName"></param>
        /// <param name="DatabaseName"></param>
        /// <returns></returns>
        private static bool MakePGDB(string FolderName, string DatabaseName, string schemaPath, ISpatialReference newSpRef)
        {
            try
            {
                // Any name containing ".mdb" anywhere, in any case, is kept as given; otherwise the
                // extension is appended, so "sfr" becomes "sfr.mdb".
                if (!DatabaseName.ToLower().Contains(".mdb"))
                {
                    DatabaseName = DatabaseName + ".mdb";
                }
                var fileInfo = new FileInfo(FolderName + @"\" + DatabaseName);
                // An existing file is never overwritten or opened; the method returns false, the
                // same result as a failure.
                if (fileInfo.Exists)
                {
                    return false;
                }

                IWorkspace workspace;
                IWorkspaceFactory workspaceFactory;
                workspaceFactory = new AccessWorkspaceFactoryClass();
                IWorkspaceName workspaceName;
                workspaceName = workspaceFactory.Create(FolderName, DatabaseName, null, 0);
                workspace = (IWorkspace)((IName)workspaceName).Open();

                // An empty schemaPath gives an empty database and no spatial reference changes,
                // even when newSpRef is set. A null schemaPath is not equal to "" and reaches the
                // importer.
                if (schemaPath != "")
                {
                    GdbImporter importer = new GdbImporter();
                    IEnumNameMapping mapping;
                    // The name mapping is generated against the new, empty workspace and then
                    // handed to ImportWorkspace, so both calls must use the same schema file and
                    // workspace.
                    importer.GenerateNameMapping(schemaPath, workspace, out mapping);

                    // The final true imports the schema only; data rows in the XML are not loaded.
                    importer.ImportWorkspace(schemaPath, mapping, workspace, true);

                    if (newSpRef != null)
                    {
                        // Only feature datasets and raster catalogs are reassigned; feature
                        // classes outside a feature dataset keep the spatial reference given in
                        // the schema. Unlike the file geodatabase version, no domains are copied
                        // from newSpRef here.
                        IEnumDataset fcEnum = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                        IDataset ds = fcEnum.Next();

                        while (ds != null)
                        {
                            if (ds is IGeoDatasetSchemaEdit2)
                            {
                                IGeoDatasetSchemaEdit2 gdse = ds as IGeoDatasetSchemaEdit2;
                                if (gdse.CanAlterSpatialReference) gdse.AlterSpatialReference(newSpRef);
                            }

                            ds = fcEnum.Next();
                        }

                        fcEnum = workspace.get_Datasets(esriDatasetType.esriDTRasterCatalog);
                        ds = fcEnum.Next();

                        while (ds != null)
                        {
                            if (ds is IGeoDatasetSchemaEdit2)
                            {
                                IGeoDatasetSchemaEdit2 gdse = ds as IGeoDatasetSchemaEdit2;
                                if (gdse.CanAlterSpatialReference) gdse.AlterSpatialReference(newSpRef);
                            }

                            ds = fcEnum.Next();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad schema file, is shown with its stack trace and
                // reported as false. A database created before the failure stays on disk, so a
                // retry with the same name returns false at the existence check.
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Creates a file geodatabase.  Returns true if successful.
        /// </summary>
        /// <param name="FullDBPath"></param> A complete way to the database, including the database name.
        /// <returns></returns>
        public static bool MakeFileGDB(string FullDBPath)
        {
            // Same split as for personal geodatabases: "C:\models\sfr.gdb" gives folder
            // "C:\models" and name "sfr.gdb".
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            ISpatialReference newSpRef = null;
            return MakeFileGDB(FolderName, DatabaseName, "", newSpRef);
        }

        /// <summary>
        /// Creates a file geodatabase.  Returns true if successful.
        /// </summary>
        /// <param name="FullDBPath"></param> A complete way to the database, including the database name.
        /// <returns></returns>
        public static bool MakeFileGDB(string FullDBPath, string FullSchemaPath)
        {
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            ISpatialReference newSpRef = null;
            return MakeFileGDB(FolderName, DatabaseName, FullSchemaPath, newSpRef);
        }

        public static bool MakeFileGDB(string FullDBPath, string FullSchemaPath, ISpatialReference setSpatialReference)
        {
            FileInfo fileInfo = new FileInfo(FullDBPath);
            String FolderName = fileInfo.DirectoryName;
            string DatabaseName = fileInfo.Name;
            return MakeFileGDB(FolderName, DatabaseName, FullSchemaPath, setSpatialReference);
        }

        /// <summary>
        /// Creates a file geodatabase.  Returns true if successful.
        /// </summary>
        /// <param name="FolderName"></param>
        /// <param name="DatabaseName"></param>
        /// <returns></returns>
        private static bool MakeFileGDB(string FolderName, string DatabaseName, string schemaPath, ISpatialReference newSpRef)
        {
            try
            {
                // Any name containing ".gdb" anywhere, in any case, is kept as given; otherwise
                // "Model" becomes "Model.gdb".
                if (!DatabaseName.ToLower().Contains(".gdb"))
                {
                    DatabaseName = DatabaseName + ".gdb";
                }
                // A file geodatabase is a folder, so its existence is tested with DirectoryInfo
                // rather than FileInfo.
                var fileInfo = new DirectoryInfo(FolderName + @"\" + DatabaseName);
                if (fileInfo.Exists)
                {
                    return false;
                }

                IWorkspace workspace;
                IWorkspaceFactory2 workspaceFactory;
                workspaceFactory = new FileGDBWorkspaceFactoryClass();
                IWorkspaceName workspaceName;
                workspaceName = workspaceFactory.Create(FolderName, DatabaseName, null, 0);
                workspace = (IWorkspace)((IName)workspaceName).Open();


                if (schemaPath != "")
                {
                    GdbImporter importer = new GdbImporter();
                    IEnumNameMapping mapping;
                    importer.GenerateNameMapping(schemaPath, workspace, out mapping);

                    importer.ImportWorkspace(schemaPath, mapping, workspace, true);

                    if (newSpRef != null)
                    {
                        // set the spatial reference of the feature datasets and raster catalogs in the database

                        IEnumDataset fcEnum = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                        IDataset ds = fcEnum.Next();

                        double x1, y1, x2, y2;
                        double z1, z2;
                        while (ds != null)
                        {
                            // The XY and Z domains of newSpRef are read before
                            // AlterSpatialReference so the same bounds can be written onto each
                            // dataset's reference afterwards.
                            newSpRef.GetDomain(out x1, out x2, out y1, out y2);
                            newSpRef.GetZDomain(out z1, out z2);
                            // set spatial reference of the feature dataset
                            if (ds is IGeoDatasetSchemaEdit)
                            {
                                IGeoDatasetSchemaEdit gdse = ds as IGeoDatasetSchemaEdit;
                                // A dataset that reports it cannot alter its spatial reference
                                // keeps the one from the XML schema, and no error is raised.
                                if (gdse.CanAlterSpatialReference) gdse.AlterSpatialReference(newSpRef);
                            }
                            // set the domains of the dataset's spatial reference
                            IGeoDataset igds = ds as IGeoDataset;
                            var x = igds.SpatialReference;
                            // Each feature dataset gets the XY and Z domains of newSpRef, whether
                            // or not AlterSpatialReference was allowed to run on it.
                            igds.SpatialReference.SetDomain(x1, x2, y1, y2);
                            igds.SpatialReference.SetZDomain(z1, z2);

                            ds = fcEnum.Next();
                        }

                        // This step expects the imported schema to contain a feature dataset named
                        // "Simulation" whenever newSpRef is given.
                        IGeoDataset simGISgrid = (IGeoDataset)GISBrowseUtilities.GetFeatureDataset(workspace, "Simulation");
                        simGISgrid.SpatialReference.GetDomain(out x1, out x2, out y1, out y2);

                        fcEnum = workspace.get_Datasets(esriDatasetType.esriDTRasterCatalog);
                        ds = fcEnum.Next();

                        while (ds != null)
                        {
                            if (ds is IGeoDatasetSchemaEdit2)
                            {
                                double xMin, xMax, yMin, yMax, zMin, zMax;
                                // Raster catalogs are handled like the feature datasets above:
                                // domains read from newSpRef, the reference altered when allowed,
                                // then the domains set on the catalog's reference. Unlike that
                                // loop, nothing at all is set when the catalog lacks
                                // IGeoDatasetSchemaEdit2.
                                newSpRef.GetDomain(out xMin, out xMax, out yMin, out yMax);
                                newSpRef.GetZDomain(out zMin, out zMax);
                                IGeoDatasetSchemaEdit2 gdse = ds as IGeoDatasetSchemaEdit2;
                                if (gdse.CanAlterSpatialReference) gdse.AlterSpatialReference(newSpRef);

                                IGeoDataset igdr = ds as IGeoDataset;
                                ISpatialReference sp = igdr.SpatialReference;
                                sp.SetDomain(xMin, xMax, yMin, yMax);
                                sp.SetZDomain(zMin, zMax);
                                sp.GetDomain(out xMin, out xMax, out yMin, out yMax);
                            }

                            ds = fcEnum.Next();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are shown with the exception source instead of a stack trace and
                // reported as false; a database created before the failure stays on disk.
                MessageBox.Show(ex.Message + "\n" + ex.Source);
                return false;
            }
        }

        /// <summary>
        /// Creates a featureclass. Returns the featureclass created, or an existing one.
        /// </summary>
        /// <param name="workspace"></param>IWorkspace2 provides the CreateFeatureClass method.
        /// <param name="featureDataset"></param>The featureDataset into which the featureClass will be placed.  Can be null.
        /// <param name="featureClassName"></param>The name of the featureClass to be created.
        /// <param name="fields"></param>The fields in the featureClass.  Can be null.
        /// <param name="CLSID"></param>The ID of the featureClass.  Can be null.
        /// <param name="CLSEXT"></param>The ID of any featureClass extensions.  Can be null.
        /// <param name="strConfigKeyword"></param>The featureClass keyword.  Usually a blank string.
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(IWorkspace2 workspace, IFeatureDataset featureDataset,
            string featureClassName, IFields fields, UID CLSID, UID CLSEXT, string strConfigKeyword)
        {
            // Ensure featureClassName exists
            if (featureClassName == "")
            {
                // An empty name returns null without touching the workspace; a null name is not
                // caught by this test.
                return null;
            }
            IFeatureClass featureClass;
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)workspace; // Explicit Cast

            // By now, the featureClass has been tested for existence.  This returns existing featureclass.
            if (workspace.get_NameExists(esriDatasetType.esriDTFeatureClass, featureClassName))
            {
                // The existing class is returned as is; the fields, feature dataset and class IDs
                // passed in are ignored, so a class with different fields is not altered.
                featureClass = pFeatureWorkspace.OpenFeatureClass(featureClassName);
                return featureClass;
            }

            // Assign the class ID for the feature class.  Leave CLSEXT null unless you
            // want to extend your feature class (for example, with a topology).
            if (CLSID == null)
            {
                CLSID = new UIDClass();
                // Default class ID for simple features when none is given; CLSEXT is passed on as
                // received.
                CLSID.Value = "esriGeoDatabase.Feature";
            }

            IObjectClassDescription objectClassDescription = new FeatureClassDescriptionClass();

            // If you are accepting the default fields, you can pass a null fields object into
            // CreateFeatureClass.
            if (fields == null)
            {
                // With no fields supplied, the required fields of a feature class description are
                // used, and the loop below finds their geometry field.
                fields = objectClassDescription.RequiredFields;
            }

            // Locate the shape field.
            // In this project, we will assume the first field of type esriFieldTypeGeometry is a shape.
            string shapeFieldName = "";
            // The first geometry field becomes the shape field. If there is none, the shape field
            // name stays "" and is passed on unchanged.
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry)
                {
                    shapeFieldName = fields.get_Field(i).Name;
                    break;
                }
            }

            // Create the simple feature class in the geodatabase.
            if (featureDataset == null)       // No feature dataset specified.
            {
                featureClass = pFeatureWorkspace.CreateFeatureClass(featureClassName, fields, CLSID,
                    CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, strConfigKeyword);
            }
            else
            {
                featureClass = featureDataset.CreateFeatureClass(featureClassName, fields, CLSID,
                    CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, strConfigKeyword);
            }

            return featureClass;
        }

        /// <summary>
        /// Creates a featureclass. Returns the featureclass created, or an existing one.
        /// </summary>
        /// <param name="workspace"></param>This does not have the IWorkspace2 method CreateFeatureClass.
        /// <param name="featureDataset"></param>The featureDataset into which the featureClass will be placed.  Can be null.
        /// <param name="featureClassName"></param>The name of the featureClass to be created.
        /// <param name="fields"></param>The fields in the featureClass.  Can be null.
        /// <param name="CLSID"></param>The ID of the featureClass.  Can be null.
        /// <param name="CLSEXT"></param>The ID of any featureClass extensions.  Can be null.
        /// <param name="strConfigKeyword"></param>The featureClass keyword.  Usually a blank string.
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(IWorkspace workspace, IFeatureDataset featureDataset,
            string featureClassName, IFields fields, UID CLSID, UID CLSEXT, string strConfigKeyword)
        {
            // Ensure featureClassName exists
            if (featureClassName == "")
            {
                return null;
            }
            IFeatureClass featureClass;
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)workspace; // Explicit Cast

            // By now, the featureClass has been tested for existence.  This returns existing featureclass.
            if (File.Exists(Path.Combine(workspace.PathName, featureClassName)) || File.Exists(Path.Combine(workspace.PathName, featureClassName + ".shp")))
            {
                // Existence is judged by the shapefile in the workspace folder: for "C:\data" and
                // "rivers.shp" or "rivers" the test finds "C:\data\rivers.shp".
                featureClass = pFeatureWorkspace.OpenFeatureClass(featureClassName);
                return featureClass;
            }

            // Assign the class ID for the feature class.  Leave CLSEXT null unless you
            // want to extend your feature class (for example, with a topology).
            if (CLSID == null)
            {
                CLSID = new UIDClass();
                CLSID.Value = "esriGeoDatabase.Feature";
            }

            IObjectClassDescription objectClassDescription = new FeatureClassDescriptionClass();

            // If you are accepting the default fields, you can pass a null fields object into
            // CreateFeatureClass.
            if (fields == null)
            {
                fields = objectClassDescription.RequiredFields;
            }

            // Locate the shape field.
            // In this project, we will assume the first field of type esriFieldTypeGeometry is a shape.
            string shapeFieldName = "";
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry)
                {
                    shapeFieldName = fields.get_Field(i).Name;
                    break;
                }
            }

            // Create the simple feature class in the geodatabase.
            if (featureDataset == null)       // No feature dataset specified.
            {
                featureClass = pFeatureWorkspace.CreateFeatureClass(featureClassName, fields, CLSID,
                    CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, strConfigKeyword);
            }
            else
            {
                featureClass = featureDataset.CreateFeatureClass(featureClassName, fields, CLSID,
                    CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, strConfigKeyword);
            }

            return featureClass;
        }

        public static IFeatureClass CreateFeatureClass(IWorkspace2 workspace, IFeatureDataset featureDataset, string featureClassName, IFields fields)
        {
            return CreateFeatureClass(workspace, featureDataset, featureClassName, fields, null, null, "");
        }
        public static IFeatureClass CreateFeatureClass(IWorkspace2 workspace, string featureClassName, IFields fields)
        {
            return CreateFeatureClass(workspace, null, featureClassName, fields, null, null, "");
        }
        public static IFeatureClass CreateFeatureClass(IWorkspace2 workspace, string featureClassName)
        {
            return CreateFeatureClass(workspace, null, featureClassName, null, null, null, "");
        }
        /// <summary>
        /// Create a new shape featureclass
        /// </summary>
        /// <param name="workspacePath">The full path as a String</param>
        /// <param name="featureClassName">The name of the featureclass to create</param>
        /// <returns>Returns the featureclass</returns>
        public static IFeatureClass CreateFeatureClass(string workspacePath, string featureClassName)
        {
            // A workspace that is not an IWorkspace2 becomes null through the as cast, and the
            // existence check inside then throws NullReferenceException.
            return CreateFeatureClass(GISBrowseUtilities.GetWorkSpace(workspacePath) as IWorkspace2, null, featureClassName, null, null, null, "");
        }
        public static IFeatureClass CreateFeatureClass(string workspacePath, string featureClassName, IFields fields)
        {
            return CreateFeatureClass(GISBrowseUtilities.GetWorkSpace(workspacePath) as IWorkspace2, null, featureClassName, fields, null, null, "");
        }
        public static IFeatureClass CreateShapeFeatureClass(string workspacePath, string featureClassName, IFields fields)
        {
            // Passes a plain IWorkspace, so the file-name existence check of the IWorkspace
            // overload is used instead of get_NameExists.
            return CreateFeatureClass(GISBrowseUtilities.GetWorkSpace(workspacePath), null, featureClassName, fields, null, null, "");
        }

        /// <summary>
        /// Creates a table.  Returns the given table, or an existing one.
        /// </summary>
        /// <param name="workspace"></param>IWorkspace2 provides the CreateTable method.
        /// <param name="tableName"></param>The name of the table to be created.
        /// <param name="fields"></param>The fields in the table.  Can be null.
        /// <returns></returns>
        public static ITable CreateTable(IWorkspace2 workspace, string tableName, IFields fields)
        {
            UID CLSID = new UIDClass();
            if (workspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)workspace;

            // By now, the tableName has been tested for existence. This returns existing table.
            if (workspace.get_NameExists(esriDatasetType.esriDTTable, tableName))
            {
                // An existing table is returned unchanged, and the fields argument is ignored.
                return pFeatureWorkspace.OpenTable(tableName);
            }

            // Assign the class ID for the table.
            CLSID.Value = "esriGeoDatabase.Object";

            // Class ID "esriGeoDatabase.Object" gives a plain object class; with null fields, the
            // required fields of an object class description are used.
            IObjectClassDescription objectClassDescription = new ObjectClassDescriptionClass();

            // If you are accepting the default fields, you can pass a null fields object into
            // CreateTable.
            if (fields == null)
            {
                fields = objectClassDescription.RequiredFields;
            }

            // Create the table in the geodatabase.
            return pFeatureWorkspace.CreateTable(tableName, fields, CLSID, null, "");
        }

        /// <summary>
        /// Creates a table.  Returns the given table, or an existing one.
        /// </summary>
        /// <param name="workspace"></param>The workspace in which the table is created.
        /// <param name="tableName"></param>The name of the table to be created.
        /// <param name="fields"></param>The fields in the table.  Can be null.
        /// <returns></returns>
        public static ITable CreateDBFTable(IWorkspace workspace, string tableName, IFields fields)
        {
            UID CLSID = new UIDClass();
            if (workspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)workspace;

            // By now, the tableName has been tested for existence. This returns existing table.
            if (System.IO.File.Exists(System.IO.Path.Combine(workspace.PathName, tableName)) || System.IO.File.Exists(System.IO.Path.Combine(workspace.PathName, tableName + ".dbf")))
            {
                // Existence is tested by file name in the workspace folder, so "flows.dbf" and
                // "flows" both find "flows.dbf".
                return pFeatureWorkspace.OpenTable(tableName);
            }

            // Assign the class ID for the table.
            CLSID.Value = "esriGeoDatabase.Object";

            IObjectClassDescription objectClassDescription = new ObjectClassDescriptionClass();

            // If you are accepting the default fields, you can pass a null fields object into
            // CreateTable.
            if (fields == null)
            {
                fields = objectClassDescription.RequiredFields;
            }

            // Create the table in the workspace.
            return pFeatureWorkspace.CreateTable(tableName, fields, CLSID, null, "");
        }

        /// <summary>
        /// Creates a table with the required fields only.  Returns the given table, or an existing one.
        /// </summary>
        /// <param name="workspace"></param>IWorkspace2 provides the CreateTable method.
        /// <param name="tableName"></param>The name of the table to be created.
        /// <returns></returns>
        public static ITable CreateTable(IWorkspace2 workspace, string tableName)
        {
            return CreateTable(workspace, tableName, null);
        }

        public static ITable CreateTable(string workspacePath, string tableName)
        {
            return CreateTable(GISBrowseUtilities.GetWorkSpace(workspacePath) as IWorkspace2, tableName, null);
        }
        public static ITable CreateDBFTable(string workspacePath, string tableName, IFields fields)
        {
            // The path is opened as a shapefile workspace, so workspacePath must be a folder and
            // the table is created in it.
            return CreateDBFTable(new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass().OpenFromFile(workspacePath, 0), tableName, fields);
        }

        /// <summary>
        /// Adds a field to a table if it does not have one with that name.
        /// Returns the index of the new or existing field.
        /// </summary>
        /// <param name="TableToCheck"></param> The enriched table to be modified.
        /// <param name="FieldName"></param> The name of the field to be added.
        /// <param name="FieldType"></param> The esriFieldType of the field to be added.
        /// <returns></returns>
        public static int FindOrCreateField(ITable TableToCheck, string FieldName, esriFieldType FieldType)
        {
            // A null or empty name shows a message and returns -1 without touching the table.
            if (FieldName == null | FieldName == "")
            {
                MessageBox.Show("Field Name not set", "Error");
                return -1;
            }
            int index = TableToCheck.FindField(FieldName);

            // An existing field is reused whatever its type; a field found with a type other than
            // FieldType is not changed.
            if (index > -1)
            {
                return index;
            }

            FieldClass avField = new FieldClass();
            IFieldEdit avFieldEdit = (IFieldEdit)avField;
            // Type_2 and Name_2 are the interop setters for IFieldEdit's Type and Name.
            avFieldEdit.Type_2 = FieldType;
            avFieldEdit.Name_2 = FieldName;
            IField avIField = (IField)avField;

            try
            {
                // A failed AddField shows a message, and FindField below then returns -1, so
                // callers must check for -1 on both failure paths.
                TableToCheck.AddField(avIField);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding field.  " + ex.Message);
            }

            return TableToCheck.FindField(FieldName);
        }

        /// <summary>
        /// Adds a field to the given IField collection.
        /// </summary>
        /// <param name="Fields"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldType"></param>
        public static void AddField(ref IFields Fields, string FieldName, esriFieldType FieldType)
        {
            // Fields must also implement IFieldsEdit; otherwise EditableFields is null and the
            // overload below throws NullReferenceException.
            IFieldsEdit EditableFields = Fields as IFieldsEdit;
            AddField(ref EditableFields, FieldName, FieldType );
        }
        public static void AddField(ref IFieldsEdit FieldsEdit, string FieldName, esriFieldType FieldType)
        {
            // Only name and type are set; length and other properties keep FieldClass defaults.
            // Text fields needing a length go through AddStringField.
            IField field = new FieldClass();
            (field as IFieldEdit2).Name_2 = FieldName;
            (field as IFieldEdit2).Type_2 = FieldType;
            FieldsEdit.AddField(field);
        }

        /// <summary>
        /// Adds a string field to the given IField collection.
        /// </summary>
        /// <param name="Fields"></param>
        /// <param name="FieldName"></param>
        /// <param name="Length"></param>
        public static void AddStringField(ref IFields Fields, string FieldName, int Length)
        {
            IFieldsEdit EditableFields = Fields as IFieldsEdit;
            AddStringField(ref EditableFields, FieldName, Length);
        }
        public static void AddStringField(ref IFieldsEdit FieldsEdit, string FieldName, int Length)
        {
            IField field = new FieldClass();
            (field as IFieldEdit2).Name_2 = FieldName;
            (field as IFieldEdit2).Type_2 = esriFieldType.esriFieldTypeString;
            (field as IFieldEdit2).Length_2 = Length;
            FieldsEdit.AddField(field);
        }

        public static void AddGeometryField(ref IFields Fields, esriGeometryType GeometryType)
        {
            IFieldsEdit EditableFields = Fields as IFieldsEdit;
            // The default spatial reference is an unknown coordinate system with no domain set
            // here, unlike the one in CreateInMemoryFeatureClass.
            ISpatialReference SpatialReference = new UnknownCoordinateSystemClass();
            AddGeometryField(ref EditableFields, GeometryType, SpatialReference);
        }
        public static void AddGeometryField(ref IFieldsEdit FieldsEdit, esriGeometryType GeometryType)
        {
            ISpatialReference SpatialReference = new UnknownCoordinateSystemClass();
            AddGeometryField(ref FieldsEdit, GeometryType, SpatialReference);
        }

        public static void AddGeometryField(ref IFields Fields, esriGeometryType GeometryType, ISpatialReference SpatialReference)
        {
            IFieldsEdit EditableFields = Fields as IFieldsEdit;
            AddGeometryField(ref EditableFields, GeometryType, SpatialReference);
        }

        /// <summary>
        /// Adds a geometry field to the IFieldEdit collection with given geometry type and spatial reference.
        /// </summary>
        /// <param name="FieldsEdit"></param>
        /// <param name="GeometryType"></param>
        /// <param name="SpatialReference"></param>
        public static void AddGeometryField(ref IFieldsEdit FieldsEdit, esriGeometryType GeometryType, ISpatialReference SpatialReference)
        {
            IGeometryDef GeometryDef = new GeometryDefClass();
            (GeometryDef as IGeometryDefEdit).GeometryType_2 = GeometryType;
            (GeometryDef as IGeometryDefEdit).SpatialReference_2 = SpatialReference;

            // The geometry field is always named "SHAPE", whatever geometry type is given.
            IField field = new FieldClass();
            (field as IFieldEdit2).Name_2 = "SHAPE";
            (field as IFieldEdit2).Type_2 = esriFieldType.esriFieldTypeGeometry;
            (field as IFieldEdit2).GeometryDef_2 = GeometryDef;
            FieldsEdit.AddField(field);
        }

        /// <summary>
        /// Adds an index to the selected table on the given field with the given index name, ascending/descending tag, and tag for
        /// unique field entries.
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="FieldName"></param>
        /// <param name="IndexName"></param>
        /// <param name="IsAscending"></param>
        /// <param name="IsUnique"></param>
        public static void AddIndex(ITable Table, string FieldName, string IndexName, bool IsAscending, bool IsUnique)
        {
            IFields editableFields = new FieldsClass();
            IFieldsEdit fieldsEdit = (IFieldsEdit)editableFields;
            // The collection is sized to one slot before set_Field(0) writes into it.
            fieldsEdit.FieldCount_2 = 1;

            int fieldIndex = Table.FindField(FieldName);

            // A missing field shows a message and returns without an index; the caller gets no
            // other sign of the failure.
            if (fieldIndex == -1)
            {
                MessageBox.Show(FieldName + " is not in the table.  Index not created.");
                return;
            }

            IField FieldToIndex = Table.Fields.get_Field(fieldIndex);

            fieldsEdit.set_Field(0, FieldToIndex);

            IIndex newIndex = new IndexClass();
            (newIndex as IIndexEdit).Fields_2 = editableFields;
            (newIndex as IIndexEdit).Name_2 = IndexName;
            (newIndex as IIndexEdit).IsAscending_2 = IsAscending;
            (newIndex as IIndexEdit).IsUnique_2 = IsUnique;
            
            // Exceptions from Table.AddIndex are not caught here and reach the caller.
            Table.AddIndex(newIndex);
        }

        public static void AddIndex(IFeatureClass featureClass, string FieldName, string IndexName, bool IsAscending, bool IsUnique)
        {
            AddIndex(featureClass as ITable, FieldName, IndexName, IsAscending, IsUnique);
        }

        /// <summary>
        /// Returns true if there is an index on the selected field in the given table.
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool FieldHasIndex(IFeatureClass featureClass, string fieldName)
        {
            return FieldHasIndex((ITable)featureClass, fieldName);
        }
        /// <summary>
        /// Returns true if there is an index on the selected field in the given table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool FieldHasIndex(ITable table, string fieldName)
        {
            var theEnum = table.Indexes.FindIndexesByFieldName(fieldName);
            // True as soon as the enumeration yields one index for the field.
            return theEnum.Next() != null;
        }

        /// <summary>
        /// Returns an array sized to the current indices on the featureClass.
        /// For a local database workspace of the given factory class, fills it with the indices
        /// and removes those indices from the featureClass.
        /// </summary>
        /// <param name="workspaceFactoryType"></param>
        /// <param name="wsfClass"></param>
        /// <param name="featureClass"></param>
        /// <returns></returns>
        public static IIndex[] StoreAndRemoveIndices(esriWorkspaceType workspaceFactoryType, string wsfClass, ref IFeatureClass featureClass)
        {
            // The array is sized before any deletion, so a class with three indices always yields
            // a three-element array, filled or not.
            IIndex[] storedIndices = new IIndex[featureClass.Indexes.IndexCount];
            // Indices are copied out and deleted only for a local database workspace whose factory
            // class string equals this value. For any other workspace the array keeps its full
            // size, every entry stays null, and the feature class is left as it was.
            if (workspaceFactoryType == esriWorkspaceType.esriLocalDatabaseWorkspace && wsfClass == "{71FE75F0-EA0C-4406-873E-B7D53748AE7E}")
            {
                for (int i = 0; i < featureClass.Indexes.IndexCount; i++)
                {
                    storedIndices[i] = featureClass.Indexes.get_Index(i);
                }
                // Remove those indices to speed things up
                for (int i = 0; i < storedIndices.Length; i++)
                {
                    // Every index is copied in the first loop and deleted in this second one,
                    // because deleting inside the first loop would shrink IndexCount and shift the
                    // positions that get_Index(i) reads.
                    featureClass.DeleteIndex(storedIndices[i]);
                }
            }
            return storedIndices;
        }
        /// <summary>
        /// Add the indices back into the featureClass.
        /// </summary>
        /// <param name="workspaceFactoryType"></param>
        /// <param name="wsfClass"></param>
        /// <param name="storedIndices"></param>
        /// <param name="featureClass"></param>
        public static void RestoreIndices(esriWorkspaceType workspaceFactoryType, string wsfClass, IIndex[] storedIndices, ref IFeatureClass featureClass)
        {
            // This test must match the one in StoreAndRemoveIndices exactly. Called with the same
            // two arguments, it re-adds only indices that were actually removed and never sees the
            // null entries the other branch leaves.
            if (workspaceFactoryType == esriWorkspaceType.esriLocalDatabaseWorkspace && wsfClass == "{71FE75F0-EA0C-4406-873E-B7D53748AE7E}")
            {
                for (int i = 0; i < storedIndices.Length; i++)
                {
                    featureClass.AddIndex(storedIndices[i]);
                }
            }
        }

        /// <summary>
        /// Joins the given table to the given featurelayer on the given fields.
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="layerField"></param>
        /// <param name="joinTable"></param>
        /// <param name="tableField"></param>
        public static void JoinTableToLayer(IFeatureLayer featureLayer, string layerField, ITable joinTable, string tableField)
        {
            // The layer's display table is cast to a feature class and becomes the destination;
            // the join table, wrapped in a StandaloneTable, is the origin.
            IObjectClass layerClass = (featureLayer as IDisplayTable).DisplayTable as IFeatureClass;

            IStandaloneTable standaloneTable = new StandaloneTableClass();
            standaloneTable.Table = joinTable;
            IObjectClass tableClass = (standaloneTable as IDisplayTable).DisplayTable as IObjectClass;
            // Arguments follow the factory's order: origin class and its key field, then
            // destination class and its foreign key field, so tableField goes with the join
            // table and layerField with the layer. The relationship exists only in memory,
            // and the left outer join keeps every layer feature, with null join fields where no
            // row matches.
            IRelationshipClass relClass = new MemoryRelationshipClassFactoryClass().Open(
                "TabletoLayer", tableClass, tableField,
                layerClass, layerField, "forward", "backward",
                esriRelCardinality.esriRelCardinalityOneToMany);
            (featureLayer as IDisplayRelationshipClass).DisplayRelationshipClass(relClass, esriJoinType.esriLeftOuterJoin);
        }

        /// <summary>
        /// Creates and returns a feature dataset
        /// </summary>
        /// <param name="name"></param>
        /// <param name="workspace"></param>
        /// <param name="spatialReference"></param>
        /// <returns></returns>
        public static IFeatureDataset CreateFeatureDataset(string name, IWorkspace workspace, ISpatialReference spatialReference)
        {
            if (workspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeaturework;
            pFeaturework = workspace as IFeatureWorkspace;
            try
            {
                // Any failure shows a generic message and returns null; the exception text is
                // dropped.
                return pFeaturework.CreateFeatureDataset(name, spatialReference);
            }
            catch (Exception)
            {
                MessageBox.Show("Error creating featureDataset.");
                return null;
            }
        }

        /// <summary>
        /// Creates and returns a simple relationship class between two features classes in the specified feature dataset.
        /// </summary>
        /// <param name="featureDataset"></param>
        /// <param name="originFeatureClass"></param>
        /// <param name="destinationFeatureClass"></param>
        /// <param name="relClassName"></param>
        /// <param name="cardinality"></param>
        /// <param name="notification"></param>
        /// <param name="originPrimaryKey"></param>
        /// <param name="destPrimaryKey"></param>
        /// <returns></returns>
        public static IRelationshipClass CreateSimpleRelationshipClass(IFeatureDataset featureDataset, IFeatureClass originFeatureClass, IFeatureClass destinationFeatureClass, string relClassName, esriRelCardinality cardinality, esriRelNotification notification, string originPrimaryKey, string destPrimaryKey)
        {
            // featureDataset must implement IRelationshipClassContainer; otherwise the container
            // is null and the call below throws NullReferenceException, which the COMException
            // handler does not catch.
            IRelationshipClassContainer relationshipClassContainer = featureDataset as IRelationshipClassContainer;
            IObjectClass originObjectClass = originFeatureClass;
            IObjectClass destinationObjectClass = destinationFeatureClass;
            IDataset originFDS = originFeatureClass as IDataset;
            IDataset destFDS = destinationFeatureClass as IDataset;
            try
            {
                // Forward label is the destination class name, backward label the origin name. The
                // false, false and null make a simple, non-composite, non-attributed relationship.
                // destPrimaryKey goes in the origin-foreign-key slot, the field in the destination
                // class that holds the origin key; the two empty strings are the destination keys,
                // used only by attributed relationships.
                return relationshipClassContainer.CreateRelationshipClass(relClassName, originObjectClass, destinationObjectClass, destFDS.Name, originFDS.Name, cardinality, notification, false, false, null, originPrimaryKey, "", destPrimaryKey, "");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COM errors are shown and turned into null; other exceptions reach the
                // caller.
                MessageBox.Show("Error creating relationship class. " + ex.Message);
                return null;
            }
        }

    }
}
