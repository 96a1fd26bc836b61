/*
 * Keeps the paths of a point-source diversion lookup file and a diversion table, and saves and
 * restores them under a "###Point Source Diversion Information" header. Both files are read only
 * when first needed. luTable parses the lookup file into a dictionary, and GetPSDiversionValue
 * wraps the table in an SFRTableClass. Both are cached until LoadSaveFile resets them. Assigning
 * LUFileName or TableFileName directly does not clear data already cached from the old files.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MakeSFRPackageClasses
{
    public class PSDiversionInformation
    {
        private SFRTableClass _psTable;
        private Dictionary<string, string> _luTable;

        public PSDiversionInformation()
        {
            initializeAllLocalVariables();
        }

        public string LUFileName { get; set; }

        public string TableFileName { get; set; }
        /// <summary>
        /// Returns null when no lookup file name is set; otherwise it returns the dictionary built
        /// on the first call.
        /// </summary>
        public Dictionary<string, string> luTable()
        {
            if (this._luTable == null)
            {
                this.GetLUTable();
            }
            return this._luTable;
        }

        /// <summary>
        /// Unlike the model and grid section, the header is written even when both names are empty,
        /// so the result always contains it.
        /// </summary>
        public string MakeSaveString()
        {
            string SaveString = "###Point Source Diversion Information\n";

            if (!string.IsNullOrEmpty(LUFileName))
            {
                SaveString += saveString("PS Lookup File Name", LUFileName);
            }
            if (!string.IsNullOrEmpty(TableFileName))
            {
                SaveString += saveString("PS Diversion Table Name", TableFileName);
            }

            return SaveString;

        }

        /// <summary>
        /// Like the other sections, every "key=value" line in saveFileStrings is scanned, and only
        /// this section's keys are taken.
        /// </summary>
        public void LoadSaveFile(string saveFileString, IEnumerable<string> saveFileStrings)
        {
            if (saveFileString.Contains("###Point Source Diversion Information"))
            {
                // First initialize all of the variables so we are working with blanks...
                initializeAllLocalVariables();

                foreach (string PSDiversionLine in saveFileStrings)
                {
                    if (PSDiversionLine.Contains("="))
                    {
                        // This is one of our lines...
                        string[] SplitString = PSDiversionLine.Split(new char[] { '=' }, 2);
                        switch (SplitString[0])
                        {
                            case "PS Lookup File Name":
                                LUFileName = SplitString[1];
                                break;
                            case "PS Diversion Table Name":
                                TableFileName = SplitString[1];
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Each missing file is cleared on its own, so a valid table name survives a
                // missing lookup file. File.Exists(null) is false, so a name that was never loaded
                // also ends up null.
                if (!File.Exists(LUFileName))
                {
                    LUFileName = null;
                }
                if (!File.Exists(TableFileName))
                {
                    TableFileName = null;
                }
            }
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

        private void initializeAllLocalVariables()
        {
            LUFileName = null;
            TableFileName = null;
            _luTable = null;
            _psTable = null;
        }

        /// <summary>
        /// Each line is trimmed and split on commas: the first token is the key and the second is
        /// the value, and extra tokens are ignored. Lines with fewer than two tokens are skipped,
        /// and the first line for a key wins. For example, "D1,7,x" maps D1 to "7".
        /// </summary>
        private void GetLUTable()
        {
            if (string.IsNullOrEmpty(LUFileName))
            {
                _luTable = null;
                return;
            }
            if (this._luTable == null)
            {
                this._luTable = new Dictionary<string, string>();
                foreach (string str in File.ReadAllLines(LUFileName))
                {
                    string[] tokens = str.Trim().Split(new char[] { ',' });
                    if (tokens.Length > 1 && !this._luTable.ContainsKey(tokens[0]))
                    {
                        this._luTable[tokens[0]] = tokens[1];
                    }
                }
            }
        }

        /// <summary>
        /// Leaves _psTable null when no table name is set, so GetPSDiversionValue tries again on
        /// its next call.
        /// </summary>
        private void GetTable()
        {
            if (string.IsNullOrEmpty(TableFileName))
            {
                _psTable = null;
                return;
            }
            if (this._psTable == null)
            {
                this._psTable = new SFRTableClass(TableFileName);
            }
        }

        /// <summary>
        /// Returns 0 with no table, for a blank ID, for an ID that is not a column of the table, or for a value
        /// that does not parse as a double. sp is passed to GetRowValue to pick the row.
        /// </summary>
        public double GetPSDiversionValue(int sp, string diversionID)
        {
            double returnValue = 0;

            if (_psTable == null)
            {
                GetTable();
            }

            if (_psTable != null && !string.IsNullOrEmpty(diversionID.Trim()))
            {
                // If the field check fails, TryParse is not reached. double.TryParse uses the
                // current culture to read the value.
                if (!_psTable.FieldExists(diversionID) ||
                    !double.TryParse(_psTable.GetRowValue(sp, diversionID), out returnValue))
                {
                    returnValue = 0;
                }
            }

            return returnValue;
        }
    }
}
