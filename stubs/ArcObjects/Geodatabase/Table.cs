// Stand-in for ArcObjects: dBASE tables and shapefile feature classes of a folder workspace, their rows and cursors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shp.Writers;
using NG = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>A dBASE table. Field 0 is the OID (0-based record number); the file's fields follow.</summary>
    internal class DbfTable : ITable, IObjectClass, IDataset
    {
        /// <summary>
        /// Each table keeps all its records in memory as value arrays. They are loaded from the
        /// dBASE file on first use, and a feature class also puts its .shp shapes in column 1. A
        /// stamp of the files' sizes and write times is kept alongside. A Row holds a copy of one
        /// record. Store puts that copy back and rewrites the files, or, for a shapefile inside an
        /// edit session, marks the class to be written when the session stops. Cursors walk the
        /// record numbers that a filter matches.
        /// </summary>
        internal readonly ShapefileWorkspace ws;
        internal readonly string path;
        internal FieldsClass flds;
        internal List<object[]> recs;
        string stamp;

        internal DbfTable(ShapefileWorkspace ws, string path) { this.ws = ws; this.path = path; }

        internal virtual int First => 1;
        internal virtual bool ZAware => false;
        string DbfPath => Path.ChangeExtension(path, ".dbf");
        List<FieldClass> DbfFields => flds.list.Skip(First).Cast<FieldClass>().ToList();
        string Stamp() => string.Join("|", new[] { path, DbfPath }.Select(p => new FileInfo(p)).Select(f => f.Exists ? f.Length + ":" + f.LastWriteTimeUtc.Ticks : "-"));
        /// <summary>False once the files changed on disk since this object last read or wrote them.</summary>
        internal bool Fresh => recs == null || stamp == Stamp();

        void Init(IFields given)
        {
            flds = new FieldsClass();
            flds.AddField(new FieldClass { Name = First == 1 ? "OID" : "FID", Type = esriFieldType.esriFieldTypeOID });
            if (this is FeatureClass fc)
                flds.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass { GeometryType = fc.ShapeType, SpatialReference = fc.SpatialReference } });
            for (int i = 0; given != null && i < given.FieldCount; i++)
            {
                var f = given.get_Field(i);
                if (f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry) flds.AddField(Dbf.Define(f));
            }
        }

        internal void Load()
        {
            if (recs != null) return;
            Init(null);
            recs = Dbf.Read(DbfPath, flds);
            ReadShapes();
            stamp = Stamp();
        }

        internal virtual void ReadShapes() { }

        internal virtual void Create(IFields fields)
        {
            Init(fields);
            recs = new List<object[]>();
            Save();
        }

        internal virtual void Save()
        {
            Dbf.Write(DbfPath, DbfFields, recs, First);
            stamp = Stamp();
        }

        internal virtual void Store(Row r)
        {
            recs[r.OID] = (object[])r.v.Clone();
            Dbf.Put(DbfPath, DbfFields, recs, r.OID, First);
            stamp = Stamp();
        }

        internal object Coerce(int i, object value)
        {
            var f = (FieldClass)flds.list[i];
            return f.Type != esriFieldType.esriFieldTypeGeometry ? Dbf.Coerce(f, value) : value == null ? null : GeometryBridge.ToNts((IGeometry)value).Copy();
        }

        internal object Val(int oid, int field) => field == 0 ? oid : recs[oid][field];

        internal IEnumerable<int> Select(IQueryFilter filter)
        {
            Load();
            var match = Query.Predicate(this, filter);
            for (int i = 0, n = recs.Count; i < n; i++) if (match(i)) yield return i;
        }

        public string Name => Path.GetFileNameWithoutExtension(path);
        public virtual string Category => "dBASE Table";
        public IWorkspace Workspace => ws;
        public IFields Fields { get { Load(); return flds; } }
        public int FindField(string name) => Fields.FindField(name);
        public string OIDFieldName => Fields.get_Field(0).Name;
        /// <summary>
        /// The recycling flag is ignored: each NextRow gives a new Row, whereas a recycling cursor
        /// in ArcObjects hands back the same row object each time.
        /// </summary>
        public ICursor Search(IQueryFilter filter, bool recycling) => new Cursor(this, Select(filter));
        public int RowCount(IQueryFilter filter) => Select(filter).Count();
        public IRow GetRow(int oid) { Load(); return new Row(this, oid); }

        public IRow CreateRow()
        {
            Load();
            var v = new object[flds.FieldCount];
            for (int i = First; i < v.Length; i++) v[i] = Coerce(i, null);
            recs.Add(v);
            return new Row(this, recs.Count - 1);
        }

        /// <summary>
        /// These members throw here, whereas an ArcObjects table lists its indexes and can add a
        /// field or add or delete an index.
        /// </summary>
        public IIndexes Indexes => throw StandIn.NotHeld();
        public void AddField(IField field) => throw StandIn.NotHeld();
        public void AddIndex(IIndex index) => throw StandIn.NotHeld();
        public void DeleteIndex(IIndex index) => throw StandIn.NotHeld();
    }

    /// <summary>A shapefile: FID, Shape, then the fields of its dBASE file.</summary>
    internal class FeatureClass : DbfTable, IFeatureClass, IGeoDataset
    {
        ShapeType type;
        readonly Lazy<ISpatialReference> sr;

        internal FeatureClass(ShapefileWorkspace ws, string path) : base(ws, path)
        {
            sr = new Lazy<ISpatialReference>(() => GeometryBridge.SpatialReferenceFromPrj(Path.ChangeExtension(path, ".prj")));
        }

        internal override int First => 2;
        internal override bool ZAware => type.HasZ();
        public override string Category => "Shapefile Feature Class";
        public string ShapeFieldName => "Shape";
        public ISpatialReference SpatialReference => sr.Value;

        public esriGeometryType ShapeType
        {
            get
            {
                if (type == NetTopologySuite.IO.Esri.ShapeType.NullShape) type = Shapefile.GetShapeType(path);
                return type.IsPoint() ? esriGeometryType.esriGeometryPoint : type.IsMultiPoint() ? esriGeometryType.esriGeometryMultipoint
                    : type.IsPolyLine() ? esriGeometryType.esriGeometryPolyline : type.IsPolygon() ? esriGeometryType.esriGeometryPolygon : esriGeometryType.esriGeometryNull;
            }
        }

        internal override void ReadShapes()
        {
            using (var s = File.OpenRead(path))
            using (var r = NetTopologySuite.IO.Esri.Shp.Shp.OpenRead(s, null))
            {
                type = r.ShapeType;
                for (int i = 0; r.Read(); i++)
                {
                    if (i == recs.Count) recs.Add(new object[flds.FieldCount]);
                    recs[i][1] = r.Geometry;
                }
            }
        }

        internal override void Create(IFields fields)
        {
            var def = Enumerable.Range(0, fields.FieldCount).Select(fields.get_Field).First(f => f.Type == esriFieldType.esriFieldTypeGeometry).GeometryDef;
            var g = def.GeometryType;
            type = g == esriGeometryType.esriGeometryPoint ? NetTopologySuite.IO.Esri.ShapeType.Point : g == esriGeometryType.esriGeometryMultipoint ? NetTopologySuite.IO.Esri.ShapeType.MultiPoint
                : g == esriGeometryType.esriGeometryPolyline ? NetTopologySuite.IO.Esri.ShapeType.PolyLine : NetTopologySuite.IO.Esri.ShapeType.Polygon;
            string prj = GeometryBridge.PrjText(def.SpatialReference), prjPath = Path.ChangeExtension(path, ".prj");
            if (prj != null) File.WriteAllText(prjPath, prj); else File.Delete(prjPath);
            base.Create(fields);
        }

        internal override void Save()
        {
            var f = NG.GeometryFactory.Default;
            var shapes = recs.Select(v => (NG.Geometry)v[1]);
            using (var shp = File.Create(path))
            using (var shx = File.Create(Path.ChangeExtension(path, ".shx")))
            {
                if (type.IsPoint()) Write(new ShpPointWriter(shp, shx, type), shapes, g => g as NG.Point ?? NG.Point.Empty);
                else if (type.IsMultiPoint()) Write(new ShpMultiPointWriter(shp, shx, type), shapes, g => g as NG.MultiPoint ?? (g is NG.Point p ? f.CreateMultiPoint(new[] { p }) : NG.MultiPoint.Empty));
                else if (type.IsPolyLine()) Write(new ShpPolyLineWriter(shp, shx, type), shapes, g => g as NG.MultiLineString ?? (g is NG.LineString l ? f.CreateMultiLineString(new[] { l }) : NG.MultiLineString.Empty));
                else Write(new ShpPolygonWriter(shp, shx, type), shapes, g => g as NG.MultiPolygon ?? (g is NG.Polygon p ? f.CreateMultiPolygon(new[] { p }) : NG.MultiPolygon.Empty));
            }
            base.Save();
        }

        static void Write<T>(ShpWriter<T> w, IEnumerable<NG.Geometry> shapes, Func<NG.Geometry, T> shape) where T : NG.Geometry
        {
            using (w) foreach (var g in shapes) w.Write(shape(g));
        }

        internal override void Store(Row r)
        {
            recs[r.OID] = (object[])r.v.Clone();
            if (ws.editing) ws.dirty.Add(this); else Save();
        }

        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool recycling) => new Cursor(this, Select(filter));
        public int FeatureCount(IQueryFilter filter) => RowCount(filter);
        public IFeature GetFeature(int oid) => (IFeature)GetRow(oid);
        public IFeature CreateFeature() => (IFeature)CreateRow();
    }

    internal class Row : IFeature
    {
        readonly DbfTable t;
        internal readonly object[] v;
        internal Row(DbfTable t, int oid) { this.t = t; OID = oid; v = (object[])t.recs[oid].Clone(); }

        public int OID { get; }
        public IFields Fields => t.flds;
        public object get_Value(int index) => index == 0 ? OID : v[index] is NG.Geometry g ? GeometryBridge.FromNts(g.Copy(), t.ZAware) : v[index];
        public void set_Value(int index, object value) => v[index] = t.Coerce(index, value);
        public RowValues Value => new RowValues(this);
        public void Store() => t.Store(this);
        public IGeometry Shape { get => (IGeometry)get_Value(1); set => set_Value(1, value); }
        public IGeometry ShapeCopy => Shape;
    }

    internal class Cursor : ICursor, IFeatureCursor
    {
        readonly DbfTable t;
        readonly IEnumerator<int> oids;
        internal Cursor(DbfTable t, IEnumerable<int> oids) { this.t = t; this.oids = oids.GetEnumerator(); }
        public IRow NextRow() => oids.MoveNext() ? new Row(t, oids.Current) : null;
        public IFeature NextFeature() => (IFeature)NextRow();
        public int FindField(string name) => t.FindField(name);
    }
}
