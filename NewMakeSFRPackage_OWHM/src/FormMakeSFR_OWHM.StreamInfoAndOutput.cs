/*
 * Keeps the form's controls and the shared _streamInfo object in step, and drives writing of the
 * SFR-OWHM output. updateStreamInfo copies one edited control's value into _streamInfo, picking
 * the target property by the control's Name. populateStreamInfo goes the other way, loading every
 * stored setting back into its controls, with populateFromFieldValuePair handling properties that
 * hold either an attribute field name or a constant. The button handlers choose the output file
 * name, save settings to a file, or validate input, save it with saveInfo(true) and build the
 * package through SFROutput from _streamInfo and the other table objects the form holds.
 */
using System;
using System.Windows.Forms;
using MakeSFRPackageClasses;


namespace NewMakeSFRPackage_OWHM
{
    public partial class FormMakeSFR_OWHM : Form
    {
        #region "Utility Methods"
        /// <summary>
        /// Routes a change from one control into _streamInfo, keyed by the control's Name string
        /// rather than by reference, so a control renamed in the designer no longer matches any
        /// case and falls through to the default branch, leaving its edits unrecorded.
        /// </summary>
        private void updateStreamInfo(Control inControl)
        {
            // Several controls write the same property, so the last one edited wins:
            // comboBoxDnWidthField and comboBoxDnWidth2 both set DownstreamWidth, and the
            // UZ_STRHC1 and UZ_STRTHICK controls set Conductivity and Thickness, shared with the
            // Conductivity and Thickness controls.
            switch (inControl.Name)
            {
                // Elevation, rating-table, geometry and segment settings are plain strings, so the
                // combo box text is stored as-is, including an empty string when nothing is
                // chosen.
                case "comboBoxElevDnField":
                    _streamInfo.ElevDnField = this.comboBoxElevDnField.Text;
                    break;
                case "comboBoxElevUpField":
                    _streamInfo.ElevUpField = this.comboBoxElevUpField.Text;
                    break;
                case "comboBoxRatingTableIDField":
                    _streamInfo.RatingTableIDField = this.comboBoxRatingTableIDField.Text;
                    break;
                case "comboBoxGeometryIDField":
                    _streamInfo.GeometryIDField = this.comboBoxGeometryIDField.Text;
                    break;
                case "comboBoxOutStreamSeg":
                    _streamInfo.OutSegmentField = this.comboBoxOutStreamSeg.Text;
                    break;
                case "comboBoxUpStreamSeg":
                    _streamInfo.UpSegmentField = this.comboBoxUpStreamSeg.Text;
                    break;
                // Each field-or-constant setting has a text box and a combo box; editing either
                // replaces the whole pair. Typing "0.035" here gives Roughness {FieldName "",
                // ConstantValue "0.035"}; choosing a field in comboBoxRoughnessField afterwards
                // replaces it with {FieldName = that field, ConstantValue ""}, dropping the
                // constant.
                case "textBoxRoughnessField":
                    _streamInfo.Roughness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxRoughnessField.Text
                    };
                    break;
                // Combo box half of the pair: stores the chosen attribute field name and clears
                // the constant, the mirror of the text box case above.
                case "comboBoxRoughnessField":
                    _streamInfo.Roughness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxRoughnessField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxBankRoughnessField":
                    _streamInfo.BankRoughness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxBankRoughnessField.Text
                    };
                    break;
                case "comboBoxBankRoughnessField":
                    _streamInfo.BankRoughness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxBankRoughnessField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxPrecipitationField":
                    _streamInfo.Precipitation = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxPrecipitationField.Text
                    };
                    break;
                case "comboBoxPrecipitationField":
                    _streamInfo.Precipitation = new FieldValuePair()
                    {
                        FieldName = this.comboBoxPrecipitationField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxETField":
                    _streamInfo.ET = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxETField.Text
                    };
                    break;
                case "comboBoxETField":
                    _streamInfo.ET = new FieldValuePair()
                    {
                        FieldName = this.comboBoxETField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxRunnoffField":
                    _streamInfo.Runnoff = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxRunnoffField.Text
                    };
                    break;
                case "comboBoxRunnoffField":
                    _streamInfo.Runnoff = new FieldValuePair()
                    {
                        FieldName = this.comboBoxRunnoffField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxDnWidthField":
                    _streamInfo.DownstreamWidth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnWidthField.Text
                    };
                    break;
                case "comboBoxDnWidthField":
                    _streamInfo.DownstreamWidth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnWidthField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxDnThicknessField":
                    _streamInfo.DownstreamThickness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnThicknessField.Text
                    };
                    break;
                case "comboBoxDnThicknessField":
                    _streamInfo.DownstreamThickness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnThicknessField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxDnConductivityField":
                    _streamInfo.DownstreamConductivity = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnConductivityField.Text
                    };
                    break;
                case "comboBoxDnConductivityField":
                    _streamInfo.DownstreamConductivity = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnConductivityField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUpWidthField":
                    _streamInfo.UpstreamWidth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpWidthField.Text
                    };
                    break;
                case "comboBoxUpWidthField":
                    _streamInfo.UpstreamWidth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpWidthField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUpThicknessField":
                    _streamInfo.UpstreamThickness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpThicknessField.Text
                    };
                    break;
                case "comboBoxUpThicknessField":
                    _streamInfo.UpstreamThickness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpThicknessField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUpConductivityField":
                    _streamInfo.UpstreamConductivity = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpConductivityField.Text
                    };
                    break;
                case "comboBoxUpConductivityField":
                    _streamInfo.UpstreamConductivity = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpConductivityField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxConductivityField":
                    _streamInfo.Conductivity = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxConductivityField.Text
                    };
                    break;
                case "comboBoxConductivityField":
                    _streamInfo.Conductivity = new FieldValuePair()
                    {
                        FieldName = this.comboBoxConductivityField.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxThicknessField":
                    _streamInfo.Thickness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxThicknessField.Text
                    };
                    break;
                case "comboBoxThicknessField":
                    _streamInfo.Thickness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxThicknessField.Text,
                        ConstantValue = ""
                    };
                    break;
                // Check boxes copy their Checked state straight across; DoUZ later decides, in
                // buttonMakeSFR_Click, which output writer runs.
                case "checkBoxDoCellByCell":
                    _streamInfo.DoCellByCell = this.checkBoxDoCellByCell.Checked;
                    break;
                case "textBoxStreamTol":
                    double streamtol;
                    // Only text that parses as a double under the current culture is stored; "0.5"
                    // sets StreamTolerance to 0.5, while "abc" or an empty box leaves the earlier
                    // tolerance unchanged, with no message to the user.
                    if (double.TryParse(this.textBoxStreamTol.Text, out streamtol))
                    {
                        _streamInfo.StreamTolerance = streamtol;
                    }
                    break;
                case "checkBoxUseUZ":
                    _streamInfo.DoUZ = this.checkBoxUseUZ.Checked;
                    break;
                // The unsaturated-zone settings follow the same field-or-constant pattern; EPS,
                // THTI, THTS and UHC are written only by these UZ controls.
                case "comboBoxUZ_EPS":
                    _streamInfo.EPS = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_EPS.Text,
                        ConstantValue = ""
                    };
                    break;
                // Writes Conductivity, not a separate UZ property, so choosing a field here
                // overrides whatever comboBoxConductivityField or textBoxConductivityField set
                // before.
                case "comboBoxUZ_STRHC1":
                    _streamInfo.Conductivity = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_STRHC1.Text,
                        ConstantValue = ""
                    };
                    break;
                // Likewise writes the shared Thickness property, replacing the value set through
                // the Thickness controls.
                case "comboBoxUZ_STRTHICK":
                    _streamInfo.Thickness = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_STRTHICK.Text,
                        ConstantValue = ""
                    };
                    break;
                case "comboBoxUZ_THTI":
                    _streamInfo.THTI = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_THTI.Text,
                        ConstantValue = ""
                    };
                    break;
                case "comboBoxUZ_THTS":
                    _streamInfo.THTS = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_THTS.Text,
                        ConstantValue = ""
                    };
                    break;
                case "comboBoxUZ_UHC":
                    _streamInfo.UHC = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_UHC.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUZ_EPS":
                    _streamInfo.EPS = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_EPS.Text
                    };
                    break;
                case "textBoxUZ_STRHC1":
                    _streamInfo.Conductivity = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_STRHC1.Text
                    };
                    break;
                case "textBoxUZ_STRTHICK":
                    _streamInfo.Thickness = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_STRTHICK.Text
                    };
                    break;
                case "textBoxUZ_THTI":
                    _streamInfo.THTI = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_THTI.Text
                    };
                    break;
                case "textBoxUZ_THTS":
                    _streamInfo.THTS = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_THTS.Text
                    };
                    break;
                case "textBoxUZ_UHC":
                    _streamInfo.UHC = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_UHC.Text
                    };
                    break;
                // The "2" width controls set the same UpstreamWidth and DownstreamWidth properties
                // as the Width controls, while the Depth controls are the only writers of
                // UpstreamDepth and DownstreamDepth.
                case "textBoxDnWidth2":
                    _streamInfo.DownstreamWidth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnWidth2.Text
                    };
                    break;
                case "comboBoxDnWidth2":
                    _streamInfo.DownstreamWidth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnWidth2.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxDnDepth2":
                    _streamInfo.DownstreamDepth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnDepth2.Text
                    };
                    break;
                case "comboBoxDnDepth2":
                    _streamInfo.DownstreamDepth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnDepth2.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUpWidth2":
                    _streamInfo.UpstreamWidth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpWidth2.Text
                    };
                    break;
                case "comboBoxUpWidth2":
                    _streamInfo.UpstreamWidth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpWidth2.Text,
                        ConstantValue = ""
                    };
                    break;
                case "textBoxUpDepth2":
                    _streamInfo.UpstreamDepth = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpDepth2.Text
                    };
                    break;
                case "comboBoxUpDepth2":
                    _streamInfo.UpstreamDepth = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpDepth2.Text,
                        ConstantValue = ""
                    };
                    break;
                // Each network override selection also raises OverRideFields; nothing in this
                // method sets it back to false, so clearing a selection later keeps the flag set.
                case "comboBoxNetStIseg":
                    _streamInfo.Or_Segid = this.comboBoxNetStIseg.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetStElevdn":
                    _streamInfo.Or_Dnelev = this.comboBoxNetStElevdn.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetStElevup":
                    _streamInfo.Or_Upelev = this.comboBoxNetStElevup.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetStIupseg":
                    _streamInfo.Or_Iupseg = this.comboBoxNetStIupseg.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetStOutseg":
                    _streamInfo.Or_Outseg = this.comboBoxNetStOutseg.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetDivID":
                    _streamInfo.Or_DivID = this.comboBoxNetDivID.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                case "comboBoxNetInFlowID":
                    _streamInfo.Or_InflowID = this.comboBoxNetInFlowID.Text;
                    _streamInfo.OverRideFields = true;
                    break;
                // Unmatched names, including an empty Name, are ignored.
                case "":
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads every setting from _streamInfo back into its controls, for example after settings
        /// are restored; when _streamInfo is null the controls are left untouched.
        /// </summary>
        private void populateStreamInfo()
        {
            if (_streamInfo != null)
            {
                // Field-or-constant properties go through populateFromFieldValuePair, which fills
                // either the combo box or the text box of each pair.
                populateFromFieldValuePair(_streamInfo.Runnoff, this.comboBoxRunnoffField, this.textBoxRunnoffField);
                populateFromFieldValuePair(_streamInfo.ET, this.comboBoxETField, this.textBoxETField);
                populateFromFieldValuePair(_streamInfo.Precipitation, this.comboBoxPrecipitationField, this.textBoxPrecipitationField);
                populateFromFieldValuePair(_streamInfo.Roughness, this.comboBoxRoughnessField, this.textBoxRoughnessField);
                populateFromFieldValuePair(_streamInfo.BankRoughness, this.comboBoxBankRoughnessField, this.textBoxBankRoughnessField);

                // Plain string settings select the matching combo box entry through
                // GISBrowseUtilities.SetComboBoxIndex.
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxRatingTableIDField, _streamInfo.RatingTableIDField);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxElevDnField, _streamInfo.ElevDnField);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxElevUpField, _streamInfo.ElevUpField);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxGeometryIDField, _streamInfo.GeometryIDField);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxOutStreamSeg, _streamInfo.OutSegmentField);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxUpStreamSeg, _streamInfo.UpSegmentField);


                populateFromFieldValuePair(_streamInfo.UpstreamConductivity, this.comboBoxUpConductivityField, this.textBoxUpConductivityField);
                populateFromFieldValuePair(_streamInfo.UpstreamThickness, this.comboBoxUpThicknessField, this.textBoxUpThicknessField);
                populateFromFieldValuePair(_streamInfo.UpstreamWidth, this.comboBoxUpWidthField, this.textBoxUpWidthField);

                populateFromFieldValuePair(_streamInfo.DownstreamConductivity, this.comboBoxDnConductivityField, this.textBoxDnConductivityField);
                populateFromFieldValuePair(_streamInfo.DownstreamThickness, this.comboBoxDnThicknessField, this.textBoxDnThicknessField);
                populateFromFieldValuePair(_streamInfo.DownstreamWidth, this.comboBoxDnWidthField, this.textBoxDnWidthField);

                populateFromFieldValuePair(_streamInfo.Thickness, this.comboBoxThicknessField, this.textBoxThicknessField);
                populateFromFieldValuePair(_streamInfo.Conductivity, this.comboBoxConductivityField, this.textBoxConductivityField);

                // Sets the check box from the stored flag so it matches the saved settings.
                this.checkBoxDoCellByCell.Checked = _streamInfo.DoCellByCell;

                // Written with the current culture's default format, the same culture that
                // double.TryParse uses when updateStreamInfo reads the box back.
                this.textBoxStreamTol.Text = _streamInfo.StreamTolerance.ToString();

                this.checkBoxUseUZ.Checked = _streamInfo.DoUZ;
                // Thickness and Conductivity are shown a second time in the unsaturated-zone
                // controls because those controls write to the same properties read above.
                populateFromFieldValuePair(_streamInfo.Thickness, this.comboBoxUZ_STRTHICK, this.textBoxUZ_STRTHICK);
                populateFromFieldValuePair(_streamInfo.Conductivity, this.comboBoxUZ_STRHC1, this.textBoxUZ_STRHC1);
                populateFromFieldValuePair(_streamInfo.THTI, this.comboBoxUZ_THTI, this.textBoxUZ_THTI);
                populateFromFieldValuePair(_streamInfo.THTS, this.comboBoxUZ_THTS, this.textBoxUZ_THTS);
                populateFromFieldValuePair(_streamInfo.EPS, this.comboBoxUZ_EPS, this.textBoxUZ_EPS);
                populateFromFieldValuePair(_streamInfo.UHC, this.comboBoxUZ_UHC, this.textBoxUZ_UHC);



                // The "2" width controls mirror UpstreamWidth and DownstreamWidth, the same
                // properties shown above, so both pairs of controls always show one
                // value.
                populateFromFieldValuePair(_streamInfo.UpstreamWidth, this.comboBoxUpWidth2, this.textBoxUpWidth2);
                populateFromFieldValuePair(_streamInfo.DownstreamWidth, this.comboBoxDnWidth2, this.textBoxDnWidth2);
                populateFromFieldValuePair(_streamInfo.UpstreamDepth, this.comboBoxUpDepth2, this.textBoxUpDepth2);
                populateFromFieldValuePair(_streamInfo.DownstreamDepth, this.comboBoxDnDepth2, this.textBoxDnDepth2);

                // Restores the network override selections; OverRideFields itself has no control
                // and is not shown here.
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetStIseg, _streamInfo.Or_Segid);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetStElevdn, _streamInfo.Or_Dnelev);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetStElevup, _streamInfo.Or_Upelev);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetInFlowID, _streamInfo.Or_InflowID);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetStIupseg, _streamInfo.Or_Iupseg);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetStOutseg, _streamInfo.Or_Outseg);
                GISBrowseUtilities.SetComboBoxIndex(this.comboBoxNetDivID, _streamInfo.Or_DivID);
            }
        }

        /// <summary>
        /// Shows one field-or-constant setting in its control pair, so at most one control of the
        /// pair holds a value afterwards.
        /// </summary>
        private void populateFromFieldValuePair(FieldValuePair valuePair, ComboBox comboBx, TextBox textBx)
        {
            // A pair that notValid() reports as invalid leaves both controls exactly as they were,
            // so stale entries from earlier edits stay visible.
            if (!valuePair.notValid())
            {
                // For a constant, the combo selection is cleared with index -1 and the constant
                // text is shown, e.g. ConstantValue "0.035" shows "0.035" in the text box and no
                // field chosen.
                if (valuePair.IsConstantValue())
                {
                    comboBx.SelectedIndex = -1;
                    textBx.Text = valuePair.ConstantValue;
                }
                else
                {
                    // For a field name, the matching combo entry is selected and the text box
                    // emptied, so the text box cannot show an old constant next to the chosen
                    // field.
                    GISBrowseUtilities.SetComboBoxIndex(comboBx, valuePair.FieldName);
                    textBx.Text = "";
                }
            }
        }
        #endregion

        #region "Event handlers"
        /// <summary>
        /// Asks for the path of the SFR-OWHM package to write and places it in
        /// textBoxOutSFRFileName; cancelling keeps the earlier path.
        /// </summary>
        private void buttonGetOutSFRFileName_Click(object sender, EventArgs e)
        {
            // saveFileDialog1 is shared with buttonSaveToFile_Click, so the filter, file name and
            // title are set on each use; clearing FileName stops the dialog opening with the
            // previous choice.
            saveFileDialog1.Filter = "Text files (*.txt)|*.txt|SFR files (*.sfr)|*.sfr|All files (*.*)|*.*";
            saveFileDialog1.FileName = "";
            saveFileDialog1.Title = "SFR-OWHM file name";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxOutSFRFileName.Text = saveFileDialog1.FileName;
            }
        }

       
        /// <summary>
        /// Validates the form, saves the settings, then writes the package and the semi-routed
        /// deliveries table, showing a processing panel in place of the tabs while it works.
        /// </summary>
        private void buttonMakeSFR_Click(object sender, EventArgs e)
        {
            int numStressPeriods;
            // When checkForValidData fails the handler does nothing further; whatever reporting it
            // does happens inside that call.
            if (checkForValidData(true))
            {
                // A stress period count that is not an integer also ends the handler silently,
                // before anything is saved or hidden.
                if (int.TryParse(textBoxNumberOfSP.Text, out numStressPeriods))
                {
                    // Settings are saved before output starts, so they are kept even if writing
                    // the package fails later.
                    saveInfo(true);

                    // Swapping the tabs for the full-size processing panel keeps the user off the
                    // inputs during output; DoEvents lets the panel paint before the long work
                    // blocks the UI thread.
                    tabControl1.Visible = false;
                    panelProcessing.Dock = DockStyle.Fill;
                    panelProcessing.Visible = true;
                    Application.DoEvents();

                    try
                    {
                        // SFROutput is built from the gridded stream name and the form's current
                        // stream, model, inflow, diversion, rating, geometry, diversion and lake
                        // objects, so it sees the values just saved.
                        SFROutput sfrOut = new SFROutput(textBoxGriddedStreamName.Text, _streamInfo, _model,
                                                         _inflow, _diversion, _ratingTable, _geomTable,
                                                         _psDiversion, _lakeInfo);

                        // CheckLUT returns the missing lookup-table fields as text; null or empty
                        // means all are present and output can go ahead.
                        string missingFields = sfrOut.CheckLUT();
                        if (string.IsNullOrEmpty(missingFields))
                        {
                            // The unsaturated-zone check box picks the writer: MakeUZSFRFile with
                            // the UZ options, or MakeSFR_OWHMFile with the free-form options text.
                            if (checkBoxUseUZ.Checked)
                            {
                                // The option code defaults to "3" and becomes "2" only when
                                // radioButtonISFROPT2 is checked, so any other radio choice gives
                                // "3".
                                string sfrOpt = "3";
                                if (radioButtonISFROPT2.Checked)
                                { sfrOpt = "2"; }
                                // Numeric settings are passed as raw text box strings; parsing
                                // them is left to SFROutput.
                                sfrOut.MakeUZSFRFile(numStressPeriods, this.textBoxCONST.Text, this.textBoxDLEAK.Text,
                                                    this.textBoxISTCB1.Text, this.textBoxISTCB2.Text,
                                                    this.checkBoxAddDocumentation.Checked, this.textBoxOutSFRFileName.Text,
                                                    sfrOpt, textBoxNSTRAIL.Text, textBoxISUZN.Text,
                                                    textBoxNSFRESETS.Text, textBoxMinimumLength.Text);
                            }
                            else
                            {
                                sfrOut.MakeSFR_OWHMFile(numStressPeriods, this.textBoxCONST.Text, this.textBoxDLEAK.Text,
                                                    this.textBoxISTCB1.Text, this.textBoxISTCB2.Text,
                                                    this.checkBoxAddDocumentation.Checked, this.textBoxOutSFRFileName.Text, 
                                                    textBoxMinimumLength.Text, textBoxOptions.Text);
                            }
                            // Runs after either writer; numericUpDownFarmCount.Value is a decimal,
                            // and the cast to int drops any fraction, e.g. 4.0 gives 4.
                            sfrOut.MakeSemiRoutedDeliveriesTable(textBoxSRDTable.Text, (int)numericUpDownFarmCount.Value);

                            // The tabs come back before the message box so the form is usable
                            // again while the modal message waits.
                            if (!(tabControl1.Visible))
                            {
                                tabControl1.Visible = true;
                                panelProcessing.Visible = false;
                                Application.DoEvents();
                            }

                            // The message names both output paths as typed in the form, not as
                            // read back from disk.
                            MessageBox.Show("Finished outputing SFR-OWHM package to " + textBoxOutSFRFileName.Text + "\n" +
                                            "and outputing semi-routed deliveries table to " + textBoxSRDTable.Text);
                        }

                        else
                        {
                            // Same restore on the missing-fields path, again before the modal
                            // message is shown.
                            if (!(tabControl1.Visible))
                            {
                                tabControl1.Visible = true;
                                panelProcessing.Visible = false;
                                Application.DoEvents();
                            }

                            // Lists the missing field names returned by CheckLUT; no package or
                            // deliveries table is written on this path.
                            MessageBox.Show("These fields are missing from the lookup table.\n" + missingFields + "\nPlease regrid the sream and try again.");
                        }
                    }
                    finally
                    {
                        // This final restore puts the tab pages back on any path that reached this
                        // point with them still hidden, also when an output step throws. Unlike the
                        // earlier restores, it does not call DoEvents.
                        if (!(tabControl1.Visible))
                        {
                            tabControl1.Visible = true;
                            panelProcessing.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current settings to a file the user chooses through the string overload of
        /// saveInfo; cancelling writes nothing.
        /// </summary>
        private void buttonSaveToFile_Click(object sender, EventArgs e)
        {
            // The filter comes from the project resources; only the filter and file name are reset
            // on the shared dialog here.
            saveFileDialog1.Filter = NewMakeSFRPackage_OWHM.Properties.Resources.FileDialogTextFileFilter;
            saveFileDialog1.FileName = "";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                saveInfo(saveFileDialog1.FileName);
            }
        }
        #endregion
    }
}
