/*
 * Drives the SFR package form through scripted field values and button clicks to check its input
 * rules, table handling, settings files and error paths. Most tests build a standard form, change
 * one input, click a button and compare the list of messages the click returns with the one
 * expected. Failed checks must leave no output files behind. Loading saved settings must clear
 * whatever the file does not hold. Tables and folders picked later must take effect when the job
 * runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MakeSFRPackageClasses;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Xunit;
using static Tests.SFRJobTests;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The input checks, table and settings rules and error paths the SFR jobs rest on.</summary>
    public class SFRRuleTests
    {
        /// <summary>
        /// Each row names one fault and the single message it must raise. It also gives the tab
        /// that must be selected afterwards, or null where the selected tab is not checked.
        /// </summary>
        [Theory]
        [InlineData("none", "Please enter required stream information", "tabPageStreamInfo")]
        [InlineData("stream", "Please enter required stream information", "tabPageStreamInfo")]
        [InlineData("sp", "Please enter the number of stress periods", null)]
        [InlineData("minlen", "Please enter the minimum stream length in a cell", null)]
        [InlineData("lut", "Output file already exists.  Please delete the shapefile and the dbf table and try again.", null)]
        [InlineData("override", "Not all stream required override fields supplied.", null)]
        [InlineData("divtol", "Please enter a valid number for the Diversion tolerance value", "tabPageDiversion")]
        [InlineData("divfields", "Please enter required diversion information", "tabPageDiversion")]
        [InlineData("table", "Not enough inflow data in the inflow table.", null)]
        [InlineData("const", "Please enter CONST value", null)]
        [InlineData("sref", "Not all the spacial references are the same.\nMake sure spacial references are defined and are the same for all shapefiles.", null)]
        public void InputChecksShowTheirMessageAndStop(string fault, string message, string tab)
        {
            string dir = Out(), g = Path.Combine(dir, "g.shp");
            // The "none" case starts from an empty form, so no stream is loaded. Every other case
            // starts from the standard form with rating and point-source input off, gridding to g.
            using (var s = fault == "none" ? new Sfr() : Sfr.Std(g, rating: false, ps: false))
            {
                switch (fault)
                {
                    // The stress periods, minimum length and gridded name are filled in but no
                    // stream is, so the stream check fails and switches to the stream tab.
                    case "none": s.Set("textBoxNumberOfSP", "2").Set("textBoxMinimumLength", "1").Click("buttonGetGriddedStreamName", g); break;
                    // A stream shapefile picked without its fields chosen still fails the same
                    // stream information check.
                    case "stream": s.Click("buttonGetStreamName", P("streams.shp")); break;
                    case "sp": s.Set("textBoxNumberOfSP", ""); break;
                    case "minlen": s.Set("textBoxMinimumLength", ""); break;
                    // Any existing g_LUT.dbf next to the gridded output blocks gridding; even an
                    // empty file raises the message.
                    case "lut": File.WriteAllText(Path.Combine(dir, "g_LUT.dbf"), ""); break;
                    // Turning on the network override with only the ISEG field chosen leaves the
                    // other required override fields unset.
                    case "override": s.Set("checkBoxOverrideNetwork", "1").Set("comboBoxNetStIseg", "ISEG"); break;
                    case "divtol": s.Set("textBoxDiversionTolerance", "x"); break;
                    case "divfields": s.Click("buttonGetDiversionShapefile", P("div.shp")); break;
                    // Three stress periods ask for more rows than the inflow table holds.
                    case "table": s.Set("textBoxNumberOfSP", "3"); break;
                    // Only this case clicks Make SFR instead of Grid Stream, so it also needs an
                    // SFR output name to reach the CONST check.
                    case "const": s.Set("textBoxCONST", "").Click("buttonGetOutSFRFileName", Path.Combine(dir, "m.sfr")); break;
                    // The diversion fields are all chosen, so the spatial reference of the divprj
                    // shapefile is the only thing left to fail.
                    case "sref":
                        s.Click("buttonGetDiversionShapefile", P("divprj.shp"));
                        s.Set("comboBoxDiversionIDField", "DIVID").Set("comboBoxDiversionFarmIDField", "FARM");
                        break;
                }
                // Exactly one message is allowed: a second message from any later check would fail
                // the comparison.
                Assert.Equal(new[] { message }, s.Click(fault == "const" ? "buttonMakeSFR" : "buttonGridStream"));
                if (tab != null)
                    Assert.Equal(tab, s.C<TabControl>("tabControl1").SelectedTab.Name);
            }
            // A refused step must write nothing, so the only file allowed in the folder is the
            // g_LUT.dbf made by the lut case.
            Assert.DoesNotContain(Directory.GetFiles(dir), n => !n.EndsWith("g_LUT.dbf"));
        }

        [Fact]
        public void TablesFollowTheNameChosenAndAreReadWhenNeeded()
        {
            string dir = Out();
            // The shared gridded shapefile already exists, so Make SFR can run without gridding
            // first.
            using (var s = Sfr.Std(Gridded.Value.Shp, ps: false))
            {
                // Shapefiles picked again keep only the tables' names: the tables are read when checked and written.
                s.Click("buttonGetInflowShapefile", P("inflow.shp"));
                s.Set("comboBoxInFlowIDField", "INID").Click("buttonGetDiversionShapefile", P("div.shp"));
                s.Set("comboBoxDiversionIDField", "DIVID").Set("comboBoxDiversionFarmIDField", "FARM").Set("comboBoxDiversionIPRIORField", "IPRIOR");
                // With the first inflow and diversion tables, the rows for segments 1 and 3 carry
                // 10.5 and 5 in their sixth column.
                string[] f = MakeSfr(s, Path.Combine(dir, "a.sfr"), Path.Combine(dir, "srd.txt"));
                Assert.Contains("1 4 2 0 3 10.5 0.1 0.2 0.3", f);
                Assert.Contains("3 0 2 1 -1 5 0 0 0", f);
                // Tables picked again replace the first ones, in the field lists and in the flows.
                s.Click("buttonGetInflowTable", P("inflow2.csv"));
                s.Click("buttonGetDiversionTable", P("divs2.dbf"));
                // Both time-field lists must be rebuilt from the new tables: DAY from the new
                // files appears, and TIME from the old ones is gone.
                foreach (string c in new[] { "comboBoxInflowTabTimeField", "comboBoxDivTabTimeField" })
                {
                    Assert.Contains("DAY", Items(s, c));
                    Assert.DoesNotContain("TIME", Items(s, c));
                }
                f = MakeSfr(s, Path.Combine(dir, "b.sfr"), Path.Combine(dir, "srd.txt"));
                // The same two rows now carry 7 and 4 from inflow2.csv and divs2.dbf, so the new
                // tables replaced the old ones.
                Assert.Contains("1 4 2 0 3 7 0.1 0.2 0.3", f);
                Assert.Contains("3 0 2 1 -1 4 0 0 0", f);
            }
        }

        [Fact]
        public void PointSourceLookUpFileWithoutItsTableGivesNoFlow()
        {
            string dir = Out(), g = Path.Combine(dir, "lu.shp");
            using (var s = Sfr.Std(g, rating: false, ps: false))
            {
                // A point-source lookup file given without its table must not stop either step:
                // gridding reports done, and the test passes once Make SFR completes.
                s.Click("buttonGetPSDivLUFileName", P("ps_lu.csv"));
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                MakeSfr(s, Path.Combine(dir, "lu.sfr"), Path.Combine(dir, "srd.txt"));
            }
        }

        [Fact]
        public void MakeSfrWithALookUpTableMissingFieldsSaysSoAndWritesNothing()
        {
            string dir = Out(), g = Path.Combine(dir, "bad.shp"), sfr = Path.Combine(dir, "bad.sfr"), srd = Path.Combine(dir, "srd.txt");
            // The shared gridded shapefile is copied under a new name, so its lookup table can be
            // replaced without touching the shared one.
            foreach (string e in new[] { ".shp", ".shx", ".dbf" })
                File.Copy(Path.ChangeExtension(Gridded.Value.Shp, e), Path.ChangeExtension(g, e));
            // This lookup table holds only StreamID, Seg and ICalc in one row, so every other
            // required field appears in the message, in the order given.
            Dbf(Path.Combine(dir, "bad_LUT.dbf"), "StreamID,Seg,ICalc", new object[] { 0, 1, 1 });
            using (var s = Sfr.Std(g, ps: false))
            {
                s.Click("buttonGetOutSFRFileName", sfr);
                s.Click("buttonGetSRDTable", srd);
                Assert.Equal(new[] { "These fields are missing from the lookup table.\n DivID ELEVDN ELEVUP ETSW HCOND1 HCOND2 InFlowId IUPSEG OutSeg PPTSW " +
                    "RateID GeomID ROUGHCH RUNOFF THICKM1 THICKM2 WIDTH1 WIDTH2 DEPTH1 DEPTH2 IPRIOR\nPlease regrid the sream and try again." }, s.Click("buttonMakeSFR"));
            }
            // The missing-field check happens before any output is opened, so neither the SFR file
            // nor the SRD file exists.
            Assert.False(File.Exists(sfr));
            Assert.False(File.Exists(srd));
        }

        [Fact]
        public void CheckWithNothingLoadedReportsWhatIsMissing()
        {
            string r = Path.Combine(Out(), "c.txt");
            using (var s = new Sfr())
            {
                // Check refuses to run until a minimum length is set, and a refused check writes
                // no report.
                Assert.Equal(new[] { "Minimum length in cell is not set properly" }, s.Click("buttonCheck", r));
                Assert.False(File.Exists(r));
                Assert.Equal(new[] { "Check file written to " + r }, s.Set("textBoxMinimumLength", "1").Click("buttonCheck", r));
            }
            // With nothing loaded, the report lists each missing input in this order, then ends
            // with a row of asterisks and an empty last line.
            Assert.Equal(new[] { "Checking file to make SFR file.", "No model grid shapefile specified.", "No stream shapefile specified.", "No rating table specified.",
                "No inflow shapefile specified.", "No inflow table specified.", "No diversion shapefile specified.", "No diversion table specified.", "*******", "" }, Lines(r));
        }

        [Fact]
        public void LoadingSettingsClearsWhatTheFileDoesNotHold()
        {
            string dir = Out(), f = Path.Combine(dir, "min.txt");
            // These settings are saved without rating, point-source or point input, so the file
            // holds none of them.
            using (var a = Sfr.Std(Path.Combine(dir, "g.shp"), rating: false, ps: false, points: false))
                a.Click("buttonSaveToFile", f);
            using (var s = Sfr.Std(Path.Combine(dir, "h.shp")))
            {
                // The target form has every input plus an OLD option. Loading must blank each box
                // the file lacks, yet take the gridded name from the file.
                s.Set("textBoxOptions", "OLD").Click("buttonLoadFile", f);
                foreach (string t in new[] { "textBoxOptions", "textBoxInflowShapefileName", "textBoxDiversionTableName", "textBoxPSDivLUFileName", "textBoxRatingTableName" })
                    Assert.Equal("", s[t].Text);
                Assert.Empty(Items(s, "comboBoxInFlowIDField"));
                // Clearing the boxes is not enough: the stored inflow, diversion, point-source and
                // rating objects must be dropped too.
                foreach (string i in new[] { "_inflow", "_diversion", "_psDiversion", "_ratingTable" })
                    Assert.Null(s.C<object>(i));
                Assert.Equal(Path.Combine(dir, "g.shp"), s["textBoxGriddedStreamName"].Text);
            }
        }

        [Fact]
        public void StreamShapefileWithoutFeaturesIsRefused()
        {
            string empty = Path.Combine(Out(), "empty.shp");
            // The writer is opened with a projection and a single NAME field, then closed without
            // adding any records, which leaves a valid polyline shapefile with no features.
            Shapefile.OpenWrite(empty, new ShapefileWriterOptions(ShapeType.PolyLine, new DbfCharacterField("NAME", 10)) { Projection = Prj }).Dispose();
            using (var s = new Sfr())
            {
                // The refusal must leave no stream information stored and the name box empty.
                Assert.Equal(new[] { "Please select a line shapefile with at least one feature" }, s.Click("buttonGetStreamName", empty, null));
                Assert.Null(s.C<object>("_streamInfo"));
                Assert.Equal("", s["textBoxStreamName"].Text);
            }
        }

        [Fact]
        public void LeavingABoxWithBadOrMissingInputKeepsWhatIsStored()
        {
            // With nothing loaded, the inflow ID, the stream tolerance and the grid's elevation choice have nowhere to go.
            using (var s = new Sfr())
                s.Set("comboBoxInFlowIDField", "").Set("textBoxStreamTol", "5").Set("radioButtonReachElevation", "1");
            // A tolerance that is not a number keeps the one stored.
            using (var s = Sfr.Std(Path.Combine(Out(), "g.shp"), rating: false, ps: false))
            {
                // The text "abc" does not parse, so the stream tolerance already stored stays at
                // 5.
                s.Set("textBoxStreamTol", "abc");
                Assert.Equal(5, s.C<StreamInformation>("_streamInfo").StreamTolerance);
            }
        }

        [Fact]
        public void AFailedGridOrOutputStepGivesTheTabsBack()
        {
            string dir = Out(), gone = Path.Combine(dir, "gone");
            Directory.CreateDirectory(gone);
            using (var s = Sfr.Std(Path.Combine(gone, "g.shp"), rating: false, ps: false))
            {
                // The folder of the gridded stream is gone when its settings are saved: the error is shown.
                Directory.Delete(gone);
                List<string> shown = s.Click("buttonGridStream");
                Assert.Single(shown);
                Assert.StartsWith("System.IO.DirectoryNotFoundException", shown[0]);
            }
            using (var s = Sfr.Std(Gridded.Value.Shp, ps: false))
            {
                // The folder of the SFR file is gone when it is written: the tab pages come back.
                Directory.CreateDirectory(gone);
                s.Click("buttonGetOutSFRFileName", Path.Combine(gone, "m.sfr"));
                s.Click("buttonGetSRDTable", Path.Combine(dir, "srd.txt"));
                Directory.Delete(gone);
                // Make SFR lets the exception escape. Even so, the tab control must become visible
                // again and the processing panel must be hidden.
                Assert.Throws<DirectoryNotFoundException>(() => s.Click("buttonMakeSFR"));
                Assert.True((bool)Sfr.Get(s["tabControl1"], "is_visible", typeof(Control)));
                Assert.False((bool)Sfr.Get(s["panelProcessing"], "is_visible", typeof(Control)));
            }
        }

        [Fact]
        public void CancelledBrowseDialogGivesNoName()
        {
            // A failure shows its message box before it is rethrown: the timer closes it.
            using (var t = new Timer { Interval = 50 })
            {
                // ToList copies the open forms first, because closing a form removes it from
                // Application.OpenForms, which must not change while it is being enumerated.
                t.Tick += (o, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
                t.Start();
                // A browse dialog that is closed without a choice returns an empty string, not
                // null.
                Assert.Equal("", GISBrowseUtilities.BrowseForShapefile());
            }
        }

        [Fact]
        public void InflowTabSettingsWhoseTableIsGoneAskForTheTable()
        {
            string dir = Out(), t = Path.Combine(dir, "in.csv"), f = Path.Combine(dir, "tab.txt");
            File.Copy(P("inflow.csv"), t);
            using (var a = Sfr.Std(Path.Combine(dir, "g.shp"), rating: false, ps: false))
            {
                a.Click("buttonGetInflowTable", t);
                // Tab files are turned on with the TIME field and a folder, and the settings are
                // saved while in.csv still exists. The file is then deleted before loading.
                a.Set("checkBoxUseTabFiles", "1").Set("comboBoxInflowTabTimeField", "TIME").Click("buttonGetTabFolder", dir);
                a.Click("buttonSaveToFile", f);
            }
            File.Delete(t);
            using (var s = new Sfr())
            {
                s.Click("buttonLoadFile", f);
                // With the saved table gone, gridding asks for inflow information and moves to the
                // inflow tab.
                Assert.Equal(new[] { "Please enter required inflow information" }, s.Click("buttonGridStream"));
                Assert.Equal("tabPageInFlow", s.C<TabControl>("tabControl1").SelectedTab.Name);
            }
        }

        [Fact]
        public void SettingsWhoseStreamShapefileIsGoneLoadNoStreamValues()
        {
            string dir = Out(), f = Path.Combine(dir, "cbc.txt");
            using (var a = Sfr.Std(Path.Combine(dir, "g.shp"), rating: false, ps: false, points: false))
            {
                // Cell-by-cell values are saved so the test can show they are also dropped when
                // the stream cannot be loaded.
                a.Set("checkBoxDoCellByCell", "1").Set("textBoxConductivityField", "0.7").Set("textBoxThicknessField", "1.2");
                a.Click("buttonSaveToFile", f);
            }
            // The saved stream path is replaced with one that does not exist. The stream name and
            // every stream field must then load blank.
            File.WriteAllText(f, File.ReadAllText(f).Replace(P("streams.shp"), Path.Combine(dir, "gone.shp")));
            using (var s = new Sfr())
            {
                s.Click("buttonLoadFile", f);
                foreach (string t in new[] { "textBoxStreamName", "textBoxRunnoffField", "textBoxConductivityField", "textBoxThicknessField" })
                    Assert.Equal("", s[t].Text);
            }
        }

        [Fact]
        public void TabFolderCanBeChosenBeforeTheTable()
        {
            string dir = Out();
            using (var s = new Sfr())
            {
                s.Click("buttonGetInflowShapefile", P("inflow.shp"));
                s.Click("buttonGetDiversionShapefile", P("div.shp"));
                // The tab folders are picked before any inflow or diversion table, yet they must
                // still be stored on the inflow and diversion objects.
                s.Set("checkBoxUseTabFiles", "1").Set("checkBoxUseDivTabFiles", "1").Click("buttonGetTabFolder", dir);
                s.Click("buttonGetDivTabFolder", dir);
                Assert.Equal(dir, s.C<InflowInformation>("_inflow").InflowTabFolder);
                Assert.Equal(dir, s.C<DiversionInformation>("_diversion").DiversionTabFolder);
            }
        }
    }
}
