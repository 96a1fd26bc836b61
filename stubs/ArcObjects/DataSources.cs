// Stand-in for ArcObjects: workspace factories. Only the shapefile factory opens anything: a plain folder of shapefiles and dBASE tables.
using System.IO;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    /// <summary>
    /// Workspace factories: the shapefile one takes any existing directory as a workspace and opens
    /// it through ShapefileWorkspace, while the others recognise no path and throw on open or
    /// create.
    /// </summary>
    public class ShapefileWorkspaceFactoryClass : IWorkspaceFactory
    {
        public bool IsWorkspace(string fileName) => Directory.Exists(fileName);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => ShapefileWorkspace.Open(fileName);
        public IWorkspaceName Create(string parentDirectory, string name, object connectionProperties, int hWnd) => throw StandIn.NotHeld();
    }
    public class ArcInfoWorkspaceFactoryClass : NoWorkspaceFactory { }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class AccessWorkspaceFactoryClass : NoWorkspaceFactory { }
    public class FileGDBWorkspaceFactoryClass : NoWorkspaceFactory, IWorkspaceFactory2 { }
    public class InMemoryWorkspaceFactoryClass : NoWorkspaceFactory { }
}

namespace ESRI.ArcGIS.DataSourcesOleDB
{
    public class TextFileWorkspaceFactoryClass : NoWorkspaceFactory { }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRasterWorkspace { IRasterDataset OpenRasterDataset(string name); }
    public class RasterWorkspaceFactoryClass : NoWorkspaceFactory { }
}

namespace ESRI.ArcGIS.GeoDatabaseDistributed
{
    public class GdbImporter
    {
        public bool GenerateNameMapping(string xmlFile, IWorkspace targetWorkspace, out IEnumNameMapping nameMapping) => throw StandIn.NotHeld();
        public void ImportWorkspace(string xmlFile, IEnumNameMapping nameMapping, IWorkspace targetWorkspace, bool schemaOnly) => throw StandIn.NotHeld();
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>A factory for a kind of workspace the stand-in does not hold: it recognises no path.</summary>
    public abstract class NoWorkspaceFactory : IWorkspaceFactory
    {
        public bool IsWorkspace(string fileName) => false;
        public IWorkspace OpenFromFile(string fileName, int hWnd) => throw StandIn.NotHeld("this kind of workspace");
        public IWorkspaceName Create(string parentDirectory, string name, object connectionProperties, int hWnd) => throw StandIn.NotHeld("this kind of workspace");
    }
}
