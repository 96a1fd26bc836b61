// Stand-in for ArcObjects: dBASE III files as ArcGIS reads and writes them for shapefiles and dBASE tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Geodatabase
{
    internal static class Dbf
    {
        static readonly Encoding Enc = Encoding.GetEncoding(28591); // Latin-1: one byte per character
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Numeric N(w,0) with w up to 10 is Integer (boxed Int32), other numerics Double, everything else String.</summary>
        internal static FieldClass Field(string name, char type, int length, int scale) => new FieldClass
        {
            Name = name, Length = length, Scale = scale,
            Type = type == 'N' || type == 'F' ? (scale == 0 && length <= 10 ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeDouble) : esriFieldType.esriFieldTypeString
        };

        /// <summary>The dBASE field ArcGIS makes for a field of a new shapefile or table.</summary>
        internal static FieldClass Define(IField f)
        {
            string name = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return Field(name, 'N', 4, 0);
                case esriFieldType.esriFieldTypeInteger: return Field(name, 'N', 9, 0);
                case esriFieldType.esriFieldTypeSingle: return Field(name, 'N', 13, 11);
                case esriFieldType.esriFieldTypeDouble: return Field(name, 'N', 19, 11);
                default: return Field(name, 'C', f.Length > 0 ? Math.Min(f.Length, 254) : 50, 0);
            }
        }

        /// <summary>Appends the file's fields to <paramref name="fields"/> and returns its records sized to all fields.</summary>
        internal static List<object[]> Read(string path, FieldsClass fields)
        {
            byte[] b = File.ReadAllBytes(path);
            int n = BitConverter.ToInt32(b, 4), hl = BitConverter.ToUInt16(b, 8), rl = BitConverter.ToUInt16(b, 10), first = fields.FieldCount;
            var offsets = new List<int>();
            for (int p = 32, off = 1; p + 32 <= hl && b[p] != 0x0D; off += b[p + 16], p += 32)
            {
                fields.AddField(Field(Enc.GetString(b, p, 11).Split('\0')[0].Trim(), (char)b[p + 11], b[p + 16], b[p + 17]));
                offsets.Add(off);
            }
            var recs = new List<object[]>();
            for (int r = 0, p = hl; r < n && p + rl <= b.Length; r++, p += rl)
            {
                var v = new object[fields.FieldCount];
                for (int j = first; j < v.Length; j++)
                {
                    var f = (FieldClass)fields.list[j];
                    v[j] = Parse(f, Enc.GetString(b, p + offsets[j - first], f.Length));
                }
                recs.Add(v);
            }
            return recs;
        }

        static object Parse(FieldClass f, string text)
        {
            if (f.Type == esriFieldType.esriFieldTypeString) return text.TrimEnd(' ', '\0');
            double.TryParse(text.Trim(), NumberStyles.Float, Inv, out double d);
            return f.Type == esriFieldType.esriFieldTypeInteger ? (object)(int)d : d;
        }

        static string Text(FieldClass f, object v)
        {
            string s = v as string ?? "";
            if (f.Type != esriFieldType.esriFieldTypeString)
            {
                double d = Convert.ToDouble(v, Inv);
                s = null;
                for (int dec = f.Scale; dec >= 0 && (s == null || s.Length > f.Length); dec--) s = d.ToString("F" + dec, Inv);
                if (s.Length > f.Length) s = d.ToString("0.#####E+0", Inv);
                s = s.PadLeft(f.Length);
            }
            return s.Length > f.Length ? s.Substring(0, f.Length) : s.PadRight(f.Length);
        }

        /// <summary>The value as the field holds it once written and read back (ArcObjects converts strings and numbers as the field needs).</summary>
        internal static object Coerce(FieldClass f, object v)
        {
            if (f.Type == esriFieldType.esriFieldTypeString) return Text(f, Convert.ToString(v)).TrimEnd();
            string s = v as string;
            double d = v == null || v is DBNull || s != null && s.Trim() == "" ? 0 : s != null ? double.Parse(s) : Convert.ToDouble(v);
            return Parse(f, Text(f, d));
        }

        static byte[] Record(List<FieldClass> fields, object[] v, int first)
        {
            return Enc.GetBytes(" " + string.Concat(fields.Select((f, j) => Text(f, v[first + j]))));
        }

        internal static void Write(string path, List<FieldClass> fields, List<object[]> recs, int first)
        {
            int hl = 33 + 32 * fields.Count;
            var h = new byte[hl];
            h[0] = 3;
            h[1] = (byte)(DateTime.Now.Year - 1900); h[2] = (byte)DateTime.Now.Month; h[3] = (byte)DateTime.Now.Day;
            BitConverter.GetBytes(recs.Count).CopyTo(h, 4);
            BitConverter.GetBytes((ushort)hl).CopyTo(h, 8);
            BitConverter.GetBytes((ushort)(1 + fields.Sum(f => f.Length))).CopyTo(h, 10);
            for (int i = 0; i < fields.Count; i++)
            {
                int p = 32 + 32 * i;
                Enc.GetBytes(fields[i].Name).CopyTo(h, p);
                h[p + 11] = (byte)(fields[i].Type == esriFieldType.esriFieldTypeString ? 'C' : 'N');
                h[p + 16] = (byte)fields[i].Length;
                h[p + 17] = (byte)fields[i].Scale;
            }
            h[hl - 1] = 0x0D;
            using (var s = new FileStream(path, FileMode.Create))
            {
                s.Write(h, 0, hl);
                foreach (var v in recs) { var r = Record(fields, v, first); s.Write(r, 0, r.Length); }
                s.WriteByte(0x1A);
            }
        }

        /// <summary>Writes record <paramref name="oid"/> in place, appending it (and any records before it the file lacks) at the end.</summary>
        internal static void Put(string path, List<FieldClass> fields, List<object[]> recs, int oid, int first)
        {
            using (var s = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            {
                var h = new byte[12];
                s.Read(h, 0, 12);
                int n = BitConverter.ToInt32(h, 4), hl = BitConverter.ToUInt16(h, 8), rl = BitConverter.ToUInt16(h, 10);
                s.Position = hl + (long)Math.Min(oid, n) * rl;
                for (int i = Math.Min(oid, n); i <= oid; i++) { var r = Record(fields, recs[i], first); s.Write(r, 0, r.Length); }
                if (oid < n) return;
                s.WriteByte(0x1A);
                s.Position = 4;
                s.Write(BitConverter.GetBytes(oid + 1), 0, 4);
            }
        }
    }
}
