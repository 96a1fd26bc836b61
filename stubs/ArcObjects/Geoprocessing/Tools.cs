// Stand-in for ArcObjects: the geoprocessing tools this project runs (parameters only; Geoprocessor.Execute runs them).
namespace ESRI.ArcGIS.Geoprocessor
{
    /// <summary>
    /// Empty in this stub, unlike the ArcObjects IGPProcess, which also carries the tool's name,
    /// its toolbox and its parameter values.
    /// </summary>
    public interface IGPProcess { }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    using ESRI.ArcGIS.Geoprocessor;
    public class Copy : IGPProcess
    {
        public Copy(object in_data, object out_data) { this.in_data = in_data; this.out_data = out_data; }
        public object in_data { get; set; }
        public object out_data { get; set; }
    }
    public class Delete : IGPProcess
    {
        public Delete() { }
        public Delete(object in_data) { this.in_data = in_data; }
        public object in_data { get; set; }
    }
    public class DeleteField : IGPProcess
    {
        public DeleteField(object in_table, object drop_field) { this.in_table = in_table; this.drop_field = drop_field; }
        public object in_table { get; set; }
        public object drop_field { get; set; }
    }
    public class MultipartToSinglepart : IGPProcess
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    using ESRI.ArcGIS.Geoprocessor;
    public class Intersect : IGPProcess
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }
    public class SpatialJoin : IGPProcess
    {
        public object target_features { get; set; }
        public object join_features { get; set; }
        public object out_feature_class { get; set; }
    }
}
