/*
 * Holds one well's grid cell, perforation intervals and optional stress-period range, and formats
 * its MNW2 Part 2 records. The public Get2 methods join records 2a, 2b and 2c with one 2d line per
 * perforation, and one of them returns text only when a given stress period falls inside the
 * site's range. MNW2WellInfo creates the sites and calls Get2 when writing the file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MNW2AddIn
{
    class MNWSite
    {
        private string _wellID;
        private int _startSP;
        private int _endSP;
        private List<ConstructionValue> _constVals;
        private string _rowVal;
        private string _colVal;

        public MNWSite(string wellIDVal, List<ConstructionValue> constructionVals, string rowValue, string colValue)
        {
            _wellID = wellIDVal;
            _constVals = constructionVals;
            _rowVal = rowValue;
            _colVal = colValue;
            // Without given limits, the range covers every stress period.
            _startSP = int.MinValue;
            _endSP = int.MaxValue;
        }

        public MNWSite(string wellIDVal, List<ConstructionValue> constructionVals, string rowValue, string colValue, int startSPValue, int endSPValue)
        {
            _wellID = wellIDVal;
            _constVals = constructionVals;
            _rowVal = rowValue;
            _colVal = colValue;
            _startSP = startSPValue;
            _endSP = endSPValue;
        }

        public string WellID
        {
            get
            {
                return _wellID;
            }
            set
            {
                _wellID = value;
            }
        }

        public string Row
        {
            get
            {
                return _rowVal;
            }
            set
            {
                _rowVal = value;
            }
        }

        public string Col
        {
            get
            {
                return _colVal;
            }
            set
            {
                _colVal = value;
            }
        }

        public List<ConstructionValue> ConstructionValues
        {

            get
            {
                return _constVals;
            }
            set
            {
                _constVals = value;
            }
        }

        /// <summary>
        /// Returns a string of 2 records (2a, 2b, 2c, & 2d or repeats of 2d for mulitple perfs). Only writes portion that are between the start/end stress periods.
        /// </summary>
        public string Get2(int spValue, bool addDocumentation)
        {
            string txt = "";

            // With startSP 3 and endSP 5, period 6 returns an empty string.
            if (_constVals != null && spValue >= _startSP && spValue <= _endSP)
            {
                txt += get2a(addDocumentation);
                txt += get2b(addDocumentation);
                txt += get2c(addDocumentation);
                txt += Get2d(addDocumentation);
            }

            return txt;
        }

        /// <summary>
        /// Returns a string of 2 records (2a, 2b, 2c, & 2d or repeats of 2d for mulitple perfs).
        /// </summary>
        public string Get2(bool addDocumentation)
        {
            string txt = "";

            if (_constVals != null)
            {
                txt += get2a(addDocumentation);
                txt += get2b(addDocumentation);
                txt += get2c(addDocumentation);
                txt += Get2d(addDocumentation);
            }

            return txt;
        }

        private string get2a(bool addDocumentation)
        {
            string txt = "";
            if (_constVals != null)
            {
                // Spaces become underscores so the id stays a single token; the negative count of
                // 2 perforations, "-2", tells MNW2 that 2d gives screen tops and bottoms instead
                // of layers.
                txt = string.Format("{0} {1} ", _wellID.Replace(' ', '_'), _constVals.Count * -1);
                if (addDocumentation)
                {
                    txt = string.Format("{0,-60} {1}", txt, " ** (Part 2a) WELLID NNODES");
                }
                txt += "\n";
            }

            return txt;
        }
        private string get2b(bool addDocumentation)
        {
            // Every site gets the same SKIN loss type and fixed pump settings.
            string txt = "SKIN 0 0 1 0";

            if (addDocumentation)
            {
                txt = string.Format("{0,-60} {1}", txt, " **(Part 2b) LOSSTYPE PUMPLOC Qlimit PPFLAG PUMPCAP");
            }
            txt += "\n";

            return txt;
        }

        private string get2c(bool addDocumentation)
        {
            // Negative values tell MNW2 to read the radius and skin values on each 2d line
            // instead.
            string txt = "-1 -1 -1";
            if (addDocumentation)
            {
                txt = string.Format("{0,-60} {1}", txt, " **(Part 2c) Rw Rskin Kskin");
            }
            txt += "\n";

            return txt;
        }

        /// <summary>
        /// Lines follow the order of the list, which GetPerfs sorts by descending top; an interval
        /// 50 to 20 in row 12, column 34 gives "50 20 12 34" followed by the radius and skin text.
        /// </summary>
        private string Get2d(bool addDocumentation)
        {

            string txt = "";
            string line;
            foreach (ConstructionValue con in _constVals)
            {
                line = string.Format("{0} {1} {2} {3} {4} {5} {6}", con.Top, con.Bottom, _rowVal, _colVal, con.WellRadious, con.SkinRadius, con.SkinConductivity);
                if (addDocumentation)
                {
                    line = string.Format("{0,-60} {1}", line, " **(Part 2d) Ztop Zbot ROW COL Rw Rskin Kskin");
                }
                txt += line + "\n";
            }

            return txt;
        }
    }
}
