/*
 * Lets the user pick a rating table, inflow and diversion point shapefiles with their time tables,
 * and the output gridded-stream name, and stores the results in the form fields _ratingTable,
 * _inflow and _diversion, which the checks and the gridding step then read. checkForValidData runs
 * an ordered chain of checks that stops at the first failure, shows a message and usually switches
 * to the tab holding the bad input. buttonGridStream_Click runs that chain, writes a settings file
 * through saveInfo, and then hands the model, stream, inflow, diversion, point-source diversion
 * and lake objects to GridStream while a processing panel hides the tabs. The save routines build
 * one text block from "###" section headers and key=value lines, leaving out empty values, and
 * write it next to the gridded-stream output.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;

using MakeSFRPackageClasses;
using NewMakeSFRPackage_OWHM.Properties;

namespace NewMakeSFRPackage_OWHM
{
    public partial class FormMakeSFR_OWHM : Form
    {
        // button clicks

        // get the rating table
        private void buttonGetRatingTable_Click(Object sender, EventArgs e)
        {
            // If GetTable returns null, the earlier _ratingTable is kept.
            try
            {
                // openFileDialog1 is shared by several buttons, so each handler sets its own
                // filter before showing the dialog.
                openFileDialog1.Filter = Resources.FileDialogDBFFileFilter;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // A new object replaces any earlier rating table once it is read, so fields
                    // chosen for a previous table are not carried over.
                    RatingTableInformation ratingTableInfo = new RatingTableInformation();
                    ratingTableInfo.RatingTableName = openFileDialog1.FileName;
                    ITable ratingTable = ratingTableInfo.GetTable(); // actually reading the table
                    if (ratingTable != null)
                    {
                        // The field is assigned only after the table has been read, so a failed
                        // read leaves the form's state unchanged.
                        _ratingTable = ratingTableInfo;

                        textBoxRatingTableName.Text = _ratingTable.RatingTableName;
                        // Only string-typed fields are offered for the rating ID. The flow, depth
                        // and width lists get no type filter, so they show every field.
                        MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList(comboBoxRatingIDField.Items, ratingTable, new esriFieldType[] { esriFieldType.esriFieldTypeString });
                        MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList(comboBoxFlowField.Items, ratingTable);
                        MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList(comboBoxDepthField.Items, ratingTable);
                        MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList(comboBoxWidthField.Items, ratingTable);

                    }
                }

            }
            catch (Exception ex)
            {
                // ex.ToString() shows the exception type, message and stack trace, not only the
                // message.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Accepts a shapefile only if it is a point layer with at least one feature and no Z
        /// values. On any refusal it shows a message and calls itself to reopen the dialog, so the
        /// user keeps being asked until a valid file is chosen or the dialog is cancelled.
        /// </summary>
        private void buttonGetInflowShapefile_Click(Object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.Filter = Resources.FileDialogFilterForShapefiles;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string fullName = openFileDialog1.FileName;
                    IFeatureClass fc = MakeSFRPackageClasses.GISBrowseUtilities.GetFeatureClass(fullName);
                    // Lines and polygons go to the else branch, which refuses them and asks again.
                    if (fc.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        // Only the first feature's shape decides Z-awareness for the whole layer.
                        // A shapefile without features is refused like a wrong type.
                        IFeatureCursor cursor = fc.Search(null, false);
                        IFeature feature = cursor.NextFeature();
                        // Only the first feature is needed, so the cursor is released as soon as
                        // that feature has been read.
                        if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                        if (feature == null)
                        {
                            MessageBox.Show("Please select a point shapefile with at least one feature");
                            // The return after the nested call stops this call from going on with
                            // a null feature once the reopened dialog has been handled.
                            buttonGetInflowShapefile_Click(this, new System.EventArgs());
                            return;
                        }
                        IGeometry geometry = feature.ShapeCopy;
                        if ((geometry as IZAware).ZAware)
                        {
                            // error message
                            // show message just for shape data
                            MessageBox.Show(Resources.ZAwareErrorMessage);
                            //and then try again
                            buttonGetInflowShapefile_Click(this, new System.EventArgs());
                        }
                        else
                        {
                            // A new object replaces the old one, so choosing a different shapefile
                            // does not keep settings from the previous layer.
                            _inflow = new InflowInformation();
                            _inflow.InflowShapefileName = fullName; // the setter will take care of details
                            double tol;
                            // The tolerance is copied only when the box holds a number. Otherwise
                            // the object keeps its own value, and checkForValidData fills it from
                            // the box later if that value is still NaN.
                            if (!string.IsNullOrEmpty(textBoxInflowTolerance.Text) && double.TryParse(textBoxInflowTolerance.Text, out tol))
                            {
                                _inflow.InflowTolerance = tol;
                            }
                            textBoxInflowShapefileName.Text = fullName;
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( this.comboBoxInFlowIDField.Items , fc );
                            // A table chosen before the shapefile was reselected is attached to
                            // the new object, so it does not have to be picked again.
                            if (!String.IsNullOrEmpty(textBoxInflowTableName.Text))
                            {
                                _inflow.InflowTableName = textBoxInflowTableName.Text;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a point shapefile");
                        buttonGetInflowShapefile_Click(this, new System.EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// The shapefile name box is filled in the same step that creates _inflow. An empty box is
        /// therefore how the handler refuses a table before _inflow exists.
        /// </summary>
        private void buttonGetInflowTable_Click(Object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(textBoxInflowShapefileName.Text))
                {
                    MessageBox.Show("Please select an inflow shapefile first");
                }
                else
                {
                    openFileDialog1.Filter = Resources.dbf_csv_txt;
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        textBoxInflowTableName.Text = openFileDialog1.FileName;
                        _inflow.InflowTableName = textBoxInflowTableName.Text;
                        // The time-field list is filled from the chosen table through _inflow, so
                        // it must come after InflowTableName has been set.
                        _inflow.PopulateInflowFieldsList(comboBoxInflowTabTimeField.Items);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Works like the inflow handler, but it fills more field lists and also enables the
        /// net-diversion group.
        /// </summary>
        private void buttonGetDiversionShapefile_Click(Object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.Filter = Resources.FileDialogFilterForShapefiles;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string fullName = openFileDialog1.FileName;
                    IFeatureClass fc = MakeSFRPackageClasses.GISBrowseUtilities.GetFeatureClass(fullName);
                    // Any geometry type other than a point goes to the else branch, which refuses
                    // it and reopens the dialog.
                    if (fc.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        IFeatureCursor cursor = fc.Search(null, false);
                        IFeature feature = cursor.NextFeature();
                        if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                        if (feature == null)
                        {
                            MessageBox.Show("Please select a point shapefile with at least one feature");
                            // As with inflow, the return keeps this call from using the null
                            // feature after the nested dialog has been handled.
                            buttonGetDiversionShapefile_Click(this, new System.EventArgs());
                            return;
                        }
                        IGeometry geometry = feature.ShapeCopy;
                        if ((geometry as IZAware).ZAware)
                        {
                            // error message
                            // show message ona for shape data
                            MessageBox.Show(Resources.ZAwareErrorMessage);
                        // and then try again
                            buttonGetDiversionShapefile_Click(this, new System.EventArgs());

                        }
                        else
                        {
                            // A fresh object drops any fields or tolerance set for a previous
                            // diversion shapefile.
                            _diversion = new DiversionInformation();
                            _diversion.DiversionShapefileName = fullName; // the setter will take care of details
                            double tol;
                            // double.TryParse returns false on empty text, so an empty box leaves
                            // the tolerance untouched, just as the explicit empty check does for
                            // inflow.
                            if (double.TryParse(textBoxDiversionTolerance.Text, out tol))
                            {
                                _diversion.DiversionTolerance = tol;
                            }
                            textBoxDiversionShapefileName.Text = fullName;
                            // All eight diversion and net-diversion combo boxes get the same full
                            // field list of the shapefile, with no type filter.
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxDiversionIDField.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxDiversionFarmIDField.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxDiversionIPRIORField.Items , fc );

                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxNetDivIseg.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxNetDivElevdn.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxNetDivElevup.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxNetDivIupseg.Items , fc );
                            MakeSFRPackageClasses.GISBrowseUtilities.PopulateFieldsList( comboBoxNetDivOutseg.Items , fc );
                            groupBoxNetDiv.Enabled = true; // will only be called when this is called for the first time for this project
                            if (!String.IsNullOrEmpty(textBoxDiversionTableName.Text))
                            {
                                // A diversion table chosen earlier is attached to the new object,
                                // so reselecting the shapefile keeps it.
                                _diversion.DiversionTableName = textBoxDiversionTableName.Text;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a point shapefile");
                        buttonGetDiversionShapefile_Click(this, new System.EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        private void buttonGetDiversionTable_Click(Object sender, EventArgs e)
        {
            try
            {
                // The diversion shapefile name box is filled in the same step that creates
                // _diversion, so an empty box refuses the table before that object exists.
                if (String.IsNullOrEmpty(textBoxDiversionShapefileName.Text))
                {
                    MessageBox.Show("Please select a diversion shapefile first");
                }
                else
                {
                    openFileDialog1.Filter = Resources.dbf_csv_txt;
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        textBoxDiversionTableName.Text = openFileDialog1.FileName;
                        _diversion.DiversionTableName = textBoxDiversionTableName.Text;
                        // The time-field list is read from the table through _diversion, so
                        // DiversionTableName must be set first.
                        _diversion.PopulateDiversionFieldsList(this.comboBoxDivTabTimeField.Items);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Only records the chosen name in the text box. The shapefile itself is written later by
        /// the gridding step.
        /// </summary>
        private void buttonGetGriddedStreamName_Click(Object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "Shapefiles (*.shp)|*.shp";
            // Clearing FileName keeps a name chosen in another save dialog from being offered
            // here.
            saveFileDialog1.FileName = "";
            saveFileDialog1.Title = "Gridded stream shapefile name";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxGriddedStreamName.Text = saveFileDialog1.FileName;
            }
        }

        // check functions

        private bool checkForValidData(bool checkSFR)
        {
            // The existence check runs only when gridding (checkSFR false), so a gridding run
            // never overwrites earlier output. For example, C:\out\grid.shp is refused if either
            // C:\out\grid.shp or C:\out\grid_LUT.dbf exists.
            if (!checkSFR)
            {
                // check to see if the shapefile already exists
                if (File.Exists(textBoxGriddedStreamName.Text) || File.Exists(Path.Combine(Path.GetDirectoryName(textBoxGriddedStreamName.Text), Path.GetFileNameWithoutExtension(textBoxGriddedStreamName.Text) + "_LUT.dbf")))
                    // update May 4, added "_LUT.dbf" because shapefile could be deleted but the dbf file could still be there
                {
                    MessageBox.Show("Output file already exists.  Please delete the shapefile and the dbf table and try again.", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // One variable is reused for both the inflow and the diversion tolerance parse.
            double tol;
            //check for valid in/flow data
            if (_inflow != null)
            {
                if (double.TryParse(textBoxInflowTolerance.Text, out tol))
                {
                    // The value in the box is copied only while the object's tolerance is still
                    // NaN. A number stored when the shapefile was chosen is therefore kept even if
                    // the box is edited afterwards, though the box must still parse.
                    if (double.IsNaN(_inflow.InflowTolerance))
                    {
                        _inflow.InflowTolerance = tol;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid number for the Inflow tolerance value", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageInFlow;
                    return false;
                }
            }
            if (_diversion != null)
            {
                // Same rule as for inflow: the box must parse, and it only fills a NaN tolerance.
                if (double.TryParse(textBoxDiversionTolerance.Text, out tol))
                {
                    if (double.IsNaN(_diversion.DiversionTolerance))
                    {
                        _diversion.DiversionTolerance = tol;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid number for the Diversion tolerance value", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageDiversion;
                    return false;
                }
            }

            int numOfSP=0;
            double minLength;

            // Int32.TryParse and Double.TryParse use the current culture, so the decimal separator
            // the user must type depends on the system locale.
            if (!Int32.TryParse(textBoxNumberOfSP.Text, out numOfSP))
            {
                MessageBox.Show("Please enter the number of stress periods", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBoxNumberOfSP.Select();
                return false;
            }

            if (!Double.TryParse(textBoxMinimumLength.Text, out minLength))
            {
                MessageBox.Show("Please enter the minimum stream length in a cell", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBoxMinimumLength.Select();
                return false;
            }
            if (string.IsNullOrEmpty(textBoxGriddedStreamName.Text))
            {
                MessageBox.Show("Please enter the gridded stream name", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBoxGriddedStreamName.Select();
                return false;
            }

            // The null test comes first so hasRequiredFields is never called on a missing object,
            // and every later _streamInfo call in this method can assume it exists.
            if (_streamInfo == null || !_streamInfo.hasRequiredFields())
            {
                MessageBox.Show("Please enter required stream information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                tabControl1.SelectedTab = tabPageStreamInfo;
                return false;
            }

            if (!_streamInfo.hasRequiredOverrideFields())
            {
                MessageBox.Show("Not all stream required override fields supplied.");
                return false;
            }

            // Override fields cannot be combined with cell-by-cell output. The next check also
            // rules out UZ with override fields.
            if (_streamInfo.OverRideFields && _streamInfo.DoCellByCell)
            {
                MessageBox.Show("Cell by Cell is not supported with override fields.");
                return false;
            }

            if (_streamInfo.OverRideFields && _streamInfo.DoUZ)
            {
                MessageBox.Show("UZ not supported with override fields.");
                return false;
            }



            if (_streamInfo.hasSubMinStreams())
            {
                MessageBox.Show("Some of the stream segments are less than the minimum stream length\nPlease run check to identify and fix the streams or make the minimum stream length smaller.", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Inflow and diversion are optional. Their field checks run only when a shapefile was
            // loaded.
            if (_inflow != null)
            {
                if (!_inflow.hasRequiredFields())
                {
                    MessageBox.Show("Please enter required inflow information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageInFlow;
                    return false;
                }
            }
            if (_diversion != null)
            {
                if (!_diversion.hasRequiredFields())
                {
                    MessageBox.Show("Please enter required diversion information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageDiversion;
                    return false;
                }
            }
            // check for number of sp
            if (_inflow != null)
            {
                // Each loaded table must cover at least the entered number of stress periods. With
                // 12 periods entered, a table with data for 10 is refused, while one with 15
                // passes.
                if (_inflow.NumOfSPData() < numOfSP)
                {
                    MessageBox.Show("Not enough inflow data in the inflow table.", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            if (_diversion != null)
            {
                if (_diversion.NumOfSPData() < numOfSP)
                {
                    MessageBox.Show("Not enough diversion data in the diversion table.", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return false;
                }
            }

            // Model information is required. Like the stream check, this guarantees a non-null
            // _model for SPRefAreSame.
            if (_model == null || !_model.hasRequiredFields())
            {
                MessageBox.Show("Please enter required Model information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                tabControl1.SelectedTab = tabPageModelRatingTable;
                return false;
            }
            // check for lakes info
            if (_lakeInfo != null)
            {
                if (!_lakeInfo.hasRequiredFields())
                {
                    MessageBox.Show("Please enter required Lake information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageLakes;
                    return false;
                }
            }


            // When a rating table is loaded, only it is checked and the geometry table is ignored.
            // The spatial-reference comparison runs only in the final branch, when neither table
            // is loaded.
            if (_ratingTable != null)
            {
                if (!_ratingTable.hasRequiredFields())
                {
                    MessageBox.Show("Please enter required rating table information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageStreamInfo;
                    return false;
                }
                // A loaded rating table also needs the stream layer to name its rating ID field.
                if (!_streamInfo.HasRatingTable)
                {
                    MessageBox.Show("Please select a rating ID field to use with the table", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageStreamInfo;
                    comboBoxRatingTableIDField.Select();
                    return false;
                }
            }
            else if (_geomTable != null)
            {
                if (!_geomTable.hasRequiredFields())
                {
                    MessageBox.Show("Please enter required geometry table information", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageStreamInfo;
                    return false;
                }
                // A loaded geometry table needs the stream layer to name the geometry ID and bank
                // roughness fields.
                if (!_streamInfo.HasGeometryTable)
                {
                    MessageBox.Show("Please make sure geometry ID field and bank roughness is specified", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageStreamInfo;
                    comboBoxGeometryIDField.Select();
                    return false;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(textBoxNumberOfSP.Text) &&
                    String.IsNullOrEmpty(textBoxMinimumLength.Text) &&
                    String.IsNullOrEmpty(textBoxGriddedStreamName.Text))
                {
                    MessageBox.Show("Please enter information required grid stream", Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tabPageGriddedStream;
                    return false;
                }
                if (!SPRefAreSame())
                {
                    MessageBox.Show("Not all the spacial references are the same.\nMake sure spacial references are defined and are the same for all shapefiles.",
                    Resources.ErrorHeaderString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // two extra check for the SFR file
            if (checkSFR)
            {
                if (String.IsNullOrEmpty(textBoxCONST.Text))
                {
                    MessageBox.Show("Please enter CONST value");
                    textBoxCONST.Focus();
                    return false;
                }
                if (String.IsNullOrEmpty(textBoxDLEAK.Text))
                {
                    MessageBox.Show("Please enter DLEAK value");
                    textBoxDLEAK.Focus();
                    return false;
                }
                if (String.IsNullOrEmpty(textBoxISTCB1.Text))
                {
                    MessageBox.Show("Please enter ISTCB1 value");
                    textBoxISTCB1.Focus();
                    return false;
                }
                if (String.IsNullOrEmpty(textBoxISTCB2.Text))
                {
                    MessageBox.Show("Please enter ISTCB2 value");
                    textBoxISTCB2.Focus();
                    return false;
                }
                if (String.IsNullOrEmpty(textBoxOutSFRFileName.Text))
                {
                    MessageBox.Show("Please enter output SFR-OWHM file name");
                    textBoxOutSFRFileName.Focus();
                    return false;
                }
                // A farm count below one blocks writing the SFR file.
                if (numericUpDownFarmCount.Value < 1)
                {
                    MessageBox.Show("Please enter the number of farms");
                    numericUpDownFarmCount.Focus();
                    return false;
                }
                if (String.IsNullOrEmpty(textBoxSRDTable.Text))
                {
                    MessageBox.Show("Please enter semi-routed deliveries table name");
                    textBoxSRDTable.Focus();
                    return false;
                }
            }
            return true; // if reached here it means everything is all right
        }

        /// <summary>
        /// Compares the stream layer's spatial reference with the model's and with each loaded
        /// optional layer's, and ANDs the results. One mismatch makes the whole answer false. Both
        /// _streamInfo and _model must be non-null, which checkForValidData ensures before calling
        /// it.
        /// </summary>
        private bool SPRefAreSame()
        {
            IClone srTemp = (_streamInfo.GetSpatialReference() as IClone);
            IClone modelTemp = (_model.GetSpatialReference() as IClone);
            // IClone.IsEqual compares property values rather than object identity, so separately
            // opened layers with matching references count as equal.
            bool results = srTemp.IsEqual(modelTemp);
            if (_inflow != null)
            {
                IClone inflowTemp = (_inflow.GetSpatialReference() as IClone);
                results = results && srTemp.IsEqual(inflowTemp);
            }
            if (_diversion != null)
            {
                IClone diversionTemp = (_diversion.GetSpatialReference() as IClone);
                results = results && srTemp.IsEqual(diversionTemp);
            }
            if (_lakeInfo != null)
            {
                IClone lakeTemp = (_lakeInfo.GetSpatialReference() as IClone);
                results = results && srTemp.IsEqual(lakeTemp);
            }
            return results;
        }

        // button Grid Stream
        private void buttonGridStream_Click(Object sender, EventArgs e)
        {
            // check for valid input data
            if (checkForValidData(false))
            {
                // checkForValidData has already parsed this text, so the result of TryParse is not
                // checked again.
                double minLength;
                double.TryParse(textBoxMinimumLength.Text, out minLength);
                if (!_streamInfo.hasRequiredFields())
                {
                    _streamInfo = new StreamInformation();
                    if (!String.IsNullOrEmpty(textBoxStreamName.Text))
                    {
                        _streamInfo.StreamShapefileName = textBoxStreamName.Text;
                        if (double.TryParse(textBoxMinimumLength.Text, out minLength))
                        {
                            // Walks every control on the stream tab to refill the new
                            // StreamInformation from the form.
                            getStreamInfo(tabPageStreamInfo);
                        }
                    }
                }
                int numOfSP;
                // Already checked by checkForValidData, so the parse result is ignored.
                Int32.TryParse(textBoxNumberOfSP.Text, out numOfSP);

                try
                {
                    // The settings file is written before gridding starts, so it exists even when
                    // MakeGriddedStream throws.
                    saveInfo(); // save the data

                    panelProcessing.Visible = true;
                    // Application.DoEvents lets the window repaint with the panel showing before
                    // the long gridding call blocks the UI thread.
                    panelProcessing.Dock = DockStyle.Fill;

                    tabControl1.Visible = false;
                    Application.DoEvents();


                    // Only the model and stream objects are guaranteed by the checks. The inflow,
                    // diversion, point-source diversion and lake objects may be null here.
                    GridStream gridStream=
                    new GridStream(_model,
                                   _streamInfo,
                                   _inflow,
                                   _diversion,
                                   _psDiversion,
                                   _lakeInfo);
                    gridStream.MakeGriddedStream(this.textBoxGriddedStreamName.Text, minLength);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    // The finally block still runs before this return, so the tabs come back, and
                    // the "Done" message is skipped.
                    return;
                }
                finally
                {
                    // The tab pages come back whether or not gridding succeeded.
                    if (!tabControl1.Visible)
                    {
                        tabControl1.Visible = true;
                        panelProcessing.Visible = false;
                        Application.DoEvents();
                    }
                }

                // Shown only after MakeGriddedStream returns without throwing.
                MessageBox.Show("Done making gridded stream " + textBoxGriddedStreamName.Text);
            }
        }
        /// <summary>
        /// Recurses depth-first through the control tree in Controls order. Only leaf controls
        /// reach updateStreamInfo; containers such as panels and group boxes are passed through,
        /// never updated themselves.
        /// </summary>
        private void getStreamInfo(Control ctrl)
        {
            if (ctrl.HasChildren)
            {
                // go thru
                foreach (Control tpc in ctrl.Controls)
                {
                    getStreamInfo(tpc);
                }
            }
            else
            {
                updateStreamInfo(ctrl);
            }
        }

        #region Save info

        /// <summary>
        /// Names the settings file after the gridded-stream output. For example, C:\work\grid.shp
        /// gives C:\work\grid_saveFile.txt.
        /// </summary>
        private void saveInfo()
        {
            string saveFile= Path.Combine(Path.GetDirectoryName(textBoxGriddedStreamName.Text), 
                    Path.GetFileNameWithoutExtension(textBoxGriddedStreamName.Text) + "_saveFile.txt");
            saveInfo(saveFile);
        }

        /// <summary>
        /// With sfr set to true, C:\work\grid.shp gives C:\work\grid_SFR_saveFile.txt. Otherwise
        /// the name is the same as the gridding save file.
        /// </summary>
        private void saveInfo(bool sfr)
        {
            string saveFile;
            if (sfr)
            {
                saveFile = Path.Combine(Path.GetDirectoryName(textBoxGriddedStreamName.Text),
                    Path.GetFileNameWithoutExtension(textBoxGriddedStreamName.Text) + "_SFR_saveFile.txt");
            }
            else
            {
                saveFile = Path.Combine(Path.GetDirectoryName(textBoxGriddedStreamName.Text),
                    Path.GetFileNameWithoutExtension(textBoxGriddedStreamName.Text) + "_saveFile.txt");
            }
            saveInfo(saveFile);
        }

        private void saveInfo(string saveFile)
        {
            // The header lines start with "###", like the section headers added below. They record
            // the assembly version and the local date and time of writing.
            string saveInfo = "###Make SFR-OWHM Package tool save file.\n";
            saveInfo += "###Program versin number " + Assembly.GetExecutingAssembly().GetName().Version + "\n";
            saveInfo += "###Created on " + DateTime.Now.ToLongDateString() + " at " + DateTime.Now.ToLongTimeString() + "\n";
            // Passing false as the append flag makes the writer overwrite any existing file of the
            // same name instead of adding to it.
            using (StreamWriter writer = new StreamWriter(saveFile, false))
            {
                // Sections are written in a fixed order: stream, model, diversion, point-source
                // diversion, inflow, rating table, geometry table, lake, then UZ, gridded-stream
                // and output sections. Objects that are null add nothing.
                if (_streamInfo != null)
                {
                    saveInfo += _streamInfo.MakeSaveString();
                }
                if (_model != null)
                {
                    saveInfo += _model.MakeSaveString();
                }
                if (_diversion != null)
                {
                    saveInfo += _diversion.MakeSaveString();
                }
                if (_psDiversion != null)
                {
                    saveInfo += _psDiversion.MakeSaveString();
                }
                if (_inflow != null)
                {
                    saveInfo += _inflow.MakeSaveString();
                }
                if (_ratingTable != null)
                {
                    saveInfo += _ratingTable.MakeSaveString();
                }
                if (_geomTable != null)
                {
                    saveInfo += _geomTable.MakeSaveString();
                }
                if (_lakeInfo != null)
                {
                    saveInfo += _lakeInfo.MakeSaveString();
                }
                saveInfo += saveUZInfo();
                saveInfo += saveGriddedStreamInfo();
                saveInfo += saveOutputSFRInfo();
                writer.Write(saveInfo);
            }
        }
        //added more fields since this is different from MODFLOW-2005 version
        private string saveUZInfo()
        {
            string saveInfo = "";
            // The UZ section, header included, appears only if at least one of its three boxes
            // holds text. Within it, empty boxes produce no line.
            if (this.textBoxNSTRAIL.Text.Length > 0 || this.textBoxISUZN.Text.Length > 0 || textBoxNSFRESETS.Text.Length > 0)
            {
                saveInfo += "###UZ Information\n";
                saveInfo += this.addString("NSTRAIL",this.textBoxNSTRAIL.Text);
                saveInfo += this.addString("ISUZN",this.textBoxISUZN.Text);
                saveInfo += this.addString("NSFRESETS", this.textBoxNSFRESETS.Text);
            }
            return saveInfo;
        }

        private string saveGriddedStreamInfo()
        {
            string griddedInfo = "";
            // The section is written only when at least one of the three gridded-stream boxes
            // holds text.
            if (this.textBoxNumberOfSP.Text.Length > 0 || this.textBoxMinimumLength.Text.Length > 0 || this.textBoxGriddedStreamName.Text.Length > 0)
            {
                griddedInfo += "###Gridded Stream Information\n";
                griddedInfo += this.addString("Number of SP", this.textBoxNumberOfSP.Text);
                griddedInfo += this.addString("Minimum Stream LengthInCell", this.textBoxMinimumLength.Text);
                griddedInfo += this.addString("Gridded Stream Name", this.textBoxGriddedStreamName.Text);
            }
            return griddedInfo;
        }
        /// <summary>
        /// The save output SFR-OWHM information, based on UI fields
        /// </summary>
        /// <returns></returns>
        private string saveOutputSFRInfo()
        {
            string outputSFRInfo = "";
            // The output section uses the gridded-stream boxes as its condition, not the SFR
            // boxes. Its values are therefore saved only when a gridded-stream value is present.
            if (this.textBoxNumberOfSP.Text.Length > 0 || this.textBoxMinimumLength.Text.Length > 0 || this.textBoxGriddedStreamName.Text.Length > 0)
            {
                outputSFRInfo += "###Output SFR-OWHM Information\n";
                outputSFRInfo += this.addString("CONST Field", this.textBoxCONST.Text);
                outputSFRInfo += this.addString("DLEAK Field", this.textBoxDLEAK.Text);
                outputSFRInfo += this.addString("ISTCB1 Field", this.textBoxISTCB1.Text);
                outputSFRInfo += this.addString("ISTCB2 Field", this.textBoxISTCB2.Text);

                // convert the text to one line with "|" between lines
                if (!string.IsNullOrEmpty(textBoxOptions.Text))
                {
                    // Joining the lines keeps OPTIONS on a single key=value line. "A\r\nB" becomes
                    // "A|B", and "A\n\nB" becomes "A||B", but "\nB" becomes "B", because no
                    // separator is added while the result is still empty.
                    if (textBoxOptions.Text.Contains("\n"))
                    {
                        string lines = "";
                        using (StringReader reader = new StringReader(textBoxOptions.Text))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                lines += (lines.Length > 0) ? "|" + line : line;
                            }
                        }
                        outputSFRInfo += this.addString("OPTIONS", lines);
                    }
                    else
                    {
                        outputSFRInfo += this.addString("OPTIONS", textBoxOptions.Text);
                    }
                }
                // An unchecked box writes nothing, because addBool returns an empty string for
                // false.
                outputSFRInfo += addBool("Add Documentation", this.checkBoxAddDocumentation.Checked);
                outputSFRInfo += this.addString("Output SFR-OWHM file name", this.textBoxOutSFRFileName.Text);
                // The decimal value from the numeric control is written as its plain ToString
                // text, for example 5.
                outputSFRInfo += this.addString("Number of Farms", this.numericUpDownFarmCount.Value.ToString());
                outputSFRInfo += this.addString("Semi-Routed Deliveries table name", this.textBoxSRDTable.Text);
            }
            return outputSFRInfo;
        }

        /// <summary>
        /// Writes "name=TRUE" followed by a newline for true and nothing for false, so a false
        /// value leaves no line in the file.
        /// </summary>
        private string addBool(string firstPart, bool boolValue)
        {
            if (!boolValue)
            {
                return "";
            }
            return firstPart + "=TRUE\n";
        }

        private string addString(string firstPart, string secondPart)
        {
            // Skips empty values entirely. For example, addString("NSTRAIL", "10") gives
            // "NSTRAIL=10" plus a newline, and addString("NSTRAIL", "") gives an empty string.
            return (secondPart.Length > 0) ? firstPart + "=" + secondPart + "\n" : "";
        }

        #endregion
    }

}
