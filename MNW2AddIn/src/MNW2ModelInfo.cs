/*
 * Holds the model-grid feature class with the names of its row and column fields, and
 * ConstructionValue, one perforation interval of a well. MNW2WellInfo reads the grid object when
 * it joins wells to cells. MNW2ConstructionInfo creates ConstructionValue objects from table rows,
 * and MNWSite writes their values into the 2d records. A ConstructionValue keeps the well id and
 * the radius and skin values only when its top lies above its bottom; otherwise they stay empty.
 */
using ESRI.ArcGIS.Geodatabase;

namespace MNW2AddIn
{
    /// <summary>
    /// Only stores references; the field names are resolved against the joined output, not against
    /// this feature class.
    /// </summary>
    class MNW2ModelInfo
    {
        private string _rowField;
        private string _colField;
        private IFeatureClass _modelFC;

        public MNW2ModelInfo(IFeatureClass ModelFCValue, string RowFieldValue, string ColFieldValue)
        {
            _modelFC = ModelFCValue;
            _rowField = RowFieldValue;
            _colField = ColFieldValue;
        }

        public IFeatureClass ModelFC
        {
            get
            {
                return _modelFC;
            }
        }

        public string RowField
        {
            get
            {
                return _rowField;
            }
        }

        public string ColField
        {
            get
            {
                return _colField;
            }
        }
    }

    class ConstructionValue
    {
        private string _wellId;
        private double _top;
        private double _bot;
        private string _wellRadius;
        private string _skinRadius;
        private string _skinK;
        
        /// <summary>
        /// Parses top and bottom; "100" and "80" are accepted, while "80" and "80" leave the id and
        /// text values empty.
        /// </summary>
        public ConstructionValue(string WellIdVal, string TopVal, string BotVal, string WellRadiusVal, string SkinRadiusVal, string SkinConductivityVal)
        {
            _wellId = "";
            _wellRadius = "";
            _skinRadius = "";
            _skinK = "";
            
            // With short-circuit evaluation, a failed top parse leaves the bottom unparsed, so it
            // keeps its default 0.0.
            if (double.TryParse(TopVal, out _top) && double.TryParse(BotVal, out _bot))
            {
                // A rejected interval still keeps its parsed top and bottom values.
                if (_top > _bot)
                {
                    _wellId = WellIdVal;
                    _wellRadius = WellRadiusVal;
                    _skinRadius = SkinRadiusVal;
                    _skinK = SkinConductivityVal;
                }
            }
        }

        /// <summary>
        /// Unlike the string form, a rejected interval here has its top and bottom reset to 0.0.
        /// </summary>
        public ConstructionValue(string WellIdVal, double TopVal, double BotVal, string WellRadiusVal, string SkinRadiusVal, string SkinConductivityVal)
        {
            _wellId = "";
            _top = 0.0;
            _bot = 0.0;
            _wellRadius = "";
            _skinRadius = "";
            _skinK = "";
            
            if (TopVal > BotVal)
            {
                _top = TopVal;
                _bot = BotVal;
                _wellId = WellIdVal;
                _wellRadius = WellRadiusVal;
                _skinRadius = SkinRadiusVal;
                _skinK = SkinConductivityVal;
            }
        }
        public string WellId
        {
            get
            {
                return _wellId;
            }
        }
        public double Top
        {
            get
            {
                return _top;
            }
        }
        public double Bottom
        {
            get
            {
                return _bot;
            }
        }
        /// <summary>
        /// Radius and skin values stay as raw text and are written to the output unchanged.
        /// </summary>
        public string WellRadious
        {
            get
            {
                return _wellRadius;
            }
        }
        public string SkinRadius
        {
            get
            {
                return _skinRadius;
            }
        }
        public string SkinConductivity
        {
            get
            {
                return _skinK;
            }
        }
    }
}
