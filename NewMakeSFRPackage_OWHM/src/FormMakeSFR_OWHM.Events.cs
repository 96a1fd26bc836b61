using System;
using System.ComponentModel;
using System.Windows.Forms;
using MakeSFRPackageClasses;

namespace NewMakeSFRPackage_OWHM
{
	/// <summary>
	/// Form for interactively creating main SFR package file and associated files
	/// </summary>
	public partial class FormMakeSFR_OWHM : Form
	{
		#region EventHandlers

		private void FormMakeSFR2_Shown(object sender, EventArgs e)
		{
			// The form version of this might remove itself when Dispose is called so bringing to the front to hopefully avoid
			// this from happening. Sometimes this removal would happen when trying to open dropdowns form 'cell content' tabs.
			this.BringToFront();
			if(Environment.UserDomainName.Trim()!="EXAMPLEDOMAIN")
			{
				panelDisclamer.Visible=true;
				panelDisclamer.Dock=DockStyle.Fill;
				tabControl1.Visible=false;
				// Lets the panel paint before the UI thread blocks in Sleep; otherwise the
				// disclaimer would not show during the wait.
				Application.DoEvents();
				if (NewMakeSFRPackage_OWHM.Properties.Settings.Default.FirstTime)
				{ 
					System.Threading.Thread.Sleep(15000);
					// Cleared and saved right away so only the first run waits 15 seconds and
					// later runs wait 3.
					NewMakeSFRPackage_OWHM.Properties.Settings.Default.FirstTime=false;
					NewMakeSFRPackage_OWHM.Properties.Settings.Default.Save();
				}
				else
				{
					System.Threading.Thread.Sleep(3000);
				}
				panelDisclamer.Visible=false;
				tabControl1.Visible=true;
			}
		}

		private void validatingStream(object sender, CancelEventArgs e)
		{
			// convert sender to Control type
			Control inputBox = sender as Control;
			// if there is no stream information, clear the input
			if (_streamInfo == null)
			{
				// With no stream information loaded, typed entries are discarded instead of
				// applied.
				inputBox.Text = "";
				return;
			}
			// if inputBox contains some data, update streamInfo
			if (inputBox.Text.Length > 0)
			{
				// Empty text skips this, leaving stream information unchanged.
				updateStreamInfo(inputBox);

				// update everything that depends on the stream information
				populateStreamInfo();
			}

		}

		#endregion // EventHandlers

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
