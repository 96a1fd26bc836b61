/*
 * Loads a saved settings text into the form and keeps the form's controls in step with its section
 * objects (_streamInfo, _model, _inflow, _diversion, _psDiversion, _ratingTable, _geomTable,
 * _lakeInfo). A load empties every control and nulls the objects. loadInfo then builds one object
 * for each section marker found and fills that section's field combo boxes from its feature class
 * or table. loadSavedInfo copies plain key=value settings into text boxes. Finally updateGUI
 * selects the saved field names, so the combo boxes must already be filled before it runs. Later,
 * Validating and CheckedChanged handlers push user edits back into the objects, Clear buttons
 * empty one section and null its object, and Get buttons pick files through dialogs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

using MakeSFRPackageClasses;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;

namespace NewMakeSFRPackage_OWHM
{
    public partial class FormMakeSFR_OWHM : Form
    {

        /// <summary>
        /// Every control is emptied and all eight section objects are nulled before loading, so a
        /// section missing from the chosen file cannot keep the controls or values of the previous
        /// session.
        /// </summary>
        private void buttonLoadFile_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = Properties.Resources.FileDialogTextFileFilter;
            // Blanking FileName keeps the dialog from presetting the previously chosen path.
            openFileDialog1.FileName = "";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Passing the form itself makes clearAll walk every nested control on it.
                clearAll(this);

                _streamInfo = null;
                _ratingTable = null;
                _model = null;
                _inflow = null;
                _diversion = null;
                _psDiversion = null;
                _geomTable = null;
                _lakeInfo = null;

                loadInfo(openFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Reads the whole text once and splits it into lines. Each section block runs only when
        /// its marker is present: it creates the section object, lets that object parse the text,
        /// and then lists the fields of its feature class or table in the matching combo boxes. The
        /// load ends with loadSavedInfo and updateGUI.
        /// </summary>
        private void loadInfo(string saveFileName)
        {
            string fileContent;
            using (StreamReader sr = new StreamReader(saveFileName))
            {
                fileContent = sr.ReadToEnd();
            }
            // The text is split on '\n' only, so lines from a file with CRLF endings keep a
            // trailing '\r'.
            string[] lines = fileContent.Split('\n');

            // For the stream, model and inflow sections, lines.Contains is the LINQ array test, so
            // one line must equal the marker text exactly. The second test is a substring search
            // over the whole text.
            if (lines.Contains("###Stream Information") && fileContent.Contains("Stream Shapefile Name"))
            {
                _streamInfo = new StreamInformation();
                // Each section object is given both the full text and the split lines; how it
                // reads them is decided inside its LoadSaveFile.
                _streamInfo.LoadSaveFile(fileContent, lines);

                // The shapefile name and override flag shown here come from the freshly parsed
                // object, not from the key=value pass that runs later.
                textBoxStreamName.Text = _streamInfo.StreamShapefileName;
                checkBoxOverrideNetwork.Checked = _streamInfo.OverRideFields;

                // The feature class is opened from the name the object just loaded, and its fields
                // feed the stream combo boxes that updateGUI later selects from.
                IFeatureClass fc = _streamInfo.GetFeatureClass();
                populateStreamComboBx(fc);
            }

            if (lines.Contains("###Model Information") && fileContent.Contains("Model Shapefile Name"))
            {
                _model = new ModelInformation();
                _model.LoadSaveFile(fileContent, lines);

                // Only the grid shapefile name is shown here; the layer, row, column and elevation
                // field selections are applied later in updateGUI.
                textBoxModelGridShapefileName.Text = _model.GridShapefileName;

                IFeatureClass fc = _model.GetFeatureClass();
                populateModelComboBx(fc);
            }

            if (lines.Contains("###Inflow Information"))
            {
                _inflow = new InflowInformation();
                _inflow.LoadSaveFile(fileContent, lines);

                IFeatureClass fc = _inflow.GetFeatureClass();
                // The ID combo lists the fields of the inflow feature class, while the tabular
                // time-field combo is filled by the inflow object itself.
                GISBrowseUtilities.PopulateFieldsList(comboBoxInFlowIDField.Items, fc);
                _inflow.PopulateInflowFieldsList(comboBoxInflowTabTimeField.Items);
            }

            // From this section on, markers are found by substring search over the whole text
            // rather than by an exact line match.
            if (fileContent.Contains("###Diversion Information"))
            {
                _diversion = new DiversionInformation();
                _diversion.LoadSaveFile(fileContent, lines);

                IFeatureClass fc = _diversion.GetFeatureClass();
                // The same feature-class fields fill the ID, farm ID and IPRIOR combos as well as
                // the five network-diversion combos.
                GISBrowseUtilities.PopulateFieldsList(comboBoxDiversionIDField.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxDiversionFarmIDField.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxDiversionIPRIORField.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivIseg.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivElevdn.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivElevup.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivIupseg.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivOutseg.Items, fc);

                // The network-diversion group is enabled only when diversion data has loaded;
                // buttonClearDiversionInfo_Click disables it again.
                groupBoxNetDiv.Enabled = true;

                _diversion.PopulateDiversionFieldsList(comboBoxDivTabTimeField.Items);
            }

            // The point-source section fills no combo boxes; its two file names are shown later by
            // updateGUI.
            if (fileContent.Contains("###Point Source Diversion Information"))
            {
                _psDiversion = new PSDiversionInformation();
                _psDiversion.LoadSaveFile(fileContent, lines);
            }

            // Any text that holds the marker also holds "Rating Table", so the marker alone
            // decides this branch.
            if (fileContent.Contains("###Rating Table Information") && fileContent.Contains("Rating Table"))
            {
                _ratingTable = new RatingTableInformation();
                _ratingTable.LoadSaveFile(fileContent, lines);
                ITable ta = _ratingTable.GetTable();

                // The rating ID combo is limited to string fields. The flow, depth and width
                // combos are filled without a type filter.
                GISBrowseUtilities.PopulateFieldsList(comboBoxRatingIDField.Items, ta, new esriFieldType[] { esriFieldType.esriFieldTypeString });
                GISBrowseUtilities.PopulateFieldsList(comboBoxFlowField.Items, ta);
                GISBrowseUtilities.PopulateFieldsList(comboBoxDepthField.Items, ta);
                GISBrowseUtilities.PopulateFieldsList(comboBoxWidthField.Items, ta);
            }

            if (fileContent.Contains("###Geometry Table Information"))
            {
                _geomTable = new GeometryTableInformatiom();
                _geomTable.LoadSaveFile(fileContent, lines);
                ITable ta = _geomTable.GetTable();

                // As with the rating table, only string fields are offered for the geometry ID,
                // while distance and height list fields without a type filter.
                GISBrowseUtilities.PopulateFieldsList(comboBoxGeomIDField.Items, ta, new esriFieldType[] { esriFieldType.esriFieldTypeString });
                GISBrowseUtilities.PopulateFieldsList(comboBoxGeomDistanceField.Items, ta);
                GISBrowseUtilities.PopulateFieldsList(comboBoxGeomHeightField.Items, ta);
            }

            if (fileContent.Contains("###Lake Information"))
            {
                _lakeInfo = new LakeInformation();
                _lakeInfo.LoadSaveFile(fileContent, lines);

                // The same lake fields fill both the from and to combos, so the user can choose
                // either direction from one field list.
                IFeatureClass fc = _lakeInfo.GetFeatureClass();
                GISBrowseUtilities.PopulateFieldsList(comboBoxLakeFromField.Items, fc);
                GISBrowseUtilities.PopulateFieldsList(comboBoxLakeToField.Items, fc);
            }
            
            // This order is required. updateGUI selects saved names through checkAndSet, which
            // keeps only names already present in the combo boxes filled above, and blanks any
            // other saved name in the object.
            loadSavedInfo(fileContent);
            updateGUI();
        }

        /// <summary>
        /// Fills plain settings from key=value lines. Each marker block scans every line of the
        /// text, not just the lines under its marker, so a key is picked up wherever it appears
        /// once its block's marker is present. Keys that match no case label are ignored.
        /// </summary>
        private void loadSavedInfo(string saveFileString)
        {
            string[] lines = saveFileString.Split('\n');
            string[] elements;

            if (saveFileString.Contains("###UZ Information"))
            {
                foreach (string s in lines)
                {
                    if (s.Contains("="))
                    {
                        // A count of 2 splits only at the first '=', so a value that itself
                        // contains '=' stays whole in elements[1].
                        elements = s.Split(new[] { '=' }, 2);
                        // elements[0] is the text before the first '=' and must match a case label
                        // exactly. elements[1] is the rest of the line, and it keeps any trailing
                        // '\r' from the split.
                        switch (elements[0])
                        {
                            case "NSTRAIL":
                                textBoxNSTRAIL.Text = elements[1];
                                break;
                            case "ISUZN":
                                textBoxISUZN.Text = elements[1];
                                break;
                            case "NSFRESETS":
                                textBoxNSFRESETS.Text = elements[1];
                                break;
                        }
                    }
                }
            }

            // The stream-count, minimum-length and gridded-name keys are only read when this
            // marker is present; otherwise those text boxes stay empty after clearAll.
            if (saveFileString.Contains("###Gridded Stream Information"))
            {
                foreach (string s in lines)
                {
                    if (s.Contains("="))
                    {
                        elements = s.Split(new[] { '=' }, 2);
                        switch (elements[0])
                        {
                            case "Number of SP":
                                textBoxNumberOfSP.Text = elements[1];
                                break;
                            case "Minimum Stream LengthInCell":
                                textBoxMinimumLength.Text = elements[1];
                                break;
                            case "Gridded Stream Name":
                                textBoxGriddedStreamName.Text = elements[1];
                                break;
                        }
                    }
                }
            }

            // Either marker spelling enables this block, and both output-file-name keys below fill
            // the same text box.
            if (saveFileString.Contains("###Output SFR-OWHM Information") || saveFileString.Contains("###Output SFR Information"))
            {
                foreach (string s in lines)
                {
                    if (s.Contains("="))
                    {
                        elements = s.Split(new[] { '=' }, 2);
                        switch (elements[0])
                        {
                            case "CONST Field":
                                textBoxCONST.Text = elements[1];
                                break;
                            case "DLEAK Field":
                                textBoxDLEAK.Text = elements[1];
                                break;
                            case "ISTCB1 Field":
                                textBoxISTCB1.Text = elements[1];
                                break;
                            case "ISTCB2 Field":
                                textBoxISTCB2.Text = elements[1];
                                break;
                            case "OPTIONS":
                                // "OPTIONS=" is 8 characters, so Substring(8) keeps the whole
                                // value. Each '|' stands for a line break, so "A|B" becomes "A\nB".
                                textBoxOptions.Text = s.Substring(8).Replace("|", "\n");
                                break;
                            // Both key spellings fall through to one assignment.
                            case "Output SFR-OWHM file name":
                            case "Output SFR file name":
                                textBoxOutSFRFileName.Text = elements[1];
                                break;
                            case "Add Documentation":
                                // String.Contains is case-sensitive here, so only a value holding
                                // upper-case "TRUE" checks the box; "True" or "true" leaves it
                                // unchecked.
                                checkBoxAddDocumentation.Checked = elements[1].Contains("TRUE");
                                break;
                            case "Number of Farms":
                                // decimal.TryParse allows trailing white space, which includes
                                // '\r'. For example, "12\r" parses to 12, while text that does not
                                // parse leaves the control unchanged.
                                decimal d;
                                if (decimal.TryParse(elements[1], out d))
                                {
                                    // The assignment and repaint happen only when the count
                                    // differs. Assigning a value outside the control's Minimum to
                                    // Maximum range makes the NumericUpDown setter throw.
                                    if (numericUpDownFarmCount.Value != d)
                                    {
                                        numericUpDownFarmCount.Value = d;
                                        numericUpDownFarmCount.Refresh();
                                    }
                                }
                                break;
                            case "Semi-Routed Deliveries table name":
                                textBoxSRDTable.Text = elements[1];
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only leaf controls are cleared; a container is only walked for its children. Text boxes
        /// and the options box are emptied, check boxes unchecked, and combo boxes lose their items.
        /// </summary>
        private void clearAll(Control parent)
        {
            // Recurses through containers and changes only leaf controls, so a panel or group box
            // is never itself altered.
            if (parent.HasChildren)
            {
                foreach (Control child in parent.Controls)
                {
                    clearAll(child);
                }
            }
            else
            {
                if (parent is TextBox || parent == textBoxOptions)
                {
                    parent.Text = "";
                }
                else if (parent is CheckBox)
                {
                    (parent as CheckBox).Checked = false;
                }
                else if (parent is ComboBox)
                {
                    (parent as ComboBox).Items.Clear();
                }
            }
        }

        /// <summary>
        /// Copies each loaded object's values into its controls. For every field combo, checkAndSet
        /// either selects the saved name or returns "", and that result is written back to the
        /// object, so the object never keeps a field name its combo does not list. Sections whose
        /// object is null are left as clearAll left them.
        /// </summary>
        private void updateGUI()
        {
            populateStreamInfo();

            if (_inflow != null)
            {
                textBoxInflowShapefileName.Text = _inflow.InflowShapefileName;
                _inflow.InflowIDField = checkAndSet(comboBoxInFlowIDField, _inflow.InflowIDField);
                textBoxInflowTableName.Text = _inflow.InflowTableName;
                textBoxInflowTolerance.Text = _inflow.InflowTolerance.ToString();
                checkBoxUseTabFiles.Checked = _inflow.InflowUseTab;
                // The handler is called directly because clearAll already unchecked the box, so
                // assigning false raises no CheckedChanged. The direct call still enables or
                // disables the tabular controls and applies the default unit number. The saved
                // folder, unit and time field then overwrite those defaults when tabular use is
                // on.
                checkBoxUseTabFiles_CheckedChanged(null, new EventArgs());
                if (_inflow.InflowUseTab)
                {
                    textBoxTabFolder.Text = _inflow.InflowTabFolder;
                    textBoxInflowUnitNum.Text = _inflow.InflowStartUnitNum.ToString();
                    _inflow.InflowTabTimeField = checkAndSet(comboBoxInflowTabTimeField, _inflow.InflowTabTimeField);
                }
            }

            if (_diversion != null)
            {
                textBoxDiversionShapefileName.Text = _diversion.DiversionShapefileName;
                _diversion.DiversionIDField = checkAndSet(comboBoxDiversionIDField, _diversion.DiversionIDField);
                _diversion.FarmIDField = checkAndSet(comboBoxDiversionFarmIDField, _diversion.FarmIDField);
                _diversion.DiversionIPRIORField = checkAndSet(comboBoxDiversionIPRIORField, _diversion.DiversionIPRIORField);
                textBoxDiversionTableName.Text = _diversion.DiversionTableName;
                textBoxDiversionTolerance.Text = _diversion.DiversionTolerance.ToString();
                // No direct handler call follows here. checkBoxUseDivTabFiles_CheckedChanged
                // therefore runs only when this assignment changes the box, which after clearAll
                // means only when DiversionUseTab is true.
                checkBoxUseDivTabFiles.Checked = _diversion.DiversionUseTab;
                if (_diversion.DiversionUseTab)
                {
                    textBoxDivTabFolder.Text = _diversion.DiversionTabFolder;
                    textBoxDivUnitNum.Text = _diversion.DiversionStartUnitNum.ToString();
                    _diversion.DiversionTabTimeField = checkAndSet(comboBoxDivTabTimeField, _diversion.DiversionTabTimeField);
                }
            }
            if (_psDiversion != null)
            {
                textBoxPSDivLUFileName.Text = _psDiversion.LUFileName;
                textBoxPSDivTableFileName.Text = _psDiversion.TableFileName;
            }

            if (_model != null)
            {
                _model.LayerFieldName = checkAndSet(comboBoxLayerField, _model.LayerFieldName);
                _model.RowFieldName = checkAndSet(comboBoxRowField, _model.RowFieldName);
                _model.ColumnFieldName = checkAndSet(comboBoxColumnField, _model.ColumnFieldName);
                _model.ElevationFieldName = checkAndSet(comboBoxElevationField, _model.ElevationFieldName);
                // Both radio buttons are set explicitly, so the choice does not depend on them
                // sharing a container.
                if (_model.ElevationByReach)
                {
                    radioButtonReachElevation.Checked = true;
                    radioButtonSegmentElevation.Checked = false;
                }
                else
                {
                    radioButtonReachElevation.Checked = false;
                    radioButtonSegmentElevation.Checked = true;
                }
            }

            if (_ratingTable != null)
            {
                textBoxRatingTableName.Text = _ratingTable.RatingTableName;
                _ratingTable.RatingIDField = checkAndSet(comboBoxRatingIDField, _ratingTable.RatingIDField);
                _ratingTable.FlowField = checkAndSet(comboBoxFlowField, _ratingTable.FlowField);
                _ratingTable.DepthField = checkAndSet(comboBoxDepthField, _ratingTable.DepthField);
                _ratingTable.WidthField = checkAndSet(comboBoxWidthField, _ratingTable.WidthField);
            }

            if (_geomTable != null)
            {
                textBoxGeomTableName.Text = _geomTable.GeometryTableName;
                _geomTable.GeometryIDField = checkAndSet(comboBoxGeomIDField, _geomTable.GeometryIDField);
                _geomTable.DistanceField = checkAndSet(comboBoxGeomDistanceField, _geomTable.DistanceField);
                _geomTable.HeightField = checkAndSet(comboBoxGeomHeightField, _geomTable.HeightField);
            }

            if (_lakeInfo != null)
            {
                textBoxLakeShapefileName.Text = _lakeInfo.ShapefileName;
                // The lake "to" combo holds the inflow field and the "from" combo holds the
                // outflow field.
                _lakeInfo.InflowField = checkAndSet(comboBoxLakeToField, _lakeInfo.InflowField);
                _lakeInfo.OutflowField = checkAndSet(comboBoxLakeFromField, _lakeInfo.OutflowField);
                textBoxLakeTolerance.Text = _lakeInfo.SearchTolerance.ToString();
            }
            // Lets pending window messages run so the refilled controls repaint before control
            // returns to the caller.
            Application.DoEvents();
        }

        /// <summary>
        /// Returns the name that the object should keep. For example, with items {"ID","SEG"},
        /// "SEG" is selected and returned, while "seg" or "FLOW" returns "" and leaves the combo's
        /// selection as it was. The items comparison is case-sensitive for strings.
        /// </summary>
        private string checkAndSet(ComboBox cboBx, string fieldName)
        {
            if (cboBx.Items.Contains(fieldName))
            {
                GISBrowseUtilities.SetComboBoxIndex(cboBx, fieldName);
            }
            else
            {
                fieldName = "";
            }

            return fieldName;
        }

        /// <summary>
        /// Stores whatever text the combo shows when focus leaves it. The same pattern is used for
        /// the other field combos below, and e.Cancel is never set, so focus always moves on.
        /// </summary>
        private void comboBoxInFlowIDField_Validating(object sender, CancelEventArgs e)
        {
            if (_inflow != null)
            {
                _inflow.InflowIDField = comboBoxInFlowIDField.Text;
            }
        }

        private void textBoxDiversionTolerance_Validating(object sender, CancelEventArgs e)
        {
            double d;
            // Text that is empty or not a number leaves the stored tolerance unchanged without
            // warning; for example, "0.5" stores 0.5 and "abc" stores nothing.
            if (!string.IsNullOrEmpty(textBoxDiversionTolerance.Text) && double.TryParse(textBoxDiversionTolerance.Text, out d))
            {
                if (_diversion != null)
                {
                    _diversion.DiversionTolerance = d;
                }
            }
        }

        private void comboBoxDiversionIDField_Validating(object sender, CancelEventArgs e)
        {
            if (_diversion != null)
            {
                _diversion.DiversionIDField = comboBoxDiversionIDField.Text;
            }
        }

        private void comboBoxDiversionFarmIDField_Validating(object sender, CancelEventArgs e)
        {
            if (_diversion != null)
            {
                _diversion.FarmIDField = comboBoxDiversionFarmIDField.Text;
            }
        }

        /// <summary>
        /// Writes a check report to the chosen file. The stream, model, inflow, diversion and
        /// rating table objects are passed as they stand, any of which may be null at this point.
        /// </summary>
        private void buttonCheck_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = Properties.Resources.FileDialogTextFileFilter;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                CheckInputData check = new CheckInputData(_streamInfo, _model, _inflow, _diversion, _ratingTable);

                double minLength;
                // The minimum length in cell must parse as a double, for example "25" becomes
                // 25.0; otherwise no check runs and only a message is shown.
                if (double.TryParse(textBoxMinimumLength.Text, out minLength))
                {
                    check.Check(saveFileDialog1.FileName, minLength);
                    MessageBox.Show("Check file written to " + saveFileDialog1.FileName);
                }
                else
                {
                    MessageBox.Show("Minimum length in cell is not set properly");
                }
            }
        }

        private void FormMakeSFR2_Load(object sender, EventArgs e)
        {
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.Text = "Make SFR-OWHM Package - ";
            this.Text += ver.Major.ToString() + ".";
            this.Text += ver.Minor.ToString() + ".";
            this.Text += ver.Build.ToString();
        }

        private void buttonGetSRDTable_Click(object sender, EventArgs e)
        {
            // A save dialog is used, so the user can name a table file that does not exist yet.
            saveFileDialog1.Filter = "Text files (*.txt)|*.txt|CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            saveFileDialog1.FileName = "";
            saveFileDialog1.Title = "SFR-OWHM file name";

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxSRDTable.Text = saveFileDialog1.FileName;
            }
        }

        /// <summary>
        /// The two stream panels are shown one at a time: the second panel is visible when
        /// cell-by-cell is checked, the first otherwise. The flag reaches _streamInfo only if
        /// stream data exists.
        /// </summary>
        private void checkBoxDoCellByCell_CheckedChanged(object sender, EventArgs e)
        {
            if (_streamInfo != null)
            {
                _streamInfo.DoCellByCell = checkBoxDoCellByCell.Checked;
            }
            panelStream1.Visible = !checkBoxDoCellByCell.Checked;
            panelStream2.Visible = checkBoxDoCellByCell.Checked;
        }

        private void textBoxInflowTolerance_Validating(object sender, CancelEventArgs e)
        {
            double d;
            if (!string.IsNullOrEmpty(textBoxInflowTolerance.Text) && double.TryParse(textBoxInflowTolerance.Text, out d))
            {
                if (_inflow != null)
                {
                    _inflow.InflowTolerance = d;
                }
            }
        }

        /// <summary>
        /// Empties the rating-table controls and drops the object, so later steps see no rating
        /// table.
        /// </summary>
        private void buttonClearRatingTableInfo_Click(object sender, EventArgs e)
        {
            textBoxRatingTableName.Text = "";
            comboBoxRatingIDField.Items.Clear();
            comboBoxFlowField.Items.Clear();
            comboBoxDepthField.Items.Clear();
            comboBoxWidthField.Items.Clear();

            _ratingTable = null;
        }

        /// <summary>
        /// Unchecking checkBoxUseTabFiles raises its CheckedChanged handler, but _inflow is still
        /// set at that moment, so that handler runs its unchecked branch before the object is
        /// nulled.
        /// </summary>
        private void buttonClearInflowInfo_Click(object sender, EventArgs e)
        {
            textBoxInflowShapefileName.Text = "";
            comboBoxInFlowIDField.Items.Clear();
            textBoxInflowTableName.Text = "";
            textBoxInflowTolerance.Text = "";
            comboBoxInflowTabTimeField.Items.Clear();

            textBoxTabFolder.Text = "";
            textBoxInflowUnitNum.Text = "";
            checkBoxUseTabFiles.Checked = false;

            _inflow = null;
        }

        /// <summary>
        /// Disables the network-diversion group again and nulls _diversion last, after the checkbox
        /// reset has run its handler against the still-present object.
        /// </summary>
        private void buttonClearDiversionInfo_Click(object sender, EventArgs e)
        {
            textBoxDiversionShapefileName.Text = "";
            comboBoxDiversionIDField.Items.Clear();
            comboBoxDiversionFarmIDField.Items.Clear();
            comboBoxDiversionIPRIORField.Items.Clear();

            comboBoxNetDivIseg.Items.Clear();
            comboBoxNetDivElevdn.Items.Clear();
            comboBoxNetDivElevup.Items.Clear();
            comboBoxNetDivIupseg.Items.Clear();
            comboBoxNetDivOutseg.Items.Clear();
            groupBoxNetDiv.Enabled = false;

            textBoxDiversionTableName.Text = "";
            textBoxDiversionTolerance.Text = "";
            comboBoxDivTabTimeField.Items.Clear();

            textBoxDivTabFolder.Text = "";
            textBoxDivUnitNum.Text = "";
            checkBoxUseDivTabFiles.Checked = false;

            _diversion = null;
        }

        /// <summary>
        /// Unsaved stream data blocks enabling UZ. Reverting Checked to false re-enters this
        /// handler, which then does nothing because the box is unchecked and _streamInfo is null.
        /// With stream data present, turning UZ on also clears the rating-table section, and the
        /// stream inputs are validated again either way.
        /// </summary>
        private void checkBoxUseUZ_CheckedChanged(object sender, EventArgs e)
        {
            if (_streamInfo == null & checkBoxUseUZ.Checked)
            {
                checkBoxUseUZ.Checked = false;
                MessageBox.Show("Please enter the stream information first");
            }
            else
            {
                if (_streamInfo != null)
                {
                    groupBoxUZ.Enabled = checkBoxUseUZ.Checked;
                    if (groupBoxUZ.Enabled)
                    {
                        buttonClearRatingTableInfo_Click(this, new EventArgs());
                    }
                    validatingStream(sender, new CancelEventArgs());
                }
            }
        }

        private void buttonClearGeometry_Click(object sender, EventArgs e)
        {
            textBoxGeomTableName.Text = "";
            comboBoxGeomDistanceField.Items.Clear();
            comboBoxGeomIDField.Items.Clear();
            comboBoxGeomHeightField.Items.Clear();

            _geomTable = null;

        }

        /// <summary>
        /// Picks a geometry table file. The combos are filled only when the table opens; any
        /// exception is shown to the user in full rather than rethrown.
        /// </summary>
        private void buttonGetGeometryTable_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.Filter = Properties.Resources.FileDialogDBFFileFilter;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The new object replaces any earlier geometry object before the table is
                    // opened.
                    _geomTable = new GeometryTableInformatiom();
                    _geomTable.GeometryTableName = openFileDialog1.FileName;
                    
                    ITable ta = _geomTable.GetTable();
                    if (ta != null)
                    {
                        textBoxGeomTableName.Text = _geomTable.GeometryTableName;
                        GISBrowseUtilities.PopulateFieldsList(comboBoxGeomIDField.Items, ta, new esriFieldType[] { esriFieldType.esriFieldTypeString });
                        GISBrowseUtilities.PopulateFieldsList(comboBoxGeomDistanceField.Items, ta);
                        GISBrowseUtilities.PopulateFieldsList(comboBoxGeomHeightField.Items, ta);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void buttonGetTabFolder_Click(object sender, EventArgs e)
        {
            // The folder browser starts in the folder of the inflow table path currently shown, if any.
            folderBrowserDialog1.SelectedPath = textBoxInflowTableName.Text == "" ? "" : Path.GetDirectoryName(textBoxInflowTableName.Text);
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxTabFolder.Text = folderBrowserDialog1.SelectedPath;
                // The chosen folder goes both to the text box and to the inflow object.
                _inflow.InflowTabFolder = textBoxTabFolder.Text;
            }
        }

        /// <summary>
        /// Tabular inflow needs an inflow shapefile name in its text box first; otherwise the box
        /// is reverted, which re-enters this handler with Checked false. With an inflow object
        /// present, the checkbox enables the folder button, unit-number box and time combo. A start
        /// unit of 0 or less defaults to 400, for example 0 shows "400", while 450 shows "450".
        /// </summary>
        private void checkBoxUseTabFiles_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUseTabFiles.Checked && string.IsNullOrEmpty(textBoxInflowShapefileName.Text))
            {
                MessageBox.Show("Please select an inflow shapefile first");
                checkBoxUseTabFiles.Checked = false;
            }
            else
            {
                if (_inflow != null)
                {
                    _inflow.InflowUseTab = checkBoxUseTabFiles.Checked;
                    buttonGetTabFolder.Enabled = checkBoxUseTabFiles.Checked;
                    textBoxInflowUnitNum.Enabled = checkBoxUseTabFiles.Checked;
                    comboBoxInflowTabTimeField.Enabled = checkBoxUseTabFiles.Checked;

                    if (checkBoxUseTabFiles.Checked)
                    {
                        textBoxTabFolder.Text = _inflow.InflowTabFolder;
                        if (_inflow.InflowStartUnitNum > 0)
                        {
                            textBoxInflowUnitNum.Text = _inflow.InflowStartUnitNum.ToString();
                        }
                        else
                        {
                            textBoxInflowUnitNum.Text = "400";
                            _inflow.InflowStartUnitNum = 400;
                        }
                    }
                    else
                    {
                        // Unchecking blanks the folder and unit text and clears the time
                        // selection, but the object keeps its stored folder and unit number.
                        textBoxTabFolder.Text = "";
                        textBoxInflowUnitNum.Text = "";
                        comboBoxInflowTabTimeField.SelectedIndex = -1;
                    }
                }
            }
        }

        private void comboBoxInflowTabTimeField_Validating(object sender, CancelEventArgs e)
        {
            if (_inflow != null)
            {
                _inflow.InflowTabTimeField = comboBoxInflowTabTimeField.Text;
            }
        }

        private void buttonGetDivTabFolder_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = textBoxDiversionTableName.Text == "" ? "" : Path.GetDirectoryName(textBoxDiversionTableName.Text);
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxDivTabFolder.Text = folderBrowserDialog1.SelectedPath;
                // The chosen folder is stored in the diversion object as well as shown.
                _diversion.DiversionTabFolder = textBoxDivTabFolder.Text;
            }
        }

        private void comboBoxDivTabTimeField_Validating(object sender, CancelEventArgs e)
        {
            if (_diversion != null)
            {
                _diversion.DiversionTabTimeField = comboBoxDivTabTimeField.Text;
            }
        }

        /// <summary>
        /// Mirrors the inflow tabular handler for diversions, with a default start unit of 600 when
        /// the stored unit is 0 or less, so 0 becomes "600".
        /// </summary>
        private void checkBoxUseDivTabFiles_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUseDivTabFiles.Checked && string.IsNullOrEmpty(textBoxDiversionShapefileName.Text))
            {
                MessageBox.Show("Please select an Diversion shapefile first");
                checkBoxUseDivTabFiles.Checked = false;
            }
            else
            {
                if (_diversion != null)
                {
                    _diversion.DiversionUseTab = checkBoxUseDivTabFiles.Checked;
                    buttonGetDivTabFolder.Enabled = checkBoxUseDivTabFiles.Checked;
                    textBoxDivUnitNum.Enabled = checkBoxUseDivTabFiles.Checked;
                    comboBoxDivTabTimeField.Enabled = checkBoxUseDivTabFiles.Checked;

                    if (checkBoxUseDivTabFiles.Checked)
                    {
                        textBoxDivTabFolder.Text = _diversion.DiversionTabFolder;
                        if (_diversion.DiversionStartUnitNum > 0)
                        {
                            textBoxDivUnitNum.Text = _diversion.DiversionStartUnitNum.ToString();
                        }
                        else
                        {
                            textBoxDivUnitNum.Text = "600";
                            _diversion.DiversionStartUnitNum = 600;
                        }
                    }
                    else
                    {
                        textBoxDivTabFolder.Text = "";
                        textBoxDivUnitNum.Text = "";
                        comboBoxDivTabTimeField.SelectedIndex = -1;
                    }
                }
            }
        }

        private void comboBoxDiversionIPRIORField_Validating(object sender, CancelEventArgs e)
        {
            if (_diversion != null)
            {
                _diversion.DiversionIPRIORField = comboBoxDiversionIPRIORField.Text;
            }
        }

        private void buttonClearPSDiversionInfo_Click(object sender, EventArgs e)
        {
            textBoxPSDivLUFileName.Text = "";
            textBoxPSDivTableFileName.Text = "";

            _psDiversion = null;
        }

        /// <summary>
        /// The point-source object is created on first use, so either of its two files can be
        /// chosen first.
        /// </summary>
        private void buttonGetPSDivLUFileName_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files(*.*)|*.*";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (_psDiversion == null)
                {
                    _psDiversion = new PSDiversionInformation();
                }
                textBoxPSDivLUFileName.Text = openFileDialog1.FileName;
                _psDiversion.LUFileName = openFileDialog1.FileName;
            }
        }

        private void buttonGetPSDivTableFileName_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = Properties.Resources.dbf_csv_txt;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (_psDiversion == null)
                {
                    _psDiversion = new PSDiversionInformation();
                }
                textBoxPSDivTableFileName.Text = openFileDialog1.FileName;
                // The table path is stored on the object as well as shown, and updateGUI restores
                // it from there after a load.
                _psDiversion.TableFileName = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Overriding the network fields needs stream data. When stream data is present, the
        /// checkbox sets OverRideFields and enables the network group to match.
        /// </summary>
        private void checkBoxOverrideNetwork_CheckedChanged(object sender, EventArgs e)
        {
            if (_streamInfo == null)
            {
                MessageBox.Show("Set steram info first");
                checkBoxOverrideNetwork.Checked = false;
            }
            else
            {
                _streamInfo.OverRideFields = checkBoxOverrideNetwork.Checked;
                groupBoxNetwork.Enabled = checkBoxOverrideNetwork.Checked;
            }
        }

        /// <summary>
        /// Accepts only a point shapefile whose first feature is not Z-aware. A non-point or empty
        /// shapefile, or a Z-aware shape, shows a message and reopens this dialog through a
        /// recursive call. Cancelling any dialog in that chain ends it, and any exception is shown
        /// as a message.
        /// </summary>
        private void buttonGetLakeShapefile_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.Filter = Properties.Resources.FileDialogFilterForShapefiles;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string fileName = openFileDialog1.FileName;
                    IFeatureClass fc = GISBrowseUtilities.GetFeatureClass(fileName);
                    if (fc.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        // Only the first feature is read, and the cursor is released right after
                        // it to free the COM object.
                        IFeatureCursor cursor = fc.Search(null, false);
                        IFeature feature = cursor.NextFeature();
                        if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                        if (feature == null)
                        {
                            MessageBox.Show("Please select a point shapefile with at least one feature");
                            buttonGetLakeShapefile_Click(this, new EventArgs());
                            return;
                        }
                        // ShapeCopy gives a separate geometry for the Z-awareness test, and only
                        // that first feature is checked.
                        IZAware fShape = feature.ShapeCopy as IZAware;
                        if (fShape.ZAware)
                        {
                            MessageBox.Show(Properties.Resources.ZAwareErrorMessage);
                            buttonGetLakeShapefile_Click(this, new EventArgs());
                        }
                        else
                        {
                            // A new lake object replaces any earlier one, so a prior search
                            // tolerance is not carried over to it.
                            _lakeInfo = new LakeInformation();
                            _lakeInfo.ShapefileName = fileName;
                            textBoxLakeShapefileName.Text = fileName;

                            GISBrowseUtilities.PopulateFieldsList(comboBoxLakeFromField.Items, fc);
                            GISBrowseUtilities.PopulateFieldsList(comboBoxLakeToField.Items, fc);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a point shapefile");
                        buttonGetLakeShapefile_Click(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void buttonClearLakeInfo_Click(object sender, EventArgs e)
        {
            textBoxLakeShapefileName.Text = "";
            comboBoxLakeFromField.Items.Clear();
            comboBoxLakeToField.Items.Clear();
            textBoxLakeTolerance.Text = "";

            _lakeInfo = null;
        }

        /// <summary>
        /// The "to" combo sets the lake inflow field.
        /// </summary>
        private void comboBoxLakeToField_Validating(object sender, CancelEventArgs e)
        {
            _lakeInfo.InflowField = comboBoxLakeToField.Text;
        }

        /// <summary>
        /// The "from" combo sets the lake outflow field.
        /// </summary>
        private void comboBoxLakeFromField_Validating(object sender, CancelEventArgs e)
        {
            _lakeInfo.OutflowField = comboBoxLakeFromField.Text;
        }

        private void textBoxLakeTolerance_Validating(object sender, CancelEventArgs e)
        {
            double d;
            // As with the other tolerances, text that does not parse leaves the stored value
            // unchanged, and nothing is stored when no lake object exists.
            if (!string.IsNullOrEmpty(textBoxLakeTolerance.Text) && double.TryParse(textBoxLakeTolerance.Text, out d))
            {
                if (_lakeInfo != null)
                {
                    _lakeInfo.SearchTolerance = d;
                }
            }
        }
    }
}
