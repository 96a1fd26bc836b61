// Stand-in for ArcObjects: field and geometry definitions (FieldsClass, FieldClass, GeometryDefClass, class descriptions).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class FieldClass : IFieldEdit2
    {
        public string Name { get; set; }
        public string AliasName { get; set; }
        public esriFieldType Type { get; set; }
        public int Length { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set => throw StandIn.NotHeld(); }
        public esriFieldType Type_2 { set => throw StandIn.NotHeld(); }
        internal int Scale; // dBASE decimal count
    }

    public class FieldsClass : IFieldsEdit
    {
        internal readonly List<IField> list = new List<IField>();
        public int FieldCount { get => list.Count; set => throw StandIn.NotHeld(); }
        public IField get_Field(int index) => list[index];
        public int FindField(string name) => list.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public void AddField(IField field) => list.Add(field);
        public void set_Field(int index, IField field) => throw StandIn.NotHeld();
    }

    public class GeometryDefClass : IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
    }

    public class ObjectClassDescriptionClass : IObjectClassDescription
    {
        public virtual IFields RequiredFields
        {
            get { var f = new FieldsClass(); f.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID }); return f; }
        }
    }

    public class FeatureClassDescriptionClass : ObjectClassDescriptionClass
    {
        public override IFields RequiredFields
        {
            get
            {
                var f = (FieldsClass)base.RequiredFields;
                f.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass { GeometryType = esriGeometryType.esriGeometryPolygon } });
                return f;
            }
        }
    }
}
