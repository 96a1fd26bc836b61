// Stand-in for the map application: a map of the shapefiles and tables named on the command
// line, the application and document around it, and the add-in's start-up object and button.
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using MNW2AddIn;
using MNW2AddIn.Internal;

namespace MapHost
{
    public static class Program
    {
        /// <summary>Each .shp file becomes a feature layer, any other file (.dbf) a standalone table.</summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var map = new Map();
            foreach (string path in args)
            {
                var ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(Path.GetDirectoryName(Path.GetFullPath(path)), 0);
                string name = Path.GetFileNameWithoutExtension(path);
                if (Path.GetExtension(path).ToLower() == ".shp")
                    map.Layers.Add(new FeatureLayer { Name = name, FeatureClass = ws.OpenFeatureClass(name) });
                else
                    map.Tables.Add(new StandaloneTable { Name = name, Table = ws.OpenTable(Path.GetFileName(path)) });
            }
            new AddInStartupObject().Load(new MapApplication { Document = new MapDocument { FocusMap = map } });
            var button = new ButtonUSGSMNW2AddIn();
            // ArcMap calls a button's update again and again while it runs, and its click only
            // when the user presses it; here each runs once, right after loading.
            button.Update();
            if (button.Enabled)
                button.Click();
        }
    }

    class MapApplication : IApplication, IMxApplication { public IDocument Document { get; set; } }
    class MapDocument : IDocument, IMxDocument { public IMap FocusMap { get; set; } }

    class Map : IMap, IStandaloneTableCollection
    {
        public List<ILayer> Layers = new List<ILayer>();
        public List<IStandaloneTable> Tables = new List<IStandaloneTable>();
        public int LayerCount => Layers.Count;
        public ILayer get_Layer(int index) => Layers[index];
        public int StandaloneTableCount => Tables.Count;
        public IStandaloneTable get_StandaloneTable(int index) => Tables[index];
    }

    class FeatureLayer : ILayer, IFeatureLayer, IFeatureLayer2
    {
        public string Name { get; set; }
        /// <summary>
        /// Always true here; in ArcMap a layer whose data source cannot be reached reports false.
        /// </summary>
        public bool Valid => true;
        public IFeatureClass FeatureClass { get; set; }
        public esriGeometryType ShapeType => FeatureClass.ShapeType;
    }

    /// <summary>A standalone table is also the table it shows.</summary>
    class StandaloneTable : IStandaloneTable, ITable
    {
        public string Name { get; set; }
        public ITable Table { get; set; }
        public IFields Fields => Table.Fields;
        public int FindField(string name) => Table.FindField(name);
        public string OIDFieldName => Table.OIDFieldName;
        public IIndexes Indexes => Table.Indexes;
        public void AddField(IField field) => Table.AddField(field);
        public void AddIndex(IIndex index) => Table.AddIndex(index);
        public void DeleteIndex(IIndex index) => Table.DeleteIndex(index);
        public ICursor Search(IQueryFilter filter, bool recycling) => Table.Search(filter, recycling);
        public int RowCount(IQueryFilter filter) => Table.RowCount(filter);
        public IRow CreateRow() => Table.CreateRow();
        public IRow GetRow(int oid) => Table.GetRow(oid);
    }
}
