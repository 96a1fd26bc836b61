// Stand-in for ArcObjects: ESRI.ArcGIS.Carto interfaces (the map application stand-in implements them) and the classes the code news.
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer { string Name { get; } bool Valid { get; } }
    public interface IFeatureLayer : ILayer { IFeatureClass FeatureClass { get; set; } }
    public interface IFeatureLayer2 : IFeatureLayer { esriGeometryType ShapeType { get; } }
    public interface IGeoFeatureLayer : IFeatureLayer { }
    public interface ICompositeLayer { int Count { get; } ILayer get_Layer(int index); }
    public interface IMap { int LayerCount { get; } ILayer get_Layer(int index); }
    public interface IStandaloneTable { string Name { get; } ITable Table { get; set; } }
    public interface IStandaloneTableCollection { int StandaloneTableCount { get; } IStandaloneTable get_StandaloneTable(int index); }
    public interface IDisplayTable { ITable DisplayTable { get; } }
    public interface IDisplayRelationshipClass { void DisplayRelationshipClass(IRelationshipClass relClass, esriJoinType joinType); }
    public interface ILayerFile { bool get_IsLayerFile(string path); void Open(string path); ILayer Layer { get; } }

    /// <summary>
    /// Every member throws here, unlike ArcObjects, where Name and FeatureClass on a new
    /// FeatureLayerClass can be read and set.
    /// </summary>
    public class FeatureLayerClass : IFeatureLayer2
    {
        public string Name => throw StandIn.NotHeld();
        public bool Valid => throw StandIn.NotHeld();
        public IFeatureClass FeatureClass { get => throw StandIn.NotHeld(); set => throw StandIn.NotHeld(); }
        public esriGeometryType ShapeType => throw StandIn.NotHeld();
    }
    public class LayerFileClass : ILayerFile
    {
        public bool get_IsLayerFile(string path) => throw StandIn.NotHeld();
        public void Open(string path) => throw StandIn.NotHeld();
        public ILayer Layer => throw StandIn.NotHeld();
    }
    public class StandaloneTableClass : IStandaloneTable
    {
        public string Name => throw StandIn.NotHeld();
        public ITable Table { get => throw StandIn.NotHeld(); set => throw StandIn.NotHeld(); }
    }
}
