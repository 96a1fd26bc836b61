using System;
using System.Windows.Forms;

using ESRI.ArcGIS.Desktop.AddIns;
using ESRI;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesOleDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.EditorExt;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;


namespace MNW2AddIn
{
    internal class ThisAddIn
    {
        internal static string Name
        {
            get
            {
#if DEBUG
                return "MNW2AddIn_debug";
#else
        return "MNW2AddIn";
#endif
            }
        }

        internal static string AddInID
        {
            get { return "{cc169448-11b1-4fb6-b5af-f04f39cc94a1}"; }
        }

        internal static string Company
        {
            get { return "VELVATEC"; }
        }

        internal static string Version
        {
            get { return "1.1"; }
        }

        internal static string Description
        {
            get
            {
                return "This add-in makes MODFLOW MNW2 input files.";
            }
        }

        internal static string Author
        {
            get { return "addin_author"; }
        }

        internal static string Date
        {
            get { return "10/16/2012"; }
        }

        internal class IDs
        {
            internal static string ButtonUSGSMNW2AddIn
            {
                get { return "VELVATEC_MNW2AddIn_ButtonUSGSMNW2AddIn"; }
            }
        }
    }

    internal static class ArcMap
    {
        private static ESRI.ArcGIS.Framework.IApplication s_app = null;
        public static ESRI.ArcGIS.Framework.IApplication Application
        {
            get
            {
                if (s_app == null)
                    s_app = Internal.AddInStartupObject.GetHook<ESRI.ArcGIS.ArcMapUI.IMxApplication>() as ESRI.ArcGIS.Framework.IApplication;
                return s_app;
            }
        }

        public static ESRI.ArcGIS.ArcMapUI.IMxDocument Document
        {
            get
            {
                if (Application != null)
                    return Application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
                else
                    return null;
            }
        }

        public static ESRI.ArcGIS.ArcMapUI.IMxApplication ThisApplication
        {
            get
            {
                return Application as ESRI.ArcGIS.ArcMapUI.IMxApplication;
            }
        }

        public static ESRI.ArcGIS.Framework.IDockableWindowManager DockableWindowManager
        {
            get
            {
                return Application as ESRI.ArcGIS.Framework.IDockableWindowManager;
            }
        }

        private static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event s_docEvent;

        public static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event Events
        {
            get
            {
                s_docEvent = Document as ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event;
                return s_docEvent;
            }
        }
 
    }
}
