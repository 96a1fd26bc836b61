/*
 * Builds the two outputs of the gridded stream option. The first is a dBASE look-up table with one
 * row per stream, diversion, power-station diversion and farm collector segment. The second is a
 * polygon shapefile with one row per grid-cell reach. MakeGriddedStream creates and fills the
 * table through populateLUT, which numbers segments by sorting on upstream elevation and links
 * outflows, upstream segments, lakes and collectors. It then creates the shapefile and calls
 * gridStream, which reads segment numbers back from that table and uses the FarmDiversion that
 * populateLUT returned. gridStream intersects copies of the grid and the streams, orders the
 * pieces along each stream to number reaches and estimate slopes, and adds placeholder reaches for
 * diversions. Spatial helpers snap points to stream ends, inflow points and grid cells, and most
 * methods show any exception in a message box before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using System.IO;
using System.Runtime.InteropServices;

namespace MakeSFRPackageClasses
{
    /// <summary>
    /// Manages all stream related stuff such as shapfile mapping and look-up table info
    /// </summary>
    public class GridStream
    {
        #region Class Members

        /// <summary>
        /// Optional diversion points. When null, every diversion step in both the look-up table and
        /// the gridded shapefile is skipped.
        /// </summary>
        private readonly DiversionInformation _diversionInfo;
        /// <summary>
        /// Optional power-station diversions. When null, no rows with DivOID -3 are written and no
        /// placeholder power-station reaches are added to the shapefile.
        /// </summary>
        private readonly PSDiversionInformation _psDiversion;
        /// <summary>
        /// Optional inflow points. They are read only when fields are not overridden, to fill
        /// InFlowID from the points found near each stream's start.
        /// </summary>
        private readonly InflowInformation _inflowInfo;
        /// <summary>
        /// Field names that populateLUT visits for every new row. The list holds the same names as
        /// the table built by CreateNewLookUpTable, so a field added to one must be added to the
        /// other and given a case in each switch that should set it.
        /// </summary>
        private readonly String[] _luFieldsList;
        /// <summary>
        /// Model grid source. It supplies the row, column, layer and elevation field names, the
        /// spatial reference, and the grid copy used by the intersect.
        /// </summary>
        private readonly ModelInformation _modelInfo;
        /// <summary>
        /// Stream source and parameter choices. Its OverRideFields flag decides whether segment
        /// numbers and links are read from stream fields or computed here.
        /// </summary>
        private readonly StreamInformation _streamInfo;
        /// <summary>
        /// Optional lakes. When set, streams near a lake get negative OutSeg or IUPSEG values taken
        /// from the lake's inflow and outflow fields.
        /// </summary>
        private readonly LakeInformation _lakeInfo;
        /// <summary>
        /// Minimum length a stream piece must exceed to become a reach. It stays NaN until
        /// MakeGriddedStream sets it; a NaN threshold would reject every piece, because any
        /// comparison with NaN is false.
        /// </summary>
        private double _minLenInCell;
#endregion //Class Members
        

        /// <summary>
        /// Consturctor for the Standard Gridded Stream option that uses a stream feature class, elevation raster, and optional Look Up Table
        /// </summary>
        /// <param name="ModelInfo">Gridded model information</param>
        /// <param name="StreamInfo">Stream information</param>
        /// <param name="InflowInfo">describes and opitonal inflow information</param>
        /// <param name="DiversionInfo">describes, optional, diversion information</param>
        /// <param name="psDiversion">describes, optional, power station diversion</param>
        /// <param name="lakeInfo">describes, optional, lake information</param>
        public GridStream(ModelInformation ModelInfo, StreamInformation StreamInfo, InflowInformation InflowInfo,
            DiversionInformation DiversionInfo, PSDiversionInformation psDiversion, LakeInformation lakeInfo)
        {
            _modelInfo = ModelInfo;
            _streamInfo = StreamInfo;
            _inflowInfo = InflowInfo;
            _diversionInfo = DiversionInfo;
            _psDiversion = psDiversion;
            _lakeInfo = lakeInfo;
            _minLenInCell = double.NaN;
            // The space-separated names are split into the field list. The switches in populateLUT
            // match these exact spellings, so a misspelt name here would simply never be set.
            _luFieldsList = "StreamID DivID DivOID InFlowID RateID GeomID FarmID Seg ICalc OutSeg IUPSEG RUNOFF ETSW PPTSW ROUGHCH ROUGHBK HCOND1 THICKM1 ELEVUP WIDTH1 DEPTH1 HCOND2 THICKM2 ELEVDN WIDTH2 DEPTH2 IPRIOR".Split(' ');
        }

        /// <summary>
        /// Executes the Standard gridded stream option
        /// </summary>
        /// <param name="GriddedStreamFileName">Output filename of the gridded stream option</param>
        /// <param name="minLenInCell">For Version 5 SFR, this will ensure cells have a minimum bits of stream</param>
        public void MakeGriddedStream(String GriddedStreamFileName  , double minLenInCell)
        {
            // Stored before gridStream runs, because the intersect loop compares every stream
            // piece against it.
            _minLenInCell = minLenInCell;
            // Create output look-up table
            ITable outLUT = CreateNewLookUpTable(GriddedStreamFileName);
            // The returned FarmDiversion carries the collector segment map and the power-station
            // segments that gridStream needs for its extra placeholder reaches.
            FarmDiversion fDivs = populateLUT(outLUT);
            // Create new output gridded stream featuerClass
            IFeatureClass outGrid = CreateNewGridShapefile(GriddedStreamFileName);
            // Call workhorse method
            gridStream(outLUT, outGrid,fDivs);
        }

        /// <summary>
        /// Workhorse method to create new gridded stream option from input sources and with a new dbf
        /// </summary>
        /// <param name="outLUT"> Output look-up table</param>
        /// <param name="outGrid"> Output gridded stream</param>
        private void gridStream(ITable outLUT, IFeatureClass outGrid,FarmDiversion fDivs)
        {
            // Everything below runs inside one try block, so a failing geoprocessing tool, cursor
            // or field lookup is shown to the user and then rethrown to the caller.
            try
            {
                // Get temporary file name to split model grid by stream
                string TempOutputFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName().Split('.')[0] + ".shp");
                // The single-part output reuses the random base name in the same temporary folder;
                // for example, name.shp gives name_out.shp.
                string TempFileNameMultipartSinglePart = Path.ChangeExtension(TempOutputFileName, null) + "_out.shp";
                // With a debugger attached, the intermediate shapefiles go next to the stream
                // shapefile under readable names. They are also kept, because the deletion at the
                // end is skipped in the same case.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    // The folder of the stream shapefile is used, so the debug output lands beside
                    // the input data.
                    String temppath = Path.GetDirectoryName(_streamInfo.StreamShapefileName);
                    TempOutputFileName = Path.Combine(temppath, "intersect.shp");
                    TempFileNameMultipartSinglePart = Path.Combine(temppath, "intersect_single.shp");
                    // Counts upward until neither name exists. If intersect.shp or
                    // intersect_single.shp is already present, intersect1.shp and
                    // intersect_single1.shp are tried next, then 2, and so on, so earlier debug
                    // runs stay intact.
                    int count = 1;
                    while (File.Exists(TempOutputFileName) || File.Exists(TempFileNameMultipartSinglePart)){
                        TempOutputFileName = Path.Combine(temppath, "intersect" + count.ToString() + ".shp");
                        TempFileNameMultipartSinglePart = Path.Combine(temppath, "intersect_single" + count.ToString() + ".shp");
                        count++;
                    }
                }

                // One geoprocessor runs the Intersect, the MultipartToSinglepart and, at the end,
                // the Delete tools.
                Geoprocessor GP = new Geoprocessor();
                Intersect IT = new Intersect();
                // OverwriteOutput lets the tools replace an existing file at their output path
                // instead of failing.
                GP.OverwriteOutput = true;

                // Define the GP Intersect tool parameters and execute
                IT.in_features = _modelInfo.MakeGridCopy() + ";" + _streamInfo.MakeStreamCopy(); ;
                IT.out_feature_class = TempOutputFileName;
                // The grid copy and the stream copy are passed as one semicolon-separated input.
                // The intersect output carries the grid's row, column and elevation fields and the
                // stream fields, and the loop below reads all of them from it.
                GP.Execute(IT, null);

                // Splitting multipart pieces makes each output feature one connected piece. A
                // stream that crosses the same cell twice then yields two entries, each with its
                // own length and midpoint.
                MultipartToSinglepart smp = new MultipartToSinglepart();
                smp.in_features = TempOutputFileName;
                smp.out_feature_class = TempFileNameMultipartSinglePart;
                // The loop below reads this single-part result, not the raw intersect output.
                GP.Execute(smp, null);

                // Start editing in preparation for adding rows
                IWorkspaceEdit wsEdit = (outGrid as IDataset).Workspace as IWorkspaceEdit;
                // The output shapefile's workspace is edited without undo and redo. Every
                // CreateFeature and Store call below happens inside this session, which
                // StopEditing(true) saves near the end.
                wsEdit.StartEditing(false);

                // Reused output point for the projection of each piece's midpoint onto its whole
                // stream.
                IPoint cPoint = new PointClass();
                // Out values filled by QueryPointAndDistance. Only distanceAlongCurve is used
                // afterwards.
                double distanceFromCurve = 0.0, distanceAlongCurve = 0.0;
                Boolean right = false;
                // The copies are used rather than the originals, because the FID_Grid and
                // FID_Stream values in the intersect output are object IDs of these copies.
                IFeatureClass cellsFeatureClass = _modelInfo.GetCopyFeatureClass();
                IFeatureClass streamFeatureClass = _streamInfo.GetCopyFeatureClass();

                //open the output feature class (where we will load the results)
                IFeatureWorkspace intersectWorkspace = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(Path.GetDirectoryName(TempFileNameMultipartSinglePart), 0);
                // The single-part result is opened as a shapefile workspace on its folder, by its
                // base name without the extension.
                IFeatureClass intersectFeatureClass = intersectWorkspace.OpenFeatureClass(Path.GetFileNameWithoutExtension(TempFileNameMultipartSinglePart));

                //create the feature cursor to load
                IFeatureCursor intersectCursor = intersectFeatureClass.Search(null, false);

                //create dictionary with index references to the input attribute table
                Dictionary<String, int> dicInputFieldIndex = new Dictionary<String, int>();
                
                // These field indexes are looked up once. The elevation and optional parameter
                // fields are instead looked up again for each feature inside the loop.
                dicInputFieldIndex["ROW"] = intersectFeatureClass.FindField(_modelInfo.RowFieldName);
                dicInputFieldIndex["COL"] = intersectFeatureClass.FindField(_modelInfo.ColumnFieldName);
                // FID_Stream and FID_Grid hold the object IDs of the stream copy and grid copy
                // features that each piece came from.
                dicInputFieldIndex["streamID"] = intersectFeatureClass.FindField("FID_Stream");
                dicInputFieldIndex["polyID"] = intersectFeatureClass.FindField("FID_Grid");
                

                IFeature intersectFeature;
                // Pieces are grouped by stream ID, and within a stream they are keyed by the
                // distance of the piece's midpoint along that stream. Sorting those keys later
                // gives the cells in order from the stream's from-point.
                Dictionary<int, Dictionary<double, NewCellLoc>> allCells = new Dictionary<int, Dictionary<double, NewCellLoc>>();
                // Each feature is one single-part piece of one stream inside one grid cell.
                while ((intersectFeature = intersectCursor.NextFeature()) != null)
                {
                    IPolyline intersectGeom = intersectFeature.ShapeCopy as IPolyline;

                    // Only pieces strictly longer than the minimum become reaches. With a minimum
                    // of 5, a piece 3 units long clipping a cell corner is dropped, and that cell
                    // gets no reach for this stream.
                    if (intersectGeom.Length > _minLenInCell)
                    {
                        //Fill NewCell properties
                        NewCellLoc newCellLoc = new NewCellLoc();

                        // LengthInCell is the piece length in map units. It is written as
                        // StrLength and also weights the slope estimate below.
                        newCellLoc.LengthInCell = intersectGeom.Length;
                        // The cell polygon is fetched from the grid copy by FID_Grid, so the
                        // output shape is the whole cell rather than the stream piece. The stored
                        // value must unbox as an int for the cast to succeed.
                        newCellLoc.CellPolygon = cellsFeatureClass.GetFeature((int)intersectFeature.get_Value(dicInputFieldIndex["polyID"])).ShapeCopy as IPolygon;
                        newCellLoc.Layer = 1;//right now only layer 1 is supported
                        // Row and column come from the grid fields carried into the intersect,
                        // converted to integers.
                        newCellLoc.Row = Convert.ToInt32(intersectFeature.get_Value(dicInputFieldIndex["ROW"]));
                        newCellLoc.Column = Convert.ToInt32(intersectFeature.get_Value(dicInputFieldIndex["COL"]));
                        // Elevation comes from the grid's elevation field on the intersect row,
                        // one value per cell, and it drives the slope estimate below.
                        newCellLoc.Elevation = Convert.ToDouble(intersectFeature.get_Value(intersectFeatureClass.FindField(_modelInfo.ElevationFieldName)));

                        // Each optional bed parameter is copied only when its FieldValuePair is
                        // valid. It is either the pair's constant string or the text of this
                        // piece's field; otherwise the property is left unset.
                        if (_streamInfo.Thickness.notValid() == false)
                        {
                            newCellLoc.strthickVal = _streamInfo.Thickness.IsConstantValue() ? _streamInfo.Thickness.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.Thickness.FieldName)).ToString();
                        }

                        if (_streamInfo.Conductivity.notValid() == false)
                        {
                            newCellLoc.strhc1Val = _streamInfo.Conductivity.IsConstantValue() ? _streamInfo.Conductivity.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.Conductivity.FieldName)).ToString();
                        }

                        if (_streamInfo.THTS.notValid() == false)
                        {
                            newCellLoc.THTSVal = _streamInfo.THTS.IsConstantValue() ? _streamInfo.THTS.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.THTS.FieldName)).ToString();
                        }

                        if (_streamInfo.THTI.notValid() == false)
                        {
                            newCellLoc.THTiVal = _streamInfo.THTI.IsConstantValue() ? _streamInfo.THTI.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.THTI.FieldName)).ToString();
                        }

                        if (_streamInfo.EPS.notValid() == false)
                        {
                            newCellLoc.EPSVal = _streamInfo.EPS.IsConstantValue() ? _streamInfo.EPS.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.EPS.FieldName)).ToString();
                        }

                        if (_streamInfo.UHC.notValid() == false)
                        {
                            newCellLoc.UHCVal = _streamInfo.UHC.IsConstantValue() ? _streamInfo.UHC.ConstantValue : intersectFeature.get_Value(intersectFeatureClass.FindField(_streamInfo.UHC.FieldName)).ToString();
                        }


                        //get distance along the stream for the middle of the cell piece
                        IPoint midPoint = new PointClass();
                        // With asRatio set to true, 0.5 takes the point halfway along this piece.
                        intersectGeom.QueryPoint(esriSegmentExtension.esriNoExtension, 0.5, true, midPoint);
                        // The cast requires FID_Stream to hold an int. The midpoint is then
                        // projected onto the whole stream with asRatio false, so
                        // distanceAlongCurve is a length in map units from the stream's
                        // from-point, and it becomes the ordering key.
                        int streamID = (int)intersectFeature.get_Value(dicInputFieldIndex["streamID"]);
                        (streamFeatureClass.GetFeature(streamID).ShapeCopy as IPolyline).QueryPointAndDistance(esriSegmentExtension.esriNoExtension, midPoint, false, cPoint, ref distanceAlongCurve, ref distanceFromCurve, ref right);
                        // The first surviving piece of a stream creates that stream's inner
                        // dictionary.
                        if (!allCells.ContainsKey(streamID))
                        {
                            allCells[streamID] = new Dictionary<double, NewCellLoc>();
                        }
                        // When two pieces project to exactly the same distance, the first one read
                        // is kept and the later one gets no reach.
                        if (!allCells[streamID].ContainsKey(distanceAlongCurve)) // Skip duplicates
                        {
                            allCells[streamID][distanceAlongCurve] = newCellLoc;
                        }
                    } // end minLenInCell
                } 
                // Add slope values
                // Calculate slopes                
                SortedSet<int> AllStreams = new SortedSet<int>(allCells.Keys);
                // Slopes per stream, stored in the same ascending-distance order that later
                // numbers the reaches, so slopes[id][reach - 1] belongs to that reach.
                Dictionary<int, double[]> slopes = new Dictionary<int, double[]>();
                foreach (int streamId in AllStreams)
                {
                    // Lens holds the sorted distance keys, not lengths. Lens[0] is the piece
                    // nearest the stream's from-point, and each key indexes back into allCells.
                    double[] Lens = new double[allCells[streamId].Count];
                    new SortedSet<double>(allCells[streamId].Keys).CopyTo(Lens);
                    // One slope per kept piece of this stream.
                    double[] slopeTemp = new double[allCells[streamId].Count];
                    // A stream with two or more pieces measures each slope against its neighbours.
                    // Every stream in allCells has at least one piece, because its dictionary is
                    // created only when a piece is added.
                    if (Lens.Length > 1)
                    {
                        for (int i = 0; i < Lens.Length; i++)
                        {
                            if (i == 0)
                            {
                                // The first reach uses only the drop to its next neighbour. The
                                // drop is divided by the centre-to-centre distance, taken as half
                                // of each piece length.
                                slopeTemp[0] = (allCells[streamId][Lens[0]].Elevation - allCells[streamId][Lens[1]].Elevation) /
                                                    (allCells[streamId][Lens[0]].LengthInCell / 2 + allCells[streamId][Lens[1]].LengthInCell / 2);
                            }
                            else if (i == Lens.Length - 1)
                            {
                                // The last reach uses the drop from its previous neighbour,
                                // measured the same way.
                                slopeTemp[i] = (allCells[streamId][Lens[i - 1]].Elevation - allCells[streamId][Lens[i]].Elevation) /
                                                    (allCells[streamId][Lens[i - 1]].LengthInCell / 2 + allCells[streamId][Lens[i]].LengthInCell / 2);
                            }
                            else
                            {
                                // A middle reach averages the slopes on both sides. With
                                // elevations 100, 98 and 97 and lengths 40, 60 and 20, the first
                                // slope is 2/(20+30)=0.04, the last is 1/(30+10)=0.025, and the
                                // middle one is (0.04+0.025)/2=0.0325.
                                double prevSlope = (allCells[streamId][Lens[i - 1]].Elevation - allCells[streamId][Lens[i]].Elevation) / 
                                    (allCells[streamId][Lens[i - 1]].LengthInCell / 2 + allCells[streamId][Lens[i]].LengthInCell / 2);
                                double nextslope = (allCells[streamId][Lens[i]].Elevation - allCells[streamId][Lens[i+1]].Elevation) /
                                        (allCells[streamId][Lens[i]].LengthInCell / 2 + allCells[streamId][Lens[i + 1]].LengthInCell / 2);
                                slopeTemp[i] = (prevSlope + nextslope) / 2;
                            }
                            // A flat or rising stretch gives a slope of zero or less, and it is
                            // clamped to 0.0000001 so the written slope stays positive.
                            if (slopeTemp[i] <= 0)
                            {
                                slopeTemp[i] = 0.0000001;
                            }
                        }
                    }
                    else if (Lens.Length == 1)
                    {
                        // A stream with a single kept piece has no neighbour to measure against,
                        // so it gets the same minimum slope.
                        slopeTemp[0] = 0.0000001;
                    }
                    slopes[streamId] = slopeTemp;
                } 
                //Fill out gridded stream shapefile     
                foreach (int streamId in AllStreams)
                {
                    // Sorting the distance keys again gives the order used for the slopes, so
                    // reach numbers run 1, 2, 3 and so on from the stream's from-point.
                    SortedSet<double> lenghtKeys = new SortedSet<double>(allCells[streamId].Keys);
                    int reach = 1;
                    foreach (double ld in lenghtKeys)
                    {
                        //create new row for the gridded output file
                        IFeature newGridFeature = outGrid.CreateFeature();
                        // The shape is the model cell polygon, and StrLength holds only the length
                        // of the stream inside it.
                        newGridFeature.Shape = allCells[streamId][ld].CellPolygon;
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Layer"), allCells[streamId][ld].Layer);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Row"), allCells[streamId][ld].Row);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Col"), allCells[streamId][ld].Column);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("StrLength"), allCells[streamId][ld].LengthInCell);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Elevation"), allCells[streamId][ld].Elevation);
                        // reach is still 1-based at this point; it is incremented only after Reach
                        // is written.
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Slope"), slopes[streamId][reach - 1]);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("STRHC1"), allCells[streamId][ld].strhc1Val);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("STRTHICK"), allCells[streamId][ld].strthickVal);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("THTS"), allCells[streamId][ld].THTSVal);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("THTI"), allCells[streamId][ld].THTiVal);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("EPS"), allCells[streamId][ld].EPSVal);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("UHC"), allCells[streamId][ld].UHCVal);
                        // Seg comes from the look-up table row whose StreamID equals this
                        // FID_Stream value. If no row matches, getSegNumber returns -1 and that
                        // value is written. This runs one table query per reach.
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Seg"), getSegNumber(outLUT, streamId, "StreamID"));
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Reach"), reach);
                        reach++;
                        // Each Store writes the feature within the edit session started above.
                        newGridFeature.Store();
                    }
                } 
                //Finish diversion
                if (_diversionInfo != null && _streamInfo.OverRideFields == false)
                {
                    // Diversion reaches are written only when fields are not overridden, the same
                    // condition under which populateLUT creates diversion rows. Each diversion
                    // feature yields one reach for every grid cell its shape intersects.
                    IFeatureCursor divCursor = _diversionInfo.GetFeatureClass().Search(null, false);
                    IFeature feat;
                    // Keys are tested against diversion segments, and the matching value is
                    // written as the Seg of a second reach in the same cell. The map comes from
                    // the FarmDiversion filled in populateLUT.
                    Dictionary<int, int> segCollectors = fDivs.GetSegColectors();
                    while ((feat = divCursor.NextFeature()) != null)
                    {
                        IGeometry featGeom = feat.ShapeCopy;
                        ISpatialFilter sf = new SpatialFilterClass();
                        sf.Geometry = featGeom;
                        sf.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        // The grid copy is searched again for each diversion. A point lying on a
                        // shared cell edge or corner therefore yields a reach in every cell it
                        // touches.
                        IFeatureCursor intersectedCells = _modelInfo.GetCopyFeatureClass().Search(sf, false);
                        IFeature intersectedCell;
                        while ((intersectedCell = intersectedCells.NextFeature()) != null)
                        {
                            IPolygon gridCell = intersectedCell.ShapeCopy as IPolygon;

                            //create new row for the gridded output file
                            IFeature newGridFeature = outGrid.CreateFeature();
                            newGridFeature.Shape = gridCell;
                            // The layer comes from the grid's layer field, and a layer value of 0
                            // is written as layer 1.
                            int LayerToUse = Convert.ToInt32(intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.LayerFieldName)));
                            if (LayerToUse == 0) { LayerToUse = 1; }
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Layer"), LayerToUse);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Row"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.RowFieldName)));
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Col"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.ColumnFieldName)));
                            // Diversion reaches get fixed placeholder values: length 1, the
                            // minimum slope 0.0000001 and constant bed parameters, because they
                            // are not measured from a stream piece.
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("StrLength"), 1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Slope"), 0.0000001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Elevation"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.ElevationFieldName)));
                            // The diversion's look-up row is found by DivOID equal to the
                            // feature's OID, which populateLUT stored for each diversion row. If
                            // no row matches, -1 is written.
                            int seg = getSegNumber(outLUT, feat.OID, "DivOID");
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Seg"), seg);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Reach"), 1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("STRHC1"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("STRTHICK"), 0.1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("THTS"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("THTI"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("EPS"), 3.5);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("UHC"), 0.001);

                            newGridFeature.Store();
                            // When the diversion segment has a collector, the same cell gets a
                            // second reach, identical except that its Seg is the collector
                            // segment.
                            if (segCollectors.ContainsKey(seg))
                            {
                                gridCell = intersectedCell.ShapeCopy as IPolygon;

                                //create new row for the gridded output file
                                newGridFeature = outGrid.CreateFeature();
                                newGridFeature.Shape = gridCell;
                                LayerToUse = Convert.ToInt32(intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.LayerFieldName)));
                                if (LayerToUse == 0) { LayerToUse = 1; }
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Layer"), LayerToUse);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Row"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.RowFieldName)));
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Col"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.ColumnFieldName)));
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("StrLength"), 1);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Slope"), 0.0000001);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Elevation"), intersectedCell.get_Value(intersectedCell.Fields.FindField(_modelInfo.ElevationFieldName)));
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Seg"), segCollectors[seg]);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("Reach"), 1);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("STRHC1"), 0.001);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("STRTHICK"), 0.1);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("THTS"), 0.001);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("THTI"), 0.001);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("EPS"), 3.5);
                                newGridFeature.set_Value(newGridFeature.Fields.FindField("UHC"), 0.001);

                                newGridFeature.Store();
                            }
                        }
                    }
                }
                // Power-station diversions have no location. Each of their segments gets a
                // placeholder reach with layer, row, column and elevation set to -1.
                if (_psDiversion != null)
                {
                    Dictionary<int, int> segCollectors = fDivs.GetSegColectors();

                    IQueryFilter QF = new QueryFilterClass();
                    // Only the first grid feature is read, and its polygon is reused as the shape
                    // of every power-station reach. The grid copy must therefore hold at least one
                    // feature whenever psDivSegs is not empty.
                    IFeatureCursor intersectedCells = _modelInfo.GetCopyFeatureClass().Search(QF, false);
                    IFeature intersectedCell = intersectedCells.NextFeature();
                    // The segments come from the AddPSDiversion calls made for rows with DivOID -3
                    // in populateLUT.
                    foreach (int psDivSeg in fDivs.psDivSegs)
                    {
                        IPolygon gridCell = intersectedCell.ShapeCopy as IPolygon;

                        //create new row for the gridded output file
                        IFeature newGridFeature = outGrid.CreateFeature();
                        newGridFeature.Shape = gridCell;
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Layer"), -1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Row"), -1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Col"), -1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("StrLength"), 1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Slope"), 0.0000001);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Elevation"), -1);
                        // The power-station row's own segment from the look-up table.
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Seg"), psDivSeg);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("Reach"), 1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("STRHC1"), 0.001);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("STRTHICK"), 0.1);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("THTS"), 0.001);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("THTI"), 0.001);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("EPS"), 3.5);
                        newGridFeature.set_Value(newGridFeature.Fields.FindField("UHC"), 0.001);

                        newGridFeature.Store();

                        // As with point diversions, a power-station segment that has a collector
                        // also gets a second placeholder reach carrying the collector segment.
                        if (segCollectors.ContainsKey(psDivSeg))
                        {
                            gridCell = intersectedCell.ShapeCopy as IPolygon;

                            //create new row for the gridded output file
                            newGridFeature = outGrid.CreateFeature();
                            newGridFeature.Shape = gridCell;
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Layer"), -1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Row"), -1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Col"), -1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("StrLength"), 1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Slope"), 0.0000001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Elevation"), -1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Seg"), segCollectors[psDivSeg]);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("Reach"), 1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("STRHC1"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("STRTHICK"), 0.1);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("THTS"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("THTI"), 0.001);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("EPS"), 3.5);
                            newGridFeature.set_Value(newGridFeature.Fields.FindField("UHC"), 0.001);

                            newGridFeature.Store();
                        }
                    }
                }


                // Saves every feature created above to the output shapefile.
                wsEdit.StopEditing(true);

                // The temporary shapefile is let go before it is deleted below.
                if (Marshal.IsComObject(intersectCursor)) Marshal.ReleaseComObject(intersectCursor);
                // Releasing the class and its workspace, as well as the cursor, lets the Delete
                // tool remove the shapefile below.
                if (Marshal.IsComObject(intersectFeatureClass)) Marshal.ReleaseComObject(intersectFeatureClass);
                if (Marshal.IsComObject(intersectWorkspace)) Marshal.ReleaseComObject(intersectWorkspace);

                // One Delete tool is reused by changing in_data before each run.
                Delete myDelete = new Delete();

                //delete temporary files
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    // Outside the debugger, both temporary shapefiles are removed, together with
                    // the stream and grid copies made for the intersect.
                    myDelete.in_data = TempOutputFileName;
                    GP.Execute(myDelete, null);

                    myDelete.in_data = TempFileNameMultipartSinglePart;
                    GP.Execute(myDelete, null);

                    // The copies are deleted by the names that the stream and model information
                    // objects report for them.
                    myDelete.in_data = _streamInfo.copyShapefileName;
                    GP.Execute(myDelete, null);

                    myDelete.in_data = _modelInfo.copyShapefileName;
                    GP.Execute(myDelete, null);
                }
            }
            catch (Exception e)
            {
                // The message joins the text, source and stack trace. A bare throw then rethrows
                // the same exception, keeping its stack, to MakeGriddedStream's caller.
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// Search LUT table for corresponding ID value (StreamID, DivOID, ect)
        /// </summary>
        /// <param name="outLUT"> LUT Itable to search</param>
        /// <param name="streamID">The unique value to search for in the LUT</param>
        /// <param name="idFieldName">Field Name to terminate if streamID is in; Cold be streamID, DivOID, LakeOID</param>
        /// <returns></returns>
        private int getSegNumber(ITable outLUT, int streamID, string idFieldName)
        {
            // Returned when no row matches. Callers write it as the Seg of the reach.
            int segNum = -1;
            IQueryFilter QF = new QueryFilterClass();
            // The ID is an int, so it goes into the where clause unquoted; for example, DivOID and
            // 7 give DivOID = 7.
            QF.WhereClause = idFieldName + " = " + streamID;
            // Only the first matching row is read, so when an ID appears more than once, the first
            // row's Seg is used.
            IRow lutRow = outLUT.Search(QF, false).NextRow();
            if (lutRow != null)
            {
                // Seg is read from the row and converted to an integer.
                segNum = Convert.ToInt32(lutRow.get_Value(lutRow.Fields.FindField("Seg")));
            }
            return segNum;
        }
        /// <summary>
        /// Populates the LUT with all known information
        /// </summary>
        /// <param name="outLUT">ITable to put new rows into</param>
        private FarmDiversion populateLUT(ITable outLUT)
        {
            // Fills the table in stages. It writes one row per stream, then diversion rows, then
            // power-station rows. Without overridden fields it then numbers Seg by an elevation
            // sort and links outflows, upstream segments and lakes. Last come one collector row
            // per farm and that farm's links. All non-stream rows take StreamID from a running
            // count that continues after the stream count.
            try
            {
                // Collects the farms, diversions, power-station segments and collectors, and is
                // returned to gridStream.
                FarmDiversion fDivs = new FarmDiversion();
                // Maps a stream's new Seg to the Seg its OutSeg was set to. Collectors and farm-0
                // diversions use it to take the outflow of the stream they divert from.
                Dictionary<int, int> inFlowsOutSegNum = new Dictionary<int, int>();// StreamID , InlowOut Seg

                Dictionary<string, string> iPRIOR = new Dictionary<string, string>();// DiversionID , IPRIOR value
                // With overridden fields, diversion IPRIOR values are read into a map keyed by the
                // text of the diversion ID field. Stream rows then look them up by the text of
                // their Or_DivID field.
                if (_streamInfo.OverRideFields && _diversionInfo != null && !string.IsNullOrWhiteSpace(_diversionInfo.DiversionIPRIORField))
                {
                    IFeatureCursor divCursor = _diversionInfo.GetFeatureClass().Search(null, false);
                    IFeature diversion;
                    while ((diversion = divCursor.NextFeature()) != null)
                    {
                        string dID = diversion.get_Value(diversion.Fields.FindField(_diversionInfo.DiversionIDField)).ToString();
                        string ipriorval = diversion.get_Value(diversion.Fields.FindField(_diversionInfo.DiversionIPRIORField)).ToString();
                        // A repeated diversion ID keeps the value of the last feature read.
                        iPRIOR[dID] = ipriorval;
                    }
                }

                // Field-supplied elevations per stream OID. They are applied only after the Seg
                // sort, so they do not affect segment order.
                Dictionary<string, ElevUpDn> eleDic = new Dictionary<string, ElevUpDn>();
                // Iterate through the stream feature class
                IQueryFilter QF = null;
                ICursor sortedCursor = null;
                IRow newRow;
                IFeatureClass streamFeatureClass = _streamInfo.GetFeatureClass();
                // With no stream feature class nothing is written, and an empty FarmDiversion is
                // returned.
                if (streamFeatureClass != null)
                {
                    IFeatureCursor streamCursor = streamFeatureClass.Search(null, false);
                    IFeature stream;
                    // cnt counts every row created in the table. After the stream loop it equals
                    // the number of streams, and the diversion, power-station and collector rows
                    // use it as their StreamID, so their IDs continue after the streams.
                    int cnt = 0;
                    // These persist across features. The ELEVUP and ELEVDN cases set them, and
                    // they are compared after the field loop.
                    double stream_start_elev = 0.0;
                    double stream_end_elev = 0.0;

                    while ((stream = streamCursor.NextFeature()) != null)
                    {
                        IPolyline5 streamGeom = stream.ShapeCopy as IPolyline5;
                        IPoint startPoint = new PointClass();
                        // The from-point is treated as upstream and the to-point as downstream.
                        // The start gets inflow IDs and ELEVUP; the end gets ELEVDN and, later,
                        // the outflow search.
                        streamGeom.QueryFromPoint(startPoint);
                        IPoint endPoint = new PointClass();
                        streamGeom.QueryToPoint(endPoint);
                        IRow newLUTRow = outLUT.CreateRow();

                        //populate all the LUT Row properties

                        foreach (String fieldName in _luFieldsList)
                        {
                            // Each table field is visited once per stream. A field without a case,
                            // or a case that writes nothing, leaves that column unset.
                            switch (fieldName)
                            {
                                case "StreamID":
                                    {
                                        // StreamID is the stream's OID. It later indexes
                                        // newStreamIDs and oldOutSegs, and gridStream matches it
                                        // against FID_Stream.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream.OID);
                                        break;
                                    }
                                case "DivID":
                                    {
                                        String newValStr = "";
                                        // Without overridden fields, DivID on a stream row stays
                                        // an empty string.
                                        if (_streamInfo.OverRideFields)
                                        {
                                            newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_DivID)).ToString();
                                        }
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        break;
                                    }
                                case "DivOID":
                                    {
                                        // DivOID -1 marks stream rows. Diversion rows hold the
                                        // diversion OID (0 or more), power-station rows hold -3
                                        // and collector rows hold -2, and the later queries select
                                        // rows by these codes.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), -1);
                                        break;
                                    }
                                case "IPRIOR":
                                    {

                                        if (_streamInfo.OverRideFields)
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_DivID)).ToString();
                                            // IPRIOR falls back to 0 when there is no diversion
                                            // source, no IPRIOR field, no DivID on the stream, or
                                            // no diversion with that ID.
                                            if (_diversionInfo == null || String.IsNullOrEmpty(_diversionInfo.DiversionIPRIORField)
                                                || String.IsNullOrEmpty(newValStr) || !iPRIOR.ContainsKey(newValStr))
                                            {
                                                newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 0);
                                            }
                                            else
                                            {
                                                newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), iPRIOR[newValStr]);
                                            }
                                        }
                                        else
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 0);
                                        }
                                        break;
                                    }
                                case "FarmID":
                                    {
                                        // FarmID -1 keeps stream rows out of the FarmID queries at
                                        // the end, which select values of 0 or more or one
                                        // specific farm.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), -1);
                                        break;
                                    }
                                case "Seg":
                                    {
                                        // Without overridden fields, Seg is left unset here and is
                                        // assigned later from the elevation sort.
                                        if (_streamInfo.OverRideFields)
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_Segid)).ToString();
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        }
                                        break;
                                    }
                                case "InFlowID":
                                    {
                                        String newValStr = "";
                                        // Inflow IDs come from the inflow points within
                                        // InflowTolerance of the stream's start, joined by commas.
                                        // With overridden fields, the stream's own field is used
                                        // instead.
                                        if (!_streamInfo.OverRideFields && _inflowInfo != null)
                                        {
                                            newValStr = GetPtNames(_inflowInfo.GetFeatureClass(), startPoint, _inflowInfo.InflowIDField, _inflowInfo.InflowTolerance);
                                        }
                                        if (_streamInfo.OverRideFields)
                                        {
                                            newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_InflowID)).ToString();
                                        }
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        break;
                                    }
                                case "RateID":
                                    {
                                        String newValStr = "";
                                        // RateID and GeomID hold the stream's table IDs as text,
                                        // or an empty string when that kind of table is not used.
                                        if (_streamInfo.HasRatingTable)
                                        {
                                            newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.RatingTableIDField)).ToString();
                                        }
                                        else
                                        {
                                            newValStr = "";
                                        }
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        break;
                                    }
                                case "GeomID":
                                    {
                                        String newValStr = "";
                                        if (_streamInfo.HasGeometryTable)
                                        {
                                            newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.GeometryIDField)).ToString();
                                        }
                                        else
                                        {
                                            newValStr = "";
                                        }
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        break;
                                    }
                                case "ICalc":
                                    {
                                        //This is based off of is there a rating table (4) --> else geom table (2) -> else (1)
                                        int iCalcVal = 1;
                                        // A rating table takes precedence over a geometry table,
                                        // and ICalc is 4 when the stream has a non-blank rating
                                        // ID. Because the next test is an else-if, a stream with a
                                        // blank rating ID while rating tables are on gets 1, even
                                        // if it has a geometry ID.
                                        if (_streamInfo.HasRatingTable && !String.IsNullOrEmpty(_streamInfo.RatingTableIDField))
                                        {
                                            if (!String.IsNullOrEmpty(stream.get_Value(stream.Fields.FindField(_streamInfo.RatingTableIDField)).ToString().Trim()))
                                            {
                                                iCalcVal = 4;
                                            }
                                        }
                                        else if (_streamInfo.HasGeometryTable && !String.IsNullOrEmpty(_streamInfo.GeometryIDField))
                                        {
                                            if (!string.IsNullOrEmpty(stream.get_Value(stream.Fields.FindField(_streamInfo.GeometryIDField)).ToString().Trim()))
                                            {
                                                iCalcVal = 2;
                                            }
                                        }

                                        // Stored as an integer: 4, 2 or the default 1.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), iCalcVal);
                                        break;
                                    }
                                case "OutSeg":
                                    {
                                        // OutSeg and IUPSEG are copied from stream fields only
                                        // when fields are overridden. Otherwise the linking steps
                                        // further down set them.
                                        if (_streamInfo.OverRideFields)
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_Outseg)).ToString();
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        }

                                        break;
                                    }
                                case "IUPSEG":
                                    {
                                        if (_streamInfo.OverRideFields)
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_Iupseg)).ToString();
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        }
                                        break;
                                    }
                                case "RUNOFF":
                                    {
                                        // Each of these parameters is a constant or a per-stream
                                        // field chosen by its FieldValuePair;
                                        // populateFieldValuePair skips pairs that are not valid.
                                        populateFieldValuePair(_streamInfo.Runnoff, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "ETSW":
                                    {
                                        populateFieldValuePair(_streamInfo.ET, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "PPTSW":
                                    {
                                        populateFieldValuePair(_streamInfo.Precipitation, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "ROUGHCH":
                                    {
                                        populateFieldValuePair(_streamInfo.Roughness, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "ROUGHBK":
                                    {
                                        populateFieldValuePair(_streamInfo.BankRoughness, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "HCOND1":
                                    {
                                        populateFieldValuePair(_streamInfo.UpstreamConductivity, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "THICKM1":
                                    {
                                        populateFieldValuePair(_streamInfo.UpstreamThickness, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "ELEVUP":
                                    {
                                        // With overridden fields, the text is written as it is,
                                        // and the parsed number is kept for the downhill check. A
                                        // value that fails to parse leaves stream_start_elev at 0.
                                        if (_streamInfo.OverRideFields) // see if elev UP is being overridden from shapefile
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_Upelev)).ToString();
                                            Double.TryParse(newValStr, out stream_start_elev);
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        }
                                        else // above not the case
                                        {
                                            // The elevation comes from the grid cell that contains
                                            // the start point, using the grid itself rather than
                                            // its copy. A point outside the grid gives
                                            // double.MinValue.
                                            stream_start_elev = GetElevation(_modelInfo.GetFeatureClass(), _modelInfo.ElevationFieldName, startPoint); //get UP stream elev
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream_start_elev);
                                        }
                                        break;
                                    }
                                case "WIDTH1":
                                    {
                                        populateFieldValuePair(_streamInfo.UpstreamWidth, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "DEPTH1":
                                    {
                                        populateFieldValuePair(_streamInfo.UpstreamDepth, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "HCOND2":
                                    {
                                        populateFieldValuePair(_streamInfo.DownstreamConductivity, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "THICKM2":
                                    {
                                        populateFieldValuePair(_streamInfo.DownstreamThickness, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "ELEVDN":
                                    {
                                        // The same override-or-lookup choice as ELEVUP, applied to
                                        // the end point and stream_end_elev.
                                        if (_streamInfo.OverRideFields) // see if elev DN is being overridden from shapefile
                                        {
                                            String newValStr = stream.get_Value(stream.Fields.FindField(_streamInfo.Or_Dnelev)).ToString();
                                            Double.TryParse(newValStr, out stream_end_elev);
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), newValStr);
                                        }
                                        else // above not the case
                                        {
                                            stream_end_elev = GetElevation(_modelInfo.GetFeatureClass(), _modelInfo.ElevationFieldName, endPoint); //get DN stream elev
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream_end_elev);
                                        }
                                        break;
                                    }
                                case "WIDTH2":
                                    {
                                        populateFieldValuePair(_streamInfo.DownstreamWidth, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                                case "DEPTH2":
                                    {
                                        populateFieldValuePair(_streamInfo.DownstreamDepth, fieldName, ref newLUTRow, ref stream);
                                        break;
                                    }
                            }
                        }
                        // Keeps each segment downhill: when the end is not lower than the start,
                        // ELEVDN becomes ELEVUP minus 1. For example, 100 and 100 give an ELEVDN
                        // of 99.
                        if (stream_end_elev >= stream_start_elev)
                        {
                            newLUTRow.set_Value(newLUTRow.Fields.FindField("ELEVDN"), stream_start_elev - 1);
                        }
                        newLUTRow.Store();
                        cnt++;
                        // Field elevations are saved as text keyed by OID for use after the Seg
                        // sort.
                        if (_streamInfo.HasElev)
                        {
                            String streamElev_UP = stream.get_Value(stream.Fields.FindField(_streamInfo.ElevUpField)).ToString();
                            String streamElev_Dn = stream.get_Value(stream.Fields.FindField(_streamInfo.ElevDnField)).ToString();
                            ElevUpDn el = new ElevUpDn(stream.OID, streamElev_UP, streamElev_Dn);
                            eleDic[stream.OID.ToString()] = el;
                        }

                    }
                    //Diversions
                    if (!_streamInfo.OverRideFields && _diversionInfo != null)
                    {
                        // Each diversion point becomes a row with placeholder channel values. Seg,
                        // OutSeg and IUPSEG are not set here; the sort and the linking step fill
                        // them.
                        IFeatureCursor divCursor = _diversionInfo.GetFeatureClass().Search(null, false);
                        while ((stream = divCursor.NextFeature()) != null)
                        {
                            // Diversion features are expected to be points, because the grid
                            // elevation lookups below search with this point.
                            IPoint divGeom = stream.ShapeCopy as IPoint;

                            // dive info
                            IRow newLUTRow = outLUT.CreateRow();

                            //populate all the LUT Row properties

                            foreach (String fieldName in _luFieldsList)
                            {
                                switch (fieldName)
                                {
                                    case "StreamID":
                                        {
                                            // StreamID continues the count after the streams; with
                                            // 10 streams, the first diversion gets 10.
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), cnt);
                                            break;
                                        }
                                    case "DivID":
                                        {
                                            // DivID stores the value of the diversion's ID field.
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream.get_Value(stream.Fields.FindField(_diversionInfo.DiversionIDField)));
                                            break;
                                        }
                                    case "IPRIOR":
                                        {

                                            // Without an IPRIOR field, the row gets 0.
                                            if (String.IsNullOrEmpty(_diversionInfo.DiversionIPRIORField))
                                            {
                                                newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 0);
                                            }
                                            else
                                            {
                                                newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream.get_Value(stream.Fields.FindField(_diversionInfo.DiversionIPRIORField)));
                                            }
                                            break;
                                        }
                                    case "FarmID":
                                        {
                                            // The farm that this diversion serves. The farm
                                            // queries at the end group diversions by this value.
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream.get_Value(stream.Fields.FindField(_diversionInfo.FarmIDField)));

                                            break;
                                        }
                                    case "DivOID":
                                        {
                                            // Storing the diversion OID lets the linking step
                                            // fetch the point again to find its upstream stream,
                                            // and lets gridStream find this row's Seg.
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), stream.OID);
                                            break;
                                        }
                                    case "InFlowID":
                                    case "RateID":
                                    case "GeomID":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "");
                                            break;
                                        }
                                    case "ICalc":
                                    case "RUNOFF":
                                    case "ETSW":
                                    case "PPTSW":
                                    case "HCOND1":
                                    case "HCOND2":
                                    case "ROUGHBK":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "0");
                                            break;
                                        }
                                    case "ROUGHCH":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "0.001");
                                            break;
                                        }
                                    case "DEPTH1":
                                    case "DEPTH2":
                                    case "THICKM1":
                                    case "THICKM2":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "1");
                                            break;
                                        }

                                    case "ELEVUP":
                                        {
                                            // ELEVUP is the grid elevation at the diversion point
                                            // and ELEVDN is 200 lower, so the descending sort
                                            // places the diversion by the ground elevation of its
                                            // location.
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), GetElevation(_modelInfo.GetFeatureClass(), _modelInfo.ElevationFieldName, divGeom));

                                            break;
                                        }
                                    case "WIDTH1":
                                    case "WIDTH2":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "10");
                                            break;
                                        }
                                    case "ELEVDN":
                                        {
                                            newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), GetElevation(_modelInfo.GetFeatureClass(), _modelInfo.ElevationFieldName, divGeom)-200);
                                            break;
                                        }
                                }
                            }
                            newLUTRow.Store();
                            cnt++;
                        }
                    }
                    // Power station diversion
                    if (!_streamInfo.OverRideFields && _psDiversion != null)
                    {
                        // Each pair from luTable becomes one row, with the key stored as DivID and
                        // the value as FarmID.
                        foreach(KeyValuePair<string,string> kp in _psDiversion.luTable())
                        {
                            IRow newLUTRow = outLUT.CreateRow();
                        
                            //populate all the LUT Row properties

                            foreach (String fieldName in _luFieldsList)
                            {
                                switch (fieldName)
                                {
                                case "StreamID":
                                    {
                                        // StreamID keeps counting after the streams and
                                        // diversions.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), cnt);
                                        break;
                                    }
                                case "DivID":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), kp.Key);
                                        break;
                                    }
                                case "IPRIOR":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 0);
                                        break;
                                    }
                                // This is the imoprtant bit.
                                case "FarmID":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), kp.Value);

                                        break;
                                    }
                                case "DivOID":
                                    {
                                        // -3 tells the linking step that this row is a
                                        // power-station diversion, so it is registered by farm and
                                        // Seg only.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), -3);
                                        break;
                                    }
                                case "InFlowID":
                                case "RateID":
                                case "GeomID":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "");
                                        break;
                                    }
                                case "ICalc":
                                case "RUNOFF":
                                case "ETSW":
                                case "PPTSW":
                                case "HCOND1":
                                case "HCOND2":
                                case "ROUGHBK":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "0");
                                        break;
                                    }
                                case "ROUGHCH":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "0.0001");
                                        break;
                                    }
                                case "DEPTH1":
                                case "DEPTH2":
                                case "THICKM1":
                                case "THICKM2":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "1");
                                        break;
                                    }

                                case "ELEVUP":
                                    {
                                        // An ELEVUP of 1 and an ELEVDN of 0 place these rows after
                                        // every row with a higher upstream elevation in the
                                        // descending sort.
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 1);

                                        break;
                                    }
                                case "WIDTH1":
                                case "WIDTH2":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), "10");
                                        break;
                                    }
                                case "ELEVDN":
                                    {
                                        newLUTRow.set_Value(newLUTRow.Fields.FindField(fieldName), 0);
                                        break;
                                    }
                                }
                            }
                            newLUTRow.Store();
                            cnt++;
                        }
                    }
                    // Indexed by old StreamID and holding the new Seg. Its size, cnt, covers every
                    // row created so far, which requires stream OIDs to lie below the stream
                    // count, as they do when the IDs are numbered from 0.
                    int[] newStreamIDs = new int[cnt];
                    // newID continues after the sort and numbers the collector rows added later.
                    int newID = 1;
                    if (!_streamInfo.OverRideFields)
                    {
                        //Sort LUT
                        ITableSort newTableSort = new TableSortClass();
                        // The sort is descending on ELEVUP and then on ELEVDN, so the highest
                        // start gets Seg 1. For ELEVUP values 150, 130 and 120, Seg becomes 1, 2
                        // and 3.
                        newTableSort.Fields = "ELEVUP, ELEVDN";
                        newTableSort.set_Ascending("ELEVUP", false);
                        newTableSort.set_Ascending("ELEVDN", false);
                        newTableSort.Table = outLUT;
                        newTableSort.Sort(null);


                        sortedCursor = newTableSort.Rows;
                        while ((newRow = sortedCursor.NextRow()) != null)
                        {
                            int streamID = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("StreamID")));
                            // Records old StreamID to new Seg, so links stored as old IDs can be
                            // translated into segment numbers.
                            newStreamIDs[streamID] = newID;
                            newRow.set_Value(newRow.Fields.FindField("Seg"), newID);
                            newRow.Store();
                            newID++;
                        }
                        // Field elevations replace the computed ones only now, after the Seg
                        // numbers are fixed.
                        if (eleDic.Count > 0)
                        {
                            sortedCursor = outLUT.Search(null, false);
                            while ((newRow = sortedCursor.NextRow()) != null)
                            {
                                String streamID = newRow.get_Value(newRow.Fields.FindField("StreamID")).ToString();
                                if (eleDic.ContainsKey(streamID))
                                {
                                    // The field text is written into the numeric ELEVUP and ELEVDN
                                    // columns.
                                    newRow.set_Value(newRow.Fields.FindField("ELEVUP"), eleDic[streamID].ElevUp);
                                    newRow.set_Value(newRow.Fields.FindField("ELEVDN"), eleDic[streamID].ElevDn);
                                    newRow.Store();
                                }
                            }
                        }

                        // Get lake max values, since they may be different
                        Dictionary<int, int> lakesMaxIn = null;
                        // The lake maps exist only when lake information is given. Every use below
                        // is guarded by the same null check on _lakeInfo.
                        Dictionary<int, int> lakesMaxOut = null;
                        if (_lakeInfo != null)
                        {
                            lakesMaxOut = new Dictionary<int, int>();
                            lakesMaxIn = new Dictionary<int, int>();
                        }

                        // Loop through streams and determine new outsegs and upsegs
                        int[] oldOutSegs = new int[cnt + 1];
                        // Both arrays are indexed by stream OID. oldUpSegs is null when no
                        // upstream field is named, which turns off the upstream step for streams.
                        int[] oldUpSegs = (string.IsNullOrEmpty(_streamInfo.UpSegmentField)) ? null : new int[cnt + 1];
                        streamFeatureClass = _streamInfo.GetFeatureClass();
                        // A second pass over the streams gathers outflow, upstream and lake links
                        // by OID.
                        streamCursor = streamFeatureClass.Search(null, false);
                        while ((stream = streamCursor.NextFeature()) != null)
                        {
                            // Find out segnum
                            IPolyline5 streamGeom = stream.ShapeCopy as IPolyline5;

                            // Get segment end connectivity from downstream end
                            IPoint endPoint = new PointClass();
                            // The downstream end is searched for the start of another stream.
                            streamGeom.QueryToPoint(endPoint);
                            if (!String.IsNullOrEmpty(_streamInfo.OutSegmentField))
                            {
                                // A field value of -1 or more is taken as it stands, as the old
                                // stream ID of the outflow (-1 meaning none). Anything below -1,
                                // such as -2, asks for a spatial search from the stream's end
                                // instead.
                                int newOutSeg = Convert.ToInt32(stream.get_Value(stream.Fields.FindField(_streamInfo.OutSegmentField)));
                                if (newOutSeg >= -1)
                                {
                                    oldOutSegs[stream.OID] = newOutSeg;
                                }
                                else
                                {
                                    // getOutSeg returns the OID of the stream whose start lies
                                    // nearest this end point, strictly within StreamTolerance, or
                                    // -1 when there is none.
                                    oldOutSegs[stream.OID] = getOutSeg(_streamInfo.GetFeatureClass(), endPoint, _streamInfo.StreamTolerance);
                                }

                            }
                            else
                            {
                                oldOutSegs[stream.OID] = getOutSeg(_streamInfo.GetFeatureClass(), endPoint, _streamInfo.StreamTolerance);
                            }

                            // Get segment end connectivity from upstream end
                            if (oldUpSegs != null)
                            {
                                // The upstream field value is taken as an old stream ID, with no
                                // spatial search.
                                int newUpseg = Convert.ToInt32(stream.get_Value(stream.Fields.FindField(_streamInfo.UpSegmentField)));
                                oldUpSegs[stream.OID] = newUpseg;
                            }
                            if (_lakeInfo != null)
                            {
                                IFeatureClass lakesFC = _lakeInfo.GetFeatureClass();
                                // Looks for lakes within SearchTolerance of the stream. If several
                                // lakes match, the last one read sets the stored value.
                                IGeometry seachScopeGeom = (streamGeom as ITopologicalOperator).Buffer(_lakeInfo.SearchTolerance);
                                ISpatialFilter sf = new SpatialFilterClass();
                                sf.Geometry = seachScopeGeom;
                                sf.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                                IFeatureCursor cursor = lakesFC.Search(sf, false);
                                IFeature lakeFeature;
                                while ((lakeFeature = cursor.NextFeature()) != null)
                                {
                                    // Nonzero lake values are stored negated; for example, an
                                    // inflow of 4 becomes -4. Zero means no link and is not
                                    // stored.
                                    int inflowVal = Convert.ToInt32(lakeFeature.get_Value(lakeFeature.Fields.FindField(_lakeInfo.InflowField)));
                                    int outflowVal = Convert.ToInt32(lakeFeature.get_Value(lakeFeature.Fields.FindField(_lakeInfo.OutflowField)));
                                    if (inflowVal != 0)
                                    {
                                        if (inflowVal > 0)
                                        {
                                            inflowVal *= -1;// make it a negative so it is not used as segment number
                                        }
                                        lakesMaxIn[stream.OID] = inflowVal;
                                    }
                                    if (outflowVal != 0)
                                    {
                                        if (outflowVal > 0)
                                        {
                                            outflowVal *= -1;// make it a negative so it is not used as segment number
                                        }
                                        lakesMaxOut[stream.OID] = outflowVal;
                                    }
                                }
                            }

                        }

                        // Process the inflows into the model domain, created in a different script
                        // This script add the proper segement numbers
                        QF = new QueryFilterClass();
                        QF.WhereClause = "DivOID = -1"; //strictly streams no diversions
                        // Only stream rows receive translated OutSeg values here.
                        sortedCursor = outLUT.Search(QF, false);
                        while ((newRow = sortedCursor.NextRow()) != null)
                        {
                            int streamID = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("StreamID")));
                            int Seg = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("Seg")));
                            // Only non-negative old outflow IDs are translated, so a stream with
                            // -1 keeps OutSeg unset. If the old ID is 5 and newStreamIDs[5] is 7,
                            // OutSeg becomes 7.
                            if (oldOutSegs[streamID] >= 0)
                            {
                                newRow.set_Value(newRow.Fields.FindField("OutSeg"), newStreamIDs[oldOutSegs[streamID]]);
                                newRow.Store();
                                // Add throws on a repeated key. Each stream row holds its own Seg
                                // from the sort, so each key is added once.
                                inFlowsOutSegNum.Add(Seg, newStreamIDs[oldOutSegs[streamID]]);
                            }
                        }

                        // Process diversions and upstream segments, populate the LUT
                        QF = new QueryFilterClass();
                        // An empty filter visits every row to set the diversion, power-station and
                        // upstream links.
                        sortedCursor = outLUT.Search(QF, false);
                        while ((newRow = sortedCursor.NextRow()) != null)
                        {
                            int divOid = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("DivOID")));
                            int streamOID = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("StreamID")));

                            // Diversion rows have a DivOID of 0 or more.
                            if (divOid > -1)// If its a diversion
                            {
                                int Seg = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("Seg")));
                                int farmID = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("FarmID")));
                                // The diversion point is fetched again by the OID stored in
                                // DivOID.
                                IPoint divGeom = _diversionInfo.GetFeatureClass().GetFeature(divOid).ShapeCopy as IPoint;
                                // The upstream segment is the stream whose end point lies nearest
                                // the diversion point within StreamTolerance. If there is none,
                                // IUPSEG stays unset and the diversion is not registered with
                                // FarmDiversion.
                                int upseg = getUpSeg(_streamInfo.GetFeatureClass(), divGeom, _streamInfo.StreamTolerance);
                                if (upseg != -1)
                                {
                                    // Registers the diversion under its farm, with its own Seg and
                                    // the translated Seg of the stream it takes water from.
                                    fDivs.AddDiversion(farmID, Seg, newStreamIDs[upseg]);
                                    newRow.set_Value(newRow.Fields.FindField("IUPSEG"), newStreamIDs[upseg]);
                                }
                            }
                            else if (divOid == -3) // Power station diversion
                            {
                                //Get outlflow seg
                                int Seg = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("Seg")));
                                int farmID = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("FarmID")));
                                // Power-station rows are registered by farm and Seg only, since
                                // they have no upstream stream.
                                fDivs.AddPSDiversion(farmID,Seg) ;
                                
                            }
                            else if (oldUpSegs != null && divOid == -1)//stream and has an upstream seg
                            {
                                // An old upstream ID below 0 leaves IUPSEG unset.
                                if (oldUpSegs[streamOID] >= 0)
                                {
                                    newRow.set_Value(newRow.Fields.FindField("IUPSEG"), newStreamIDs[oldUpSegs[streamOID]]);
                                }
                            }

                            // Lakes
                            if (_lakeInfo != null)
                            {
                                // Lake links are applied last, so for the same row they replace
                                // any IUPSEG or OutSeg set above. Water leaving a lake feeds the
                                // stream's upstream end, and water entering a lake takes the
                                // stream's outflow.
                                if (lakesMaxOut.ContainsKey(streamOID) && lakesMaxOut[streamOID] < 0) // negative overrides segment numbers, positive uses segment numbers
                                {
                                    newRow.set_Value(newRow.Fields.FindField("IUPSEG"), lakesMaxOut[streamOID]);
                                }
                                if (lakesMaxIn.ContainsKey(streamOID) && lakesMaxIn[streamOID] < 0) // negative overrides segment numbers, positive uses segment numbers
                                {
                                    newRow.set_Value(newRow.Fields.FindField("OutSeg"), lakesMaxIn[streamOID]);
                                }                              
                            }
                            // Stored even when nothing changed, so every row visited is written
                            // back.
                            newRow.Store();
                        }
                    
                    } // this concludes the streams alone
                    // Collector rows exist only without overridden fields, because only then are
                    // Seg numbers assigned here.
                    if(!_streamInfo.OverRideFields)
                    {
                        // Collector rows are added only when diversions of either kind exist.
                        if( _diversionInfo != null || _psDiversion != null)
                        {
                            // Each farm listed by FarmDiversion gets exactly one collector row.
                            List<int> farmsWithDiversionsList = fDivs.ListOfColectorFarms;
                            foreach(int farm in farmsWithDiversionsList)
                            {
                                //create one more record
                                IRow colectorRow = outLUT.CreateRow();
                                foreach (String field in _luFieldsList)
                                {
                                    switch (field)
                                    {
                                        case "StreamID":
                                            {
                                                // StreamID continues from cnt, like the other
                                                // non-stream rows.
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), cnt);
                                                //no Stream specific ID
                                                break;
                                            }
                                        case "DivOID":
                                            {
                                                // -2 marks collector rows, which none of the stream
                                                // or diversion queries select.
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), -2);
                                                break;
                                            }
                                        case "FarmID":
                                            {
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), farm);
                    
                                                break;
                                            }
                                        case "DivID":
                                        case "InFlowID":
                                        case "RateID":
                                        case "GeomID":
                                            {
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), "");
                                                break;
                                            }
                                        case "ICalc":
                                        case "RUNOFF":
                                        case "ETSW":
                                        case "PPTSW":
                                        case "HCOND1":
                                        case "HCOND2":
                                        case "ELEVDN":
                                        case "ROUGHBK":
                                        case "IPRIOR":
                                            {
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), "0");
                                                break;
                                            }
                                        case "ROUGHCH":
                                            {
                                                // Collector rows get fixed placeholder channel
                                                // values, with ELEVUP 1 and ELEVDN 0.
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), "0.00001");
                                                break;
                                            }
                                        case "DEPTH1":
                                        case "DEPTH2":
                                        case "THICKM1":
                                        case "THICKM2":
                                        case "ELEVUP":
                                            {
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), "1");
                                                break;
                                            }
                                        case "WIDTH1":
                                        case "WIDTH2":
                                            {
                                                colectorRow.set_Value(colectorRow.Fields.FindField(field), "10");
                                                break;
                                            }
                    
                                    }//switch
                                }//foreach col field
                                // Seg is set after the switch, because Seg has no case there. With
                                // 12 sorted rows, the first collector gets Seg 13.
                                colectorRow.set_Value(colectorRow.Fields.FindField("Seg"), newID);
                                colectorRow.Store();
                    
                                // Finish the FarmDiversion
                                fDivs.AddColector(farm,newID);
                                // The next collector takes the next Seg. AddColector above records
                                // farm to Seg for the loops below and for gridStream.
                                newID++;
                                cnt++;
                            }//foreach farmS
                            foreach(int farm in farmsWithDiversionsList)
                            {
                                // Farms numbered 0 or below get no collector link here. Their
                                // diversions are handled by the final query.
                                if (farm > 0)
                                {
                                    // Every diversion and power-station row of the farm drains
                                    // into the farm's collector. QF is the filter created for the
                                    // linking step, reused with a new where clause.
                                    QF.WhereClause = "(DivOID > -1 OR DivOID = -3) AND FarmID = " + farm;
                                    sortedCursor = outLUT.Search(QF, false);
                                    while ((newRow = sortedCursor.NextRow()) != null)
                                    {
                                        newRow.set_Value(newRow.Fields.FindField("OutSeg"), fDivs.GetColector(farm));
                                        newRow.Store();
                                    }
                                  
                                }
                            }
                            foreach(int farm in farmsWithDiversionsList)
                            {
                                if (farm > 0)
                                {
                                    // The collector then drains to where the farm's source stream
                                    // flows. GetMaxSegUpSeg gives a stream Seg for the farm, and
                                    // if that Seg has a recorded outflow, the collector takes it.
                                    int upSeg = fDivs.GetMaxSegUpSeg(farm);
                                    if (inFlowsOutSegNum.ContainsKey(upSeg))
                                    {
                                        int OSeg = inFlowsOutSegNum[upSeg];
                                        // The collector row is found by its Seg, and only the
                                        // first match is updated.
                                        QF.WhereClause = "Seg = " + fDivs.GetColector(farm);
                                        sortedCursor = outLUT.Search(QF, false);
                                        newRow = sortedCursor.NextRow();
                                        if (newRow != null)
                                        {
                                            newRow.set_Value(newRow.Fields.FindField("OutSeg"), OSeg);
                                            newRow.Store();
                                        }
                                    }
                                }
                            }
                            //farm 0 doesnt get diverted, but receives outlows from previous
                            QF = new QueryFilterClass();
                            // Diversion rows of farm 0, or of a farm without a collector, that
                            // still have OutSeg 0 take the OutSeg of the stream they divert from.
                            QF.WhereClause = "DivOID > -1 AND OutSeg = 0 AND FarmID >= 0";
                            sortedCursor = outLUT.Search(QF, false);
                            while ((newRow = sortedCursor.NextRow()) != null)
                            {
                                // IUPSEG holds the translated Seg of the source stream, so it is a
                                // key of inFlowsOutSegNum when that stream has an outflow.
                                // Otherwise the row keeps OutSeg 0.
                                int upSeg = Convert.ToInt32(newRow.get_Value(newRow.Fields.FindField("IUPSEG")));
                                if (inFlowsOutSegNum.ContainsKey(upSeg))
                                {
                                    newRow.set_Value(newRow.Fields.FindField("OutSeg"), inFlowsOutSegNum[upSeg]);
                                    newRow.Store();
                                }
                            }
                        
                        }
                        
                    }
                }
                // Returned even when no diversions exist; in that case gridStream adds no extra
                // reaches.
                return fDivs;



            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// An simple helper method to assign a value to a lut row.
        /// </summary>
        /// <param name="valuePair"> FieldValuePair class either can have a field name or a constant value</param>
        /// <param name="currentFieldName"> The value of the lut row being populated.</param>
        /// <param name="newRow">The new lut row being populated with a value.</param>
        /// <param name="currentFeature">The stream feature being processed.</param>
        private void populateFieldValuePair(FieldValuePair valuePair, string currentFieldName, ref IRow newRow, ref IFeature currentFeature)
        {
            // FindField returns -1 when the table has no such field, and the pair is then skipped.
            int lutFieldIndex = newRow.Fields.FindField(currentFieldName);
            // Does nothing when the pair is not valid. Otherwise the constant, or the feature's
            // field value as text, goes into the named column.
            if (valuePair.notValid() == false && lutFieldIndex > -1)
            {
                if (valuePair.IsConstantValue())
                {
                    newRow.set_Value(lutFieldIndex, valuePair.ConstantValue);
                }
                else
                {
                    // The feature's field is found by the name stored in the pair.
                    int valueFieldIndex = currentFeature.Fields.FindField(valuePair.FieldName);
                    String newValStr = currentFeature.get_Value(valueFieldIndex).ToString();
                    newRow.set_Value(lutFieldIndex, newValStr);
                }
            }
        }
        /// <summary>
        /// Create a new empty gridd featureclass
        /// </summary>
        /// <param name="GriddedStreamFileName">Output file name</param>
        /// <returns></returns>
        private IFeatureClass CreateNewGridShapefile(string GriddedStreamFileName)
        {
            try
            {
                
                IFields newFields = new FieldsClass();
                // Output polygons take the model grid's spatial reference, matching the cell
                // shapes copied into them.
                GISCreateUtilities.AddGeometryField(ref newFields, esriGeometryType.esriGeometryPolygon, _modelInfo.GetSpatialReference());

                // Set new fields
                GISCreateUtilities.AddField(ref newFields, "Layer", esriFieldType.esriFieldTypeInteger);
                // gridStream writes these fields by these exact names. The bed parameters are
                // single precision, while length, elevation and slope are doubles.
                GISCreateUtilities.AddField(ref newFields, "Row", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref newFields, "Col", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref newFields, "Seg", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref newFields, "Reach", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref newFields, "StrLength", esriFieldType.esriFieldTypeDouble);
                GISCreateUtilities.AddField(ref newFields, "Elevation", esriFieldType.esriFieldTypeDouble);
                GISCreateUtilities.AddField(ref newFields, "Slope", esriFieldType.esriFieldTypeDouble);
                GISCreateUtilities.AddField(ref newFields, "STRTHICK", esriFieldType.esriFieldTypeSingle);
                GISCreateUtilities.AddField(ref newFields, "STRHC1", esriFieldType.esriFieldTypeSingle);
                GISCreateUtilities.AddField(ref newFields, "THTS", esriFieldType.esriFieldTypeSingle);
                GISCreateUtilities.AddField(ref newFields, "THTI", esriFieldType.esriFieldTypeSingle);
                GISCreateUtilities.AddField(ref newFields, "EPS", esriFieldType.esriFieldTypeSingle);
                GISCreateUtilities.AddField(ref newFields, "UHC", esriFieldType.esriFieldTypeSingle);

                string outPath = Path.GetDirectoryName(GriddedStreamFileName);
                string newName = Path.GetFileName(GriddedStreamFileName);
                // The folder and the file name, extension included, are passed separately.
                return GISCreateUtilities.CreateShapeFeatureClass(outPath, newName, newFields);

            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// Creates the Standard gridded stream LUT
        /// </summary>
        /// <param name="GriddedStreamFileName">Output file name</param>
        /// <returns></returns>
        private ITable CreateNewLookUpTable(String GriddedStreamFileName)
        {
            try
            {
                // The table holds the same field names as _luFieldsList. IDs and codes are
                // integers, ELEVUP and ELEVDN are doubles, and the other parameters are strings of
                // width 20.
                IFields pFields = new FieldsClass();

                //Add Fields
                GISCreateUtilities.AddField(ref pFields, "StreamID", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "DivOID", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "IPRIOR", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddStringField(ref pFields, "DivID", 20);
                GISCreateUtilities.AddStringField(ref pFields, "InFlowID", 20);
                GISCreateUtilities.AddStringField(ref pFields, "RateID", 20);
                GISCreateUtilities.AddStringField(ref pFields, "GeomID", 20);
                GISCreateUtilities.AddField(ref pFields, "FarmID", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "Seg", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "ICalc", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "OutSeg", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddField(ref pFields, "IUPSEG", esriFieldType.esriFieldTypeInteger);
                GISCreateUtilities.AddStringField(ref pFields, "RUNOFF", 20);
                GISCreateUtilities.AddStringField(ref pFields, "ETSW", 20);
                GISCreateUtilities.AddStringField(ref pFields, "PPTSW", 20);
                GISCreateUtilities.AddStringField(ref pFields, "ROUGHCH", 20);
                GISCreateUtilities.AddStringField(ref pFields, "ROUGHBK", 20);
                GISCreateUtilities.AddStringField(ref pFields, "HCOND1", 20);
                GISCreateUtilities.AddStringField(ref pFields, "THICKM1", 20);
                GISCreateUtilities.AddField(ref pFields, "ELEVUP", esriFieldType.esriFieldTypeDouble);
                GISCreateUtilities.AddStringField(ref pFields, "WIDTH1", 20);
                GISCreateUtilities.AddStringField(ref pFields, "DEPTH1", 20);
                GISCreateUtilities.AddStringField(ref pFields, "HCOND2", 20);
                GISCreateUtilities.AddStringField(ref pFields, "THICKM2", 20);
                GISCreateUtilities.AddField(ref pFields, "ELEVDN", esriFieldType.esriFieldTypeDouble);
                GISCreateUtilities.AddStringField(ref pFields, "WIDTH2", 20);
                GISCreateUtilities.AddStringField(ref pFields, "DEPTH2", 20);



                string outPath = Path.GetDirectoryName(GriddedStreamFileName);
                // The table sits beside the shapefile; an output named sfr.shp gives sfr_LUT.dbf.
                string newName = Path.GetFileNameWithoutExtension(GriddedStreamFileName) + "_LUT.dbf";
                return GISCreateUtilities.CreateDBFTable(outPath, newName, pFields);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// Finds the upstream segment for the given point
        /// </summary>
        /// <param name="streamFC">Stream feature class</param>
        /// <param name="searchDistance">How far to places stream point from potentail gridded stream segment</param>
        private int getUpSeg(IFeatureClass streamFC, IPoint findPoint, double searchDistance)
        {
            try
            {
                // Returns the OID of the stream whose to-point lies nearest the given point,
                // strictly within searchDistance, or -1 when there is none. With a tolerance of 10
                // and end points at distances 3 and 7, the stream at 3 wins; a stream at exactly
                // 10 does not count.
                int result = -1;

                IProximityOperator propxOp = findPoint as IProximityOperator;
                // The buffer only narrows the candidates to streams passing near the point. The
                // distance test below uses the end point, so a stream crossing the buffer whose
                // end lies farther away is rejected.
                IGeometry searchArea = (findPoint as ITopologicalOperator).Buffer(searchDistance);
                ISpatialFilter feaFilter = new SpatialFilterClass();
                feaFilter.Geometry = searchArea;
                feaFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

                IFeatureCursor foundFeatureCursor = streamFC.Search(feaFilter, false);
                IFeature foundFeature;
                double minDistance = double.MaxValue;

                while ((foundFeature = foundFeatureCursor.NextFeature()) != null)
                {
                    //get stram geometry
                    IPolyline foundStreamGeom = foundFeature.ShapeCopy as IPolyline;
                    IPoint toPoint = new PointClass();
                    foundStreamGeom.QueryToPoint(toPoint);

                    //compute distance to out/upfeature
                    double outDistance = propxOp.ReturnDistance(toPoint);
                        
                    // Equal distances keep the first stream read.
                    if ((outDistance < searchDistance) && (outDistance < minDistance))
                    {
                        minDistance = outDistance;
                        result = foundFeature.OID;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }

        }
        /// <summary>
        /// Finds the downstream segment for the given point
        /// </summary>
        /// <param name="streamFC">Stream feature class</param>
        /// <param name="searchDistance">How far to places stream point from potentail gridded stream segment</param>
        private int getOutSeg(IFeatureClass streamFC, IPoint findPoint, double searchDistance)
        {
            try
            {
                // Works like getUpSeg but measures each candidate's from-point, so it finds the
                // stream that begins nearest the given end point. Returns -1 when no start lies
                // strictly within searchDistance.
                int result = -1;

                IProximityOperator propxOp = findPoint as IProximityOperator;
                IGeometry searchArea = (findPoint as ITopologicalOperator).Buffer(searchDistance);
                ISpatialFilter feaFilter = new SpatialFilterClass();
                feaFilter.Geometry = searchArea;
                feaFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor foundFeatureCursor = streamFC.Search(feaFilter, false);

                IFeature foundFeature;
                double minDistance = double.MaxValue;

                while ((foundFeature = foundFeatureCursor.NextFeature()) != null)
                {
                    //get stram geometry
                    var foundStreamGeom = foundFeature.ShapeCopy as IPolyline;
                    IPoint fromPoint = new PointClass();
                    foundStreamGeom.QueryFromPoint(fromPoint);

                    //compute distance to out/upfeature
                    double outDistance = propxOp.ReturnDistance(fromPoint);
                    
                    // Equal distances keep the first stream read.
                    if ((outDistance < searchDistance) && (outDistance < minDistance))
                    {
                        minDistance = outDistance;
                        result = foundFeature.OID;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// Finds name of a given point
        /// </summary>
        /// <param name="pointFC">point feature class</param>
        /// <param name="searchDistance">How far to places point from geometry</param>
        /// <returns></returns>
        private string GetPtNames(IFeatureClass pointFC, IPoint findPoint, string idFieldName, double searchDistance)
        {
            try
            {
                // Collects the ID field of every point within searchDistance of findPoint,
                // comma-joined in cursor order, for example IN1,IN2. Returns an empty string when
                // none are found.
                string result = "";

                IGeometry searchArea = (findPoint as ITopologicalOperator).Buffer(searchDistance);
                ISpatialFilter feaFilter = new SpatialFilterClass();
                feaFilter.Geometry = searchArea;
                feaFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

                IFeatureCursor foundFeatureCursor = pointFC.Search(feaFilter, false);
                IFeature foundFeature;
                while ((foundFeature = foundFeatureCursor.NextFeature()) != null)
                {
                    // Each ID is taken as text, whatever the field type.
                    string foundId = foundFeature.get_Value(foundFeature.Fields.FindField(idFieldName)).ToString();
                    if (result.Length == 0)
                    {
                        result = foundId;
                    }
                    else
                    {
                        result = result + "," + foundId;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
        /// <summary>
        /// Looks up the elevation of the model grid cell that holds the given point
        /// </summary>
        /// <param name="gridFC">Model grid</param>
        /// <param name="elevationFieldName">Field name from model grid that holds the raster extracted value</param>
        /// <param name="findPoint">The point of the stream feature to look up elevation data</param>
        private double GetElevation(IFeatureClass gridFC,string elevationFieldName, IPoint findPoint)
        {
            try
            {
                // double.MinValue marks a point outside every grid cell, and callers write it
                // unchanged as the elevation.
                double result = double.MinValue;

                ISpatialFilter feaFilter = new SpatialFilterClass();
                feaFilter.Geometry = findPoint;
                feaFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor foundFeatureCursor = gridFC.Search(feaFilter, false);
                // Only the first intersecting cell is used, so a point on a shared edge gets the
                // elevation of whichever cell the cursor returns first.
                IFeature foundFeature = foundFeatureCursor.NextFeature();
                if (foundFeature != null)
                {
                    result = Convert.ToDouble(foundFeature.get_Value(foundFeature.Fields.FindField(elevationFieldName)));
                }
                return result;

            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n");
                throw;
            }
        }
    }
}
