using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NewMakeSFRPackage_OWHM
{
    partial class FormMakeSFR_OWHM
    {
        private void InitializeComponent()
        {
            T Add<T>(Control p, string s, int x, int y, int w, int h) where T : Control, new()
            {
                var c = new T { Text = s, Location = new Point(x, y), Size = new Size(w, h) };
                p.Controls.Add(c);
                return c;
            }
            TabPage P(string s) { var t = new TabPage(s); tabControl1.TabPages.Add(t); return t; }
            GroupBox G(Control p, string s, int x, int y, int w, int h) => Add<GroupBox>(p, s, x, y, w, h);
            Label L(Control p, string s, int x, int y, int w = 150) => Add<Label>(p, s, x, y + 3, w, 18);
            Button B(Control p, string s, int x, int y, EventHandler h, int w = 90)
            { var b = Add<Button>(p, s, x, y - 2, w, 24); b.Click += h; return b; }
            CheckBox K(Control p, string s, int x, int y, EventHandler h = null, int w = 400)
            { var k = Add<CheckBox>(p, s, x, y, w, 20); if (h != null) k.CheckedChanged += h; return k; }
            RadioButton O(Control p, string s, int x, int y) => Add<RadioButton>(p, s, x, y, 300, 20);
            TextBox T(Control p, int x, int y, int w = 90, bool ro = false, CancelEventHandler v = null)
            { var t = Add<TextBox>(p, "", x, y, w, 20); t.ReadOnly = ro; if (v != null) t.Validating += v; return t; }
            ComboBox C(Control p, int x, int y, CancelEventHandler v)
            {
                var c = Add<ComboBox>(p, "", x, y, 160, 21);
                c.DropDownStyle = ComboBoxStyle.DropDownList;
                if (v != null) c.Validating += v;
                return c;
            }
            void LC(Control p, int x, int y, string s, out Label l, out ComboBox c, CancelEventHandler v = null)
            { l = L(p, s, x, y); c = C(p, x + 155, y, v); }
            // A stream value: a field (combo) or a constant (text box), both validated by validatingStream.
            void LCT(Control p, int x, int y, string s, out Label l, out ComboBox c, out TextBox t)
            { LC(p, x, y, s, out l, out c, validatingStream); t = T(p, x + 325, y, v: validatingStream); }
            void File(Control p, int y, string s, out Label l, out TextBox t, out Button b, EventHandler h, string bs = "Browse...")
            { l = L(p, s, 10, y); t = T(p, 165, y, 580, true); b = B(p, bs, 755, y, h, 100); }

            components = new Container();
            openFileDialog1 = new OpenFileDialog();
            saveFileDialog1 = new SaveFileDialog();
            folderBrowserDialog1 = new FolderBrowserDialog();
            Control g, h;

            tabControl1 = Add<TabControl>(this, "", 0, 0, 900, 700);
            tabControl1.Dock = DockStyle.Fill;

            tabPageStreamInfo = P("Stream Information");
            g = groupBoxStreamInfo = G(tabPageStreamInfo, "Stream shapefile (for each value pick a field, or type a constant in the box on its right)", 5, 5, 875, 625);
            File(g, 22, "Stream shapefile", out labelStreamLayer, out textBoxStreamName, out buttonGetStreamName, buttonGetStreamName_Click);
            labelStreamTol = L(g, "Stream tolerance", 10, 50);
            textBoxStreamTol = T(g, 165, 50, v: validatingStreamTol);
            checkBoxDoCellByCell = K(g, "Cell by cell", 300, 50, checkBoxDoCellByCell_CheckedChanged);
            LCT(g, 10, 85, "Runoff", out labelRunnoffField, out comboBoxRunnoffField, out textBoxRunnoffField);
            LCT(g, 10, 112, "ET", out labelETField, out comboBoxETField, out textBoxETField);
            LCT(g, 10, 139, "Precipitation", out labelPrecipitationField, out comboBoxPrecipitationField, out textBoxPrecipitationField);
            LCT(g, 10, 166, "Roughness", out labelRoughnessField, out comboBoxRoughnessField, out textBoxRoughnessField);
            LCT(g, 10, 193, "Bank roughness", out labelBankRoughnessField, out comboBoxBankRoughnessField, out textBoxBankRoughnessField);
            LC(g, 10, 220, "Rating table ID field", out labelRatingTableIDField, out comboBoxRatingTableIDField, validatingStream);
            LC(g, 10, 247, "Geometry ID field", out label19, out comboBoxGeometryIDField, validatingStream);
            h = panelSetSegments = Add<Panel>(g, "", 5, 280, 430, 110);
            LC(h, 5, 5, "Out stream field", out label24, out comboBoxOutStreamSeg, validatingStream);
            label25 = L(h, "(OID of the downstream stream; -1 none, -2 or less: from geometry)", 5, 30, 420);
            LC(h, 5, 55, "Up stream field", out label26, out comboBoxUpStreamSeg, validatingStream);
            label27 = L(h, "(OID of the upstream stream; -1 none)", 5, 80, 420);

            h = panelStream1 = Add<Panel>(g, "", 437, 80, 433, 300);
            h = groupBoxUpstreamData = G(panelStream1, "Upstream", 0, 0, 433, 140);
            LC(h, 8, 22, "Elevation field", out label40, out comboBoxElevUpField, validatingStream);
            LCT(h, 8, 49, "Width", out labelUpWidthField, out comboBoxUpWidthField, out textBoxUpWidthField);
            LCT(h, 8, 76, "Thickness", out labelUpThicknessField, out comboBoxUpThicknessField, out textBoxUpThicknessField);
            LCT(h, 8, 103, "Conductivity", out labelUpConductivityField, out comboBoxUpConductivityField, out textBoxUpConductivityField);
            h = groupBoxDownstreamData = G(panelStream1, "Downstream", 0, 150, 433, 140);
            LC(h, 8, 22, "Elevation field", out label41, out comboBoxElevDnField, validatingStream);
            LCT(h, 8, 49, "Width", out labelDnWidthField, out comboBoxDnWidthField, out textBoxDnWidthField);
            LCT(h, 8, 76, "Thickness", out labelDnThicknessField, out comboBoxDnThicknessField, out textBoxDnThicknessField);
            LCT(h, 8, 103, "Conductivity", out labelDnConductivityField, out comboBoxDnConductivityField, out textBoxDnConductivityField);

            h = panelStream2 = Add<Panel>(g, "", 437, 80, 433, 300);
            panelStream2.Visible = false;
            LCT(h, 8, 5, "Conductivity", out labelConductivityField, out comboBoxConductivityField, out textBoxConductivityField);
            LCT(h, 8, 32, "Thickness", out labelThicknessField, out comboBoxThicknessField, out textBoxThicknessField);
            h = groupBoxUpstreamData2 = G(panelStream2, "Upstream", 0, 65, 433, 85);
            LCT(h, 8, 22, "Depth", out label28, out comboBoxUpDepth2, out textBoxUpDepth2);
            LCT(h, 8, 49, "Width", out label29, out comboBoxUpWidth2, out textBoxUpWidth2);
            h = groupBoxDownstreamData2 = G(panelStream2, "Downstream", 0, 160, 433, 85);
            LCT(h, 8, 22, "Depth", out label31, out comboBoxDnDepth2, out textBoxDnDepth2);
            LCT(h, 8, 49, "Width", out label32, out comboBoxDnWidth2, out textBoxDnWidth2);

            tabPageUZ = P("Unsaturated Zone");
            checkBoxUseUZ = K(tabPageUZ, "Use the unsaturated zone below streams", 10, 10, checkBoxUseUZ_CheckedChanged);
            g = groupBoxUZ = G(tabPageUZ, "Unsaturated zone", 5, 40, 875, 260);
            groupBoxUZ.Enabled = false;
            label12 = L(g, "Field", 165, 18, 160);
            label11 = L(g, "or constant", 335, 18, 90);
            LCT(g, 10, 42, "Streambed thickness", out label13, out comboBoxUZ_STRTHICK, out textBoxUZ_STRTHICK);
            LCT(g, 10, 69, "Streambed conductivity", out label14, out comboBoxUZ_STRHC1, out textBoxUZ_STRHC1);
            LCT(g, 10, 96, "THTS (saturated)", out label15, out comboBoxUZ_THTS, out textBoxUZ_THTS);
            LCT(g, 10, 123, "THTI (initial)", out label16, out comboBoxUZ_THTI, out textBoxUZ_THTI);
            LCT(g, 10, 150, "EPS (Brooks-Corey)", out label17, out comboBoxUZ_EPS, out textBoxUZ_EPS);
            LCT(g, 10, 177, "UHC (vertical K)", out label18, out comboBoxUZ_UHC, out textBoxUZ_UHC);
            label6 = L(g, "Part 1c values", 460, 18, 300);
            label10 = L(g, "NSTRAIL", 460, 42, 80);
            textBoxNSTRAIL = T(g, 545, 42);
            label5 = L(g, "trailing waves", 645, 42, 200);
            label9 = L(g, "ISUZN", 460, 69, 80);
            textBoxISUZN = T(g, 545, 69);
            label4 = L(g, "vertical cells for UZ flow", 645, 69, 200);
            label8 = L(g, "NSFRSETS", 460, 96, 80);
            textBoxNSFRESETS = T(g, 545, 96);
            label3 = L(g, "wave sets", 645, 96, 200);
            label7 = L(g, "ISFROPT", 460, 123, 80);
            h = panel1 = Add<Panel>(g, "", 545, 123, 320, 48);
            radioButtonISFROPT3 = O(h, "3: THTS, THTI, EPS and UHC by reach", 0, 0);
            radioButtonISFROPT3.Checked = true;
            radioButtonISFROPT2 = O(h, "2: THTS, THTI and EPS by reach", 0, 24);
            label2 = L(g, "Streambed thickness and conductivity are shared with the cell-by-cell stream values.", 10, 215, 800);

            tabPageModelRatingTable = P("Model Grid and Tables");
            g = groupBoxModelInfo = G(tabPageModelRatingTable, "Model grid", 5, 5, 430, 235);
            labelModelGridLayer = L(g, "Grid shapefile", 10, 22, 95);
            textBoxModelGridShapefileName = T(g, 110, 22, 220, true);
            buttonGetModelGrid = B(g, "Browse...", 335, 22, buttonGetModelGrid_Click, 85);
            LC(g, 10, 55, "Layer field", out label39, out comboBoxLayerField, validatingModel);
            LC(g, 10, 82, "Row field", out labelRowField, out comboBoxRowField, validatingModel);
            LC(g, 10, 109, "Column field", out labelColumnField, out comboBoxColumnField, validatingModel);
            LC(g, 10, 136, "Elevation field", out labelElevationField, out comboBoxElevationField, validatingModel);
            radioButtonSegmentElevation = O(g, "Elevation by segment", 10, 170);
            radioButtonSegmentElevation.Checked = true;
            radioButtonReachElevation = O(g, "Elevation by reach", 10, 195);
            radioButtonReachElevation.Validating += validatingModel;
            g = groupBoxRatingTable = G(tabPageModelRatingTable, "Rating table (ICALC 4)", 445, 5, 430, 235);
            labelRatingTable = L(g, "Rating table", 10, 22, 95);
            textBoxRatingTableName = T(g, 110, 22, 220, true);
            buttonGetRatingTable = B(g, "Browse...", 335, 22, buttonGetRatingTable_Click, 85);
            buttonClearRatingTableInfo = B(g, "Clear", 335, 55, buttonClearRatingTableInfo_Click, 85);
            LC(g, 10, 55, "Rating ID field", out labelRatingIDField, out comboBoxRatingIDField, validatingRateTable);
            LC(g, 10, 82, "Flow field", out labelFlowField, out comboBoxFlowField, validatingRateTable);
            LC(g, 10, 109, "Depth field", out labelDepthField, out comboBoxDepthField, validatingRateTable);
            LC(g, 10, 136, "Width field", out labelWidthField, out comboBoxWidthField, validatingRateTable);
            g = groupBox3 = G(tabPageModelRatingTable, "Cross-section geometry table (ICALC 2)", 5, 250, 430, 150);
            label23 = L(g, "Geometry table", 10, 22, 95);
            textBoxGeomTableName = T(g, 110, 22, 220, true);
            buttonGetGeometryTable = B(g, "Browse...", 335, 22, buttonGetGeometryTable_Click, 85);
            buttonClearGeometry = B(g, "Clear", 335, 55, buttonClearGeometry_Click, 85);
            LC(g, 10, 55, "Geometry ID field", out label22, out comboBoxGeomIDField, validatingGeomTable);
            LC(g, 10, 82, "Distance field", out label20, out comboBoxGeomDistanceField, validatingGeomTable);
            LC(g, 10, 109, "Height field", out label21, out comboBoxGeomHeightField, validatingGeomTable);

            tabPageInFlow = P("Inflows");
            g = groupBoxInFlowInfo = G(tabPageInFlow, "Inflow points", 5, 5, 875, 300);
            File(g, 22, "Inflow shapefile", out labelInFlowLayer, out textBoxInflowShapefileName, out buttonGetInflowShapefile, buttonGetInflowShapefile_Click);
            LC(g, 10, 50, "Inflow ID field", out labelInFlowIDField, out comboBoxInFlowIDField, comboBoxInFlowIDField_Validating);
            labelInflowTolerance = L(g, "Inflow tolerance", 10, 78);
            textBoxInflowTolerance = T(g, 165, 78, v: textBoxInflowTolerance_Validating);
            File(g, 106, "Inflow table", out labelInFlowTable, out textBoxInflowTableName, out buttonGetInflowTable, buttonGetInflowTable_Click);
            checkBoxUseTabFiles = K(g, "Use tab files", 10, 140, checkBoxUseTabFiles_CheckedChanged);
            File(g, 168, "Tab file folder", out label30, out textBoxTabFolder, out buttonGetTabFolder, buttonGetTabFolder_Click);
            label33 = L(g, "Start unit number", 10, 196);
            textBoxInflowUnitNum = T(g, 165, 196);
            LC(g, 10, 224, "Tab time field", out label34, out comboBoxInflowTabTimeField, comboBoxInflowTabTimeField_Validating);
            buttonGetTabFolder.Enabled = textBoxInflowUnitNum.Enabled = comboBoxInflowTabTimeField.Enabled = false;
            buttonClearInflowInfo = B(g, "Clear", 755, 260, buttonClearInflowInfo_Click, 100);

            tabPageDiversion = P("Diversions");
            g = groupBoxDiversionInfo = G(tabPageDiversion, "Diversion points", 5, 5, 875, 360);
            File(g, 22, "Diversion shapefile", out labelDiversionLayer, out textBoxDiversionShapefileName, out buttonGetDiversionShapefile, buttonGetDiversionShapefile_Click);
            LC(g, 10, 50, "Diversion ID field", out labelDiversionIDField, out comboBoxDiversionIDField, comboBoxDiversionIDField_Validating);
            LC(g, 10, 78, "Farm ID field", out labelDiversionFarmIDField, out comboBoxDiversionFarmIDField, comboBoxDiversionFarmIDField_Validating);
            LC(g, 10, 106, "IPRIOR field", out label38, out comboBoxDiversionIPRIORField, comboBoxDiversionIPRIORField_Validating);
            labelDiversionTolerance = L(g, "Diversion tolerance", 10, 134);
            textBoxDiversionTolerance = T(g, 165, 134, v: textBoxDiversionTolerance_Validating);
            File(g, 162, "Diversion table", out labelDiversionTable, out textBoxDiversionTableName, out buttonGetDiversionTable, buttonGetDiversionTable_Click);
            checkBoxUseDivTabFiles = K(g, "Use tab files", 10, 196, checkBoxUseDivTabFiles_CheckedChanged);
            File(g, 224, "Tab file folder", out label37, out textBoxDivTabFolder, out buttonGetDivTabFolder, buttonGetDivTabFolder_Click);
            label36 = L(g, "Start unit number", 10, 252);
            textBoxDivUnitNum = T(g, 165, 252);
            LC(g, 10, 280, "Tab time field", out label35, out comboBoxDivTabTimeField, comboBoxDivTabTimeField_Validating);
            buttonGetDivTabFolder.Enabled = textBoxDivUnitNum.Enabled = comboBoxDivTabTimeField.Enabled = false;
            buttonClearDiversionInfo = B(g, "Clear", 755, 320, buttonClearDiversionInfo_Click, 100);
            g = groupBox4 = G(tabPageDiversion, "Point-source diversions", 5, 375, 875, 120);
            File(g, 22, "PS lookup file", out label42, out textBoxPSDivLUFileName, out buttonGetPSDivLUFileName, buttonGetPSDivLUFileName_Click);
            File(g, 50, "PS diversion table", out label43, out textBoxPSDivTableFileName, out buttonGetPSDivTableFileName, buttonGetPSDivTableFileName_Click);
            buttonClearPSDiversionInfo = B(g, "Clear", 755, 84, buttonClearPSDiversionInfo_Click, 100);

            tabPageSetNetwork = P("Network");
            checkBoxOverrideNetwork = K(tabPageSetNetwork, "Override the network (take segment numbers from fields)", 10, 10, checkBoxOverrideNetwork_CheckedChanged);
            g = groupBoxNetwork = G(tabPageSetNetwork, "Network fields", 5, 40, 875, 380);
            groupBoxNetwork.Enabled = false;
            h = groupBoxNetStream = G(g, "Stream fields", 10, 20, 420, 220);
            groupBoxNetStream.Enabled = false;
            LC(h, 8, 22, "Segment (ISEG)", out label45, out comboBoxNetStIseg, validatingStream);
            LC(h, 8, 49, "Up elevation", out label46, out comboBoxNetStElevup, validatingStream);
            LC(h, 8, 76, "Up segment (IUPSEG)", out label47, out comboBoxNetStIupseg, validatingStream);
            LC(h, 8, 103, "Out segment (OUTSEG)", out label48, out comboBoxNetStOutseg, validatingStream);
            LC(h, 8, 130, "Down elevation", out label49, out comboBoxNetStElevdn, validatingStream);
            LC(h, 8, 157, "Diversion ID", out label60, out comboBoxNetDivID, validatingStream);
            LC(h, 8, 184, "Inflow ID", out label61, out comboBoxNetInFlowID, validatingStream);
            h = groupBoxNetDiv = G(g, "Diversion fields", 445, 20, 420, 165);
            groupBoxNetDiv.Enabled = false;
            LC(h, 8, 22, "Segment (ISEG)", out label59, out comboBoxNetDivIseg);
            LC(h, 8, 49, "Up elevation", out label58, out comboBoxNetDivElevup);
            LC(h, 8, 76, "Up segment (IUPSEG)", out label57, out comboBoxNetDivIupseg);
            LC(h, 8, 103, "Out segment (OUTSEG)", out label56, out comboBoxNetDivOutseg);
            LC(h, 8, 130, "Down elevation", out label55, out comboBoxNetDivElevdn);
            h = groupBoxNetInflow = G(g, "Inflow fields", 445, 195, 420, 165);
            LC(h, 8, 22, "Segment (ISEG)", out label54, out comboBoxNetInIseg);
            LC(h, 8, 49, "Up elevation", out label53, out comboBoxNetInElevup);
            LC(h, 8, 76, "Up segment (IUPSEG)", out label52, out comboBoxNetInIupseg);
            LC(h, 8, 103, "Out segment (OUTSEG)", out label51, out comboBoxNetInOutseg);
            LC(h, 8, 130, "Down elevation", out label50, out comboBoxNetInElevdn);

            tabPageLakes = P("Lakes");
            g = groupBox5 = G(tabPageLakes, "Lakes", 5, 5, 875, 170);
            File(g, 22, "Lake shapefile", out label67, out textBoxLakeShapefileName, out buttonGetLakeShapefile, buttonGetLakeShapefile_Click);
            LC(g, 10, 50, "Into-lake field", out label66, out comboBoxLakeToField, comboBoxLakeToField_Validating);
            LC(g, 10, 78, "From-lake field", out label62, out comboBoxLakeFromField, comboBoxLakeFromField_Validating);
            comboBoxLakeToField.Validated += validatedLakeInfo;
            comboBoxLakeFromField.Validated += validatedLakeInfo;
            label63 = L(g, "Search tolerance", 10, 106);
            textBoxLakeTolerance = T(g, 165, 106, v: textBoxLakeTolerance_Validating);
            buttonClearLakeInfo = B(g, "Clear", 755, 135, buttonClearLakeInfo_Click, 100);

            tabPageGriddedStream = P("Grid Stream and SFR-OWHM");
            g = groupBox2 = G(tabPageGriddedStream, "Gridded stream", 5, 5, 875, 140);
            File(g, 22, "Gridded stream shapefile", out label1, out textBoxGriddedStreamName, out buttonGetGriddedStreamName, buttonGetGriddedStreamName_Click, "Save as...");
            labelNumberOfSP = L(g, "Number of stress periods", 10, 50);
            textBoxNumberOfSP = T(g, 165, 50);
            labelMinimumLength = L(g, "Min. stream length in cell", 10, 78);
            textBoxMinimumLength = T(g, 165, 78);
            buttonGridStream = B(g, "Grid stream", 755, 106, buttonGridStream_Click, 100);
            g = groupBox1 = G(tabPageGriddedStream, "SFR-OWHM output", 5, 155, 875, 250);
            labelCONST = L(g, "CONST", 10, 22);
            textBoxCONST = T(g, 165, 22);
            labelDLEAK = L(g, "DLEAK", 10, 50);
            textBoxDLEAK = T(g, 165, 50);
            labelISTCB1 = L(g, "ISTCB1", 10, 78);
            textBoxISTCB1 = T(g, 165, 78);
            labelISTCB2 = L(g, "ISTCB2", 10, 106);
            textBoxISTCB2 = T(g, 165, 106);
            File(g, 134, "SFR-OWHM file", out labelOutSFRFileName, out textBoxOutSFRFileName, out buttonGetOutSFRFileName, buttonGetOutSFRFileName_Click, "Save as...");
            labelFarmCount = L(g, "Number of farms", 10, 162);
            numericUpDownFarmCount = new NumericUpDown { Location = new Point(165, 162), Size = new Size(90, 20), Maximum = 1000000 };
            g.Controls.Add(numericUpDownFarmCount);
            File(g, 190, "Semi-routed del. table", out labelSRDTable, out textBoxSRDTable, out buttonGetSRDTable, buttonGetSRDTable_Click, "Save as...");
            checkBoxAddDocumentation = K(g, "Add documentation comments", 10, 220);
            buttonMakeSFR = B(g, "Make SFR-OWHM file", 705, 220, buttonMakeSFR_Click, 150);
            Add<Label>(tabPageGriddedStream, "OPTIONS (one per line)", 10, 415, 300, 18).Name = "labelOptions";
            textBoxOptions = Add<RichTextBox>(tabPageGriddedStream, "", 10, 435, 500, 120);
            buttonCheck = B(tabPageGriddedStream, "Check input data...", 560, 435, buttonCheck_Click, 150);
            buttonLoadFile = B(tabPageGriddedStream, "Load settings...", 560, 467, buttonLoadFile_Click, 150);
            buttonSaveToFile = B(tabPageGriddedStream, "Save settings...", 560, 499, buttonSaveToFile_Click, 150);

            panelProcessing = Add<Panel>(this, "", 0, 0, 900, 700);
            panelProcessing.Visible = false;
            label44 = Add<Label>(panelProcessing, "Processing, please wait...", 250, 300, 400, 30);
            label44.Font = new Font(Font.FontFamily, 16);

            panelDisclamer = Add<Panel>(this, "", 0, 0, 900, 700);
            panelDisclamer.Visible = false;
            label64 = Add<Label>(panelDisclamer, "Make SFR-OWHM Package", 20, 20, 600, 30);
            label64.Font = new Font(Font.FontFamily, 16);
            label65 = L(panelDisclamer, "Disclaimer", 20, 60, 600);
            richTextBoxDisclamer = Add<RichTextBox>(panelDisclamer, "This software is provided \"as is\", without any warranty. "
                + "The user is responsible for checking every file it writes before using it in a model.", 20, 90, 840, 300);
            richTextBoxDisclamer.ReadOnly = true;
            label68 = L(panelDisclamer, "The program opens in a few seconds...", 20, 400, 600);

            ClientSize = new Size(900, 700);
            Text = "Make SFR-OWHM Package";
            Load += FormMakeSFR2_Load;
            Shown += FormMakeSFR2_Shown;
            foreach (var f in typeof(FormMakeSFR_OWHM).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (f.GetValue(this) is Control c) c.Name = f.Name;
            Name = "FormMakeSFR_OWHM";
        }
    }
}
