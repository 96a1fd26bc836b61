/*
 * Builds one temporary folder of shapefiles, dBASE tables and CSV files on first use of TestData,
 * and offers readers for the results. Sfr drives the form through reflection: it raises the
 * protected On* methods, and while a call runs, a 20 ms WinForms timer answers any dialog the
 * handler opens from a queue of paths. The same timer closes message boxes and collects their
 * text. Std chains these steps into a fully loaded form. Both classes set the invariant culture,
 * so numbers parse and print with dots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NewMakeSFRPackage_OWHM;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>Small SFR inputs: a 2x3 grid (cells 100 wide, row 1 on top), stream A (0) east along row 1 into stream B (1)
    /// south down column 3, an inflow at A's start, a diversion at A's end, tables, a lake and point-source files.</summary>
    static class TestData
    {
        /// <summary>
        /// The .prj text for each shapefile unless a caller passes another; divprj is written with
        /// a different one, so its projection does not match the rest.
        /// </summary>
        public const string Prj = "LOCAL_CS[\"model A\"]";
        static readonly GeometryFactory G = new GeometryFactory();
        /// <summary>
        /// A static initializer, so Make runs once, on first access to TestData, and every test
        /// shares the folder; nothing here deletes it.
        /// </summary>
        public static readonly string Dir = Make();

        public static string P(string name) => Path.Combine(Dir, name);

        public static string Out()
        {
            // The folder name is "out" plus the first 8 hex digits of a new GUID, so each caller
            // gets its own empty folder under Dir.
            string d = P("out" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// Reads p as flat x,y pairs, giving p.Length/2 points, so an odd trailing value is
        /// dropped; with z set, every vertex gets Z 5. For example, L(false, 20, 150, 250, 150) is
        /// the segment (20,150)-(250,150).
        /// </summary>
        static LineString L(bool z, params double[] p) => G.CreateLineString(Enumerable.Range(0, p.Length / 2)
            .Select(i => z ? new CoordinateZ(p[2 * i], p[2 * i + 1], 5) : new Coordinate(p[2 * i], p[2 * i + 1])).ToArray());

        static string Make()
        {
            // Sets the culture for this thread and as the default for new threads, so the CSV and
            // shapefile numbers are written with dots.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string dir = Path.Combine(Path.GetTempPath(), "sfr_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The index 3*r+c-4 maps row 1 to 100, 90, 80 and row 2 to 75, 65, 50; for example,
            // r=2, c=3 gives index 5, which is 50.
            double[] elev = { 100, 90, 80, 75, 65, 50 };
            // Envelope takes minX, maxX, minY, maxY, so the cell at row r spans y from 200-100r to
            // 300-100r: row 1 is y 100..200 on top and row 2 is y 0..100. LAY is 0 in every cell.
            Shp(dir, "grid", "LAY,ROW,COL,ELEV", from r in new[] { 1, 2 } from c in new[] { 1, 2, 3 } select new object[]
                { G.ToGeometry(new Envelope(100 * (c - 1), 100 * c, 200 - 100 * r, 300 - 100 * r)), 0, r, c, elev[3 * r + c - 4] });
            // streams and streamsz carry the same attributes; streamsz only adds a Z of 5 to every
            // vertex.
            foreach (bool z in new[] { false, true })
                Shp(dir, z ? "streamsz" : "streams", "NAME,ROUGH,WIDTH,RATEID,GEOMID,ISEG,IUP,IOUT,ELUP,ELDN,DIVID,INFID", new[]
                {
                    new object[] { L(z, 20, 150, 250, 150), "A", 0.03, 12.0, "R1", "G1", 2, 0, 1, 99.0, 81.0, "", "IN1" },
                    new object[] { L(z, 250, 150, 250, 30), "B", 0.04, 14.0, "", "", 1, 0, 0, 79.0, 51.0, "", "" },
                });
            // The inflow point lies at A's first vertex, and its ID matches A's INFID.
            Shp(dir, "inflow", "INID", new[] { new object[] { new Point(20, 150), "IN1" } });
            // The diversion point lies where A ends and B begins.
            Shp(dir, "div", "DIVID,FARM,IPRIOR", new[] { new object[] { new Point(250, 150), "D1", 1, -1 } });
            Shp(dir, "divprj", "DIVID,FARM,IPRIOR", new[] { new object[] { new Point(250, 150), "D1", 1, -1 } }, "LOCAL_CS[\"model B\"]");
            // The lake point sits in the middle of the row 1, column 2 cell.
            Shp(dir, "lake", "TOLAKE,FROMLAKE", new[] { new object[] { new Point(150, 150), 1, 2 } });
            // The CSV files use bare \n line ends. inflow2 names its time column DAY and has three
            // stress periods, against inflow's TIME and two.
            File.WriteAllText(Path.Combine(dir, "inflow.csv"), "SP,TIME,IN1\n1,0,10.5\n2,30,11\n");
            File.WriteAllText(Path.Combine(dir, "inflow2.csv"), "SP,DAY,IN1\n1,0,7\n2,30,8\n3,60,9\n");
            File.WriteAllText(Path.Combine(dir, "ps_lu.csv"), "PS1,2\n");
            File.WriteAllText(Path.Combine(dir, "ps.csv"), "SP,PS1\n1,3.5\n2,4\n");
            // Dbf takes each field's type from the first row, so SP is written as an integer and
            // the other columns as doubles.
            Dbf(Path.Combine(dir, "divs.dbf"), "SP,TIME,D1", new object[] { 1, 0.0, 5.0 }, new object[] { 2, 30.0, 6.0 });
            Dbf(Path.Combine(dir, "divs2.dbf"), "SP,DAY,D1", new object[] { 1, 0.0, 4.0 }, new object[] { 2, 30.0, 4.5 });
            // R1's rows are not in flow order (20, 5, 10), and no stream refers to R2.
            Dbf(Path.Combine(dir, "rating.dbf"), "RID,FLOW,DEPTH,WIDTH", new object[] { "R1", 20.0, 1.5, 6.0 },
                new object[] { "R1", 5.0, 0.5, 4.0 }, new object[] { "R1", 10.0, 1.0, 5.0 }, new object[] { "R2", 1.0, 0.1, 1.0 });
            // Eight G1 rows with DIST 0, 10, ..., 70 and HGT = 5 - i % 4, which gives 5, 4, 3, 2,
            // 5, 4, 3, 2.
            Dbf(Path.Combine(dir, "geom.dbf"), "GID,DIST,HGT", Enumerable.Range(0, 8).Select(i => new object[] { "G1", 10.0 * i, 5.0 - i % 4 }).ToArray());
            return dir;
        }

        /// <summary>
        /// Each row holds the geometry first and then one value per comma-separated field, in the
        /// same order; a row shorter than the field list throws.
        /// </summary>
        public static void Shp(string dir, string name, string fields, IEnumerable<object[]> rows, string prj = Prj)
        {
            string[] n = fields.Split(',');
            Shapefile.WriteAllFeatures(rows.Select(r => (IFeature)new Feature((Geometry)r[0],
                new AttributesTable(n.Select((k, i) => new KeyValuePair<string, object>(k, r[i + 1]))))), Path.Combine(dir, name + ".shp"), prj);
        }

        /// <summary>
        /// Field types come from rows[0], so at least one row is needed, and later rows must hold
        /// values of the same types.
        /// </summary>
        public static void Dbf(string path, string fields, params object[][] rows)
        {
            string[] n = fields.Split(',');
            using (var w = new DbfWriter(path, n.Select((k, i) => DbfField.Create(k, rows[0][i].GetType())).ToList(), Encoding.ASCII))
                foreach (object[] r in rows)
                    w.Write(n.Select((k, i) => new { k, v = r[i] }).ToDictionary(p => p.k, p => p.v));
        }

        /// <summary>The rows of a dBASE table (a shapefile's attributes for .shp), each field's value as invariant text.</summary>
        public static List<Dictionary<string, string>> Rows(string path)
        {
            // Changes the extension, so passing a .shp reads its attribute table. Values are
            // converted with the invariant culture and trimmed of padding.
            using (var r = new DbfReader(Path.ChangeExtension(path, ".dbf")))
                return r.Select(a => a.GetNames().ToDictionary(k => k, k => Convert.ToString(a[k], CultureInfo.InvariantCulture)?.Trim())).ToList();
        }

        /// <summary>
        /// Splits on \n and trims a trailing \r and spaces, so CRLF and LF files compare alike; a
        /// final newline leaves an empty last entry.
        /// </summary>
        public static string[] Lines(string path) => File.ReadAllText(path).Split('\n').Select(l => l.TrimEnd('\r', ' ')).ToArray();
    }

    /// <summary>
    /// Drives a FormMakeSFR_OWHM as a user does: sets a control and raises its Validating/Validated, clicks a button
    /// (raising Click), answers the file and folder dialogs the handler opens with the queued paths (null cancels) and
    /// closes its message boxes, recording their text.
    /// </summary>
    sealed class Sfr : IDisposable
    {
        const BindingFlags NP = BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly FormMakeSFR_OWHM Form;
        /// <summary>
        /// The text of each single-button message box closed, and of each dialog that failed to be
        /// answered, in the order they happened.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// The paths that answer the dialogs, in the order they open; a null path cancels.
        /// </summary>
        readonly Queue<string> answers = new Queue<string>();
        /// <summary>
        /// A WinForms timer ticks on the UI thread's message loop, so it also fires inside a modal
        /// dialog's or message box's own loop while a handler waits.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 20 };
        /// <summary>
        /// Set while an answer queued with BeginInvoke is pending, so later ticks do not answer the
        /// same dialog twice.
        /// </summary>
        bool busy;

        public Sfr()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Form = new FormMakeSFR_OWHM();
            timer.Tick += (s, e) => Answer();
            // Mono's file dialogs share a list in ~/.recently-used (they hang when it is unreadable) and the last folder (they
            // complain when it is gone): give them their own.
            foreach (string n in new[] { "openFileDialog1", "saveFileDialog1" })
            {
                C<FileDialog>(n).InitialDirectory = TestData.Dir;
                // Follows private fields into the file view's file system; mwfFileView is looked
                // up on FileDialog because it is declared there.
                object fs = Get(Get(Get(C<object>(n), "mwfFileView", typeof(FileDialog)), "vfs"), "fileSystem");
                fs.GetType().GetField("recently_used_path", NP)?.SetValue(fs, TestData.P("recently-used"));
            }
        }

        /// <summary>
        /// Private fields of a base type are not found through a derived type, so callers pass t
        /// when the field is declared higher up.
        /// </summary>
        public static object Get(object o, string name, Type t = null) => (t ?? o.GetType()).GetField(name, NP).GetValue(o);
        public T C<T>(string name) => (T)Get(Form, name);
        public Control this[string name] => C<Control>(name);

        /// <summary>A setting made by the user: the combo's item, a text, a check or a count, then the control is left.</summary>
        public Sfr Set(string name, string value)
        {
            Control c = this[name];
            Run(() =>
            {
                // An empty value gives IndexOf -1, which clears the selection; any other value
                // must be one of the combo's items. A radio button ignores the value and is just
                // checked.
                if (c is ComboBox b)
                {
                    Assert.True(value == "" || b.Items.Contains(value), name + " lists no " + value);
                    b.SelectedIndex = b.Items.IndexOf(value);
                }
                else if (c is CheckBox k)
                    k.Checked = value == "1";
                else if (c is RadioButton o)
                    o.Checked = true;
                else if (c is NumericUpDown u)
                    u.Value = decimal.Parse(value);
                else
                    c.Text = value;
                // Validating then Validated, as when focus leaves the control. The Cancel flag is
                // not read, so Validated always follows.
                Raise(c, "OnValidating", new CancelEventArgs());
                Raise(c, "OnValidated", EventArgs.Empty);
            });
            return this;
        }

        /// <summary>Clicks the button; returns the text of the message boxes it showed.</summary>
        public List<string> Click(string name, params string[] files)
        {
            // Only the message boxes shown after this count are returned.
            int n = Shown.Count;
            foreach (string f in files)
                answers.Enqueue(f);
            Run(() => Raise(this[name], "OnClick", EventArgs.Empty));
            // Every queued path must have been used by a dialog; a leftover one fails the test.
            Assert.Empty(answers);
            return Shown.Skip(n).ToList();
        }

        /// <summary>
        /// The timer runs only during the action, and the finally block stops it even on failure.
        /// The reflective Invoke wraps handler exceptions, so the inner exception is rethrown with
        /// its own stack trace.
        /// </summary>
        void Run(Action a)
        {
            timer.Start();
            try { a(); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            finally { timer.Stop(); }
        }

        /// <summary>
        /// Looks up the protected method by the exact type of e, so a CancelEventArgs selects
        /// OnValidating(CancelEventArgs).
        /// </summary>
        static void Raise(Control c, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, NP, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        void Answer()
        {
            // Copies the open forms to a list first, because closing one changes
            // Application.OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Visible).ToList())
            {
                // Message boxes are recognised by the type name MessageBoxForm.
                if (f.GetType().Name == "MessageBoxForm")
                {
                    var b = f.Controls.OfType<Button>().ToList();
                    // Boxes with several buttons get Yes if the first button reads Yes, and OK
                    // otherwise; their text is not recorded.
                    if (b.Count > 1)
                        f.DialogResult = b[0].Text == "Yes" ? DialogResult.Yes : DialogResult.OK;
                    else
                    {
                        Shown.Add((string)Get(f, "msgbox_text"));
                        f.Close();
                    }
                    continue;
                }
                // Matches the open form against the private form field, declared on CommonDialog,
                // of the form's three dialogs; other windows are skipped.
                var d = new[] { "openFileDialog1", "saveFileDialog1", "folderBrowserDialog1" }.Select(C<CommonDialog>)
                    .FirstOrDefault(x => Get(x, "form", typeof(CommonDialog)) == f);
                if (d == null || busy)
                    continue;
                busy = true;
                // Queues the answer on the dialog's own loop rather than pressing buttons inside
                // the tick.
                f.BeginInvoke((Action)(() =>
                {
                    string a = answers.Count > 0 ? answers.Dequeue() : null;
                    Type t = d is FileDialog ? typeof(FileDialog) : typeof(FolderBrowserDialog);
                    try
                    {
                        // A file dialog gets the path typed into its name box and then its
                        // open/save button; a folder browser gets selectedPath and then OK; a null
                        // path presses cancel.
                        if (a != null && d is FileDialog)
                            ((ComboBox)Get(d, "fileNameComboBox", t)).Text = a;
                        else if (a != null)
                            t.GetField("selectedPath", NP).SetValue(d, a);
                        ((Button)Get(d, a == null ? "cancelButton" : d is FileDialog ? "openSaveButton" : "okButton", t)).PerformClick();
                    }
                    catch (Exception x)
                    {
                        // A failed answer is recorded and the dialog is cancelled, so the click
                        // returns and the failure shows in the result.
                        Shown.Add("Dialog failed: " + x.Message);
                        f.DialogResult = DialogResult.Cancel;
                    }
                    busy = false;
                }));
            }
        }

        public void Dispose()
        {
            // The timer is disposed first, so no tick can touch the disposed form.
            timer.Dispose();
            Form.Dispose();
        }

        /// <summary>
        /// A form with every input a small model needs, loaded through the form's buttons and fields: the stream with
        /// constants and fields, the grid, the rating table (ICALC 4 for A), the inflow and diversion (plain tables), the
        /// point-source files, 2 stress periods, 2 farms and the gridded stream name.
        /// </summary>
        public static Sfr Std(string gridded, bool rating = true, bool ps = true, bool points = true)
        {
            // Each Set on a field combo asserts that the name is listed, so it fails unless the
            // preceding Click loaded that file's fields.
            var s = new Sfr();
            s.Click("buttonGetStreamName", TestData.P("streams.shp"));
            s.Set("textBoxStreamTol", "5").Set("comboBoxRoughnessField", "ROUGH").Set("comboBoxUpWidthField", "WIDTH")
                .Set("textBoxRunnoffField", "0.1").Set("textBoxETField", "0.2").Set("textBoxPrecipitationField", "0.3")
                .Set("textBoxUpConductivityField", "1.5").Set("textBoxDnConductivityField", "2.5")
                .Set("textBoxUpThicknessField", "1").Set("textBoxDnThicknessField", "2").Set("textBoxDnWidthField", "16");
            s.Click("buttonGetModelGrid", TestData.P("grid.shp"));
            s.Set("comboBoxLayerField", "LAY").Set("comboBoxRowField", "ROW").Set("comboBoxColumnField", "COL").Set("comboBoxElevationField", "ELEV");
            // rating, points and ps each skip their inputs when false: the rating table, the
            // inflow and diversion files, and the point-source files.
            if (rating)
            {
                s.Click("buttonGetRatingTable", TestData.P("rating.dbf"));
                s.Set("comboBoxRatingIDField", "RID").Set("comboBoxFlowField", "FLOW").Set("comboBoxDepthField", "DEPTH")
                    .Set("comboBoxWidthField", "WIDTH").Set("comboBoxRatingTableIDField", "RATEID");
            }
            if (points)
            {
                s.Click("buttonGetInflowShapefile", TestData.P("inflow.shp"));
                s.Set("comboBoxInFlowIDField", "INID").Set("textBoxInflowTolerance", "5").Click("buttonGetInflowTable", TestData.P("inflow.csv"));
                s.Click("buttonGetDiversionShapefile", TestData.P("div.shp"));
                s.Set("comboBoxDiversionIDField", "DIVID").Set("comboBoxDiversionFarmIDField", "FARM").Set("comboBoxDiversionIPRIORField", "IPRIOR")
                    .Set("textBoxDiversionTolerance", "5").Click("buttonGetDiversionTable", TestData.P("divs.dbf"));
            }
            if (ps)
            {
                s.Click("buttonGetPSDivLUFileName", TestData.P("ps_lu.csv"));
                s.Click("buttonGetPSDivTableFileName", TestData.P("ps.csv"));
            }
            // gridded answers the dialog this button opens; null cancels it.
            s.Set("textBoxNumberOfSP", "2").Set("textBoxMinimumLength", "1").Click("buttonGetGriddedStreamName", gridded);
            s.Set("textBoxCONST", "1").Set("textBoxDLEAK", "0.0001").Set("textBoxISTCB1", "0").Set("textBoxISTCB2", "0")
                .Set("numericUpDownFarmCount", "2");
            // Setup must not have produced any message box.
            Assert.Empty(s.Shown);
            return s;
        }
    }
}
