// Stand-in for ArcObjects: namespaces the project only imports; each holds one type so that its `using` compiles.
namespace ESRI.ArcGIS.Version { internal static class Marker { } }
namespace ESRI.ArcGIS.ADF { internal static class Marker { } }
namespace ESRI.ArcGIS.ADF.CATIDs { internal static class Marker { } }
namespace ESRI.ArcGIS.Display { internal static class Marker { } }
namespace ESRI.ArcGIS.Editor { internal static class Marker { } }
namespace ESRI.ArcGIS.EditorExt { internal static class Marker { } }
namespace ESRI.ArcGIS.Geoprocessing { internal static class Marker { } }
namespace ESRI.ArcGIS.Output { internal static class Marker { } }
namespace ESRI.ArcGIS.SystemUI { internal static class Marker { } }
namespace ESRI.ArcGIS.Utility { internal static class Marker { } }
