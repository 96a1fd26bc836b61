// Stand-in for ArcObjects: ESRI.ArcGIS.Catalog and ESRI.ArcGIS.CatalogUI (catalog dialogs; only uncalled code uses them).
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.Catalog
{
    /// <summary>
    /// Catalog object, enumeration and filter types, plus a browse dialog that closes as cancelled
    /// and keeps no filters.
    /// </summary>
    public interface IGxObject { string FullName { get; } }
    public interface IEnumGxObject { IGxObject Next(); }
    public interface IGxObjectFilter { }
    public interface IGxObjectFilterCollection { void AddFilter(IGxObjectFilter filter, bool isDefault); }
    public class GxFilterCoverageFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterdBASEFilesClass : IGxObjectFilter { }
    public class GxFilterFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterFileGeodatabasesClass : IGxObjectFilter { }
    public class GxFilterPersonalGeodatabasesClass : IGxObjectFilter { }
    public class GxFilterPointFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterPolygonFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterPolylineFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterRasterDatasetsClass : IGxObjectFilter { }
    public class GxFilterShapefilesClass : IGxObjectFilter { }
    public class GxFilterTablesAndFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterTablesClass : IGxObjectFilter { }
    public class GxFilterWorkspacesClass : IGxObjectFilter { }
}

namespace ESRI.ArcGIS.CatalogUI
{
    public interface IGxDialog
    {
        bool AllowMultiSelect { set; }
        bool DoModalOpen(int parentWindow, out IEnumGxObject selection);
    }
    /// <summary>There is no catalog to browse here, so the dialog closes as cancelled: false and no selection.</summary>
    public class GxDialogClass : IGxDialog, IGxObjectFilterCollection
    {
        public bool AllowMultiSelect { set { } }
        public bool DoModalOpen(int parentWindow, out IEnumGxObject selection) { selection = null; return false; }
        /// <summary>
        /// Filters are dropped here; in ArcObjects they appear in the dialog's list of filters.
        /// </summary>
        public void AddFilter(IGxObjectFilter filter, bool isDefault) { }
    }
}
