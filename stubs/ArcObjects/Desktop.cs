// Stand-in for ArcObjects: the add-in framework, application and map document types the MNW2 add-in uses.
namespace ESRI.ArcGIS.Desktop.AddIns
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : System.Attribute { }

    public abstract class AddInEntryPoint
    {
        protected virtual bool Initialize(object hook) { return true; }
        protected virtual void Shutdown() { }
        // Called by the stand-in host in place of the framework.
        public bool Load(object hook) { return Initialize(hook); }
    }

    public abstract class Button
    {
        public bool Enabled { get; set; }
        protected virtual void OnClick() { }
        protected virtual void OnUpdate() { }
        // Called by the stand-in host in place of the framework.
        public void Update() { OnUpdate(); }
        public void Click() { OnClick(); }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument { }
    public interface IApplication { IDocument Document { get; } }
    public interface IDockableWindowManager { }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    public interface IMxApplication { }
    public interface IMxDocument { ESRI.ArcGIS.Carto.IMap FocusMap { get; } }
    public interface IDocumentEvents_Event { }
}
