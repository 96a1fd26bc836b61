/*
 * Builds an MNW2 package text file from the construction, model-grid, well and pumpage inputs
 * assigned through setter-only properties. MakeMNW2File first resolves well sites, then passes the
 * accepted well ids to the pumpage object, and then writes Part 1, the per-site Part 2 records,
 * and one pumpage block for each stress period in the range. Errors gathered by the well and
 * pumpage objects go to a separate file beside the output.
 */
using System.Data.SqlClient;
using System.IO;
using ESRI.ArcGIS;

namespace MNW2AddIn
{
    class MNW2
    {
        /// <summary>
        /// Each input is null until its property is set, and MakeMNW2File does nothing unless all
        /// four are set.
        /// </summary>
        private MNW2ConstructionInfo _const;
        private MNW2ModelInfo _model;
        private MNW2WellInfo _well;
        private MNW2WellPumpage _pumpage;

        public MNW2()
        {
            _const = null;
            _model = null;
            _well = null;
            _pumpage = null;
        }

        public MNW2ConstructionInfo ConstructionInfo
        {
            set
            {
                _const = value;
            }
        }

        public MNW2ModelInfo ModelInfo
        {
            set
            {
                _model = value;
            }
        }

        public MNW2WellInfo WellInfo
        {
            set
            {
                _well = value;
            }
        }

        public MNW2WellPumpage PumpageInfo
        {
            set
            {
                _pumpage = value;
            }
        }

        /// <summary>
        /// Returns true only when all four inputs were set and neither the well nor the pumpage
        /// object reported an error; otherwise it returns false, including when no file was written
        /// at all.
        /// </summary>
        public bool MakeMNW2File(string outFileName, int startSP, int endSP, bool addDocumentation)
        {
            bool noErrors = false;

            if (_const != null && _model != null && _well != null && _pumpage != null)
            {
                // Must run before GetPart1, since the site count written there comes from the
                // sites this call collects.
                _well.SetupSiteInfo(_const, _model);
                _pumpage.updatePumpageValues(_well.allSites);
                // Clamps the range: startSP 0 becomes 1, and with MaxNumOfSP 12 an endSP of 0 or
                // 20 becomes 12.
                if (startSP <= 0)
                    startSP = 1;
                if (endSP <= 0 || endSP > _pumpage.MaxNumOfSP)
                    endSP = _pumpage.MaxNumOfSP;

                StreamWriter sw = new StreamWriter(outFileName);
                sw.Write(GetPart1(addDocumentation));
                _well.WritePart2(addDocumentation, ref sw);

                for (int i = startSP; i <= endSP; i++)
                {
                    sw.Write(_pumpage.GetPumpage(i));
                }

                sw.Close();

                // An empty but non-null well error list also counts as an error here.
                noErrors = _well.errorStrings == null && string.IsNullOrEmpty(_pumpage.errorString);
                if (!noErrors)
                {
                    // For an output of run.mnw2 in some folder, errors go to run_ERRORS.txt in the
                    // same folder.
                    string errOutFile = Path.Combine(Path.GetDirectoryName(outFileName), Path.GetFileNameWithoutExtension(outFileName) + "_ERRORS.txt");
                    sw = new StreamWriter(errOutFile);
                    if (_well.errorStrings != null)
                    {
                        foreach (string badSiteMsg in _well.errorStrings)
                        {
                            sw.WriteLine(badSiteMsg);
                        }
                    }
                    sw.WriteLine(_pumpage.errorString);
                    sw.Close();

                    System.Windows.Forms.MessageBox.Show("Errors written to " + errOutFile);
                }
            }

            return noErrors;
        }

        /// <summary>
        /// Part 1 is the site count followed by fixed 0 and 1; three sites give "3 0 1", and with
        /// documentation the text is left-padded to 60 columns before the label.
        /// </summary>
        private string GetPart1(bool addDocumentation)
        {
            string txt = string.Format("{0} {1} {2}", _well.GetNumberOfSites(), 0, 1);
            if (addDocumentation)
            {
                txt = string.Format("{0,-60} {1}", txt, " **(Part 1) MNWMAX IWL2CB MNWPRNT");
            }
            txt += "\n";

            return txt;
        
        }

    }
}
