/*
 * Holds a rating table path and the names of its ID, flow, depth and width fields, saving and
 * restoring them under a "###Rating Table Information" header. GetRatingValues selects one
 * rating's rows, sorts them by flow, and writes three comma-separated lines labelled as the Part
 * 6e FLOWTAB, DPTHTAB and WDTHTAB entries. The table is opened on first need and cached in
 * _RatingTable. hasRequiredFields checks that cache, so it returns false until GetTable or
 * GetRatingValues has opened the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ESRI.ArcGIS.Geodatabase;

namespace MakeSFRPackageClasses
{
    public class RatingTableInformation
    {
        private string _DepthField;
        private string _FlowField;
        private string _RatingIDField;
        private ITable _RatingTable;
        private string _RatingTableName;
        private string _WidthField;

        public RatingTableInformation()
        {
            initializeAllLocalVariables();
        }

        /// <summary>
        /// A path to a file that does not exist is ignored. Setting a new path does not clear a
        /// table already opened from the old one.
        /// </summary>
        public string RatingTableName
        {
            get { return _RatingTableName; }
            set
            {
                if (File.Exists(value))
                {
                    _RatingTableName = value;
                }
            }
        }

        public string RatingIDField
        {
            get { return _RatingIDField; }
            set { _RatingIDField = value; }
        }

        public string FlowField
        {
            get { return _FlowField; }
            set { _FlowField = value; }
        }

        public string DepthField
        {
            get { return _DepthField; }
            set { _DepthField = value; }
        }

        public string WidthField
        {
            get { return _WidthField; }
            set { _WidthField = value; }
        }

        private void initializeAllLocalVariables()
        {
            _RatingTable = null;
            _RatingTableName = "";
            _RatingIDField = "";
            _FlowField = "";
            _DepthField = "";
            _WidthField = "";
        }

        /// <summary>
        /// Opens the table only when none is cached. An empty name clears the cache and returns
        /// null.
        /// </summary>
        public ITable GetTable()
        {
            if (_RatingTableName == "")
            {
                _RatingTable = null;
            }
            else if (_RatingTable == null)
            {
                _RatingTable = GISBrowseUtilities.GetTable(_RatingTableName);
            }
            return _RatingTable;
        }

        /// <summary>
        /// Requires the table to be open already, plus all four field names to be non-empty.
        /// </summary>
        public bool hasRequiredFields()
        {
            bool returnValue = _RatingTable != null;
            if (_RatingIDField.Length == 0 || _FlowField.Length == 0 || _DepthField.Length == 0 || _WidthField.Length == 0)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// The header is always written, and settings with empty values are left out.
        /// </summary>
        public string MakeSaveString()
        {
            return ("###Rating Table Information\n" +
                    saveString("Rating Table Name", _RatingTableName) +
                    saveString("Rating Id Field", _RatingIDField) +
                    saveString("Flow Field", _FlowField) +
                    saveString("Depth Field", _DepthField) +
                    saveString("Width Field", _WidthField));
        }

        private string saveString(string firstPart, string secondPart)
        {
            string TempString = "";

            if (!string.IsNullOrEmpty(secondPart))
            {
                TempString = firstPart + "=" + secondPart + "\n";
            }

            return TempString;
        }

        /// <summary>
        /// The keys must match MakeSaveString exactly, including the lowercase "d" in "Rating Id
        /// Field". A missing table file resets every setting.
        /// </summary>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            if (saveFileString.Contains("###Rating Table Information"))
            {
                // First initialize all of the variables so we are working with blanks...
                initializeAllLocalVariables();

                foreach (string RatingTableLine in saveFileStrings)
                {
                    if (RatingTableLine.Contains("="))
                    {
                        // This is one of our lines...
                        string[] SplitString = RatingTableLine.Split(new[] { '=' }, 2);
                        switch (SplitString[0])
                        {
                            case "Rating Table Name":
                                _RatingTableName = SplitString[1];
                                break;
                            case "Rating Id Field":
                                _RatingIDField = SplitString[1];
                                break;
                            case "Flow Field":
                                _FlowField = SplitString[1];
                                break;
                            case "Depth Field":
                                _DepthField = SplitString[1];
                                break;
                            case "Width Field":
                                _WidthField = SplitString[1];
                                break;
                            default:
                                break;
                        }
                    }
                }

                if (!File.Exists(_RatingTableName))
                {
                    initializeAllLocalVariables();
                }
            }
        }
        /// <summary>
        /// Returns "" with RatingCount 0 for a blank ID or when no rows match. Otherwise
        /// RatingCount is the number of matching rows, and the result holds three lines of their
        /// flow, depth and width values in ascending flow order.
        /// </summary>
        public string GetRatingValues(string RatingID, bool AddDocumentation, bool useLongDoc, out int RatingCount)
        {
            if (_RatingTable == null)
            {
                GetTable();
            }

            string ReturnValue = "";
            RatingCount = 0;

            // RatingID cannot be an empty string
            if (!string.IsNullOrEmpty(RatingID.Trim()))
            {
                IQueryFilter qF = new QueryFilterClass();
                // The field name is put in double quotes, and single quotes in the ID are doubled.
                // For example, ID O'K with field RID gives "RID" = 'O''K'.
                qF.WhereClause = "\"" + _RatingIDField + "\" = '" + RatingID.Replace("'", "''") + "'";

                // Now sort on the Flow Field...
                ITableSort tSort = new TableSortClass();
                tSort.Fields = _FlowField;
                tSort.set_Ascending(_FlowField, true);
                tSort.QueryFilter = qF;
                tSort.Table = _RatingTable;
                // The rows are ordered before the cursor is read, so all three lines follow the
                // same flow order.
                tSort.Sort(null);

                // Get the Cursor
                ESRI.ArcGIS.Geodatabase.ICursor pCursor = tSort.Rows;
                ESRI.ArcGIS.Geodatabase.IRow pRow = pCursor.NextRow();

                string FlowStringLine = "";
                string DepthStringLine = "";
                string WidthStringLine = "";

                // Iterate through the records...
                while (pRow != null)
                {
                    RatingCount++;
                    // Each value is appended in its invariant string form followed by a comma.
                    FlowStringLine += Convert.ToString(pRow.get_Value(pRow.Fields.FindField(_FlowField)), CultureInfo.InvariantCulture) + ",";
                    DepthStringLine += Convert.ToString(pRow.get_Value(pRow.Fields.FindField(_DepthField)), CultureInfo.InvariantCulture) + ",";
                    WidthStringLine += Convert.ToString(pRow.get_Value(pRow.Fields.FindField(_WidthField)), CultureInfo.InvariantCulture) + ",";
                    pRow = pCursor.NextRow();
                }

                // Removes the trailing comma. For example, flows 0 and 10.5 build "0,10.5," and
                // become "0,10.5".
                FlowStringLine = FlowStringLine.Trim(',');
                DepthStringLine = DepthStringLine.Trim(',');
                WidthStringLine = WidthStringLine.Trim(',');

                // An empty flow line means no rows matched, and the method then returns "".
                if (!string.IsNullOrEmpty(FlowStringLine))
                {

                    // Only add if we found some values...
                    if (AddDocumentation)
                    {
                        // Each line is padded on the right to 80 or 60 characters before a space
                        // and its label; a longer line is not cut. For example, "0,10.5" becomes
                        // that text, 54 spaces, then " *** (Part 6e) FLOWTAB()".
                        if (useLongDoc)
                        {
                            FlowStringLine = String.Format("{0,-80} {1}", FlowStringLine, "*** (Part 6e) FLOWTAB()");
                            DepthStringLine = String.Format("{0,-80} {1}", DepthStringLine, "*** (Part 6e) DPTHTAB()");
                            WidthStringLine = String.Format("{0,-80} {1}", WidthStringLine, "*** (Part 6e) WDTHTAB()");
                        }
                        else
                        {
                            FlowStringLine = String.Format("{0,-60} {1}", FlowStringLine, "*** (Part 6e) FLOWTAB()");
                            DepthStringLine = String.Format("{0,-60} {1}", DepthStringLine, "*** (Part 6e) DPTHTAB()");
                            WidthStringLine = String.Format("{0,-60} {1}", WidthStringLine, "*** (Part 6e) WDTHTAB()");
                        }
                    }
                    // Each of the three lines is indented by three spaces and ends with a newline.
                    ReturnValue = "   " + FlowStringLine + "\n   " + DepthStringLine + "\n   " + WidthStringLine + "\n";
                }

            }

            return ReturnValue;
        }
    }
}
