// Stand-in for ArcObjects: ESRI.ArcGIS.Geodatabase interfaces and enums (the members this project uses).
using System.Collections;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Geodatabase interfaces and enums cut down to the members the project uses, with RowValues
    /// backing the row.Value[i] indexer.
    /// </summary>
    public enum esriDatasetType { esriDTFeatureDataset, esriDTFeatureClass, esriDTTable, esriDTRasterCatalog }
    public enum esriFeatureType { esriFTSimple }
    public enum esriFieldType { esriFieldTypeSmallInteger, esriFieldTypeInteger, esriFieldTypeSingle, esriFieldTypeDouble, esriFieldTypeString, esriFieldTypeDate, esriFieldTypeOID, esriFieldTypeGeometry }
    public enum esriJoinType { esriLeftOuterJoin }
    public enum esriRelCardinality { esriRelCardinalityOneToMany }
    public enum esriRelNotification { }
    public enum esriSpatialRelEnum { esriSpatialRelIntersects }
    public enum esriWorkspaceType { esriLocalDatabaseWorkspace }

    /// <summary>Read-only indexed view behind <c>row.Value[i]</c>.</summary>
    public sealed class RowValues
    {
        readonly IRow row;
        internal RowValues(IRow row) { this.row = row; }
        public object this[int index] => row.get_Value(index);
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        IGeometryDef GeometryDef { get; }
    }
    public interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }
    public interface IFieldEdit2 : IFieldEdit { }
    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }
    public interface IFieldsEdit : IFields
    {
        int FieldCount_2 { set; }
        void AddField(IField field);
        void set_Field(int index, IField field);
    }
    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
    }
    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
    }
    public interface IObjectClassDescription { IFields RequiredFields { get; } }

    public interface IIndex { }
    public interface IIndexEdit : IIndex
    {
        IFields Fields_2 { set; }
        string Name_2 { set; }
        bool IsAscending_2 { set; }
        bool IsUnique_2 { set; }
    }
    public interface IEnumIndex { IIndex Next(); }
    /// <summary>
    /// Each setter throws, so no index can be described here; in ArcObjects IndexClass keeps these
    /// settings for AddIndex.
    /// </summary>
    public class IndexClass : IIndexEdit
    {
        public IFields Fields_2 { set => throw StandIn.NotHeld(); }
        public string Name_2 { set => throw StandIn.NotHeld(); }
        public bool IsAscending_2 { set => throw StandIn.NotHeld(); }
        public bool IsUnique_2 { set => throw StandIn.NotHeld(); }
    }
    public interface IIndexes
    {
        int IndexCount { get; }
        IIndex get_Index(int index);
        IEnumIndex FindIndexesByFieldName(string fieldName);
    }

    public interface IRow
    {
        IFields Fields { get; }
        int OID { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        RowValues Value { get; }
        void Store();
    }
    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
    }
    public interface ICursor
    {
        IRow NextRow();
        int FindField(string name);
    }
    public interface IFeatureCursor
    {
        IFeature NextFeature();
        int FindField(string name);
    }

    public interface IQueryFilter { string WhereClause { get; set; } }
    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public interface IClass
    {
        IFields Fields { get; }
        int FindField(string name);
        string OIDFieldName { get; }
        IIndexes Indexes { get; }
        void AddField(IField field);
        void AddIndex(IIndex index);
        void DeleteIndex(IIndex index);
    }
    public interface IObjectClass : IClass { }
    public interface ITable : IClass
    {
        ICursor Search(IQueryFilter filter, bool recycling);
        int RowCount(IQueryFilter filter);
        IRow CreateRow();
        IRow GetRow(int oid);
    }
    public interface IFeatureClass : IObjectClass
    {
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        int FeatureCount(IQueryFilter filter);
        esriGeometryType ShapeType { get; }
        string ShapeFieldName { get; }
        IFeature GetFeature(int oid);
        IFeature CreateFeature();
    }
    public interface ITableSort
    {
        string Fields { get; set; }
        void set_Ascending(string field, bool ascending);
        IQueryFilter QueryFilter { get; set; }
        ITable Table { get; set; }
        void Sort(object trackCancel);
        ICursor Rows { get; }
    }
    public interface IDataStatistics
    {
        string Field { get; set; }
        ICursor Cursor { set; }
        IEnumerator UniqueValues { get; }
        int UniqueValueCount { get; }
        IStatisticsResults Statistics { get; }
    }

    public interface IDataset
    {
        string Name { get; }
        string Category { get; }
        IWorkspace Workspace { get; }
    }
    public interface IGeoDataset { ISpatialReference SpatialReference { get; } }
    public interface IGeoDatasetSchemaEdit
    {
        bool CanAlterSpatialReference { get; }
        void AlterSpatialReference(ISpatialReference spatialReference);
    }
    public interface IGeoDatasetSchemaEdit2 : IGeoDatasetSchemaEdit { }
    public interface IEnumDataset { IDataset Next(); }
    public interface IEnumFeatureClass { IFeatureClass Next(); }
    public interface IFeatureClassContainer
    {
        IEnumFeatureClass Classes { get; }
        IFeatureClass get_ClassByName(string name);
    }
    public interface IFeatureDataset : IDataset
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }
    public interface IRelationshipClass { }
    public class MemoryRelationshipClassFactoryClass
    {
        public IRelationshipClass Open(string name, IObjectClass originClass, string originPrimaryKey, IObjectClass destinationClass, string destinationForeignKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality) => throw StandIn.NotHeld();
    }
    public interface IRelationshipClassContainer
    {
        IRelationshipClass CreateRelationshipClass(string relClassName, IObjectClass originClass, IObjectClass destinationClass, string forwardLabel, string backwardLabel, esriRelCardinality cardinality, esriRelNotification notification, bool isComposite, bool isAttributed, IFields relAttrFields, string originPrimaryKey, string destPrimaryKey, string originForeignKey, string destForeignKey);
    }
    public interface IEnumNameMapping { }
    public interface IRaster { }
    public interface IRasterDataset { IRaster CreateDefaultRaster(); }

    public interface IWorkspace
    {
        string PathName { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
    }
    public interface IWorkspace2 : IWorkspace { bool get_NameExists(esriDatasetType datasetType, string name); }
    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }
    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
    }
    public interface IWorkspaceName { }
    public interface IWorkspaceFactory
    {
        bool IsWorkspace(string fileName);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, object connectionProperties, int hWnd);
    }
    public interface IWorkspaceFactory2 : IWorkspaceFactory { }
}
