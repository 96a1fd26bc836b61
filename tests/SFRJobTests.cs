/*
 * Drives the SFR-OWHM form through the Sfr helper on TestData's small inputs and checks what each
 * button writes: gridded stream shapefiles with their _LUT.dbf and _saveFile.txt, the SFR file,
 * the semi-routed deliveries table, tab files, check reports and saved settings. Gridded runs the
 * standard gridding once and several tests reuse its shapefile, while the others grid into files
 * of their own. The expected lines all trace the same data: segment 1 runs along row 1, segment 2
 * goes down column 3 into row 2, and segment 3 is diversion D1 taken from segment 1. Inflow IN1
 * gives 10.5 then 11, and D1 gives 5 then 6.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MakeSFRPackageClasses;
using NetTopologySuite.Geometries;
using NewMakeSFRPackage_OWHM;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>Each SFR job run once through the form on the small data of TestData, asserting on the files it writes.</summary>
    public class SFRJobTests
    {
        /// <summary>The standard inputs (rating table, inflow, diversion, no point-source files) gridded once.</summary>
        internal static readonly Lazy<(string Shp, List<string> Shown)> Gridded = new Lazy<(string, List<string>)>(() =>
        {
            // Lazy runs this once for the class and keeps both the path and the boxes the gridding
            // showed, so later tests assert on that first run without gridding again. The form is
            // disposed at once, and only its files are kept.
            string g = Path.Combine(Out(), "g.shp");
            using (var s = Sfr.Std(g, ps: false))
                return (g, s.Click("buttonGridStream"));
        });

        /// <summary>
        /// Items come as text in the combo's order, and the tests compare them as ordered arrays.
        /// </summary>
        internal static string[] Items(Sfr s, string combo) => s.C<ComboBox>(combo).Items.Cast<object>().Select(o => o.ToString()).ToArray();

        /// <summary>The named values of a table row as "k=v k=v".</summary>
        internal static string Pick(Dictionary<string, string> row, string keys) => string.Join(" ", keys.Split(' ').Select(k => k + "=" + row[k]));

        /// <summary>The LUT rows by StreamID, each as Pick of the keys.</summary>
        internal static string[] Lut(string shp, string keys) => Rows(Path.ChangeExtension(shp, null) + "_LUT.dbf")
            .OrderBy(r => int.Parse(r["StreamID"])).Select(r => Pick(r, keys)).ToArray();

        /// <summary>The gridded cells as "Seg,Reach,Layer,Row,Col,StrLength,Elevation", by segment and reach.</summary>
        internal static string[] Cells(string shp) => Rows(shp).Select(r => string.Join(",", "Seg Reach Layer Row Col StrLength Elevation".Split(' ').Select(k => r[k])))
            .OrderBy(c => int.Parse(c.Split(',')[0])).ThenBy(c => int.Parse(c.Split(',')[1])).ToArray();

        /// <summary>Picks the output names through their dialogs and clicks Make SFR-OWHM; returns the file's lines without the dated first line.</summary>
        internal static string[] MakeSfr(Sfr s, string sfr, string srd)
        {
            // The second argument is the name the dialog returns. Make SFR-OWHM must then show
            // exactly one box naming both outputs before the file is read.
            s.Click("buttonGetOutSFRFileName", sfr);
            s.Click("buttonGetSRDTable", srd);
            Assert.Equal(new[] { "Finished outputing SFR-OWHM package to " + sfr + "\nand outputing semi-routed deliveries table to " + srd }, s.Click("buttonMakeSFR"));
            return Lines(sfr).Skip(1).ToArray();
        }

        /// <summary>
        /// The Resources class and its properties are not public, hence NonPublic. The expected
        /// text comes from the form's own resource.
        /// </summary>
        static string Res(string name) => (string)typeof(FormMakeSFR_OWHM).Assembly.GetType("NewMakeSFRPackage_OWHM.Properties.Resources")
            .GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        [Fact]
        public void StreamShapefileFillsTheFieldListsAndRefusesPointsAndZ()
        {
            using (var s = new Sfr())
            {
                // The point shapefile and the Z-aware one are refused, each with its box, before
                // the line shapefile is taken, so only that name reaches the text box.
                Assert.Equal(new[] { "Please select a line shapefile", Res("ZAwareErrorMessage") },
                    s.Click("buttonGetStreamName", P("inflow.shp"), P("streamsz.shp"), P("streams.shp")));
                Assert.Equal(P("streams.shp"), s["textBoxStreamName"].Text);
                string[] fields = "NAME ROUGH WIDTH RATEID GEOMID ISEG IUP IOUT ELUP ELDN DIVID INFID".Split(' ');
                // Intersect keeps the combo's order, so each of these combos must hold all twelve
                // fields in this order, possibly among others.
                foreach (string c in new[] { "comboBoxRunnoffField", "comboBoxUpWidthField", "comboBoxDnDepth2", "comboBoxUZ_EPS", "comboBoxNetStIseg", "comboBoxNetInFlowID" })
                    Assert.Equal(fields, Items(s, c).Intersect(fields));
                Assert.Equal(new[] { "NAME", "RATEID", "GEOMID", "DIVID", "INFID" }, Items(s, "comboBoxRatingTableIDField"));
                Assert.Equal(new[] { "ISEG", "IUP", "IOUT" }, Items(s, "comboBoxOutStreamSeg"));

                var info = s.C<StreamInformation>("_streamInfo");
                // Set returns the helper, so calls chain. Picking ROUGH makes roughness a field;
                // typing 0.05 afterwards turns it into a constant and clears the combo's selection
                // to index -1.
                s.Set("comboBoxRoughnessField", "ROUGH").Set("textBoxStreamTol", "2.5").Set("checkBoxDoCellByCell", "1");
                Assert.Equal("Field:ROUGH", info.Roughness.ToString());
                s.Set("textBoxRoughnessField", "0.05");
                Assert.Equal("Constant:0.05", info.Roughness.ToString());
                Assert.Equal(-1, s.C<ComboBox>("comboBoxRoughnessField").SelectedIndex);
                Assert.Equal(2.5, info.StreamTolerance);
                Assert.True(info.DoCellByCell);
            }
        }

        [Fact]
        public void ModelGridMapsLayerRowColumnAndElevation()
        {
            using (var s = new Sfr())
            {
                // streams.shp is refused as not a polygon shapefile before grid.shp is taken.
                Assert.Equal(new[] { "Please select a polygon shapefile" }, s.Click("buttonGetModelGrid", P("streams.shp"), P("grid.shp")));
                Assert.Equal(P("grid.shp"), s["textBoxModelGridShapefileName"].Text);
                foreach (string c in new[] { "comboBoxLayerField", "comboBoxRowField", "comboBoxColumnField" })
                    Assert.Equal(new[] { "LAY", "ROW", "COL" }, Items(s, c));
                // The elevation combo holds LAY, ROW, COL and ELEV in that order among its items,
                // while the three combos above hold exactly LAY, ROW and COL.
                Assert.Equal(new[] { "LAY", "ROW", "COL", "ELEV" }, Items(s, "comboBoxElevationField").Intersect(new[] { "LAY", "ROW", "COL", "ELEV" }));
                s.Set("comboBoxLayerField", "LAY").Set("comboBoxRowField", "ROW").Set("comboBoxColumnField", "COL").Set("comboBoxElevationField", "ELEV");
                var m = s.C<ModelInformation>("_model");
                Assert.True(m.hasRequiredFields());
                Assert.Equal("LAY ROW COL ELEV", string.Join(" ", m.LayerFieldName, m.RowFieldName, m.ColumnFieldName, m.ElevationFieldName));
            }
        }

        [Fact]
        public void RatingAndGeometryTablesLoadPickAndClear()
        {
            using (var s = new Sfr())
            {
                s.Click("buttonGetRatingTable", P("rating.dbf"));
                Assert.Equal(P("rating.dbf"), s["textBoxRatingTableName"].Text);
                Assert.Equal(new[] { "RID" }, Items(s, "comboBoxRatingIDField"));
                s.Set("comboBoxRatingIDField", "RID").Set("comboBoxFlowField", "FLOW").Set("comboBoxDepthField", "DEPTH").Set("comboBoxWidthField", "WIDTH");
                Assert.True(s.C<RatingTableInformation>("_ratingTable").hasRequiredFields());
                // The geometry table is loaded after the rating fields are set and checked; its ID
                // combo likewise lists only GID.
                s.Click("buttonGetGeometryTable", P("geom.dbf"));
                Assert.Equal(new[] { "GID" }, Items(s, "comboBoxGeomIDField"));
                s.Set("comboBoxGeomIDField", "GID").Set("comboBoxGeomDistanceField", "DIST").Set("comboBoxGeomHeightField", "HGT");
                Assert.True(s.C<GeometryTableInformatiom>("_geomTable").hasRequiredFields());

                // The caption is read after loading, so clearing must leave the button text as it
                // was, set both fields to null, and empty both text boxes and all seven combos.
                string caption = s["buttonGetRatingTable"].Text;
                s.Click("buttonClearRatingTableInfo");
                s.Click("buttonClearGeometry");
                Assert.Null(s.C<object>("_ratingTable"));
                Assert.Null(s.C<object>("_geomTable"));
                Assert.Equal(caption, s["buttonGetRatingTable"].Text);
                foreach (string t in new[] { "textBoxRatingTableName", "textBoxGeomTableName" })
                    Assert.Equal("", s[t].Text);
                foreach (string c in new[] { "comboBoxRatingIDField", "comboBoxFlowField", "comboBoxDepthField", "comboBoxWidthField", "comboBoxGeomIDField", "comboBoxGeomDistanceField", "comboBoxGeomHeightField" })
                    Assert.Empty(Items(s, c));
            }
        }

        [Fact]
        public void GridStreamWritesCellsReachesAndLookUpTable()
        {
            string g = Gridded.Value.Shp;
            // The first gridding run showed only the done message.
            Assert.Equal(new[] { "Done making gridded stream " + g }, Gridded.Value.Shown);
            // One line per reach. Segment 1 crosses row 1 in columns 1 to 3 (lengths 80, 100, 50;
            // elevations 100, 90, 80). Segment 2 goes from row 1 to row 2 in column 3. Segment 3
            // is a single cell of length 1 in row 1, column 3.
            Assert.Equal(new[] { "1,1,1,1,1,80,100", "1,2,1,1,2,100,90", "1,3,1,1,3,50,80", "2,1,1,1,3,50,80", "2,2,1,2,3,70,50", "3,1,1,1,3,1,80" }, Cells(g));
            // Slope is compared to 4 decimals only.
            Assert.Equal(0.1222, double.Parse(Rows(g).Single(r => r["Seg"] == "1" && r["Reach"] == "2")["Slope"]), 4);
            // By StreamID: segment 1 has rating table R1 (ICalc 4) and inflow IN1, and flows to 2.
            // Segment 2 ends the network (OutSeg 0). Segment 3 is diversion D1 from segment 1
            // (IUPSEG 1, farm 1, DivOID 0) and also flows to 2.
            Assert.Equal(new[]
            {
                "Seg=1 ICalc=4 OutSeg=2 IUPSEG=0 DivOID=-1 DivID= FarmID=-1 InFlowID=IN1 RateID=R1 RUNOFF=0.1 ROUGHCH=0.03 HCOND1=1.5 THICKM2=2 WIDTH1=12 WIDTH2=16 ELEVUP=100 ELEVDN=80",
                "Seg=2 ICalc=1 OutSeg=0 IUPSEG=0 DivOID=-1 DivID= FarmID=-1 InFlowID= RateID= RUNOFF=0.1 ROUGHCH=0.04 HCOND1=1.5 THICKM2=2 WIDTH1=14 WIDTH2=16 ELEVUP=80 ELEVDN=50",
                "Seg=3 ICalc=0 OutSeg=2 IUPSEG=1 DivOID=0 DivID=D1 FarmID=1 InFlowID= RateID= RUNOFF=0 ROUGHCH=0.001 HCOND1=0 THICKM2=1 WIDTH1=10 WIDTH2=10 ELEVUP=80 ELEVDN=-120",
            }, Lut(g, "Seg ICalc OutSeg IUPSEG DivOID DivID FarmID InFlowID RateID RUNOFF ROUGHCH HCOND1 THICKM2 WIDTH1 WIDTH2 ELEVUP ELEVDN"));
            // The save file lies beside the gridded shapefile as <name>_saveFile.txt and names the
            // inputs used.
            string[] save = Lines(Path.ChangeExtension(g, null) + "_saveFile.txt");
            Assert.Contains("Gridded Stream Name=" + g, save);
            Assert.Contains("Stream Shapefile Name=" + P("streams.shp"), save);
            Assert.Contains("Inflow Table Name=" + P("inflow.csv"), save);
        }

        [Fact]
        public void MakeSfrWritesTheOwhmFileAndTheSemiRoutedDeliveriesTable()
        {
            string dir = Out(), sfr = Path.Combine(dir, "m.sfr"), srd = Path.Combine(dir, "srd.txt"), g = Gridded.Value.Shp;
            using (var s = Sfr.Std(g, ps: false))
            {
                // The two option lines become the BEGIN OPTIONS block.
                s.Set("textBoxOptions", "OPT1\nOPT2");
                // One period's segment data. Segment 1 has ICALC 4, three rating points and flow
                // 10.5, followed by its upstream and downstream lines and the rating table's flow,
                // depth and width rows. Segment 2 has ICALC 1, roughness 0.04 and widths 14 and
                // 16. Segment 3 is the diversion with IUPSEG 1, IPRIOR -1 and flow 5.
                string[] seg = { "1 4 2 0 3 10.5 0.1 0.2 0.3", "   1.5 1 100", "   2.5 2 80", "   5,10,20", "   0.5,1,1.5", "   4,5,6",
                    "2 1 0 0 0 0.1 0.2 0.3 0.04", "   1.5 1 80 14", "   2.5 2 50 16", "3 0 2 1 -1 5 0 0 0", "   0 1 80 10 1", "   0 1 -120 10 1" };
                // NSTRM 8 is the 5 reaches of segments 1 and 2 plus segment 3 written as three
                // reaches of length 1, with tops 79.5, 79 and 78.5. Period 2 repeats the segments
                // with inflow 11 instead of 10.5 and diversion 6 instead of 5.
                Assert.Equal(new[]
                {
                    "# Using model polygon shapefile " + P("grid.shp"), "# Using stream line shapefile " + P("streams.shp"),
                    "# Using inflow point shapefile " + P("inflow.shp") + " and inflow table " + P("inflow.csv"),
                    "# Using diversion point shapefile " + P("div.shp") + " and diversion table " + P("divs.dbf"),
                    "# Using rating table " + P("rating.dbf"), "# Using gridded stream polygon shapefile " + g, "#",
                    "BEGIN OPTIONS", "OPT1", "OPT2", "END", "#", "TABNOPRINT 0", "8 3 0 0 1 0.0001 0 0",
                    "1 1 1 1 1 80 100", "1 1 2 1 2 100 90", "1 1 3 1 3 50 80", "1 1 3 2 1 50 80", "1 2 3 2 2 70 50",
                    "1 1 3 3 1 1 79.5", "1 1 3 3 2 1 79", "1 1 3 3 3 1 78.5", "3 0 0",
                }.Concat(seg).Concat(new[] { "3 0 0" }).Concat(seg.Select(l => l.Replace(" 10.5 ", " 11 ").Replace("-1 5 ", "-1 6 "))).Concat(new[] { "" }),
                    MakeSfr(s, sfr, srd));
            }
            Assert.Equal(new[] { "1,0,0,3,3", "2,0,0,0,0", "" }, Lines(srd));
            // Without point-source files, no _PSTable.txt is written beside the SFR file.
            Assert.False(File.Exists(Path.Combine(dir, "m_PSTable.txt")));
        }

        [Fact]
        public void MakeSfrCellByCellWithDocumentation()
        {
            string dir = Out(), g = Path.Combine(dir, "cbc.shp");
            using (var s = Sfr.Std(g, rating: false, ps: false, points: false))
            {
                // Thickness 1.2 and conductivity 0.7 end up at the end of every reach line.
                s.Set("checkBoxDoCellByCell", "1").Set("textBoxConductivityField", "0.7").Set("textBoxThicknessField", "1.2")
                    .Set("textBoxUpDepth2", "0.5").Set("textBoxDnDepth2", "0.6").Set("checkBoxAddDocumentation", "1");
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                string[] f = MakeSfr(s, Path.Combine(dir, "cbc.sfr"), Path.Combine(dir, "srd.txt"));
                // Data keeps the part of a line before its *** documentation.
                string Data(string l) => l.Split(new[] { "***" }, StringSplitOptions.None)[0].Trim();
                int i = Array.FindIndex(f, l => l.Contains("(Part 1c)"));
                Assert.Equal("TABNOPRINT 0", Data(f[i - 1]));
                // NSTRM -5, with ISFROPT 1 last, means five reaches with properties given per
                // reach. NSS is 2 because points: false brings no diversion.
                Assert.Equal("-5 2 0 0 1 0.0001 0 0 1", Data(f[i]));
                Assert.EndsWith("*** (Part 1c) NSTRM, NSS, NSFRPAR, NPARSEG, CONST, DLEAK, ISTCB1, ISTCB2, ISFROPT", f[i]);
                // Token 7, the slope, is dropped before comparing, so only the other reach values
                // must match.
                Assert.Equal(new[] { "1 1 1 1 1 80 100 1.2 0.7", "1 1 2 1 2 100 90 1.2 0.7", "1 1 3 1 3 50 80 1.2 0.7", "1 1 3 2 1 50 80 1.2 0.7", "1 2 3 2 2 70 50 1.2 0.7" },
                    f.Skip(i + 1).Take(5).Select(l => Data(l).Split(' ')).Select(t => string.Join(" ", t.Take(7).Concat(t.Skip(8)))));
                Assert.EndsWith("*** (Part 2) KRCH IRCH JRCH ISEG IREACH RCHLEN STRTOP SLOPE STRTHICK STRHC1", f[i + 1]);
                // Segment 1 has no rating table here, so it is ICALC 1 with roughness 0.03 and
                // flow 0. Each segment line is followed by its WIDTH1 and WIDTH2 lines.
                Assert.Equal(new[] { "2 0 0", "1 1 2 0 0 0.1 0.2 0.3 0.03", "12", "16", "2 1 0 0 0 0.1 0.2 0.3 0.04", "14", "16", "2 0 0" }, f.Skip(i + 6).Take(8).Select(Data));
                // Offsets: i+1 to i+5 are the reaches, i+6 period 1's ITMP, i+7 segment 1, i+8 its
                // WIDTH1 and i+13 period 2's Part 5 line.
                Assert.EndsWith("*** SP 2 (Part 5) ITMP IRDFLG IPTFLG", f[i + 13]);
                Assert.EndsWith("*** (Part 6b) WIDTH1", f[i + 8]);
            }
        }

        [Fact]
        public void InflowAndDiversionTabFilesAreWritten()
        {
            // Inflow and diversion tab files go to separate folders, so the diversion folder's
            // files can be checked alone.
            string dir = Out(), it = Directory.CreateDirectory(Path.Combine(dir, "in")).FullName, dt = Directory.CreateDirectory(Path.Combine(dir, "div")).FullName;
            using (var s = Sfr.Std(Path.Combine(dir, "g.shp")))
            {
                s.Click("buttonGridStream");
                s.Set("checkBoxUseTabFiles", "1").Set("checkBoxUseDivTabFiles", "1");
                // Turning tab files on fills the unit numbers 400 and 600.
                Assert.Equal("400 600", s["textBoxInflowUnitNum"].Text + " " + s["textBoxDivUnitNum"].Text);
                s.Click("buttonGetTabFolder", it);
                s.Click("buttonGetDivTabFolder", dt);
                s.Set("comboBoxInflowTabTimeField", "TIME").Set("comboBoxDivTabTimeField", "TIME");
                // The point-source diversion PS1 (segment 4) has no tab file: its flow comes from its own table.
                string[] f = MakeSfr(s, Path.Combine(dir, "t.sfr"), Path.Combine(dir, "srd.txt"));
                // Two segments have tab files: segment 1 (IN1) on unit 400 and segment 3 (D1) on
                // unit 600. Skip(8) passes the lines before TABFILE.
                Assert.Equal(new[] { "TABFILE 2 0 IGNORE_TIME SPBASIS", "1     EXTERNAL 400", "3     EXTERNAL 600", "TABNOPRINT 2", "1     1        1.0", "3     3        1.0" },
                    f.Skip(8).Take(6));
                // With tab files, the segment lines carry flow 0.1 in place of 10.5 and 5.
                // Point-source segment 4 keeps 3.5 and 4 from its own table.
                Assert.Contains("1 4 2 0 3 0.1 0.1 0.2 0.3", f);
                Assert.Contains("3 0 2 1 -1 0.1 0 0 0", f);
                Assert.Equal(new[] { "4 0 5 0 0 3.5 0 0 0", "4 0 5 0 0 4 0 0 0" }, f.Where(l => l.StartsWith("4 0 5")));
                s.Set("checkBoxUseTabFiles", "0");
                // With inflow tab files off, only the diversion's tab file is left.
                Assert.Equal(new[] { "TABFILE 1 0 IGNORE_TIME SPBASIS", "3     EXTERNAL 600", "TABNOPRINT 1", "3     3        1.0" },
                    MakeSfr(s, Path.Combine(dir, "d.sfr"), Path.Combine(dir, "srd.txt")).Skip(8).Take(4));
                // Clearing also empties the diversion unit box and unchecks both tab options.
                s.Click("buttonClearInflowInfo");
                s.Click("buttonClearDiversionInfo");
                Assert.Null(s.C<object>("_inflow") ?? s.C<object>("_diversion"));
                Assert.Equal("|||", string.Join("|", new[] { "textBoxInflowShapefileName", "textBoxTabFolder", "textBoxDiversionTableName", "textBoxDivUnitNum" }.Select(c => s[c].Text)));
                Assert.False(s.C<CheckBox>("checkBoxUseTabFiles").Checked || s.C<CheckBox>("checkBoxUseDivTabFiles").Checked);
                Assert.Empty(Items(s, "comboBoxDiversionIDField"));
            }
            // Each tab file holds time,flow per period (times 0 and 30), and NameAdd.txt holds the
            // name-file line that ties the unit to that file.
            Assert.Equal(new[] { "0,10.5", "30,11", "" }, Lines(Path.Combine(it, "IN1.txt")));
            Assert.Equal(new[] { "data 400 IN1.txt", "" }, Lines(Path.Combine(it, "NameAdd.txt")));
            Assert.Equal(new[] { "0,5", "30,6", "" }, Lines(Path.Combine(dt, "D1.txt")));
            Assert.Equal(new[] { "data 600 D1.txt", "" }, Lines(Path.Combine(dt, "NameAdd.txt")));
            Assert.Equal(new[] { "D1.txt", "NameAdd.txt" }, Directory.GetFiles(dt).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void PointSourceDiversionsGridWriteTheirTableAndClear()
        {
            string dir = Out(), g = Path.Combine(dir, "ps.shp");
            using (var s = Sfr.Std(g, rating: false))
            {
                // The standard setup fills both point-source files.
                Assert.Equal(P("ps_lu.csv") + " " + P("ps.csv"), s["textBoxPSDivLUFileName"].Text + " " + s["textBoxPSDivTableFileName"].Text);
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                // Skip(3) passes the three stream segments. PS1 is segment 4 (DivOID -3, farm 2)
                // and flows to segment 5 (DivOID -2), which ends the network.
                Assert.Equal(new[] { "Seg=4 DivOID=-3 DivID=PS1 FarmID=2 OutSeg=5", "Seg=5 DivOID=-2 DivID= FarmID=2 OutSeg=0" },
                    Lut(g, "Seg DivOID DivID FarmID OutSeg").Skip(3));
                // Both point-source reaches hold -1 for layer, row, column and elevation, and
                // length 1.
                Assert.Equal(new[] { "4,1,-1,-1,-1,1,-1", "5,1,-1,-1,-1,1,-1" }, Cells(g).Skip(6));
                string[] f = MakeSfr(s, Path.Combine(dir, "ps.sfr"), Path.Combine(dir, "srd.txt"));
                Assert.Contains("4 0 5 0 0 3.5 0 0 0", f);
                // In the SFR file, segment 4's reach is written in layer 1, row 1, column 1 with
                // length 1 and top -1.5.
                Assert.Contains("1 1 1 4 1 1 -1.5", f);
                // The table is named from the SFR file: ps.sfr gives ps_PSTable.txt.
                Assert.Equal(new[] { "DiversionID,Segment", "PS1,4", "" }, Lines(Path.Combine(dir, "ps_PSTable.txt")));
                Assert.Equal(new[] { "1,0,0,3,3", "2,0,0,5,3", "" }, Lines(Path.Combine(dir, "srd.txt")));

                s.Click("buttonClearPSDiversionInfo");
                Assert.Equal(" ", s["textBoxPSDivLUFileName"].Text + " " + s["textBoxPSDivTableFileName"].Text);
                Assert.Null(s.C<object>("_psDiversion"));
                // After clearing, segment 4 is still in the gridded file but gets flow 0, and no
                // table is written.
                Assert.Contains("4 0 5 0 0 0 0 0 0", MakeSfr(s, Path.Combine(dir, "nops.sfr"), Path.Combine(dir, "srd2.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "nops_PSTable.txt")));
            }
        }

        [Fact]
        public void NetworkOverrideTakesSegmentsFromStreamFields()
        {
            string g = Path.Combine(Out(), "or.shp");
            using (var s = Sfr.Std(g, rating: false, ps: false, points: false))
            {
                // Override takes the network from stream fields and enables its group box.
                s.Set("checkBoxOverrideNetwork", "1");
                Assert.True(s["groupBoxNetwork"].Enabled);
                s.Set("comboBoxNetStIseg", "ISEG").Set("comboBoxNetStIupseg", "IUP").Set("comboBoxNetStOutseg", "IOUT").Set("comboBoxNetStElevup", "ELUP")
                    .Set("comboBoxNetStElevdn", "ELDN").Set("comboBoxNetDivID", "DIVID").Set("comboBoxNetInFlowID", "INFID");
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
            }
            // By StreamID: stream 1 gets segment 2 from ISEG and flows to segment 1. Elevations
            // come from ELUP and ELDN (99/81 and 79/51) rather than the grid's 100/80 and 80/50.
            Assert.Equal(new[] { "Seg=2 OutSeg=1 IUPSEG=0 InFlowID=IN1 ELEVUP=99 ELEVDN=81", "Seg=1 OutSeg=0 IUPSEG=0 InFlowID= ELEVUP=79 ELEVDN=51" },
                Lut(g, "Seg OutSeg IUPSEG InFlowID ELEVUP ELEVDN"));
            // The cells carry the new numbers, so segment 1 is now the stream in column 3.
            Assert.Equal(new[] { "1,1,1,1,3,50,80", "1,2,1,2,3,70,50", "2,1,1,1,1,80,100", "2,2,1,1,2,100,90", "2,3,1,1,3,50,80" }, Cells(g));
        }

        /// <summary>Saves the standard settings (no rating table nor point-source files; inflow and diversion only with UZ), sets UZ, adds the extra text.</summary>
        static string Settings(string dir, string gridded, bool uz, string extra)
        {
            string f = Path.Combine(dir, "set.txt");
            using (var a = Sfr.Std(gridded, rating: false, ps: false, points: uz))
                a.Click("buttonSaveToFile", f);
            // bool prints True or False, so with uz false the Replace changes nothing. The extra
            // section is appended after the saved text.
            File.WriteAllText(f, File.ReadAllText(f).Replace("UZ=False", "UZ=" + uz) + extra);
            return f;
        }

        [Fact]
        public void LakesFromASettingsFileLinkTheStreamToTheLake()
        {
            string dir = Out(), g = Path.Combine(dir, "lake.shp");
            // The appended lake section names the lake shapefile, its into-lake and from-lake
            // segment fields, and a search tolerance of 10.
            string f = Settings(dir, Path.Combine(dir, "x.shp"), false, "###Lake Information\nLake Shapefile Name=" + P("lake.shp") +
                "\nLake Segment Number Into Lake=TOLAKE\nLake Segment Number From Lake=FROMLAKE\nLake Search Tolerance=10\n");
            using (var s = new Sfr())
            {
                s.Click("buttonLoadFile", f);
                Assert.Equal(P("lake.shp") + " TOLAKE FROMLAKE", string.Join(" ", new[] { "textBoxLakeShapefileName", "comboBoxLakeToField", "comboBoxLakeFromField" }.Select(c => s[c].Text)));
                // The gridded name loaded from the settings (x.shp) is replaced before gridding.
                s.Click("buttonGetGriddedStreamName", g);
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
            }
            // In SFR2 a negative OUTSEG or IUPSEG refers to a lake, so segment 1's outflow and
            // upstream links now point at lakes instead of segment 2.
            Assert.Equal(new[] { "Seg=1 OutSeg=-1 IUPSEG=-2", "Seg=2 OutSeg=0 IUPSEG=0" }, Lut(g, "Seg OutSeg IUPSEG"));
        }

        [Fact]
        public void UnsaturatedZoneFromASettingsFileWritesTheUzFile()
        {
            string dir = Out(), g = Path.Combine(dir, "uz.shp");
            // The UZ section sets NSTRAIL 10, ISUZN 1 and NSFRESETS 30, and a constant for each
            // unsaturated-zone reach property.
            string f = Settings(dir, g, true, "###UZ Information\nNSTRAIL=10\nISUZN=1\nNSFRESETS=30\nThickness=Constant:1\nConductivity=Constant:0.5\n" +
                "THTS=Constant:0.3\nTHTI=Constant:0.2\nEPS=Constant:3.5\nUHC=Constant:0.4\n");
            using (var s = new Sfr())
            {
                s.Click("buttonLoadFile", f);
                Assert.True(s.C<CheckBox>("checkBoxUseUZ").Checked);
                Assert.Equal("10 1 30", s["textBoxNSTRAIL"].Text + " " + s["textBoxISUZN"].Text + " " + s["textBoxNSFRESETS"].Text);
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                string[] l = MakeSfr(s, Path.Combine(dir, "uz.sfr"), Path.Combine(dir, "srd.txt"));
                int i = Array.IndexOf(l, "REACHINPUT");
                // After REACHINPUT the UZ file is comma separated: NSTRM 6, NSS 3, ISFROPT 3, then
                // NSTRAIL 10, ISUZN 1 and NSFRESETS 30.
                Assert.Equal("6, 3, 0, 0, 1, 0.0001, 0, 0, 3, 10, 1, 30, 0", l[i + 1]);
                // Here segment 3 is one reach, and its line gets 0.1 and 0.001 values instead of
                // the constants. Token 7, the slope, is dropped.
                Assert.Equal(new[] { "1, 1, 1, 1, 1, 80, 100, 1, 0.5, 0.3, 0.2, 3.5, 0.4", "1, 1, 2, 1, 2, 100, 90, 1, 0.5, 0.3, 0.2, 3.5, 0.4",
                    "1, 1, 3, 1, 3, 50, 80, 1, 0.5, 0.3, 0.2, 3.5, 0.4", "1, 1, 3, 2, 1, 50, 80, 1, 0.5, 0.3, 0.2, 3.5, 0.4",
                    "1, 2, 3, 2, 2, 70, 50, 1, 0.5, 0.3, 0.2, 3.5, 0.4", "1, 1, 3, 3, 1, 1, 80, 0.1, 0.001, 0.001, 0.001, 3.5, 0.001" },
                    l.Skip(i + 2).Take(6).Select(r => r.Split(new[] { ", " }, StringSplitOptions.None)).Select(t => string.Join(", ", t.Take(7).Concat(t.Skip(8)))));
                // Without a rating table, segment 1 is ICALC 1 with flow 10.5, and its widths are
                // indented lines.
                Assert.Equal(new[] { "3 0 0", "1 1 2 0 10.5 0.1 0.2 0.3 0.03", "   12", "   16", "2 1 0 0 0 0.1 0.2 0.3 0.04", "   14", "   16", "3 0 2 1 -1 5 0 0 0" },
                    l.Skip(i + 8).Take(8));
            }
        }

        static string State(Sfr s, string n)
        {
            Control c = s[n];
            // The state compared for one control: check or radio state, numeric value, combo text
            // with all its items, or box text, each followed by Enabled.
            string v = c is CheckBox k ? k.Checked.ToString() : c is RadioButton r ? r.Checked.ToString() : c is NumericUpDown u ? u.Value.ToString()
                : c is ComboBox ? c.Text + "|" + string.Join(",", Items(s, n)) : c is TextBoxBase ? c.Text : "";
            return v + "|" + c.Enabled;
        }

        [Fact]
        public void SavedSettingsLoadIntoAFreshFormAsTheyWere()
        {
            string dir = Out(), f1 = Path.Combine(dir, "a.txt"), f2 = Path.Combine(dir, "b.txt");
            using (var a = Sfr.Std(Path.Combine(dir, "g.shp")))
            {
                a.Set("checkBoxUseTabFiles", "1").Set("comboBoxInflowTabTimeField", "TIME").Click("buttonGetTabFolder", dir);
                a.Set("textBoxOptions", "OPT1\nOPT2").Set("checkBoxAddDocumentation", "1");
                a.Click("buttonGetOutSFRFileName", Path.Combine(dir, "m.sfr"));
                a.Click("buttonGetSRDTable", Path.Combine(dir, "srd.txt"));
                a.Click("buttonSaveToFile", f1);
                using (var b = new Sfr())
                {
                    b.Click("buttonLoadFile", f1);
                    // Every field of the form that holds a control is found by reflection. A
                    // control that the save file misses is listed with both of its states.
                    var names = typeof(FormMakeSFR_OWHM).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(x => typeof(Control).IsAssignableFrom(x.FieldType)).Select(x => x.Name);
                    Assert.Empty(names.Where(n => State(a, n) != State(b, n)).Select(n => n + ": " + State(a, n) + " / " + State(b, n)));
                    b.Click("buttonSaveToFile", f2);
                }
            }
            // Saving the loaded form again gives the same file, apart from its first three lines.
            Assert.Equal(Lines(f1).Skip(3), Lines(f2).Skip(3));
        }

        [Fact]
        public void CheckWritesItsReport()
        {
            string dir = Out(), r = Path.Combine(dir, "check.txt");
            using (var s = Sfr.Std(Path.Combine(dir, "g.shp")))
            {
                // A minimum of 150 flags one stream only: OID 1, which is 120 long.
                s.Set("textBoxMinimumLength", "150");
                Assert.Equal(new[] { "Check file written to " + r }, s.Click("buttonCheck", r));
            }
            Assert.Equal(new[] { "Checking file to make SFR file.", "Using model grid shapefile " + P("grid.shp"), "Using stream shapefile " + P("streams.shp"),
                "Using rating table " + P("rating.dbf"), "Using inflow shapefile " + P("inflow.shp"), "Using inflow table " + P("inflow.csv"),
                "Using diversion shapefile " + P("div.shp"), "Using diversion table " + P("divs.dbf"), "*******",
                "Stream OID=1 has a length of 120 which is less than the minimum length of 150", "" }, Lines(r));
        }

        [Fact]
        public void DiversionOfFarmZeroFlowsOnWhereItsStreamFlows()
        {
            string dir = Out(), g = Path.Combine(dir, "f0.shp");
            // A one-point diversion shapefile for farm 0 with IPRIOR -1 replaces the standard
            // diversion.
            Shp(dir, "div0", "DIVID,FARM,IPRIOR", new[] { new object[] { new Point(250, 150), "D1", 0, -1 } });
            using (var s = Sfr.Std(g, rating: false, ps: false))
            {
                s.Click("buttonGetDiversionShapefile", Path.Combine(dir, "div0.shp"));
                s.Set("comboBoxDiversionIDField", "DIVID").Set("comboBoxDiversionFarmIDField", "FARM").Set("comboBoxDiversionIPRIORField", "IPRIOR");
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
            }
            // Farm 0 still gives segment 3, taken from segment 1 and flowing to segment 2, as farm
            // 1 does with the standard data.
            Assert.Equal("Seg=3 DivOID=0 FarmID=0 OutSeg=2 IUPSEG=1", Lut(g, "Seg DivOID FarmID OutSeg IUPSEG").Last());
        }

        [Fact]
        public void RatingTableKeepsDecimalPointsUnderADecimalCommaCulture()
        {
            string dir = Out();
            using (var s = Sfr.Std(Gridded.Value.Shp, ps: false))
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                // de-DE writes decimal commas. The culture is restored in finally, so a failure
                // does not carry it into other tests.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                string[] f;
                try { f = MakeSfr(s, Path.Combine(dir, "de.sfr"), Path.Combine(dir, "srd.txt")); }
                finally { CultureInfo.CurrentCulture = c; }
                // The three rating rows after segment 1's downstream line keep points for decimals
                // and commas between values.
                Assert.Equal(new[] { "   5,10,20", "   0.5,1,1.5", "   4,5,6" }, f.SkipWhile(l => l != "   2.5 2 80").Skip(1).Take(3));
            }
        }

        /// <summary>The data lines after Part 1c up to the first Part 5 line ("N 0 0"): the reach lines.</summary>
        static int Reaches(string[] f, int part1c) => Array.FindIndex(f, part1c + 1, l => l.EndsWith(" 0 0") && l.Split(' ').Length == 3) - part1c - 1;

        [Fact]
        public void NstrmCountsOnlyTheReachesLongerThanTheMinimumLength()
        {
            string dir = Out(), g = Gridded.Value.Shp;
            using (var s = Sfr.Std(g, ps: false))
            {
                // Gridded at 1, written at 60: the two cells of length 50 are left out of Data Set 2.
                s.Set("textBoxMinimumLength", "60");
                string[] f = MakeSfr(s, Path.Combine(dir, "min.sfr"), Path.Combine(dir, "srd.txt"));
                int i = Array.IndexOf(f, "TABNOPRINT 0") + 1;
                // NSTRM 6 is the 8 reaches less the two cells of length 50. Segment 2's remaining
                // reach keeps IREACH 2.
                Assert.Equal("6 3 0 0 1 0.0001 0 0", f[i]);
                Assert.Equal(new[] { "1 1 1 1 1 80 100", "1 1 2 1 2 100 90", "1 2 3 2 2 70 50", "1 1 3 3 1 1 79.5", "1 1 3 3 2 1 79", "1 1 3 3 3 1 78.5", "3 0 0" },
                    f.Skip(i + 1).Take(7));
            }
        }

        [Fact]
        public void PlainSfrFileWithoutUzCountsOnlyTheReachesLongerThanTheMinimumLength()
        {
            // The form keeps its UZ box and the stream's UZ flag together, so the plain SFR2 file that MakeUZSFRFile falls back
            // to without UZ is written here from the library with the form's stream and grid settings.
            string sfr = Path.Combine(Out(), "plain.sfr"), g = Gridded.Value.Shp;
            using (var s = Sfr.Std(g, ps: false))
                new SFROutput(g, s.C<StreamInformation>("_streamInfo"), s.C<ModelInformation>("_model"), null, null, null, null, null, null)
                    .MakeUZSFRFile(2, "1", "0.0001", "0", "0", false, sfr, "3", "", "", "", "60");
            string[] f = Lines(sfr);
            // This file is comma separated. Reaches counts from this Part 1c line to the first "N
            // 0 0" line and should find 6, as in the form's file.
            int i = Array.IndexOf(f, "6, 3, 0, 0, 1, 0.0001, 0, 0");
            Assert.True(i > 0, string.Join("\n", f));
            Assert.Equal(6, Reaches(f, i));
        }

        [Fact]
        public void CellByCellWritesAPieceShorterThanOneAsOneReachAsNstrmCounts()
        {
            string dir = Out(), g = Path.Combine(dir, "short.shp");
            // Column 3 starts at x = 249.5, so stream A's last piece is 0.5 long.
            double[] x = { 0, 100, 249.5, 350 };
            // Cell elevation is 110 - 10(3r + c - 3). For example, r 2, c 1 gives 110 - 40 = 70,
            // so row 1 holds 100, 90, 80 and row 2 holds 70, 60, 50. LAY is 0 everywhere.
            Shp(dir, "grid", "LAY,ROW,COL,ELEV", from r in new[] { 1, 2 } from c in new[] { 1, 2, 3 } select new object[]
                { new GeometryFactory().ToGeometry(new Envelope(x[c - 1], x[c], 200 - 100 * r, 300 - 100 * r)), 0, r, c, 110.0 - 10 * (3 * r + c - 3) });
            using (var s = Sfr.Std(g, rating: false, ps: false, points: false))
            {
                s.Click("buttonGetModelGrid", Path.Combine(dir, "grid.shp"));
                s.Set("comboBoxLayerField", "LAY").Set("comboBoxRowField", "ROW").Set("comboBoxColumnField", "COL").Set("comboBoxElevationField", "ELEV")
                    .Set("checkBoxDoCellByCell", "1").Set("textBoxConductivityField", "0.7").Set("textBoxThicknessField", "1.2")
                    .Set("textBoxUpDepth2", "0.5").Set("textBoxDnDepth2", "0.6").Set("textBoxMinimumLength", "0");
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                Assert.Contains("1,3,1,1,3,0.5,80", Cells(g));
                string[] f = MakeSfr(s, Path.Combine(dir, "short.sfr"), Path.Combine(dir, "srd.txt"));
                int i = Array.IndexOf(f, "-5 2 0 0 1 0.0001 0 0 1");
                Assert.True(i > 0, string.Join("\n", f));
                // The short piece is one of NSTRM's 5 reaches and is written as the third reach
                // line, with length 0.5.
                Assert.Equal(5, Reaches(f, i));
                Assert.Equal("1 1 3 1 3 0.5 80", string.Join(" ", f[i + 3].Split(' ').Take(7)));
            }
        }

        [Fact]
        public void CellByCellWithARatingIdFieldButNoRatingTableWritesItsSegments()
        {
            string dir = Out(), g = Path.Combine(dir, "cbcr.shp");
            using (var s = Sfr.Std(g, rating: false, ps: false, points: false))
            {
                // RATEID is chosen, but no rating table is loaded.
                s.Set("comboBoxRatingTableIDField", "RATEID").Set("checkBoxDoCellByCell", "1").Set("textBoxConductivityField", "0.7")
                    .Set("textBoxThicknessField", "1.2").Set("textBoxUpDepth2", "0.5").Set("textBoxDnDepth2", "0.6");
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                string[] f = MakeSfr(s, Path.Combine(dir, "cbcr.sfr"), Path.Combine(dir, "srd.txt"));
                // Segment 1 keeps ICALC 4 with 0 points and flow 0. Distinct folds the identical
                // lines of the two periods.
                Assert.Equal(new[] { "1 4 2 0 0 0 0.1 0.2 0.3", "2 1 0 0 0 0.1 0.2 0.3 0.04" }, f.Where(l => l.StartsWith("1 4 ") || l.StartsWith("2 1 0 ")).Distinct());
            }
        }

        [Fact]
        public void TabFilesSumJoinedInflowsAndKeepDecimalPointsUnderACommaCulture()
        {
            string dir = Out(), g = Path.Combine(dir, "g.shp");
            // Two inflow points 2 apart, both on segment 1, share one tab file named IN1_IN2.txt.
            Shp(dir, "in2", "INID", new[] { new object[] { new Point(20, 150), "IN1" }, new object[] { new Point(22, 150), "IN2" } });
            // Period 1 has no IN1 value, so its flow is IN2's 4 alone; period 2 sums 2 + 3 = 5.
            File.WriteAllText(Path.Combine(dir, "in2.csv"), "SP,TIME,IN1,IN2\n1,0,,4\n2,30,2,3\n");
            // Fractional times and rates test decimal points in the diversion tab file.
            Dbf(Path.Combine(dir, "divf.dbf"), "SP,TIME,D1", new object[] { 1, 0.5, 5.5 }, new object[] { 2, 30.5, 6.25 });
            using (var s = Sfr.Std(g, rating: false, ps: false))
            {
                s.Click("buttonGetInflowShapefile", Path.Combine(dir, "in2.shp"));
                // The ID field is chosen before the inflow table is loaded.
                s.Set("comboBoxInFlowIDField", "INID").Click("buttonGetInflowTable", Path.Combine(dir, "in2.csv"));
                s.Click("buttonGetDiversionTable", Path.Combine(dir, "divf.dbf"));
                Assert.Equal(new[] { "Done making gridded stream " + g }, s.Click("buttonGridStream"));
                s.Set("checkBoxUseTabFiles", "1").Set("checkBoxUseDivTabFiles", "1").Set("comboBoxInflowTabTimeField", "TIME").Set("comboBoxDivTabTimeField", "TIME");
                s.Click("buttonGetTabFolder", dir);
                s.Click("buttonGetDivTabFolder", Directory.CreateDirectory(Path.Combine(dir, "div")).FullName);
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try { MakeSfr(s, Path.Combine(dir, "t.sfr"), Path.Combine(dir, "srd.txt")); }
                finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
            }
            Assert.Equal(new[] { "0,4", "30,5", "" }, Lines(Path.Combine(dir, "IN1_IN2.txt")));
            // Under de-DE the diversion file still writes 0.5, 30.5 and 6.25 with points.
            Assert.Equal(new[] { "0.5,5.5", "30.5,6.25", "" }, Lines(Path.Combine(dir, "div", "D1.txt")));
        }
    }
}
