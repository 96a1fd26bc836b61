/*
 * Collects the inputs for building an SFR package from shapefiles and tables through a Windows
 * form. A browse button opens a file dialog and loads the feature class. It refuses wrong geometry
 * types, empty files and Z-aware shapes, then creates a fresh information object holding the file
 * name and fills the field combo boxes from that feature class. Validating handlers later copy
 * each chosen field name or option into the matching information object, choosing the property by
 * the sender control's Name. A shapefile must therefore be chosen before its field choices can be
 * recorded, and choosing a new one discards the choices stored for the old one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using MakeSFRPackageClasses;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Version;

namespace NewMakeSFRPackage_OWHM
{
    public partial class FormMakeSFR_OWHM : Form
    {
        /// <summary>
        /// Each information object stays null until its source is chosen. The browse handlers
        /// replace the whole object, and the validating handlers then fill in its properties one
        /// control at a time.
        /// </summary>
        private DiversionInformation _diversion;
        private PSDiversionInformation _psDiversion;
        private GeometryTableInformatiom _geomTable;
        private InflowInformation _inflow;
        private ModelInformation _model;
        private RatingTableInformation _ratingTable;
        private StreamInformation _streamInfo;
        /// <summary>
        /// _lakeInfo is the only information object the constructor does not set to null; as a
        /// field it still starts out null.
        /// </summary>
        private LakeInformation _lakeInfo;

        /// <summary>
        /// Holds the form's non-visual components for the designer-generated code.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// All controls from here on are created in InitializeComponent. The validating handlers
        /// match several of them by their Name string, so renaming a control also means changing
        /// the matching case label.
        /// </summary>
        private TabControl tabControl1;
        private TabPage tabPageStreamInfo;
        private GroupBox groupBoxStreamInfo;
        private Panel panelSetSegments;
        private Label label26;
        private ComboBox comboBoxUpStreamSeg;
        private Label label27;
        private Label label25;
        private ComboBox comboBoxOutStreamSeg;
        private Label label24;
        private CheckBox checkBoxDoCellByCell;
        private Label labelBankRoughnessField;
        private TextBox textBoxBankRoughnessField;
        private ComboBox comboBoxBankRoughnessField;
        private Panel panelStream1;
        private GroupBox groupBoxDownstreamData;
        private Label label41;
        private ComboBox comboBoxElevDnField;
        private Label labelDnWidthField;
        private TextBox textBoxDnWidthField;
        private ComboBox comboBoxDnWidthField;
        private Label labelDnThicknessField;
        private TextBox textBoxDnThicknessField;
        private ComboBox comboBoxDnThicknessField;
        private Label labelDnConductivityField;
        private TextBox textBoxDnConductivityField;
        private ComboBox comboBoxDnConductivityField;
        private GroupBox groupBoxUpstreamData;
        private Label label40;
        private ComboBox comboBoxElevUpField;
        private Label labelUpWidthField;
        private TextBox textBoxUpWidthField;
        private ComboBox comboBoxUpWidthField;
        private Label labelUpThicknessField;
        private TextBox textBoxUpThicknessField;
        private ComboBox comboBoxUpThicknessField;
        private Label labelUpConductivityField;
        private TextBox textBoxUpConductivityField;
        private ComboBox comboBoxUpConductivityField;
        private Label label19;
        private ComboBox comboBoxGeometryIDField;
        private TextBox textBoxStreamTol;
        private Label labelStreamTol;
        private TextBox textBoxStreamName;
        private Button buttonGetStreamName;
        private Label labelRatingTableIDField;
        private ComboBox comboBoxRatingTableIDField;
        private Label labelRoughnessField;
        private TextBox textBoxRoughnessField;
        private ComboBox comboBoxRoughnessField;
        private Label labelPrecipitationField;
        private TextBox textBoxPrecipitationField;
        private ComboBox comboBoxPrecipitationField;
        private Label labelETField;
        private TextBox textBoxETField;
        private ComboBox comboBoxETField;
        private Label labelRunnoffField;
        private TextBox textBoxRunnoffField;
        private ComboBox comboBoxRunnoffField;
        private Label labelStreamLayer;
        private Panel panelStream2;
        private Label labelConductivityField;
        private ComboBox comboBoxConductivityField;
        private GroupBox groupBoxUpstreamData2;
        private Label label28;
        private TextBox textBoxUpDepth2;
        private ComboBox comboBoxUpDepth2;
        private Label label29;
        private TextBox textBoxUpWidth2;
        private ComboBox comboBoxUpWidth2;
        private TextBox textBoxConductivityField;
        private ComboBox comboBoxThicknessField;
        private GroupBox groupBoxDownstreamData2;
        private Label label31;
        private TextBox textBoxDnDepth2;
        private ComboBox comboBoxDnDepth2;
        private Label label32;
        private TextBox textBoxDnWidth2;
        private ComboBox comboBoxDnWidth2;
        private TextBox textBoxThicknessField;
        private Label labelThicknessField;
        /// <summary>
        /// The UZ page and its controls are built with the form, but the constructor removes the
        /// page from tabControl1, so it is not shown at start.
        /// </summary>
        private TabPage tabPageUZ;
        private CheckBox checkBoxUseUZ;
        private GroupBox groupBoxUZ;
        private Label label18;
        private TextBox textBoxUZ_UHC;
        private ComboBox comboBoxUZ_UHC;
        private Label label17;
        private Label label16;
        private Label label15;
        private Label label14;
        private Label label13;
        private TextBox textBoxUZ_EPS;
        private ComboBox comboBoxUZ_EPS;
        private TextBox textBoxUZ_THTI;
        private ComboBox comboBoxUZ_THTI;
        private TextBox textBoxUZ_THTS;
        private ComboBox comboBoxUZ_THTS;
        private TextBox textBoxUZ_STRHC1;
        private ComboBox comboBoxUZ_STRHC1;
        private TextBox textBoxUZ_STRTHICK;
        private ComboBox comboBoxUZ_STRTHICK;
        private Label label12;
        private Label label11;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private TextBox textBoxNSFRESETS;
        private TextBox textBoxISUZN;
        private TextBox textBoxNSTRAIL;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private Panel panel1;
        private RadioButton radioButtonISFROPT3;
        private RadioButton radioButtonISFROPT2;
        private TabPage tabPageModelRatingTable;
        private GroupBox groupBox3;
        private Label label21;
        private ComboBox comboBoxGeomHeightField;
        private Label label20;
        private ComboBox comboBoxGeomDistanceField;
        private Button buttonClearGeometry;
        private TextBox textBoxGeomTableName;
        private Button buttonGetGeometryTable;
        private Label label22;
        private ComboBox comboBoxGeomIDField;
        private Label label23;
        private GroupBox groupBoxModelInfo;
        private Label label39;
        private ComboBox comboBoxLayerField;
        private TextBox textBoxModelGridShapefileName;
        private Button buttonGetModelGrid;
        private RadioButton radioButtonReachElevation;
        private RadioButton radioButtonSegmentElevation;
        private Label labelElevationField;
        private ComboBox comboBoxElevationField;
        private Label labelColumnField;
        private ComboBox comboBoxColumnField;
        private Label labelRowField;
        private ComboBox comboBoxRowField;
        private Label labelModelGridLayer;
        private GroupBox groupBoxRatingTable;
        private Button buttonClearRatingTableInfo;
        private TextBox textBoxRatingTableName;
        private Button buttonGetRatingTable;
        private Label labelWidthField;
        private ComboBox comboBoxWidthField;
        private Label labelDepthField;
        private ComboBox comboBoxDepthField;
        private Label labelFlowField;
        private ComboBox comboBoxFlowField;
        private Label labelRatingIDField;
        private ComboBox comboBoxRatingIDField;
        private Label labelRatingTable;
        private TabPage tabPageInFlow;
        private GroupBox groupBoxInFlowInfo;
        private Label label34;
        private ComboBox comboBoxInflowTabTimeField;
        private Label label33;
        private TextBox textBoxInflowUnitNum;
        private Label label30;
        private TextBox textBoxTabFolder;
        private Button buttonGetTabFolder;
        private CheckBox checkBoxUseTabFiles;
        private Button buttonClearInflowInfo;
        private TextBox textBoxInflowTolerance;
        private Label labelInflowTolerance;
        private TextBox textBoxInflowTableName;
        private Button buttonGetInflowTable;
        private TextBox textBoxInflowShapefileName;
        private Button buttonGetInflowShapefile;
        private Label labelInFlowIDField;
        private ComboBox comboBoxInFlowIDField;
        private Label labelInFlowLayer;
        private Label labelInFlowTable;
        private TabPage tabPageDiversion;
        private GroupBox groupBox4;
        private Button buttonClearPSDiversionInfo;
        private TextBox textBoxPSDivTableFileName;
        private Button buttonGetPSDivTableFileName;
        private Label label43;
        private TextBox textBoxPSDivLUFileName;
        private Button buttonGetPSDivLUFileName;
        private Label label42;
        private GroupBox groupBoxDiversionInfo;
        private Label label38;
        private ComboBox comboBoxDiversionIPRIORField;
        private Label label35;
        private ComboBox comboBoxDivTabTimeField;
        private Label label36;
        private TextBox textBoxDivUnitNum;
        private Label label37;
        private TextBox textBoxDivTabFolder;
        private Button buttonGetDivTabFolder;
        private CheckBox checkBoxUseDivTabFiles;
        private Button buttonClearDiversionInfo;
        private TextBox textBoxDiversionTolerance;
        private Label labelDiversionTolerance;
        private Label labelDiversionFarmIDField;
        private ComboBox comboBoxDiversionFarmIDField;
        private TextBox textBoxDiversionTableName;
        private Button buttonGetDiversionTable;
        private TextBox textBoxDiversionShapefileName;
        private Button buttonGetDiversionShapefile;
        private Label labelDiversionIDField;
        private ComboBox comboBoxDiversionIDField;
        private Label labelDiversionLayer;
        private Label labelDiversionTable;
        private TabPage tabPageSetNetwork;
        private GroupBox groupBoxNetwork;
        private GroupBox groupBoxNetDiv;
        private Label label55;
        private ComboBox comboBoxNetDivElevdn;
        private Label label56;
        private ComboBox comboBoxNetDivOutseg;
        private Label label57;
        private ComboBox comboBoxNetDivIupseg;
        private Label label58;
        private ComboBox comboBoxNetDivElevup;
        private Label label59;
        private ComboBox comboBoxNetDivIseg;
        private GroupBox groupBoxNetInflow;
        private Label label50;
        private ComboBox comboBoxNetInElevdn;
        private Label label51;
        private ComboBox comboBoxNetInOutseg;
        private Label label52;
        private ComboBox comboBoxNetInIupseg;
        private Label label53;
        private ComboBox comboBoxNetInElevup;
        private Label label54;
        private ComboBox comboBoxNetInIseg;
        /// <summary>
        /// Enabled by populateStreamComboBx once a stream shapefile has filled its combo boxes.
        /// </summary>
        private GroupBox groupBoxNetStream;
        private Label label61;
        private ComboBox comboBoxNetInFlowID;
        private Label label60;
        private ComboBox comboBoxNetDivID;
        private Label label49;
        private ComboBox comboBoxNetStElevdn;
        private Label label48;
        private ComboBox comboBoxNetStOutseg;
        private Label label47;
        private ComboBox comboBoxNetStIupseg;
        private Label label46;
        private ComboBox comboBoxNetStElevup;
        private Label label45;
        private ComboBox comboBoxNetStIseg;
        private CheckBox checkBoxOverrideNetwork;
        /// <summary>
        /// Like the UZ page, this page is removed from tabControl1 in the constructor.
        /// </summary>
        private TabPage tabPageLakes;
        private GroupBox groupBox5;
        private TextBox textBoxLakeTolerance;
        private Label label63;
        private Label label62;
        private ComboBox comboBoxLakeFromField;
        private Button buttonClearLakeInfo;
        private TextBox textBoxLakeShapefileName;
        private Button buttonGetLakeShapefile;
        private Label label66;
        private ComboBox comboBoxLakeToField;
        private Label label67;
        private TabPage tabPageGriddedStream;
        private GroupBox groupBox2;
        private Button buttonGetGriddedStreamName;
        private TextBox textBoxGriddedStreamName;
        private Label label1;
        private Button buttonGridStream;
        private TextBox textBoxMinimumLength;
        private Label labelMinimumLength;
        private TextBox textBoxNumberOfSP;
        private Label labelNumberOfSP;
        private GroupBox groupBox1;
        private Label labelFarmCount;
        private NumericUpDown numericUpDownFarmCount;
        private Button buttonGetSRDTable;
        private TextBox textBoxSRDTable;
        private Label labelSRDTable;
        private Button buttonCheck;
        private Button buttonLoadFile;
        private Button buttonSaveToFile;
        private TextBox textBoxDLEAK;
        private Label labelDLEAK;
        private Button buttonMakeSFR;
        private CheckBox checkBoxAddDocumentation;
        private Button buttonGetOutSFRFileName;
        private TextBox textBoxOutSFRFileName;
        private Label labelOutSFRFileName;
        private TextBox textBoxISTCB2;
        private Label labelISTCB2;
        private TextBox textBoxISTCB1;
        private Label labelISTCB1;
        private TextBox textBoxCONST;
        private Label labelCONST;
        /// <summary>
        /// One dialog is shared by every browse button, so each handler sets Filter again before
        /// showing it.
        /// </summary>
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private FolderBrowserDialog folderBrowserDialog1;
        private Panel panelProcessing;
        private Label label44;
        private Panel panelDisclamer;
        private RichTextBox richTextBoxDisclamer;
        private Label label68;
        private Label label65;
        private Label label64;
        private RichTextBox textBoxOptions;

        public FormMakeSFR_OWHM()
        {
            // InitializeComponent must run first, because it creates the controls and tab pages
            // that the following lines reference.
            InitializeComponent();

            // Initialize information
            _streamInfo = null;
            _ratingTable = null;
            _model = null;
            _inflow = null;
            _diversion = null;
            _psDiversion = null;
            _geomTable = null;

            // Removing the pages only takes them off the tab strip; the page objects and their
            // controls remain in their fields.
            tabControl1.TabPages.Remove(tabPageUZ);
            tabControl1.TabPages.Remove(tabPageLakes);

        }
        #region Buttons
        #region User Control
        /// <summary>
        /// Lets the user pick a line shapefile for the stream network. Each refusal shows a message
        /// and calls this handler again, which reopens the dialog. This repeats until a valid file
        /// is picked or the dialog is cancelled.
        /// </summary>
        private void buttonGetStreamName_Click(object sender, EventArgs e)
        {
            // Get Stream
            openFileDialog1.Filter = Properties.Resources.FileDialogFilterForShapefiles; ;
            // Cancel leaves the current stream information, the text box and the combo boxes as
            // they were.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string streamShapefileName = openFileDialog1.FileName;
                IFeatureClass fc = GISBrowseUtilities.GetFeatureClass(streamShapefileName);
                // Only polyline shapefiles are accepted; point or polygon files go to the else
                // branch.
                if (fc.ShapeType == esriGeometryType.esriGeometryPolyline)
                {
                    // The Z check reads only the first feature; the other features are assumed
                    // to match it. A shapefile without features is refused like a wrong type.
                    IFeatureCursor cursor = fc.Search(null, false);
                    IFeature feature = cursor.NextFeature();
                    // The cursor is released as soon as the first row is read, so the COM object
                    // is not kept alive while message boxes and a reopened dialog run.
                    if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                    if (feature == null)
                    {
                        MessageBox.Show("Please select a line shapefile with at least one feature");
                        // The return after the nested call matters: once the reopened dialog has
                        // finished, this frame must not go on and overwrite the new choice with
                        // the refused file.
                        buttonGetStreamName_Click(this, new EventArgs());
                        return;
                    }
                    // ShapeCopy returns a copy of the geometry, and only its ZAware flag is read
                    // from it.
                    IZAware Z = feature.ShapeCopy as IZAware;
                    // Z-aware geometry is refused, and the earlier stream choice stays untouched.
                    if (Z.ZAware)
                    {
                        MessageBox.Show(Properties.Resources.ZAwareErrorMessage);
                        buttonGetStreamName_Click(this, new EventArgs());
                        return;
                    }

                    // A new object replaces any earlier one, so the tolerance and field names
                    // recorded for the previous shapefile are lost. They come back only when the
                    // controls validate again.
                    _streamInfo = new StreamInformation() { StreamShapefileName = streamShapefileName};
                    textBoxStreamName.Text = streamShapefileName;
                    
                    // The combo boxes are refilled from the new feature class, so the user must
                    // choose again from its field names.
                    populateStreamComboBx(fc);
                }
                else
                {
                    MessageBox.Show("Please select a line shapefile");
                    // No return is needed here, because nothing follows the if-else in this frame.
                    buttonGetStreamName_Click(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Fills the stream-related field combo boxes from one feature class. The rating table and
        /// geometry ID lists pass a filter of esriFieldTypeString, so only string fields are
        /// offered there. The upstream and outflow segment lists pass true instead. The inflow and
        /// diversion network combo boxes are not filled here.
        /// </summary>
        private void populateStreamComboBx(IFeatureClass fc)
        {
            GISBrowseUtilities.PopulateFieldsList(comboBoxRunnoffField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxETField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxPrecipitationField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxRoughnessField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxBankRoughnessField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxRatingTableIDField.Items, fc, new[] { esriFieldType.esriFieldTypeString });
            GISBrowseUtilities.PopulateFieldsList(comboBoxElevDnField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxElevUpField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxGeometryIDField.Items, fc, new[] { esriFieldType.esriFieldTypeString });
            GISBrowseUtilities.PopulateFieldsList(comboBoxOutStreamSeg.Items, fc, true);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUpStreamSeg.Items, fc, true);
            
            GISBrowseUtilities.PopulateFieldsList(comboBoxUpConductivityField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUpThicknessField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUpWidthField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxDnConductivityField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxDnThicknessField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxDnWidthField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxConductivityField.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxThicknessField.Items, fc);

            // The UZ combo boxes are filled even though the UZ tab is removed at start, so they
            // already hold this stream's fields.
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_EPS.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_UHC.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_STRHC1.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_STRTHICK.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_THTI.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUZ_THTS.Items, fc);

            GISBrowseUtilities.PopulateFieldsList(comboBoxUpDepth2.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxDnDepth2.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxUpWidth2.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxDnWidth2.Items, fc);

            // Only the stream-side network lists are filled. The diversion ID and inflow ID lists
            // also take their field names from this stream shapefile.
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetStElevdn.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetStElevup.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetStIseg.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetStIupseg.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetStOutseg.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetDivID.Items, fc);
            GISBrowseUtilities.PopulateFieldsList(comboBoxNetInFlowID.Items, fc);

            // The network stream group is enabled only here, so its combo boxes stay unusable
            // until a stream shapefile has been read.
            groupBoxNetStream.Enabled = true;
        }

        /// <summary>
        /// Follows the same flow as the stream browse button, but for a polygon grid shapefile. It
        /// is wrapped in a try block, so any exception, including one from GetFeatureClass, is
        /// shown as a message box.
        /// </summary>
        private void buttonGetModelGrid_Click(object sender, EventArgs e)
        {
            try
            {
                // Get Model Grid
                openFileDialog1.Filter = Properties.Resources.FileDialogFilterForShapefiles;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string gridShapefileName = openFileDialog1.FileName;
                    IFeatureClass fc = GISBrowseUtilities.GetFeatureClass(gridShapefileName);
                    // Only polygon shapefiles pass; any other shape type shows a message and
                    // reopens the dialog.
                    if (fc.ShapeType == esriGeometryType.esriGeometryPolygon)
                    {
                        // As with streams, only the first feature is checked for Z values, and an
                        // empty shapefile is refused.
                        IFeatureCursor cursor = fc.Search(null, false);
                        IFeature feature = cursor.NextFeature();
                        if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                        if (feature == null)
                        {
                            MessageBox.Show("Please select a polygon shapefile with at least one feature");
                            // Returning after the nested call keeps this frame from replacing the
                            // grid chosen in the reopened dialog.
                            buttonGetModelGrid_Click(this, new EventArgs());
                            return;
                        }
                        IZAware Z = feature.ShapeCopy as IZAware;
                        if (Z.ZAware)
                        {
                            MessageBox.Show(Properties.Resources.ZAwareErrorMessage);
                            buttonGetModelGrid_Click(this, new EventArgs());
                            return;
                        }

                        // The new ModelInformation starts with only the file name.
                        // ElevationByReach and the field names keep the object's defaults until
                        // validatingModel runs for each control.
                        _model = new ModelInformation() { GridShapefileName = gridShapefileName};
                        textBoxModelGridShapefileName.Text = gridShapefileName;

                        populateModelComboBx(fc);
                    }
                    else
                    {
                        MessageBox.Show("Please select a polygon shapefile");
                        buttonGetModelGrid_Click(this, new EventArgs());
                    }
                }
            }
            catch (Exception Ex)
            {
                // ToString includes the exception type and stack trace, not only the message. Each
                // nested call has its own try block, so the innermost frame that throws is the one
                // that shows it.
                MessageBox.Show(Ex.ToString());
            }
        }

        /// <summary>
        /// The layer, row and column lists pass true, while the elevation list passes no extra
        /// argument, the same way as the stream value lists.
        /// </summary>
        private void populateModelComboBx(IFeatureClass fc)
        {
            GISBrowseUtilities.PopulateFieldsList(comboBoxLayerField.Items, fc, true);
            GISBrowseUtilities.PopulateFieldsList(comboBoxRowField.Items, fc, true);
            GISBrowseUtilities.PopulateFieldsList(comboBoxColumnField.Items, fc, true);
            GISBrowseUtilities.PopulateFieldsList(comboBoxElevationField.Items, fc);
        }
        #endregion

        #region Validating Events
        /// <summary>
        /// Shared validating handler for the model grid controls. It copies the chosen field name
        /// or option into _model, once a grid is loaded. It never sets e.Cancel, so focus always
        /// moves on.
        /// </summary>
        private void validatingModel(object sender, CancelEventArgs e)
        {
            Control c = sender as Control;
            // Empty text means nothing is chosen, so an empty box does not clear a name stored
            // earlier. A choice made before a grid is loaded is not recorded, and loading a grid
            // then needs the control to validate again.
            if (c.Text.Length > 0 && _model != null)
            {
                switch (c.Name)
                {
                    // Only the reach button's name has a case. Choosing segment elevation is
                    // recorded when the reach button validates with Checked false, giving
                    // ElevationByReach = false. A sender named radioButtonSegmentElevation reaches
                    // the default case and changes nothing. For a radio button, Text is its
                    // caption, so the length test passes whenever the caption is not empty.
                    case "radioButtonReachElevation":
                        _model.ElevationByReach = radioButtonReachElevation.Checked;
                        break;
                    case "comboBoxElevationField":
                        _model.ElevationFieldName = comboBoxElevationField.Text;
                        break;
                    case "comboBoxColumnField":
                        _model.ColumnFieldName = comboBoxColumnField.Text;
                        break;
                    case "comboBoxRowField":
                        _model.RowFieldName = comboBoxRowField.Text;
                        break;
                    case "comboBoxLayerField":
                        _model.LayerFieldName = comboBoxLayerField.Text;
                        break;
                    // Any other sender name, including a renamed control, is ignored without
                    // error.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the rating table field choices into _ratingTable by sender name. Unlike
        /// validatingModel, it does not test _ratingTable for null, so a rating table must be
        /// loaded before these combo boxes validate.
        /// </summary>
        private void validatingRateTable(object sender, CancelEventArgs e)
        {
            Control c = sender as Control;
            if (c.Text.Length > 0)
            {
                switch (c.Name)
                {
                    case "comboBoxRatingIDField":
                        _ratingTable.RatingIDField = comboBoxRatingIDField.Text;
                        break;
                    case "comboBoxFlowField":
                        _ratingTable.FlowField = comboBoxFlowField.Text;
                        break;
                    case "comboBoxDepthField":
                        _ratingTable.DepthField = comboBoxDepthField.Text;
                        break;
                    case "comboBoxWidthField":
                        _ratingTable.WidthField = comboBoxWidthField.Text;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the geometry table. The ID, distance and height field names
        /// go into _geomTable, which must exist before any of these combo boxes validate.
        /// </summary>
        private void validatingGeomTable(object sender, CancelEventArgs e)
        {
            Control c = sender as Control;
            if (c.Text.Length > 0)
            {
                switch (c.Name)
                {
                    case "comboBoxGeomIDField":
                        _geomTable.GeometryIDField = comboBoxGeomIDField.Text;
                        break;
                    case "comboBoxGeomDistanceField":
                        _geomTable.DistanceField = comboBoxGeomDistanceField.Text;
                        break;
                    case "comboBoxGeomHeightField":
                        _geomTable.HeightField = comboBoxGeomHeightField.Text;
                        break;                    
                    default:
                        break;
                }
            }
        }
        #endregion
        #region Validation Events
        /// <summary>
        /// Runs on Validated, after validation has succeeded, so it has no way to cancel the focus
        /// change. The From combo box fills OutflowField and the To combo box fills InflowField.
        /// _lakeInfo must already exist when these controls validate.
        /// </summary>
        private void validatedLakeInfo(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c.Text.Length > 0)
            {
                switch (c.Name)
                {
                    case "comboBoxLakeFromField":
                        _lakeInfo.OutflowField = comboBoxLakeFromField.Text;
                        break;
                    case "comboBoxLakeToField":
                        _lakeInfo.InflowField = comboBoxLakeToField.Text;
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// An empty box, text that is not a number or no stream information keeps the earlier
        /// StreamTolerance, as the other tolerance boxes do.
        /// </summary>
        private void validatingStreamTol(object sender, CancelEventArgs e)
        {
            double d;
            // TryParse reads the text with the current culture's decimal separator.
            if (textBoxStreamTol.Text.Length > 0 && double.TryParse(textBoxStreamTol.Text, out d))
            {
                // A tolerance typed before a stream shapefile is loaded is not kept. Loading a
                // shapefile also creates a new StreamInformation, so the box must validate again
                // afterwards.
                if (_streamInfo != null)
                {
                    _streamInfo.StreamTolerance = d;
                }
            }
        }
        #endregion
        #endregion
    }
}
