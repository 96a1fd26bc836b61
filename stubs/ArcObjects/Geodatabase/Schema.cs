// Stand-in for ArcObjects: field and geometry definitions (FieldsClass, FieldClass, GeometryDefClass, class descriptions).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Field, field-collection and geometry definitions, plus class descriptions that each return a
    /// fresh collection of required fields.
    /// </summary>
    public class FieldClass : IFieldEdit2
    {
        public string Name { get; internal set; }
        public string AliasName { get; private set; }
        public esriFieldType Type { get; internal set; }
        public int Length { get; internal set; }
        public IGeometryDef GeometryDef { get; internal set; }
        public string Name_2 { set => Name = value; }
        public string AliasName_2 { set => AliasName = value; }
        public esriFieldType Type_2 { set => Type = value; }
        public int Length_2 { set => Length = value; }
        public IGeometryDef GeometryDef_2 { set => GeometryDef = value; }
        internal int Scale; // dBASE decimal count
    }

    public class FieldsClass : IFieldsEdit
    {
        internal readonly List<IField> list = new List<IField>();
        public int FieldCount => list.Count;
        /// <summary>
        /// Here FieldCount_2 and set_Field both throw, where ArcObjects sizes and fills the
        /// collection with them; only AddField works.
        /// </summary>
        public int FieldCount_2 { set => throw StandIn.NotHeld(); }
        public IField get_Field(int index) => list[index];
        public int FindField(string name) => list.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public void AddField(IField field) => list.Add(field);
        public void set_Field(int index, IField field) => throw StandIn.NotHeld();
    }

    public class GeometryDefClass : IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; internal set; }
        public ISpatialReference SpatialReference { get; internal set; }
        public esriGeometryType GeometryType_2 { set => GeometryType = value; }
        public ISpatialReference SpatialReference_2 { set => SpatialReference = value; }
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
