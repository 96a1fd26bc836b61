// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): the geometry types and members this project calls, on NetTopologySuite.
using System;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.LinearReferencing;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Puts the few ArcObjects geometry interfaces the program uses over NetTopologySuite. Points
    /// keep their own X, Y and Z, while polylines and polygons hold an NTS geometry. Buffer,
    /// distance and the polyline queries all run on that geometry, and QueryPoint clamps the
    /// distance to the line's length.
    /// </summary>
    public enum esriGeometryType { esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3, esriGeometryPolygon = 4, esriGeometryAny = 5 }
    public enum esriSegmentExtension { esriNoExtension = 0 }

    public interface IGeometry { }
    public interface IPoint : IGeometry { }
    public interface IPolygon : IGeometry { }
    public interface IPolyline : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; }
        IPoint ToPoint { get; }
        void QueryFromPoint(IPoint from);
        void QueryToPoint(IPoint to);
        void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint);
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
    }
    public interface IPolyline5 : IPolyline { }
    public interface ITopologicalOperator { IGeometry Buffer(double distance); }
    public interface IProximityOperator { double ReturnDistance(IGeometry other); }
    public interface IZAware { bool ZAware { get; } }

    /// <summary>Base of the stand-in geometries: each is an NTS geometry underneath.</summary>
    public abstract class GeometryBase : IGeometry, ITopologicalOperator, IProximityOperator, IZAware
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();
        internal abstract Nts.Geometry Geom { get; }
        public bool ZAware { get; internal set; }
        public IGeometry Buffer(double distance) => GeometryBridge.FromNts(Geom.Buffer(distance, 32), false);
        public double ReturnDistance(IGeometry other) => Geom.Distance(GeometryBridge.ToNts(other));
    }

    public class PointClass : GeometryBase, IPoint, IClone
    {
        public double X = double.NaN, Y = double.NaN, Z = double.NaN;
        internal override Nts.Geometry Geom => Factory.CreatePoint(new Nts.CoordinateZ(X, Y, Z));
        internal void Set(Nts.Coordinate c) { X = c.X; Y = c.Y; Z = c.Z; }
        public IClone Clone() => new PointClass { X = X, Y = Y, Z = Z, ZAware = ZAware };
        public bool IsEqual(IClone other) => other is PointClass p && p.X == X && p.Y == Y && p.Z.Equals(Z);
    }

    internal sealed class PolygonClass : GeometryBase, IPolygon
    {
        readonly Nts.Geometry g;
        internal PolygonClass(Nts.Geometry g) => this.g = g;
        internal override Nts.Geometry Geom => g;
    }

    internal sealed class PolylineClass : GeometryBase, IPolyline5
    {
        readonly Nts.Geometry g;
        internal PolylineClass(Nts.Geometry g) => this.g = g;
        internal override Nts.Geometry Geom => g;
        Nts.Coordinate First => ((Nts.LineString)g.GetGeometryN(0)).StartPoint.Coordinate;
        Nts.Coordinate Last => ((Nts.LineString)g.GetGeometryN(g.NumGeometries - 1)).EndPoint.Coordinate;
        static IPoint Pt(Nts.Coordinate c) { var p = new PointClass(); p.Set(c); return p; }
        public double Length => g.Length;
        public IPoint FromPoint => Pt(First);
        public IPoint ToPoint => Pt(Last);
        public void QueryFromPoint(IPoint from) => ((PointClass)from).Set(First);
        public void QueryToPoint(IPoint to) => ((PointClass)to).Set(Last);
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint)
        {
            double d = asRatio ? distanceAlongCurve * Length : distanceAlongCurve;
            ((PointClass)outPoint).Set(new LengthIndexedLine(g).ExtractPoint(Math.Max(0, Math.Min(Length, d))));
        }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            var c = GeometryBridge.ToNts(inPoint).Coordinate;
            double along = new LengthIndexedLine(g).Project(c);
            var loc = new LocationIndexedLine(g).Project(c);
            var q = loc.GetCoordinate(g);
            ((PointClass)outPoint).Set(q);
            distanceAlongCurve = asRatio ? along / Length : along;
            distanceFromCurve = c.Distance(q);
            bRightSide = loc.GetSegment(g).OrientationIndex(c) < 0;
        }
    }
}
