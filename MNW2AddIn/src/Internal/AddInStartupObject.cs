using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Desktop.AddIns;

namespace MNW2AddIn.Internal
{
  ///<summary>ArcGIS AddIn host for AddIn add-in</summary>

  [StartupObject()]
  [Guid("00C4A566-2DE3-445A-ABA7-242B8B466F30")]
  [ComVisible(false)]
  public sealed class AddInStartupObject : AddInEntryPoint
  {
    private static AddInStartupObject _sAddInHostManager = null;
    private System.Collections.Generic.List<object> m_addinHooks = null;

    /// <summary>
    /// Invoked when AddIn framework loads an instance of this Class (do not call this directly)
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public AddInStartupObject() { }

    /// <summary>
    /// Invoked when this Class is loaded by the AddIn framework. (do not call this directly)
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override bool Initialize(System.Object hook)
    {
      // Only the first instance becomes the shared manager and returns true. Later instances add
      // their hook to its list, skipping duplicates, and return false.
      bool firstHook = _sAddInHostManager == null;
      if (firstHook)//first loaded hook
      {
        _sAddInHostManager = this;
       m_addinHooks = new System.Collections.Generic.List<object>();
       m_addinHooks.Add(hook);
       }
         else if (!_sAddInHostManager.m_addinHooks.Contains(hook))
             _sAddInHostManager.m_addinHooks.Add(hook);

    return firstHook;
  }

    /// <summary>
    /// Invoked when the add-in is being uninstalled from ArcGIS (do not call this directly)
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void Shutdown()
    {
      // After shutdown, GetHook returns null until the add-in is initialized again.
      _sAddInHostManager = null;
       m_addinHooks = null;
    }

    /// <summary>
    /// Helper method for other classes to get reference to Add-in hook object
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal static T GetHook<T>() where T : class
    {
      // Returns the first hook of the requested type in load order. It returns null if there is
      // none or before initialization.
      if (_sAddInHostManager != null)
      {
        foreach (object o in _sAddInHostManager.m_addinHooks)
        {
          if(o is T)
            return o as T;
        }
      }
      return null;
    }
    
    public static AddInStartupObject GetThis()
    {
      return _sAddInHostManager;
    }

  }
}
