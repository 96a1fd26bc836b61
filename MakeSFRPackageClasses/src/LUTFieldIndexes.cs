/*
 * Looks up, once, the column positions of a fixed set of fields by name, from either a cursor or a
 * table, so callers can read row values by index instead of by name. FindField returns -1 for a
 * name it does not find, and allFieldsValid turns those -1 values into a list of missing field
 * names. The two constructors perform identical lookups, so a field added to one must be added to
 * the other and, if it is required, to allFieldsValid.
 */
using ESRI.ArcGIS.Geodatabase;

namespace MakeSFRPackageClasses
{
    internal class LUTFieldIndexes
    {
        /// <summary>
        /// These -1 starting values are replaced in both constructors; -1 is also what FindField
        /// returns for a field it does not find, so a value below 0 means the field is absent.
        /// </summary>
        private readonly int _DEPTH1Val = -1;
        private readonly int _DEPTH2Val = -1;
        private readonly int _DivIdVal = -1;
        private readonly int _ELEVDNVal = -1;
        private readonly int _ELEVUPVal = -1;
        private readonly int _ETSWVal = -1;
        private readonly int _GeomIDVal = -1;
        private readonly int _HCOND1Val = -1;
        private readonly int _HCOND2Val = -1;
        private readonly int _ICalcVal = -1;
        private readonly int _IUPSEGVal = -1;
        private readonly int _InFlowIdVal = -1;

        private readonly int _OutSegVal = -1;
        private readonly int _PPTSWVal = -1;
        private readonly int _ROUGHBKVal = -1;
        private readonly int _ROUGHCHVal = -1;
        private readonly int _RUNOFFVal = -1;
        private readonly int _RateIDVal = -1;
        private readonly int _SegVal = -1;
        private readonly int _THICKM1Val = -1;
        private readonly int _THICKM2Val = -1;
        private readonly int _WIDTH1Val = -1;
        private readonly int _WIDTH2Val = -1;
        private readonly int _IPRIORVal = -1;
        private readonly int _DivOID = -1;
        private readonly int _FarmID = -1;

        /// <summary>
        /// Indexes come from the cursor, so they match the positions in rows fetched through that
        /// cursor.
        /// </summary>
        public LUTFieldIndexes(ICursor luCursor)
        {
            // Each lookup is independent of the others, so their order has no effect.
            _DivIdVal = luCursor.FindField("DivID");
            _ELEVDNVal = luCursor.FindField("ELEVDN");
            _ELEVUPVal = luCursor.FindField("ELEVUP");
            _ETSWVal = luCursor.FindField("ETSW");
            _HCOND1Val = luCursor.FindField("HCOND1");
            _HCOND2Val = luCursor.FindField("HCOND2");
            _ICalcVal = luCursor.FindField("ICalc");
            _InFlowIdVal = luCursor.FindField("InFlowId");
            _IUPSEGVal = luCursor.FindField("IUPSEG");
            _IPRIORVal = luCursor.FindField("IPRIOR");
            _OutSegVal = luCursor.FindField("OutSeg");
            _PPTSWVal = luCursor.FindField("PPTSW");
            _RateIDVal = luCursor.FindField("RateID");
            _GeomIDVal = luCursor.FindField("GeomID");
            _ROUGHCHVal = luCursor.FindField("ROUGHCH");
            _ROUGHBKVal = luCursor.FindField("ROUGHBK");
            _RUNOFFVal = luCursor.FindField("RUNOFF");
            _SegVal = luCursor.FindField("Seg");
            _THICKM1Val = luCursor.FindField("THICKM1");
            _THICKM2Val = luCursor.FindField("THICKM2");
            _WIDTH1Val = luCursor.FindField("WIDTH1");
            _WIDTH2Val = luCursor.FindField("WIDTH2");
            _DEPTH1Val = luCursor.FindField("DEPTH1");
            _DEPTH2Val = luCursor.FindField("DEPTH2");
            _DivOID = luCursor.FindField("DivOID");
            _FarmID = luCursor.FindField("FarmID");
        }

        /// <summary>
        /// Performs the same lookups against the table's full field set; the indexes match rows
        /// read from that table.
        /// </summary>
        public LUTFieldIndexes(ITable luTable)
        {
            _DivIdVal = luTable.FindField("DivID");
            _ELEVDNVal = luTable.FindField("ELEVDN");
            _ELEVUPVal = luTable.FindField("ELEVUP");
            _ETSWVal = luTable.FindField("ETSW");
            _HCOND1Val = luTable.FindField("HCOND1");
            _HCOND2Val = luTable.FindField("HCOND2");
            _ICalcVal = luTable.FindField("ICalc");
            _InFlowIdVal = luTable.FindField("InFlowId");
            _IUPSEGVal = luTable.FindField("IUPSEG");
            _IPRIORVal = luTable.FindField("IPRIOR");
            _OutSegVal = luTable.FindField("OutSeg");
            _PPTSWVal = luTable.FindField("PPTSW");
            _RateIDVal = luTable.FindField("RateID");
            _GeomIDVal = luTable.FindField("GeomID");
            _ROUGHCHVal = luTable.FindField("ROUGHCH");
            _ROUGHBKVal = luTable.FindField("ROUGHBK");
            _RUNOFFVal = luTable.FindField("RUNOFF");
            _SegVal = luTable.FindField("Seg");
            _THICKM1Val = luTable.FindField("THICKM1");
            _THICKM2Val = luTable.FindField("THICKM2");
            _WIDTH1Val = luTable.FindField("WIDTH1");
            _WIDTH2Val = luTable.FindField("WIDTH2");
            _DEPTH1Val = luTable.FindField("DEPTH1");
            _DEPTH2Val = luTable.FindField("DEPTH2");
            _DivOID = luTable.FindField("DivOID");
            _FarmID = luTable.FindField("FarmID");
        }

        /// <summary>
        /// DivOID and FarmID, like ROUGHBK, are not checked by allFieldsValid, so a caller reading
        /// them must test for -1 itself.
        /// </summary>
        public int DivOID
        {
            get { return _DivOID; }
        }

        public int FarmID
        {
            get { return _FarmID; }
        }

        /// <summary>
        /// Each property returns a column position for use when reading row values; check that it
        /// is 0 or more before use, unless allFieldsValid returned empty and the field is one it
        /// checks.
        /// </summary>
        public int DivId
        {
            get { return _DivIdVal; }
        }

        public int InFlowId
        {
            get { return _InFlowIdVal; }
        }

        public int Seg
        {
            get { return _SegVal; }
        }

        public int ICalc
        {
            get { return _ICalcVal; }
        }

        public int OutSeg
        {
            get { return _OutSegVal; }
        }

        public int IUPSEG
        {
            get { return _IUPSEGVal; }
        }

        public int IPRIOR
        {
            get { return _IPRIORVal; }
        }

        public int RUNOFF
        {
            get { return _RUNOFFVal; }
        }

        public int ETSW
        {
            get { return _ETSWVal; }
        }

        public int PPTSW
        {
            get { return _PPTSWVal; }
        }

        public int ROUGHCH
        {
            get { return _ROUGHCHVal; }
        }

        public int ROUGHBK
        {
            get { return _ROUGHBKVal; }
        }

        public int HCOND1
        {
            get { return _HCOND1Val; }
        }

        public int THICKM1
        {
            get { return _THICKM1Val; }
        }

        public int ELEVUP
        {
            get { return _ELEVUPVal; }
        }

        public int WIDTH1
        {
            get { return _WIDTH1Val; }
        }

        public int DEPTH1
        {
            get { return _DEPTH1Val; }
        }

        public int HCOND2
        {
            get { return _HCOND2Val; }
        }

        public int THICKM2
        {
            get { return _THICKM2Val; }
        }

        public int ELEVDN
        {
            get { return _ELEVDNVal; }
        }

        public int WIDTH2
        {
            get { return _WIDTH2Val; }
        }

        public int DEPTH2
        {
            get { return _DEPTH2Val; }
        }

        public int RateID
        {
            get { return _RateIDVal; }
        }

        public int GeomID
        {
            get { return _GeomIDVal; }
        }

        /// <summary>
        /// Returns the names of missing required fields, each preceded by a space, in the order
        /// checked; an empty string means all 23 checked fields were found. A table without ELEVUP
        /// and Seg gives " ELEVUP Seg".
        /// </summary>
        public string allFieldsValid()
        {
            string ret = "";
            // order doesn't mater for this list.
            if (_DivIdVal < 0)
            {
                ret += " DivID";
            }
            if (_ELEVDNVal < 0)
            {
                ret += " ELEVDN";
            }
            if (_ELEVUPVal < 0)
            {
                ret += " ELEVUP";
            }
            if (_ETSWVal < 0)
            {
                ret += " ETSW";
            }
            if (_HCOND1Val < 0)
            {
                ret += " HCOND1";
            }
            if (_HCOND2Val < 0)
            {
                ret += " HCOND2";
            }
            if (_ICalcVal < 0)
            {
                ret += " ICalc";
            }
            if (_InFlowIdVal < 0)
            {
                ret += " InFlowId";
            }
            if (_IUPSEGVal < 0)
            {
                ret += " IUPSEG";
            }
            if (_OutSegVal < 0)
            {
                ret += " OutSeg";
            }
            if (_PPTSWVal < 0)
            {
                ret += " PPTSW";
            }
            if (_RateIDVal < 0)
            {
                ret += " RateID";
            }
            if (_GeomIDVal < 0)
            {
                ret += " GeomID";
            }
            if (_ROUGHCHVal < 0)
            {
                ret += " ROUGHCH";
            }
            if (_RUNOFFVal < 0)
            {
                ret += " RUNOFF";
            }
            if (_SegVal < 0)
            {
                ret += " Seg";
            }
            if (_THICKM1Val < 0)
            {
                ret += " THICKM1";
            }
            if (_THICKM2Val < 0)
            {
                ret += " THICKM2";
            }
            if (_WIDTH1Val < 0)
            {
                ret += " WIDTH1";
            }
            if (_WIDTH2Val < 0)
            {
                ret += " WIDTH2";
            }
            if (_DEPTH1Val < 0)
            {
                ret += " DEPTH1";
            }
            if (_DEPTH2Val < 0)
            {
                ret += " DEPTH2";
            }
            if (_IPRIORVal < 0)
            {
                ret += " IPRIOR";
            }
            return ret;
        }
    }
}
