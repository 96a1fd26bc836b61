// Stand-in for ArcObjects: ESRI.ArcGIS.esriSystem (the members this project uses).
using System;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IClone { IClone Clone(); bool IsEqual(IClone other); }
    public interface UID { object Value { get; set; } }
    public class UIDClass : UID { public object Value { get; set; } }
    public interface IName { object Open(); }
    /// <summary>
    /// Only Maximum here; ArcObjects also gives Count, Minimum, Mean, Sum and StandardDeviation.
    /// </summary>
    public interface IStatisticsResults { double Maximum { get; } }
}

namespace ESRI.ArcGIS
{
    internal static class StandIn
    {
        internal static Exception NotHeld(string what = "this member") => new NotSupportedException(what + " is not held by the ArcObjects stand-in");
    }
}
