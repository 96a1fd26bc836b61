/*
 * Runs the MNW2 add-in end to end through MapHost.Program on data made once in a temporary folder:
 * three wells on a two-by-three grid of 100-wide cells, construction rows with more than one
 * screen for some wells, and the same pumpage in long and wide layouts. Job drives the form from a
 * timer that sets controls, clicks Make and closes message boxes, then returns the written file.
 * Expected files are assembled from the constant parts below, so a wrong well, period or sign
 * shows up as a text difference. All tests share Dir and Boxes, and Job clears Boxes on each run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.DataSourcesFile;
using MNW2AddIn;
using NetTopologySuite.Geometries;
using Xunit;

namespace Tests
{
    /// <summary>The MNW2 add-in on the example of ../shared/notes/mnw2.md §5, through the stand-in map application.</summary>
    public class MNW2Tests
    {
        /// <summary>
        /// Parts 1 and 2 for the three wells: MNWMAX 3, then per well its ID with the space of "W
        /// 2" turned to an underscore and a negative node count, then one line per screen (top,
        /// bottom, row, column, RW, RSKIN, KSKIN). W1 gives 100-80 before 60-40, although const.dbf
        /// lists 60-40 first, and W3's row whose top 20 lies below its bottom 25 is left out.
        /// </summary>
        const string Parts12 = "3 0 1\nW1 -2 \nSKIN 0 0 1 0\n-1 -1 -1\n100 80 1 1 0.5 1 10\n60 40 1 1 0.5 1 10\n" +
            "W_2 -1 \nSKIN 0 0 1 0\n-1 -1 -1\n90 70 2 3 0.25 0.75 5\nW3 -1 \nSKIN 0 0 1 0\n-1 -1 -1\n50 30 1 2 0.5 1 2\n";
        /// <summary>
        /// Per period: ITMP, then each pumping well with its rate made negative. In period 2, W1's
        /// rows of 300 and 200 appear as -500, W3's -999 is the no-data value, and W9, which is in
        /// no well layer, never appears.
        /// </summary>
        const string Sp1 = "2\nW1 -500\nW3 -100\n", Sp2 = "2\nW1 -500\nW_2 -250\n";
        static readonly string Dir = MakeData();
        static readonly List<string> Boxes = new List<string>();  // the text of each message box the last Job closed
        static readonly string[] HostArgs = { "wells.shp", "wells_err.shp", "grid.shp", "const.dbf", "pump_long.dbf", "pump_wide.dbf" };

        /// <summary>
        /// Pairs of control name and value for Set. Layers and tables come before their field
        /// combos, and Job keeps this order.
        /// </summary>
        static readonly string[][] Defaults =
        {
            new[] { "cboWellLayer", "wells" }, new[] { "cboWellIDField", "WELLID" }, new[] { "cboStartSPField", "STARTSP" },
            new[] { "cboEndSPField", "ENDSP" }, new[] { "cboGridLayer", "grid" }, new[] { "cboRowField", "ROW" },
            new[] { "cboColField", "COL" }, new[] { "cboConstTable", "const" }, new[] { "cboConstIDField", "WELLID" },
            new[] { "cboTopField", "TOP" }, new[] { "cboBotField", "BOT" }, new[] { "cboRwField", "RW" },
            new[] { "cboRskinField", "RSKIN" }, new[] { "cboKskinField", "KSKIN" }, new[] { "cboPumpTable", "pump_long" },
            new[] { "cboPumpWellIDField", "WELLID" }, new[] { "cboSPField", "SP" }, new[] { "cboQField", "Q" },
        };

        /// <summary>
        /// Output is compared as text with decimal points. xUnit makes a new instance for each
        /// test, so every test runs under the invariant culture.
        /// </summary>
        public MNW2Tests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

        static string MakeData()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mnw2_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var wells = new List<object[]> { W("W1", 50, 150, 2), W("W 2", 250, 50, 2), W("W3", 150, 150, 1) };
            TestData.Shp(dir, "wells", "WELLID,STARTSP,ENDSP", wells);
            // wells_err adds W4 at x 350, beyond the grid's last column (200 to 300), and W5 in
            // row 1, column 3, with no construction row.
            TestData.Shp(dir, "wells_err", "WELLID,STARTSP,ENDSP", wells.Concat(new[] { W("W4", 350, 150, 1), W("W5", 250, 150, 1) }));
            var f = new GeometryFactory();
            // Envelope takes min x, max x, min y, max y, so row r spans y 200-100r to 300-100r.
            // Row 1 is the upper row (y 100 to 200); for example, W 2 at (250, 50) falls in row 2,
            // column 3.
            TestData.Shp(dir, "grid", "ROW,COL", from r in Enumerable.Range(1, 2) from c in Enumerable.Range(1, 3)
                select new object[] { f.ToGeometry(new Envelope(100 * (c - 1), 100 * c, 200 - 100 * r, 300 - 100 * r)), r, c });
            TestData.Dbf(Path.Combine(dir, "const.dbf"), "WELLID,TOP,BOT,RW,RSKIN,KSKIN", new object[] { "W1", 60.0, 40.0, 0.5, 1.0, 10.0 },
                new object[] { "W1", 100.0, 80.0, 0.5, 1.0, 10.0 }, new object[] { "W 2", 90.0, 70.0, 0.25, 0.75, 5.0 },
                new object[] { "W3", 50.0, 30.0, 0.5, 1.0, 2.0 }, new object[] { "W3", 20.0, 25.0, 0.5, 1.0, 2.0 },
                new object[] { "W4", 80.0, 60.0, 0.5, 1.0, 10.0 });
            TestData.Dbf(Path.Combine(dir, "pump_long.dbf"), "WELLID,SP,Q", new object[] { "W1", 1, 500.0 }, new object[] { "W1", 2, 300.0 },
                new object[] { "W1", 2, 200.0 }, new object[] { "W 2", 2, 250.0 }, new object[] { "W3", 1, 100.0 },
                new object[] { "W3", 2, -999.0 }, new object[] { "W9", 1, 50.0 });
            TestData.Dbf(Path.Combine(dir, "pump_wide.dbf"), "WELLID,SP001,SP002", new object[] { "W1", 500.0, 500.0 }, new object[] { "W 2", -999.0, 250.0 },
                new object[] { "W3", 100.0, -999.0 }, new object[] { "W9", 50.0, -999.0 });
            return dir;
        }

        static object[] W(string id, double x, double y, int sp) => new object[] { new Point(x, y), id, sp, sp };

        /// <summary>
        /// Starts the stand-in map application on the test data, which clicks the add-in's button; sets the form's
        /// controls (the defaults above, then the changes), clicks Make once per no-data value given, closes every message
        /// box and the form. Returns the output file's text, or null when none was written.
        /// </summary>
        static string Job(string outName, IEnumerable<string[]> changes, params string[] nodata)
        {
            string outFile = Path.Combine(Dir, outName);
            // Each default is replaced in place by a change with the same control name, changes
            // for other controls follow, and the output file comes last.
            var settings = Defaults.Select(d => changes.FirstOrDefault(c => c[0] == d[0]) ?? d)
                .Concat(changes.Where(c => !Defaults.Any(d => d[0] == c[0]))).Concat(new[] { new[] { "txtOutFile", outFile } });
            bool filled = false;
            Boxes.Clear();
            // A WinForms timer ticks on this thread only while a message loop runs, such as the
            // modal loop of the form or of a message box started inside Main.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.Cast<Form>().ToList();
                foreach (Form box in forms.Where(x => !(x is FormMakeMNW2)))
                {
                    // The box text is read from a private msgbox_text field; a form without that
                    // field adds null.
                    Boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box));
                    box.Close();
                }
                var form = forms.OfType<FormMakeMNW2>().FirstOrDefault();
                if (form == null || filled)
                    return;
                filled = true;
                // PerformClick can open a modal message box. Ticks that run inside that box's loop
                // close it, so the click can finish.
                form.BeginInvoke((Action)(() =>  // outside Tick, which does not run again until its handler returns
                {
                    foreach (string[] set in settings)
                        Set(form.Controls.Find(set[0], true)[0], set[1]);
                    // One click per no-data text given, or a single click with -999.
                    foreach (string value in nodata.DefaultIfEmpty("-999"))
                    {
                        Set(form.Controls.Find("txtNodata", true)[0], value);
                        ((Button)form.Controls.Find("btnMake", true)[0]).PerformClick();
                    }
                    form.Close();
                }));
            };
            timer.Start();
            MapHost.Program.Main(HostArgs.Select(a => Path.Combine(Dir, a)).ToArray());
            timer.Dispose();
            // Fails when the form never opened, for example when the button stayed disabled.
            Assert.True(filled);
            return File.Exists(outFile) ? File.ReadAllText(outFile) : null;
        }

        static void Set(Control c, string value)
        {
            // A combo takes the item equal to the text, a check box is checked only for "1", a
            // radio button is checked whatever the value, and a numeric box takes an integer.
            if (c is ComboBox)
                ((ComboBox)c).SelectedItem = value;
            else if (c is CheckBox)
                ((CheckBox)c).Checked = value == "1";
            else if (c is RadioButton)
                ((RadioButton)c).Checked = true;
            else if (c is NumericUpDown)
                ((NumericUpDown)c).Value = int.Parse(value);
            else
                c.Text = value;
        }

        static string[] S(string name, string value = "1") => new[] { name, value };

        [Fact]
        public void HostJobWritesTheExampleFile()
        {
            // No Q field, or a no-data text that is not a number, writes no file.
            Assert.Null(Job("none.mnw2", new[] { S("cboQField", "") }));
            Assert.Null(Job("none.mnw2", new string[0][], "abc"));
            Assert.Equal(Parts12 + Sp1 + Sp2, Job("long.mnw2", new string[0][]));
        }

        [Fact]
        public void WideLayoutAndWellPeriodFieldsGiveTheSameFile()
        {
            // Wide table without a start-period field: the -999 cells leave W_2 out of period 1
            // and W3 out of period 2, which gives the same text as the long layout.
            Assert.Equal(Parts12 + Sp1 + Sp2, Job("wide.mnw2", new[] { S("rdoWide"), S("cboPumpTable", "pump_wide"), S("cboStartSPField", "") }));
        }

        [Fact]
        public void StressPeriodRangeSignAndDocumentation()
        {
            // Starting at period 2 writes only period 2's block, ending at 1 writes only period
            // 1's, and without chkMakeNegative the rates keep the table's sign.
            Assert.Equal(Parts12 + Sp2, Job("sp2.mnw2", new[] { S("numStartSP", "2") }));
            Assert.Equal(Parts12 + Sp1, Job("sp1.mnw2", new[] { S("numEndSP", "1") }));
            Assert.EndsWith("2\nW1 500\nW3 100\n2\nW1 500\nW_2 250\n", Job("pos.mnw2", new[] { S("chkMakeNegative", "0") }));
            string[] doc = Job("doc.mnw2", new[] { S("chkAddDoc") }).Split('\n');
            // Each documented line is the data padded to 60 characters plus its part label.
            // doc[14] is period 1's ITMP, right after the 14 lines of Parts 1 and 2, and doc[19]
            // is period 2's second well.
            Assert.Equal("3 0 1".PadRight(60) + "  **(Part 1) MNWMAX IWL2CB MNWPRNT", doc[0]);
            Assert.Equal("2".PadRight(60) + "  **(Part 3) ITMP", doc[14]);
            Assert.Equal("W_2 -250".PadRight(60) + "  **(Part 4a) WELLID Qdes", doc[19]);
        }

        [Fact]
        public void WellWithoutConstructionDataGoesToTheErrorReport()
        {
            // Only W5 is reported, in err_ERRORS.txt, which is named from the output file; W4,
            // outside the grid, adds no line, and the MNW2 text equals the one for wells.
            Assert.Equal(Parts12 + Sp1 + Sp2, Job("err.mnw2", new[] { S("cboWellLayer", "wells_err") }));
            Assert.Equal("W5 has bad or no construction information.\n\n", File.ReadAllText(Path.Combine(Dir, "err_ERRORS.txt")));
        }

        [Fact]
        public void PumpageErrorCodesAndNoSites()
        {
            var ws = (ESRI.ArcGIS.Geodatabase.IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(Dir, 0);
            var table = ws.OpenTable("pump_long.dbf");
            // None of the three fields is in the table, so each gives its own error line, E002 to
            // E004, and MaxNumOfSP is -1.
            var missing = new MNW2WellPumpage(table, "ID", "PERIOD", "RATE", -999, true, false);
            Assert.Equal(-1, missing.MaxNumOfSP);
            Assert.Equal("E002 Problem finding WellID field ID in pumpage table.\nE003 Problem finding StressPeriod field PERIOD in pumpage table.\n" +
                "E004 Problem finding Pumpage field RATE in pumpage table.\n", missing.errorString);
            // The wide form needs SP### columns, which pump_long lacks, so it reports E103.
            var wide = new MNW2WellPumpage(table, "WELLID", -999, true, false);
            Assert.Equal("E103 Problem finding stress period fields (SP###) in pumpage table.\n", wide.errorString);
            var none = new MNW2WellPumpage(table, "WELLID", "SP", "Q", -999, true, false);
            // With no sites, each period's block is just an ITMP of 0.
            none.updatePumpageValues(null);
            Assert.Equal("0\n0\n", none.GetPumpage(1) + none.GetPumpage(2));
        }

        [Fact]
        public void FormReportsErrorsOnlyWhenThereWereSome()
        {
            Job("ok.mnw2", new string[0][]);
            // A clean run shows one box. A run with errors first shows the error file's path, then
            // the main box ending in ", with errors".
            Assert.Equal(new[] { "MNW2 file written to " + Path.Combine(Dir, "ok.mnw2") }, Boxes);
            Job("bad.mnw2", new[] { S("cboWellLayer", "wells_err") });
            Assert.Equal(new[] { "Errors written to " + Path.Combine(Dir, "bad_ERRORS.txt"), "MNW2 file written to " + Path.Combine(Dir, "bad.mnw2") + ", with errors" }, Boxes);
        }

        [Fact]
        public void CancelledBrowseDialogGivesNoName()
        {
            // A cancelled browse gives the empty string, not null.
            Assert.Equal("", ArcMap_GISBrowseUtilities.BrowseForShapefile());
        }
    }
}
