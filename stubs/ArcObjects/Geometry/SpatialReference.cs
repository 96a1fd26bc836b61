// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): spatial references kept as the WKT text of a shapefile's .prj.
using System.IO;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Spatial references hold only the WKT text of a .prj and are compared ignoring whitespace and
    /// case. GeometryBridge converts between NTS and the wrapper geometries by their type.
    /// </summary>
    public interface ISpatialReference
    {
        void SetDomain(double xMin, double xMax, double yMin, double yMax);
        void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax);
        void SetZDomain(double zMin, double zMax);
        void GetZDomain(out double zMin, out double zMax);
    }
    public interface ISpatialReference2 : ISpatialReference { }

    /// <summary>A coordinate system given by WKT text; null WKT is an unknown system.</summary>
    public class SpatialReferenceClass : ISpatialReference2, IClone
    {
        internal readonly string Wkt;
        internal SpatialReferenceClass(string wkt) => Wkt = string.IsNullOrWhiteSpace(wkt) ? null : wkt.Trim();
        static string Norm(string s) => s == null ? null : Regex.Replace(s, @"\s+", "").ToUpperInvariant();
        public IClone Clone() => new SpatialReferenceClass(Wkt);
        public bool IsEqual(IClone other) => other is SpatialReferenceClass r && Norm(r.Wkt) == Norm(Wkt);
        /// <summary>
        /// Domains are not kept: these four members throw, whereas ArcObjects stores and returns
        /// them.
        /// </summary>
        public void SetDomain(double xMin, double xMax, double yMin, double yMax) => throw StandIn.NotHeld("SetDomain");
        public void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax) => throw StandIn.NotHeld("GetDomain");
        public void SetZDomain(double zMin, double zMax) => throw StandIn.NotHeld("SetZDomain");
        public void GetZDomain(out double zMin, out double zMax) => throw StandIn.NotHeld("GetZDomain");
    }

    public class UnknownCoordinateSystemClass : SpatialReferenceClass { public UnknownCoordinateSystemClass() : base(null) { } }

    internal static class GeometryBridge
    {
        internal static IGeometry FromNts(Nts.Geometry g, bool zAware)
        {
            switch (g)
            {
                case null: return null;
                case Nts.Point p: var pt = new PointClass { ZAware = zAware }; pt.Set(p.Coordinate ?? new Nts.Coordinate(double.NaN, double.NaN)); return pt;
                case Nts.LineString _: case Nts.MultiLineString _: return new PolylineClass(g) { ZAware = zAware };
                case Nts.Polygon _: case Nts.MultiPolygon _: return new PolygonClass(g) { ZAware = zAware };
                default: throw StandIn.NotHeld(g.GeometryType);
            }
        }
        internal static Nts.Geometry ToNts(IGeometry g) => g == null ? null : ((GeometryBase)g).Geom;
        internal static ISpatialReference SpatialReferenceFromPrj(string prjFilePath) =>
            File.Exists(prjFilePath) ? new SpatialReferenceClass(File.ReadAllText(prjFilePath)) : new UnknownCoordinateSystemClass();
        internal static string PrjText(ISpatialReference sr) => (sr as SpatialReferenceClass)?.Wkt;
    }
}
