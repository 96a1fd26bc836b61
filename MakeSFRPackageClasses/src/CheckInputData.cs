/*
 * Validates the inputs for building an SFR file and writes a plain-text report to the given path.
 * Check first records whether each configured input file exists on disk. It then appends the text
 * returned by the spatial checks: stream lengths and end points against the model grid and rating
 * table, then each inflow and each diversion point against the grid and the stream start points.
 * Each check builds and returns its own message string, which is empty when nothing is found or
 * when an input object it needs is null. The five information objects are supplied once at
 * construction and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;

namespace MakeSFRPackageClasses
{
    public class CheckInputData
    {
        /// <summary>
        /// Any of these may be null; Check reports a null one as not specified, and the check
        /// methods skip any work that needs it.
        /// </summary>
        private readonly DiversionInformation _diversionInfo;
        private readonly InflowInformation _inflowInfo;
        private readonly ModelInformation _modelInfo;
        private readonly RatingTableInformation _ratingTableInfo;
        private readonly StreamInformation _streamInfo;

        /// <summary>
        /// Only the references are stored, so changes made later to these objects through other
        /// references are seen when Check runs.
        /// </summary>
        public CheckInputData(StreamInformation StreamInfo, ModelInformation ModelInfo, InflowInformation InflowInfo, DiversionInformation DiversionInfo, RatingTableInformation RatingTableInfo)
        {
            this._modelInfo = ModelInfo;
            this._streamInfo = StreamInfo;
            this._inflowInfo = InflowInfo;
            this._diversionInfo = DiversionInfo;
            this._ratingTableInfo = RatingTableInfo;
        }

        /// <summary>
        /// Creates or overwrites ErrorFileName. minLenInCell is passed to checkStreamInModel as the
        /// length at or below which a stream is reported.
        /// </summary>
        public void Check(string ErrorFileName, double minLenInCell)
        {
            // The using block closes the writer even when a GIS call throws, so lines already
            // written are flushed to the file.
            using (StreamWriter sw = new StreamWriter(ErrorFileName))
            {
                sw.WriteLine("Checking file to make SFR file.");
                if (_modelInfo != null)
                {
                    // File.Exists returns false for a null or empty path, so an unset name is
                    // reported as "Missing" with nothing after it.
                    if (File.Exists(_modelInfo.GridShapefileName))
                    {
                        sw.WriteLine("Using model grid shapefile " + _modelInfo.GridShapefileName);
                    }
                    else
                    {
                        sw.WriteLine("Missing model grid shapefile " + _modelInfo.GridShapefileName);
                    }
                }
                else
                {
                    sw.WriteLine("No model grid shapefile specified.");
                }
                if (_streamInfo != null)
                {
                    if (File.Exists(_streamInfo.StreamShapefileName))
                    {
                        sw.WriteLine("Using stream shapefile " + _streamInfo.StreamShapefileName);
                    }
                    else
                    {
                        sw.WriteLine("Missing stream shapefile " + _streamInfo.StreamShapefileName);
                    }
                }
                else
                {
                    sw.WriteLine("No stream shapefile specified.");
                }
                if (_ratingTableInfo != null)
                {
                    if (File.Exists(_ratingTableInfo.RatingTableName))
                    {
                        sw.WriteLine("Using rating table " + _ratingTableInfo.RatingTableName);
                    }
                    else
                    {
                        sw.WriteLine("Missing rating table " + _ratingTableInfo.RatingTableName);
                    }
                }
                else
                {
                    sw.WriteLine("No rating table specified.");
                }
                if (_inflowInfo != null)
                {
                    if (File.Exists(_inflowInfo.InflowShapefileName))
                    {
                        sw.WriteLine("Using inflow shapefile " + _inflowInfo.InflowShapefileName);
                    }
                    else
                    {
                        sw.WriteLine("Missing inflow shapefile " + _inflowInfo.InflowShapefileName);
                    }
                }
                else
                {
                    sw.WriteLine("No inflow shapefile specified.");
                }
                // One inflow object holds both the shapefile and the table name, so the same null
                // test guards two separate report lines; diversions below work the same way.
                if (_inflowInfo != null)
                {
                    if (File.Exists(_inflowInfo.InflowTableName))
                    {
                        sw.WriteLine("Using inflow table " + _inflowInfo.InflowTableName);
                    }
                    else
                    {
                        sw.WriteLine("Missing inflow table " + _inflowInfo.InflowTableName);
                    }
                }
                else
                {
                    sw.WriteLine("No inflow table specified.");
                }
                if (_diversionInfo != null)
                {
                    if (File.Exists(_diversionInfo.DiversionShapefileName))
                    {
                        sw.WriteLine("Using diversion shapefile " + _diversionInfo.DiversionShapefileName);
                    }
                    else
                    {
                        sw.WriteLine("Missing diversion shapefile " + _diversionInfo.DiversionShapefileName);
                    }
                }
                else
                {
                    sw.WriteLine("No diversion shapefile specified.");
                }
                if (_diversionInfo != null)
                {
                    if (File.Exists(_diversionInfo.DiversionTableName))
                    {
                        sw.WriteLine("Using diversion table " + _diversionInfo.DiversionTableName);
                    }
                    else
                    {
                        sw.WriteLine("Missing diversion table " + _diversionInfo.DiversionTableName);
                    }
                }
                else
                {
                    sw.WriteLine("No diversion table specified.");
                }
                // Separates the file-existence lines from the check results. The results use
                // Write, not WriteLine, because every message they return already ends in "\n".
                sw.WriteLine("*******");
                sw.Write(checkStreamInModel(minLenInCell));
                // The ID-to-table-column check runs before the spatial checks for the same points.
                if (_inflowInfo != null)
                {
                    sw.Write(_inflowInfo.CheckTableAndFC());
                    sw.Write( checkInflows());
                }
                if (_diversionInfo != null)
                {
                    sw.Write(_diversionInfo.CheckTableAndFC());
                    sw.Write(checkDiversions());
                }
            }
        }

        /// <summary>
        /// For each diversion point, buffers it by DiversionTolerance and reports it if the buffer
        /// touches no grid feature. It then counts the streams whose from point lies strictly
        /// closer than the tolerance. Zero or several such streams are reported, and exactly one
        /// passes. Example: with tolerance 5, stream A starts 3 away and stream B crosses the
        /// buffer but starts 7 away, so goodOID is [A] and nothing is written.
        /// </summary>
        private string checkDiversions()
        {
            string s = "";
            if (_modelInfo != null && _streamInfo != null && _diversionInfo != null)
            {
                IFeatureClass streamFc = _streamInfo.GetFeatureClass();
                IFeatureClass modelFC = _modelInfo.GetFeatureClass();
                // A null filter returns every diversion feature. Non-recycling means each
                // NextFeature call gives a separate feature object.
                IFeatureCursor diversionCursor = _diversionInfo.GetFeatureClass().Search(null, false);
                IFeature diversionFeature;
                while ((diversionFeature = diversionCursor.NextFeature()) != null)
                {
                    // ShapeCopy gives a geometry detached from the feature, which can be buffered
                    // without changing the stored shape.
                    ITopologicalOperator diversionGeom = diversionFeature.ShapeCopy as ITopologicalOperator;
                    IGeometry diversionGeomArea = diversionGeom.Buffer(_diversionInfo.DiversionTolerance);
                    ISpatialFilter diversionarea = new SpatialFilterClass();
                    diversionarea.Geometry = diversionGeomArea;
                    diversionarea.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    // A count of zero means that no grid feature lies within the tolerance of the
                    // point.
                    if (modelFC.FeatureCount(diversionarea) == 0)
                    {
                        s += "Diversion point " + diversionFeature.get_Value(diversionFeature.Fields.FindField(_diversionInfo.DiversionIDField)) + " doesn't intersect model shapefile.\n";
                    }
                    // A new filter with the same buffer and relation limits the stream search to
                    // streams that come near the point.
                    diversionarea = new SpatialFilterClass { Geometry = diversionGeomArea, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
                    IFeatureCursor streamCursor = streamFc.Search(diversionarea, false);
                    IFeature streamFeature;
                    List<Int32> goodOID = new List<int>();
                    // A stream that only passes through or ends inside the buffer does not count;
                    // only its from point decides.
                    while ((streamFeature = streamCursor.NextFeature()) != null)
                    {
                        IPolyline streamLine = streamFeature.ShapeCopy as IPolyline;
                        IPoint frompoint = new PointClass();
                        streamLine.QueryFromPoint(frompoint);
                        IProximityOperator prox = frompoint as IProximityOperator;
                        if (prox.ReturnDistance(diversionGeom as IGeometry) < _diversionInfo.DiversionTolerance)
                        {
                            goodOID.Add(streamFeature.OID);
                        }
                    }
                    // Releases each per-point stream cursor right away so that COM cursors are not
                    // held open for the whole loop.
                    if (Marshal.IsComObject(streamCursor)) Marshal.ReleaseComObject(streamCursor);
                    if (goodOID.Count == 0)
                    {
                        s += "Diversion point " + diversionFeature.get_Value(diversionFeature.Fields.FindField(_diversionInfo.DiversionIDField)) + " doesn't connect to a stream" + _diversionInfo.DiversionShapefileName + "\n";
                    } else if (goodOID.Count > 1)
                    {
                        // Builds the list with a trailing separator, for example OIDs 4 and 9 give
                        // "4, 9, ", with the numbers formatted in the invariant culture.
                        string ids = goodOID.Aggregate("", (current, idNum) => current + idNum.ToString(CultureInfo.InvariantCulture) + ", ");
                        s += "Diversion point " + diversionFeature.get_Value(diversionFeature.Fields.FindField(_diversionInfo.DiversionIDField)) +
                             " connects to multiple streams,stream OIDs are " + ids + _diversionInfo.DiversionShapefileName + "\n";
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Follows the same steps as checkDiversions, using InflowTolerance and InflowIDField. A
        /// point passes only when exactly one stream starts strictly closer than the tolerance.
        /// </summary>
        private string checkInflows()
        {
            string s = "";
            if (_modelInfo != null && _streamInfo != null && _inflowInfo != null)
            {
                IFeatureClass streamFc = _streamInfo.GetFeatureClass();
                IFeatureClass modelFC = _modelInfo.GetFeatureClass();
                IFeatureCursor inflowCursor = _inflowInfo.GetFeatureClass().Search(null, false);
                IFeature inflowFeature;
                while ((inflowFeature = inflowCursor.NextFeature()) != null)
                {
                    ITopologicalOperator inflowGeom = inflowFeature.ShapeCopy as ITopologicalOperator;
                    IGeometry inflowGeomArea = inflowGeom.Buffer(_inflowInfo.InflowTolerance);
                    ISpatialFilter inflowarea = new SpatialFilterClass();
                    inflowarea.Geometry = inflowGeomArea;
                    inflowarea.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    if (modelFC.FeatureCount(inflowarea) == 0)
                    {
                        s += "Inflow point " + inflowFeature.get_Value(inflowFeature.Fields.FindField(_inflowInfo.InflowIDField)) + " doesn't intersect model shapefile" + _inflowInfo.InflowShapefileName + "\n";
                    }
                    inflowarea = new SpatialFilterClass { Geometry = inflowGeomArea, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
                    IFeatureCursor streamCursor = streamFc.Search(inflowarea, false);
                    IFeature streamFeature;
                    List<Int32> goodOID = new List<int>();
                    while ((streamFeature = streamCursor.NextFeature()) != null)
                    {
                        IPolyline streamLine = streamFeature.ShapeCopy as IPolyline;
                        IPoint frompoint = new PointClass();
                        streamLine.QueryFromPoint(frompoint);
                        IProximityOperator prox = frompoint as IProximityOperator;
                        if (prox.ReturnDistance(inflowGeom as IGeometry) < _inflowInfo.InflowTolerance)
                        {
                            goodOID.Add(streamFeature.OID);
                        }
                    }
                    if (Marshal.IsComObject(streamCursor)) Marshal.ReleaseComObject(streamCursor);
                    if (goodOID.Count == 0)
                    {
                        s += "Inflow point " + inflowFeature.get_Value(inflowFeature.Fields.FindField(_inflowInfo.InflowIDField)) + " doesn't connect to a stream" + _inflowInfo.InflowShapefileName + "\n";
                    }
                    else if (goodOID.Count > 1)
                    {
                        // Here the OIDs are appended with default int formatting.
                        string ids = goodOID.Aggregate("", (current, idNum) => current + idNum + ", ");
                        s += "Inflow point " + inflowFeature.get_Value(inflowFeature.Fields.FindField(_inflowInfo.InflowIDField)) +
                             " connects to multiple streams,stream OIDs are " + ids + _inflowInfo.InflowShapefileName + "\n";
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// For each stream, in cursor order: reports a length at or below minLength; reports a from
        /// point within StreamTolerance of an earlier stream's from point; reports a from or to
        /// point that intersects no grid feature; and, when a rating table is set, reports a rating
        /// ID that is absent from it.
        /// </summary>
        private string checkStreamInModel(double minLength)
        {
            string s = "";
            // Returns the empty string without opening anything when the grid or the streams are
            // not configured.
            if (_modelInfo == null || _streamInfo == null)
            {
                return s;
            }
            IFeatureClass streamFc = _streamInfo.GetFeatureClass();
            IFeatureClass modelFC = _modelInfo.GetFeatureClass();
            IFeatureCursor cursor = streamFc.Search(null, false);
            IFeature streamFeature;
            // Holds cloned from points of the streams seen so far. Each new stream is compared
            // with all of them, so the work grows with the square of the stream count. Of two
            // touching streams, only the later one is named.
            var frompoints = new List<IPoint>();
            while ((streamFeature = cursor.NextFeature()) != null)
            {
                var polyline = streamFeature.ShapeCopy as IPolyline;
                // The comparison is inclusive, so a stream exactly minLength long is reported.
                if (polyline.Length <= minLength)
                {
                    s += "Stream OID=" + streamFeature.OID + " has a length of " + polyline.Length + " which is less than the minimum length of " + minLength + "\n";
                }
                IPoint fromPoint = polyline.FromPoint;
                // The stored copy does not depend on the polyline it came from.
                IClone clone = fromPoint as IClone;
                var fromCopyPt = clone.Clone() as IPoint;
                if (frompoints.Count > 0)
                {
                    // Any stops at the first earlier from point within tolerance, so a stream gets
                    // at most one such message however many points it touches.
                    if (frompoints.Select(chkPt => chkPt as IProximityOperator)
                        .Select(prox => prox.ReturnDistance(fromCopyPt)).Any(dist => IsWithinStreamTolerance(dist)))
                    {
                        s += "From node of stream OID=" + streamFeature.OID + " is touching another from node. (Diverging streams check stream direction)" + _streamInfo.StreamShapefileName +
                        "\n";
                    }
                }
                frompoints.Add(fromCopyPt);
                IPoint toPoint = polyline.ToPoint;
                ISpatialFilter fromPoly = new SpatialFilterClass();
                // A bare point is the filter geometry; a count of zero means the end lies outside
                // every grid feature.
                fromPoly.Geometry = fromPoint;
                fromPoly.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                if (modelFC.FeatureCount(fromPoly) == 0)
                {
                    s += "From node of stream OID=" + streamFeature.OID + " is outside of the model" + _streamInfo.StreamShapefileName + "\n";
                }
                fromPoly = new SpatialFilterClass { Geometry = toPoint, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
                if (modelFC.FeatureCount(fromPoly) == 0)
                {
                    s += "To node of stream OID=" + streamFeature.OID + " is outside of the model" + _streamInfo.StreamShapefileName + "\n";
                }
                if (_ratingTableInfo != null)
                {
                    // A DBNull value converts to an empty string, which skips the lookup for that
                    // stream.
                    var rateid = streamFeature.get_Value(streamFeature.Fields.FindField(_streamInfo.RatingTableIDField)).ToString();
                    if (!String.IsNullOrEmpty(rateid))
                    {
                        ITable ratings = _ratingTableInfo.GetTable();
                        IQueryFilter rateQf = new QueryFilterClass();
                        // The field name is double-quoted and single quotes in the value are
                        // doubled. For example, field RATEID and value A'1 give "RATEID" = 'A''1'.
                        rateQf.WhereClause = "\"" + _ratingTableInfo.RatingIDField + "\" = '" + rateid.Replace("'", "''") + "'";
                        // No matching row means the stream's rating ID is absent from the rating
                        // table.
                        if (ratings.RowCount(rateQf) == 0)
                        {
                            s += "Stream OID=" + streamFeature.OID + " rating filed " + _streamInfo.RatingTableIDField + " has a value " + rateid + " which is not in " +
                                _ratingTableInfo.RatingIDField +
                                " in the rating table " + _ratingTableInfo.RatingTableName + "\n";
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Inclusive: a distance exactly equal to StreamTolerance counts as touching.
        /// </summary>
        private Boolean IsWithinStreamTolerance(double dist)
        {
            return dist <= _streamInfo.StreamTolerance;
        }
    }
}
