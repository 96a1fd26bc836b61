/*
 * A plain value holder for one model cell: its layer, row, column, length and elevation, its
 * polygon, and several values kept as text.
 */
using ESRI.ArcGIS.Geometry;

namespace MakeSFRPackageClasses
{
   public struct NewCellLoc
     {
     public double LengthInCell;
     public int Layer;
     public int Row;
     public int Column;
     public double Elevation;
     public IPolygon CellPolygon;
     public string strthickVal;
     public string strhc1Val;

     // values for the SFR Package variables

     public string THTSVal;
     public string THTiVal;
     public string EPSVal;
     public string UHCVal;
     }
}
