/*
 * Builds a two-column dialog in code, fills its layer and table lists from the focus map, and
 * writes an MNW2 file from the picks. Choosing a layer or table refills the field combos that
 * depend on it. Make checks that every needed pick is made, then builds one MNW2 object from
 * construction, grid, well and pumpage info and writes the file. Errors and results are shown in
 * message boxes, and the form stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MNW2AddIn
{
    /// <summary>
    /// Picks the wells, grid, construction and pumpage inputs from the focus map and writes the
    /// MNW2 file. The controls are built in code.
    /// </summary>
    internal class FormMakeMNW2 : Form
    {
        ComboBox cboWellLayer, cboWellIDField, cboStartSPField, cboEndSPField, cboGridLayer, cboRowField, cboColField,
            cboConstTable, cboConstIDField, cboTopField, cboBotField, cboRwField, cboRskinField, cboKskinField,
            cboPumpTable, cboPumpWellIDField, cboSPField, cboQField;
        RadioButton rdoLong, rdoWide;
        TextBox txtNodata, txtOutFile;
        CheckBox chkMakeNegative, chkAddDoc;
        NumericUpDown numStartSP, numEndSP;
        Button btnBrowseOut, btnMake, btnCancel;
        /// <summary>
        /// Layout cursor for the next row. Row puts the label at (_x, _y) and the control 175
        /// pixels to its right, then moves _y down 27.
        /// </summary>
        int _x = 8, _y = 8;

        public FormMakeMNW2()
        {
            Text = "Make MNW2 File";
            ClientSize = new Size(780, 420);
            cboWellLayer = Combo("cboWellLayer", "Well layer");
            cboWellIDField = Combo("cboWellIDField", "Well ID field");
            cboStartSPField = Combo("cboStartSPField", "Start SP field (optional)");
            cboEndSPField = Combo("cboEndSPField", "End SP field (optional)");
            cboGridLayer = Combo("cboGridLayer", "Grid layer");
            cboRowField = Combo("cboRowField", "Row field");
            cboColField = Combo("cboColField", "Column field");
            cboConstTable = Combo("cboConstTable", "Construction table");
            cboConstIDField = Combo("cboConstIDField", "Well ID field");
            cboTopField = Combo("cboTopField", "Top of perforation field");
            cboBotField = Combo("cboBotField", "Bottom of perforation field");
            cboRwField = Combo("cboRwField", "Well radius field");
            cboRskinField = Combo("cboRskinField", "Skin radius field");
            cboKskinField = Combo("cboKskinField", "Skin K field");
            // Starts the right column. The fourteen left rows end at y 8 + 14 * 27 = 386.
            _x = 390; _y = 8;
            cboPumpTable = Combo("cboPumpTable", "Pumpage table");
            rdoLong = Row(new RadioButton { Name = "rdoLong", Text = "Long: ID, SP, Q", Checked = true }, "Pumpage layout");
            // The empty label keeps this radio in line under the first. Both radios sit on the
            // form, so checking one unchecks the other.
            rdoWide = Row(new RadioButton { Name = "rdoWide", Text = "Wide: ID, SP001, SP002, ..." }, "");
            cboPumpWellIDField = Combo("cboPumpWellIDField", "Well ID field");
            cboSPField = Combo("cboSPField", "Stress period field");
            cboQField = Combo("cboQField", "Pumpage field");
            txtNodata = Row(new TextBox { Name = "txtNodata", Text = "-999" }, "No-data value");
            chkMakeNegative = Row(new CheckBox { Name = "chkMakeNegative", Text = "Make negative", Checked = true }, "");
            chkAddDoc = Row(new CheckBox { Name = "chkAddDoc", Text = "Add documentation" }, "");
            numStartSP = Row(new NumericUpDown { Name = "numStartSP", Maximum = 999, Value = 1 }, "First stress period");
            numEndSP = Row(new NumericUpDown { Name = "numEndSP", Maximum = 999 }, "Last stress period (0 = all)");
            txtOutFile = Row(new TextBox { Name = "txtOutFile" }, "Output file", 170);
            // The output row is the last one added, so _y - 27 is its top. With _x at 390, the
            // button sits at x 740, just past the 170-wide text box, which spans 565 to 735.
            btnBrowseOut = new Button { Name = "btnBrowseOut", Image = Properties.Resources.folder, Bounds = new Rectangle(_x + 350, _y - 27, 25, 23) };
            btnMake = new Button { Name = "btnMake", Text = "Make", Bounds = new Rectangle(580, 385, 90, 25) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(680, 385, 90, 25) };
            // These three controls are not placed by Row, so they are added to the form here.
            Controls.AddRange(new Control[] { btnBrowseOut, btnMake, btnCancel });
            CancelButton = btnCancel;

            var map = ArcMap.Document.FocusMap;
            // Only point layers are offered for wells, and only polygon layers for the grid.
            ArcMap_GISBrowseUtilities.PopulateMapLayersList(cboWellLayer.Items, map, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint);
            ArcMap_GISBrowseUtilities.PopulateMapLayersList(cboGridLayer.Items, map, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon);
            ArcMap_GISBrowseUtilities.PopulateMapTablesList(cboConstTable.Items, map, true);
            ArcMap_GISBrowseUtilities.PopulateMapTablesList(cboPumpTable.Items, map, true);

            cboWellLayer.SelectedIndexChanged += (s, e) =>
            {
                // The blank item is inserted after the fields are filled. Picking it leaves the
                // start or end field empty, which btnMake_Click reads as "no stress-period range".
                Fields(cboWellLayer, false, cboWellIDField, cboStartSPField, cboEndSPField);
                cboStartSPField.Items.Insert(0, "");
                cboEndSPField.Items.Insert(0, "");
            };
            cboGridLayer.SelectedIndexChanged += (s, e) => Fields(cboGridLayer, false, cboRowField, cboColField);
            cboConstTable.SelectedIndexChanged += (s, e) => Fields(cboConstTable, true, cboConstIDField, cboTopField, cboBotField, cboRwField, cboRskinField, cboKskinField);
            cboPumpTable.SelectedIndexChanged += (s, e) => Fields(cboPumpTable, true, cboPumpWellIDField, cboSPField, cboQField);
            // The wide layout takes no stress-period or pumpage field, so both combos are
            // disabled, and btnMake_Click only requires them in the long layout.
            rdoLong.CheckedChanged += (s, e) => cboSPField.Enabled = cboQField.Enabled = rdoLong.Checked;
            btnBrowseOut.Click += btnBrowseOut_Click;
            btnMake.Click += btnMake_Click;
        }

        /// <summary>
        /// DropDownList makes Text either a listed item or empty when nothing is picked, which is
        /// what the empty checks in btnMake_Click rely on.
        /// </summary>
        ComboBox Combo(string name, string label)
        {
            return Row(new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList }, label);
        }

        /// <summary>
        /// Returns the control itself so that each field can be assigned in the same statement. The
        /// output file row passes 170 for its width to leave room for the browse button.
        /// </summary>
        T Row<T>(T c, string label, int width = 200) where T : Control
        {
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(_x, _y + 3, 170, 20) });
            c.Bounds = new Rectangle(_x + 175, _y, width, 23);
            Controls.Add(c);
            _y += 27;
            return c;
        }

        /// <summary>
        /// Every target is filled from the layer or table named by source.Text. The callers pass
        /// true for the two table combos and false for the two layer combos.
        /// </summary>
        void Fields(ComboBox source, bool isTable, params ComboBox[] targets)
        {
            foreach (ComboBox c in targets)
                ArcMap_GISBrowseUtilities.PopulateFieldsList(c.Items, ArcMap.Document.FocusMap, source.Text, isTable);
        }

        void btnBrowseOut_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog { Filter = "MNW2 files (*.mnw2)|*.mnw2|All files (*.*)|*.*" };
            if (dlg.ShowDialog() == DialogResult.OK)
                txtOutFile.Text = dlg.FileName;
        }

        void btnMake_Click(object sender, EventArgs e)
        {
            // Leaves out the optional start and end fields, and the stress-period and pumpage
            // fields, which are checked only in the long layout.
            ComboBox[] required = { cboWellLayer, cboWellIDField, cboGridLayer, cboRowField, cboColField, cboConstTable, cboConstIDField,
                cboTopField, cboBotField, cboRwField, cboRskinField, cboKskinField, cboPumpTable, cboPumpWellIDField };
            double nodata;
            if (Array.Exists(required, c => c.Text == "") || (rdoLong.Checked && (cboSPField.Text == "" || cboQField.Text == "")) || txtOutFile.Text == "")
            {
                MessageBox.Show("Pick every layer, table and field, and the output file.");
                return;
            }
            // Parsed with the current culture, so "-999" gives -999, while text such as "none"
            // stops here.
            if (!double.TryParse(txtNodata.Text, out nodata))
            {
                MessageBox.Show("The no-data value must be a number.");
                return;
            }
            // New objects on every click: the well info appends to its site lists.
            try
            {
                var map = ArcMap.Document.FocusMap;
                bool doc = chkAddDoc.Checked, neg = chkMakeNegative.Checked;
                var wellFC = ArcMap_GISBrowseUtilities.GetFeatureClass(map, cboWellLayer.Text);
                var pumpTable = ArcMap_GISBrowseUtilities.GetTable(map, cboPumpTable.Text);
                MNW2 mnw = new MNW2();
                mnw.ConstructionInfo = new MNW2ConstructionInfo(ArcMap_GISBrowseUtilities.GetTable(map, cboConstTable.Text), cboConstIDField.Text,
                    cboTopField.Text, cboBotField.Text, cboRwField.Text, cboRskinField.Text, cboKskinField.Text);
                mnw.ModelInfo = new MNW2ModelInfo(ArcMap_GISBrowseUtilities.GetFeatureClass(map, cboGridLayer.Text), cboRowField.Text, cboColField.Text);
                // Both fields must be picked to use the range constructor. With only a start field
                // picked, the two-argument constructor is used and that pick is ignored.
                mnw.WellInfo = cboStartSPField.Text != "" && cboEndSPField.Text != ""
                    ? new MNW2WellInfo(wellFC, cboWellIDField.Text, cboStartSPField.Text, cboEndSPField.Text)
                    : new MNW2WellInfo(wellFC, cboWellIDField.Text);
                mnw.PumpageInfo = rdoLong.Checked
                    ? new MNW2WellPumpage(pumpTable, cboPumpWellIDField.Text, cboSPField.Text, cboQField.Text, nodata, neg, doc)
                    : new MNW2WellPumpage(pumpTable, cboPumpWellIDField.Text, nodata, neg, doc);
                // Both counts are cast from decimals in 0..999, which is the default Minimum of
                // NumericUpDown and the Maximum set above.
                bool ok = mnw.MakeMNW2File(txtOutFile.Text, (int)numStartSP.Value, (int)numEndSP.Value, doc);
                // A false result still reports the file as written, adding ", with errors".
                MessageBox.Show("MNW2 file written to " + txtOutFile.Text + (ok ? "" : ", with errors"));
            }
            catch (Exception ex)
            {
                // Any exception from the map lookups, the constructors or the write is shown as
                // its message only, and the form stays open for another try.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
