// Stand-in for ArcObjects: a shapefile workspace, i.e. a folder of shapefiles and dBASE tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Opens each folder once per full path and hands out one table object per file, replacing it
    /// when its files changed on disk. Feature classes are listed from .shp files and tables from
    /// .dbf files without a matching .shp. An edit session only delays the writing of shapefiles.
    /// </summary>
    internal class ShapefileWorkspace : IWorkspace, IFeatureWorkspace, IWorkspaceEdit
    {
        static readonly Dictionary<string, ShapefileWorkspace> workspaces = new Dictionary<string, ShapefileWorkspace>();
        /// <summary>Open tables by file path; as in ArcObjects, opening a dataset again gives the same object (unless its files changed on disk).</summary>
        static readonly Dictionary<string, DbfTable> tables = new Dictionary<string, DbfTable>();
        internal bool editing;
        internal readonly HashSet<DbfTable> dirty = new HashSet<DbfTable>();

        ShapefileWorkspace(string path) { PathName = path; }

        internal static ShapefileWorkspace Open(string folder)
        {
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException("Not a folder: " + folder);
            string path = Path.GetFullPath(Path.Combine(folder, "."));
            if (!workspaces.TryGetValue(path, out var ws)) workspaces[path] = ws = new ShapefileWorkspace(path);
            return ws;
        }

        public string PathName { get; }

        DbfTable Get(string file, bool featureClass)
        {
            if (!tables.TryGetValue(file, out var t) || !t.Fresh) tables[file] = t = featureClass ? new FeatureClass(this, file) : new DbfTable(this, file);
            return t;
        }

        string FilePath(string name, string ext)
        {
            string x = Path.GetExtension(name);
            if (x != "" && !x.Equals(ext, StringComparison.OrdinalIgnoreCase)) throw new ArgumentException(name + " is not a " + ext + " file");
            return Path.Combine(PathName, x == "" ? name + ext : name);
        }

        DbfTable Open(string name, bool featureClass)
        {
            string file = FilePath(name, featureClass ? ".shp" : ".dbf");
            if (!File.Exists(file)) throw new FileNotFoundException("Not found: " + file, file);
            return Get(file, featureClass);
        }

        DbfTable Create(DbfTable t, IFields fields)
        {
            t.Create(fields);
            return tables[t.path] = t;
        }

        public IEnumDataset get_Datasets(esriDatasetType datasetType)
        {
            var files = Directory.GetFiles(PathName).OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
            bool Is(string f, string ext) => Path.GetExtension(f).Equals(ext, StringComparison.OrdinalIgnoreCase);
            IEnumerable<IDataset> found = datasetType == esriDatasetType.esriDTFeatureClass ? files.Where(f => Is(f, ".shp")).Select(f => Get(f, true))
                : datasetType == esriDatasetType.esriDTTable ? files.Where(f => Is(f, ".dbf") && !File.Exists(Path.ChangeExtension(f, ".shp"))).Select(f => Get(f, false))
                : Enumerable.Empty<IDataset>();
            return new DatasetEnum(found.GetEnumerator());
        }

        public IFeatureClass OpenFeatureClass(string name) => (IFeatureClass)Open(name, true);
        public ITable OpenTable(string name) => Open(name, false);
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => (IFeatureClass)Create(new FeatureClass(this, FilePath(name, ".shp")), fields);
        public ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword) => Create(new DbfTable(this, FilePath(name, ".dbf")), fields);
        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference) => throw StandIn.NotHeld("A feature dataset");

        /// <summary>Inside an edit session shapefile edits are written when the session stops (dBASE tables are written at every Store).</summary>
        public void StartEditing(bool withUndoRedo) => editing = true;

        public void StopEditing(bool saveEdits)
        {
            editing = false;
            foreach (var t in dirty) if (saveEdits) t.Save(); else t.recs = null;
            dirty.Clear();
        }

        class DatasetEnum : IEnumDataset
        {
            readonly IEnumerator<IDataset> e;
            internal DatasetEnum(IEnumerator<IDataset> e) { this.e = e; }
            public IDataset Next() => e.MoveNext() ? e.Current : null;
        }
    }
}
