/*
 * ArcMap toolbar button that opens the MNW2 form as a modal dialog and disposes it when closed,
 * staying enabled only while the ArcMap application hook is available.
 */
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using System.Windows.Forms;

namespace MNW2AddIn
{
    public class ButtonUSGSMNW2AddIn : ESRI.ArcGIS.Desktop.AddIns.Button
    {
        public ButtonUSGSMNW2AddIn()
        {
        }

        protected override void OnClick()
        {
            using (FormMakeMNW2 fMNW2 = new FormMakeMNW2())
            {
                fMNW2.ShowDialog();
            }
        }

        protected override void OnUpdate()
        {
            Enabled = ArcMap.Application != null;
        }
    }
    
}
