/*
 * Holds one input that is taken either from a named attribute field or from a fixed constant,
 * along with a text form for saving and reloading it. ToString writes "Constant:" or "Field:"
 * before the value, and LoadValue parses that same form back, so a saved pair round-trips.
 */
using System;

namespace MakeSFRPackageClasses
{
   public struct FieldValuePair
    {
        public string ConstantValue;

        public string FieldName;

        /// <summary>
        /// Valid only when exactly one of the two strings is non-empty. For example, FieldName "K"
        /// with ConstantValue "" is valid, while both filled, both empty, or the default struct
        /// with both null all count as not valid.
        /// </summary>
        public bool notValid()
        {

            if (FieldName == null || ConstantValue == null)
            {
                return true;
            }
            else
            {
                return !((FieldName.Length > 0 && ConstantValue.Length == 0) || (FieldName.Length == 0 && ConstantValue.Length > 0));
            }
        }

        public bool IsConstantValue()
        {
            return (!this.notValid() && this.ConstantValue.Length > 0);
        }

        public override string ToString()
        {
            string res = "";
            if (this.IsConstantValue())
            {
                res = "Constant:" + this.ConstantValue;
            }
            else
            {
                // An invalid pair with both strings filled still saves as its field, and the
                // default pair saves as an empty string.
                if (!String.IsNullOrEmpty(FieldName))
                {
                    res = "Field:" + this.FieldName;
                }
            }

            return res;
        }

        public void LoadValue(string valueToLoad)
        {
            // Only the first colon separates, so "Constant:1:2" loads "1:2". An unknown prefix
            // clears both parts.
            string[] exp = valueToLoad.Split(new[] { ':' }, 2);
            switch (exp[0])
            {
                case "Constant":
                    this.ConstantValue = exp[1];
                    this.FieldName = "";
                    break;
                case "Field":
                    this.ConstantValue = "";
                    this.FieldName = exp[1];
                    break;
                default:
                    this.ConstantValue = "";
                    this.FieldName = "";
                    break;
            }

        }
    }
}
