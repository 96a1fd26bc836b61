using System;
using System.Windows.Forms;
using MakeSFRPackageClasses;


namespace NewMakeSFRPackage_OWHM
{
    public partial class FormMakeSFR_OWHM : Form
    {
        #region "Utility Methods"
        /// <summary>
        /// Copies the value of the control that just changed into the matching member of
        /// _streamInfo, keyed on the control's Name. Renaming a control in the designer silently
        /// stops it from updating anything, because such names fall through to the empty default
        /// case.
        /// </summary>
        private void updateStreamInfo(Control inControl)
        {
            switch (inControl.Name)
            {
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
                case "textBoxRoughnessField":
                    // Each property can come either from a constant typed in a text box or from an
                    // attribute field picked in a combo box. The FieldValuePair keeps only the
                    // source that was edited last and leaves the other one empty.
                    FieldValuePair f1 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxRoughnessField.Text
                    };
                    _streamInfo.Roughness = f1;
                    break;
                case "comboBoxRoughnessField":
                    // Choosing a field replaces any constant entered earlier, because
                    // ConstantValue is reset to an empty string.
                    FieldValuePair f2 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxRoughnessField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.Roughness = f2;
                    break;
                case "textBoxBankRoughnessField":
                    FieldValuePair f3 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxBankRoughnessField.Text
                    };
                    _streamInfo.BankRoughness = f3;
                    break;
                case "comboBoxBankRoughnessField":
                    FieldValuePair f4 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxBankRoughnessField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.BankRoughness = f4;
                    break;
                case "textBoxPrecipitationField":
                    FieldValuePair f5 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxPrecipitationField.Text
                    };
                    _streamInfo.Precipitation = f5;
                    break;
                case "comboBoxPrecipitationField":
                    FieldValuePair f6 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxPrecipitationField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.Precipitation = f6;
                    break;
                case "textBoxETField":
                    FieldValuePair f7 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxETField.Text
                    };
                    _streamInfo.ET = f7;
                    break;
                case "comboBoxETField":
                    FieldValuePair f8 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxETField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.ET = f8;
                    break;
                case "textBoxRunnoffField":
                    FieldValuePair f9 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxRunnoffField.Text
                    };
                    _streamInfo.Runnoff = f9;
                    break;
                case "comboBoxRunnoffField":
                    FieldValuePair f10 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxRunnoffField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.Runnoff = f10;
                    break;
                case "textBoxDnWidthField":
                    FieldValuePair f11 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnWidthField.Text
                    };
                    _streamInfo.DownstreamWidth = f11;
                    break;
                case "comboBoxDnWidthField":
                    FieldValuePair f12 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnWidthField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.DownstreamWidth = f12;
                    break;
                case "textBoxDnThicknessField":
                    FieldValuePair f13 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnThicknessField.Text
                    };
                    _streamInfo.DownstreamThickness = f13;
                    break;
                case "comboBoxDnThicknessField":
                    FieldValuePair f14 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnThicknessField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.DownstreamThickness = f14;
                    break;
                case "textBoxDnConductivityField":
                    FieldValuePair f15 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnConductivityField.Text
                    };
                    _streamInfo.DownstreamConductivity = f15;
                    break;
                case "comboBoxDnConductivityField":
                    FieldValuePair f16 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnConductivityField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.DownstreamConductivity = f16;
                    break;
                case "textBoxUpWidthField":
                    FieldValuePair f17 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpWidthField.Text
                    };
                    _streamInfo.UpstreamWidth = f17;
                    break;
                case "comboBoxUpWidthField":
                    FieldValuePair f18 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpWidthField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UpstreamWidth = f18;
                    break;
                case "textBoxUpThicknessField":
                    FieldValuePair f19 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpThicknessField.Text
                    };
                    _streamInfo.UpstreamThickness = f19;
                    break;
                case "comboBoxUpThicknessField":
                    FieldValuePair f20 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpThicknessField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UpstreamThickness = f20;
                    break;
                case "textBoxUpConductivityField":
                    FieldValuePair f21 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpConductivityField.Text
                    };
                    _streamInfo.UpstreamConductivity = f21;
                    break;
                case "comboBoxUpConductivityField":
                    FieldValuePair f22 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpConductivityField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UpstreamConductivity = f22;
                    break;
                case "textBoxConductivityField":
                    FieldValuePair f23 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxConductivityField.Text
                    };
                    _streamInfo.Conductivity = f23;
                    break;
                case "comboBoxConductivityField":
                    FieldValuePair f24 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxConductivityField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.Conductivity = f24;
                    break;
                case "textBoxThicknessField":
                    FieldValuePair f25 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxThicknessField.Text
                    };
                    _streamInfo.Thickness = f25;
                    break;
                case "comboBoxThicknessField":
                    FieldValuePair f26 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxThicknessField.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.Thickness = f26;
                    break;
                case "checkBoxDoCellByCell":
                    _streamInfo.DoCellByCell = this.checkBoxDoCellByCell.Checked;
                    break;
                case "textBoxStreamTol":
                    double streamtol;
                    // Text that does not parse as a double leaves the previous StreamTolerance
                    // unchanged. For example, "0.5" is stored, while "abc" or an empty box keeps
                    // the old value.
                    if (double.TryParse(this.textBoxStreamTol.Text, out streamtol))
                    {
                        _streamInfo.StreamTolerance = streamtol;
                    }
                    break;
                case "checkBoxUseUZ":
                    _streamInfo.DoUZ = this.checkBoxUseUZ.Checked;
                    break;
                case "comboBoxUZ_EPS":
                    FieldValuePair f27 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_EPS.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.EPS = f27;
                    break;
                case "comboBoxUZ_STRHC1":
                    FieldValuePair f28 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_STRHC1.Text,
                        ConstantValue = ""
                    };
                    // The unsaturated-zone hydraulic conductivity is stored in the same
                    // Conductivity property as comboBoxConductivityField, so whichever of the two
                    // controls was edited last decides the value written out.
                    _streamInfo.Conductivity = f28;
                    break;
                case "comboBoxUZ_STRTHICK":
                    FieldValuePair f29 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_STRTHICK.Text,
                        ConstantValue = ""
                    };
                    // The unsaturated-zone thickness shares the Thickness property with
                    // comboBoxThicknessField; an edit here replaces any thickness chosen on the
                    // main page.
                    _streamInfo.Thickness = f29;
                    break;
                case "comboBoxUZ_THTI":
                    FieldValuePair f30 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_THTI.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.THTI = f30;
                    break;
                case "comboBoxUZ_THTS":
                    FieldValuePair f31 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_THTS.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.THTS = f31;
                    break;
                case "comboBoxUZ_UHC":
                    FieldValuePair f32 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUZ_UHC.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UHC = f32;
                    break;
                case "textBoxUZ_EPS":
                    FieldValuePair f33 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_EPS.Text
                    };
                    _streamInfo.EPS = f33;
                    break;
                case "textBoxUZ_STRHC1":
                    FieldValuePair f34 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_STRHC1.Text
                    };
                    // The constant entered here goes into Conductivity too, replacing a field or
                    // constant set from either conductivity control.
                    _streamInfo.Conductivity = f34;
                    break;
                case "textBoxUZ_STRTHICK":
                    FieldValuePair f35 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_STRTHICK.Text
                    };
                    // This also replaces the shared Thickness value, whether it was set as a field
                    // name or as a constant.
                    _streamInfo.Thickness = f35;
                    break;
                case "textBoxUZ_THTI":
                    FieldValuePair f36 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_THTI.Text
                    };
                    _streamInfo.THTI = f36;
                    break;
                case "textBoxUZ_THTS":
                    FieldValuePair f37 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_THTS.Text
                    };
                    _streamInfo.THTS = f37;
                    break;
                case "textBoxUZ_UHC":
                    FieldValuePair f38 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUZ_UHC.Text
                    };
                    _streamInfo.UHC = f38;
                    break;
                case "textBoxDnWidth2":
                    FieldValuePair f39 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnWidth2.Text
                    };
                    // DownstreamWidth is shared with textBoxDnWidthField and comboBoxDnWidthField;
                    // the last edit in any of the four controls wins.
                    _streamInfo.DownstreamWidth = f39;
                    break;
                case "comboBoxDnWidth2":
                    FieldValuePair f40 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnWidth2.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.DownstreamWidth = f40;
                    break;
                case "textBoxDnDepth2":
                    FieldValuePair f41 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxDnDepth2.Text
                    };
                    _streamInfo.DownstreamDepth = f41;
                    break;
                case "comboBoxDnDepth2":
                    FieldValuePair f42 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxDnDepth2.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.DownstreamDepth = f42;
                    break;
                case "textBoxUpWidth2":
                    FieldValuePair f43 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpWidth2.Text
                    };
                    // UpstreamWidth is shared with the textBoxUpWidthField and
                    // comboBoxUpWidthField pair in the same way.
                    _streamInfo.UpstreamWidth = f43;
                    break;
                case "comboBoxUpWidth2":
                    FieldValuePair f44 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpWidth2.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UpstreamWidth = f44;
                    break;
                case "textBoxUpDepth2":
                    FieldValuePair f45 = new FieldValuePair()
                    {
                        FieldName = "",
                        ConstantValue = this.textBoxUpDepth2.Text
                    };
                    _streamInfo.UpstreamDepth = f45;
                    break;
                case "comboBoxUpDepth2":
                    FieldValuePair f46 = new FieldValuePair()
                    {
                        FieldName = this.comboBoxUpDepth2.Text,
                        ConstantValue = ""
                    };
                    _streamInfo.UpstreamDepth = f46;
                    break;
                case "comboBoxNetStIseg":
                    _streamInfo.Or_Segid = this.comboBoxNetStIseg.Text;
                    // Choosing any network override field turns OverRideFields on. Nothing in this
                    // method turns it off again, so clearing a combo box afterwards leaves the
                    // flag set.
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
                case "":
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads _streamInfo back into the controls. When _streamInfo is null nothing happens and
        /// the controls keep their current contents.
        /// </summary>
        private void populateStreamInfo()
        {
            if (_streamInfo != null)
            {
                populateFromFieldValuePair(_streamInfo.Runnoff, this.comboBoxRunnoffField, this.textBoxRunnoffField);
                populateFromFieldValuePair(_streamInfo.ET, this.comboBoxETField, this.textBoxETField);
                populateFromFieldValuePair(_streamInfo.Precipitation, this.comboBoxPrecipitationField, this.textBoxPrecipitationField);
                populateFromFieldValuePair(_streamInfo.Roughness, this.comboBoxRoughnessField, this.textBoxRoughnessField);
                populateFromFieldValuePair(_streamInfo.BankRoughness, this.comboBoxBankRoughnessField, this.textBoxBankRoughnessField);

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

                this.checkBoxDoCellByCell.Checked = _streamInfo.DoCellByCell;

                this.textBoxStreamTol.Text = _streamInfo.StreamTolerance.ToString();

                this.checkBoxUseUZ.Checked = _streamInfo.DoUZ;
                // Thickness and Conductivity are shown a second time in the unsaturated-zone
                // controls because those controls write to the same properties read at 478-479.
                populateFromFieldValuePair(_streamInfo.Thickness, this.comboBoxUZ_STRTHICK, this.textBoxUZ_STRTHICK);
                populateFromFieldValuePair(_streamInfo.Conductivity, this.comboBoxUZ_STRHC1, this.textBoxUZ_STRHC1);
                populateFromFieldValuePair(_streamInfo.THTI, this.comboBoxUZ_THTI, this.textBoxUZ_THTI);
                populateFromFieldValuePair(_streamInfo.THTS, this.comboBoxUZ_THTS, this.textBoxUZ_THTS);
                populateFromFieldValuePair(_streamInfo.EPS, this.comboBoxUZ_EPS, this.textBoxUZ_EPS);
                populateFromFieldValuePair(_streamInfo.UHC, this.comboBoxUZ_UHC, this.textBoxUZ_UHC);



                // The "2" width controls mirror UpstreamWidth and DownstreamWidth, the same
                // properties shown at 472 and 476, so both pairs of controls always show one
                // value.
                populateFromFieldValuePair(_streamInfo.UpstreamWidth, this.comboBoxUpWidth2, this.textBoxUpWidth2);
                populateFromFieldValuePair(_streamInfo.DownstreamWidth, this.comboBoxDnWidth2, this.textBoxDnWidth2);
                populateFromFieldValuePair(_streamInfo.UpstreamDepth, this.comboBoxUpDepth2, this.textBoxUpDepth2);
                populateFromFieldValuePair(_streamInfo.DownstreamDepth, this.comboBoxDnDepth2, this.textBoxDnDepth2);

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
        /// A pair that reports notValid leaves both controls untouched. A valid pair shows either
        /// its constant, with the combo selection cleared, or its field name, with the text box
        /// cleared. The control that is not used is always blanked.
        /// </summary>
        private void populateFromFieldValuePair(FieldValuePair valuePair, ComboBox comboBx, TextBox textBx)
        {
            if (!valuePair.notValid())
            {
                if (valuePair.IsConstantValue())
                {
                    // Index -1 removes the combo selection, so the screen does not show a field
                    // and a constant at the same time.
                    comboBx.SelectedIndex = -1;
                    textBx.Text = valuePair.ConstantValue;
                }
                else
                {
                    GISBrowseUtilities.SetComboBoxIndex(comboBx, valuePair.FieldName);
                    textBx.Text = "";
                }
            }
        }
        #endregion

        #region "Event handlers"
        private void buttonGetOutSFRFileName_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "Text files (*.txt)|*.txt|SFR files (*.sfr)|*.sfr|All files (*.*)|*.*";
            // Clearing FileName stops the dialog from proposing the last path chosen in any dialog
            // that shares saveFileDialog1.
            saveFileDialog1.FileName = "";
            saveFileDialog1.Title = "SFR-OWHM file name";
            // The output path changes only when the dialog returns OK. Cancelling keeps the
            // previous text.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxOutSFRFileName.Text = saveFileDialog1.FileName;
            }
        }

       
        private void buttonMakeSFR_Click(object sender, EventArgs e)
        {
            int numStressPeriods;
            // checkForValidData runs before the stress-period count is parsed. When
            // textBoxNumberOfSP does not hold an integer, the click does nothing and shows no
            // message.
            if (checkForValidData(true))
            {
                if (int.TryParse(textBoxNumberOfSP.Text, out numStressPeriods))
                {
                    // The settings are saved before any output is written, so they are kept even
                    // if the output step fails partway.
                    saveInfo(true);

                    // The tab pages are swapped for the processing panel. DoEvents lets the panel
                    // paint before the long output work runs on the UI thread.
                    tabControl1.Visible = false;
                    panelProcessing.Dock = DockStyle.Fill;
                    panelProcessing.Visible = true;
                    Application.DoEvents();

                    try
                    {
                        SFROutput sfrOut = new SFROutput(textBoxGriddedStreamName.Text, _streamInfo, _model,
                                                         _inflow, _diversion, _ratingTable, _geomTable,
                                                         _psDiversion, _lakeInfo);

                        // CheckLUT returns the names of the fields missing from the lookup table. An
                        // empty or null result means every required field is present and the output
                        // can go ahead.
                        string missingFields = sfrOut.CheckLUT();
                        if (string.IsNullOrEmpty(missingFields))
                        {
                            if (checkBoxUseUZ.Checked)
                            {
                                // The unsaturated-zone file is written with option "3" unless
                                // radioButtonISFROPT2 is checked, in which case "2" is used.
                                string sfrOpt = "3";
                                if (radioButtonISFROPT2.Checked)
                                { sfrOpt = "2"; }
                                sfrOut.MakeUZSFRFile(numStressPeriods, this.textBoxCONST.Text, this.textBoxDLEAK.Text,
                                                    this.textBoxISTCB1.Text, this.textBoxISTCB2.Text,
                                                    this.checkBoxAddDocumentation.Checked, this.textBoxOutSFRFileName.Text,
                                                    sfrOpt, textBoxNSTRAIL.Text, textBoxISUZN.Text,
                                                    textBoxNSFRESETS.Text, textBoxMinimumLength.Text);
                            }
                            else
                            {
                                // Without the unsaturated zone, the standard file takes the free-text
                                // options box and has no unsaturated-zone arguments.
                                sfrOut.MakeSFR_OWHMFile(numStressPeriods, this.textBoxCONST.Text, this.textBoxDLEAK.Text,
                                                    this.textBoxISTCB1.Text, this.textBoxISTCB2.Text,
                                                    this.checkBoxAddDocumentation.Checked, this.textBoxOutSFRFileName.Text, 
                                                    textBoxMinimumLength.Text, textBoxOptions.Text);
                            }
                            // The semi-routed deliveries table is written after either kind of SFR
                            // file. The farm count comes from the numeric control, and its decimal
                            // value is truncated to an int.
                            sfrOut.MakeSemiRoutedDeliveriesTable(textBoxSRDTable.Text, (int)numericUpDownFarmCount.Value);

                            // The form is restored before the message box appears, so the user sees
                            // the tab pages again while reading the result.
                            if (!(tabControl1.Visible))
                            {
                                tabControl1.Visible = true;
                                panelProcessing.Visible = false;
                                Application.DoEvents();
                            }

                            MessageBox.Show("Finished outputing SFR-OWHM package to " + textBoxOutSFRFileName.Text + "\n" +
                                            "and outputing semi-routed deliveries table to " + textBoxSRDTable.Text);
                        }

                        else
                        {
                            if (!(tabControl1.Visible))
                            {
                                tabControl1.Visible = true;
                                panelProcessing.Visible = false;
                                Application.DoEvents();
                            }

                            // The missing field names are listed and no files are written, since both
                            // output calls are inside the success branch.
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

        private void buttonSaveToFile_Click(object sender, EventArgs e)
        {
            // This handler shares saveFileDialog1 with the output-file button, so the filter and
            // file name are set again each time.
            saveFileDialog1.Filter = NewMakeSFRPackage_OWHM.Properties.Resources.FileDialogTextFileFilter;
            saveFileDialog1.FileName = "";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // This is the saveInfo overload that takes a file name. buttonMakeSFR_Click calls
                // the overload that takes a bool.
                saveInfo(saveFileDialog1.FileName);
            }
        }
        #endregion
    }
}
