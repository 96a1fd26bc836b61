// Stand-in for ArcObjects: Geoprocessor runs the tools of Tools.cs on shapefiles with NetTopologySuite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.Index.Strtree;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using NetTopologySuite.LinearReferencing;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;

namespace ESRI.ArcGIS.Geoprocessor
{
    using Geometry = NetTopologySuite.Geometries.Geometry;

    /// <summary>
    /// Execute runs six tools on shapefile paths: delete, copy, drop fields, two-input intersect,
    /// multipart to singlepart, and spatial join. A dataset object is turned into its folder and
    /// name plus .shp. Apart from delete, each tool reads whole shapefiles into memory through
    /// NetTopologySuite and writes its output after deleting that output's sidecar files. New
    /// output field names are cut to 10 characters and given numbered suffixes when already used.
    /// </summary>
    public class Geoprocessor
    {
        /// <summary>
        /// OverwriteOutput is not read: outputs are always replaced, whereas ArcObjects fails on an
        /// existing output when it is false.
        /// </summary>
        public bool OverwriteOutput { get; set; }
        public bool AddOutputsToMap { get; set; }
        public bool TemporaryMapLayers { get; set; }

        static readonly string[] Files = { ".shp", ".shx", ".dbf", ".prj", ".cpg", ".sbn", ".sbx", ".qix", ".shp.xml" };

        // A shapefile in memory; row i (0-based) is the feature with OID i.
        class Layer
        {
            public string Name, Prj;
            public ShapeType Type;
            public Encoding Enc;
            public List<DbfField> Fields;
            public List<Geometry> Shapes = new List<Geometry>();
            public List<object[]> Rows = new List<object[]>();
            public void Add(Geometry g, object[] v) { Shapes.Add(g); Rows.Add(v); }
        }

        public void Execute(IGPProcess process, object trackCancel)
        {
            switch (process)
            {
                case Delete t: Remove(PathOf(t.in_data)); break;
                case Copy t: CopyFiles(PathOf(t.in_data), PathOf(t.out_data)); break;
                case DeleteField t: DropFields(PathOf(t.in_table), t.drop_field.ToString()); break;
                case Intersect t: IntersectAll(t.in_features.ToString(), PathOf(t.out_feature_class)); break;
                case MultipartToSinglepart t: Explode(PathOf(t.in_features), PathOf(t.out_feature_class)); break;
                case SpatialJoin t: Join(PathOf(t.target_features), PathOf(t.join_features), PathOf(t.out_feature_class)); break;
                // Any other tool throws here, while the ArcObjects Geoprocessor runs the whole
                // toolbox.
                default: throw new NotSupportedException(process.GetType().Name);
            }
        }

        static string PathOf(object o)
        {
            if (o is string s) return s;
            IDataset ds = (IDataset)o;
            return Path.Combine(ds.Workspace.PathName, ds.Name + ".shp");
        }

        static void Remove(string path)
        {
            foreach (string e in Files) File.Delete(Path.ChangeExtension(path, e));
        }

        static void CopyFiles(string from, string to)
        {
            if (!File.Exists(from)) throw new FileNotFoundException("Copy: input not found", from);
            Remove(to);
            foreach (string e in Files)
                if (File.Exists(Path.ChangeExtension(from, e))) File.Copy(Path.ChangeExtension(from, e), Path.ChangeExtension(to, e));
        }

        static Layer Read(string path)
        {
            using (var r = Shapefile.OpenRead(path))
            {
                var l = new Layer { Name = Path.GetFileNameWithoutExtension(path), Prj = r.Projection, Type = r.ShapeType, Enc = r.Encoding,
                    Fields = Enumerable.Range(0, r.Fields.Count).Select(i => r.Fields[i]).ToList() };
                while (r.Read(out bool deleted)) l.Add(r.Geometry, r.Fields.GetValues());
                return l;
            }
        }

        static void Write(string path, Layer l)
        {
            Remove(path);
            using (var w = Shapefile.OpenWrite(path, new ShapefileWriterOptions(l.Type, l.Fields.ToArray()) { Projection = l.Prj, Encoding = l.Enc }))
                for (int i = 0; i < l.Rows.Count; i++)
                {
                    w.Geometry = l.Shapes[i];
                    for (int k = 0; k < l.Fields.Count; k++) w.Fields[k].Value = l.Rows[i][k] ?? Blank(l.Fields[k]);
                    w.Write();
                }
        }

        // Shapefiles have no nulls: blank text, 0 for numbers (NTS would also number a null "Id" field).
        static object Blank(DbfField f) => f.FieldType == DbfType.Character ? "" : f.FieldType == DbfType.Numeric || f.FieldType == DbfType.Float ? (object)0 : null;

        // An output layer shaped like l, without rows.
        static Layer Like(Layer l, List<DbfField> fields) => new Layer { Prj = l.Prj, Type = l.Type, Enc = l.Enc, Fields = fields };

        // The field f under a new name, same type, length and decimals.
        static DbfField Clone(DbfField f, string name) => (DbfField)(f.GetType().GetConstructor(new[] { typeof(string), typeof(int), typeof(int) }) != null
            ? Activator.CreateInstance(f.GetType(), name, f.Length, f.NumericScale) : Activator.CreateInstance(f.GetType(), name, f.Length));

        // name cut to 10 characters, with _1, _2... when already used (case-insensitive); added to used.
        static string Unique(string name, List<string> used)
        {
            string n = name.Length > 10 ? name.Substring(0, 10) : name;
            for (int k = 1; used.Contains(n, StringComparer.OrdinalIgnoreCase); k++)
                n = name.Substring(0, Math.Min(name.Length, 9 - k.ToString().Length)) + "_" + k;
            used.Add(n);
            return n;
        }

        static DbfField OidField(string name, List<string> used) => new DbfNumericInt32Field(Unique(name, used), 9);

        static List<DbfField> Copies(Layer l, List<string> used) => l.Fields.Select(f => Clone(f, Unique(f.Name, used))).ToList();

        static STRtree<int> Index(Layer l)
        {
            var t = new STRtree<int>();
            for (int i = 0; i < l.Shapes.Count; i++)
                if (l.Shapes[i] != null && !l.Shapes[i].IsEmpty) t.Insert(l.Shapes[i].EnvelopeInternal, i);
            return t;
        }

        static int Dim(ShapeType t) => t.ToString().StartsWith("PolyLine") ? 1 : t.ToString().StartsWith("Polygon") ? 2 : 0;

        static void DropFields(string path, string dropList)
        {
            Layer l = Read(path);
            var drop = new HashSet<string>(dropList.Split(';').Select(s => s.Trim()), StringComparer.OrdinalIgnoreCase);
            int[] keep = Enumerable.Range(0, l.Fields.Count).Where(i => !drop.Contains(l.Fields[i].Name)).ToArray();
            Layer o = Like(l, keep.Select(i => l.Fields[i]).ToList());
            for (int i = 0; i < l.Rows.Count; i++) o.Add(l.Shapes[i], keep.Select(k => l.Rows[i][k]).ToArray());
            Write(path, o);
        }

        // Rows for each (a, b) feature pair that intersect: FID_a, a's fields, FID_b, b's fields; the shape is
        // the part of the intersection of the lowest input dimension (lines touching at points give none).
        static void IntersectAll(string inFeatures, string outPath)
        {
            List<Layer> ins = inFeatures.Split(';').Select(p => Read(p.Trim())).ToList();
            // ArcGIS Intersect accepts more than two inputs; this one does not.
            if (ins.Count != 2) throw new NotSupportedException("Intersect: two inputs only");
            Layer a = ins[0], b = ins[1];
            int d = Math.Min(Dim(a.Type), Dim(b.Type));
            var used = new List<string>();
            var fields = new List<DbfField> { OidField("FID_" + a.Name, used) };
            fields.AddRange(Copies(a, used));
            fields.Add(OidField("FID_" + b.Name, used));
            fields.AddRange(Copies(b, used));
            Layer o = Like(a, fields);
            o.Type = Dim(a.Type) == d ? a.Type : b.Type;
            STRtree<int> tb = Index(b);
            var pb = new Dictionary<int, IPreparedGeometry>();
            for (int i = 0; i < a.Shapes.Count; i++)
            {
                Geometry ga = a.Shapes[i];
                if (ga == null || ga.IsEmpty) continue;
                foreach (int k in tb.Query(ga.EnvelopeInternal).OrderBy(k => k))
                {
                    if (!pb.ContainsKey(k)) pb[k] = PreparedGeometryFactory.Prepare(b.Shapes[k]);
                    if (!pb[k].Intersects(ga)) continue;
                    Geometry x = OverlayNGRobust.Overlay(ga, b.Shapes[k], SpatialFunction.Intersection);
                    var parts = Enumerable.Range(0, x.NumGeometries).Select(x.GetGeometryN).Where(g => g.Dimension == (Dimension)d && (d == 0 || g.Length > 0)).ToList();
                    if (d == 1) parts = Chain(parts, Dim(a.Type) == 1 ? ga : b.Shapes[k]);
                    if (parts.Count > 0)
                        o.Add(ga.Factory.BuildGeometry(parts), new object[] { i }.Concat(a.Rows[i]).Concat(new object[] { k }).Concat(b.Rows[k]).ToArray());
                }
            }
            Write(outPath, o);
        }

        // The pieces of line, joined end to start in their order along it (the overlay splits them where line
        // crosses itself or runs on a cell edge).
        static List<Geometry> Chain(List<Geometry> pieces, Geometry line)
        {
            var along = new LengthIndexedLine(line);
            var runs = new List<List<Coordinate>>();
            foreach (Geometry p in pieces.OrderBy(p => along.Project(new LineSegment(p.Coordinates[0], p.Coordinates[1]).MidPoint)))
                if (runs.Count > 0 && runs.Last().Last().Equals2D(p.Coordinates[0])) runs.Last().AddRange(p.Coordinates.Skip(1));
                else runs.Add(p.Coordinates.ToList());
            return runs.Select(r => (Geometry)line.Factory.CreateLineString(r.ToArray())).ToList();
        }

        static void Explode(string inPath, string outPath)
        {
            Layer l = Read(inPath);
            var used = l.Fields.Select(f => f.Name).ToList();
            Layer o = Like(l, l.Fields.Concat(new[] { OidField("ORIG_FID", used) }).ToList());
            for (int i = 0; i < l.Rows.Count; i++)
                for (int k = 0; l.Shapes[i] != null && k < l.Shapes[i].NumGeometries; k++)
                    o.Add(l.Shapes[i].GetGeometryN(k), l.Rows[i].Concat(new object[] { i }).ToArray());
            Write(outPath, o);
        }

        // One row per target (OID order): its fields, then those of the lowest-OID join feature it intersects (blank if none).
        static void Join(string targetPath, string joinPath, string outPath)
        {
            // Unlike ArcGIS Spatial Join, no Join_Count or TARGET_FID field is added, and
            // intersection is the only match rule.
            Layer t = Read(targetPath), j = Read(joinPath);
            var used = new List<string>();
            Layer o = Like(t, Copies(t, used).Concat(Copies(j, used)).ToList());
            STRtree<int> tj = Index(j);
            for (int i = 0; i < t.Rows.Count; i++)
            {
                Geometry g = t.Shapes[i];
                int k = g == null || g.IsEmpty ? -1 : tj.Query(g.EnvelopeInternal).OrderBy(n => n).Where(n => j.Shapes[n].Intersects(g)).DefaultIfEmpty(-1).First();
                o.Add(g, t.Rows[i].Concat(k < 0 ? new object[j.Fields.Count] : j.Rows[k]).ToArray());
            }
            Write(outPath, o);
        }
    }
}
