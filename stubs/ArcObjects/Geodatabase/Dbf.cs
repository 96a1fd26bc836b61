// Stand-in for ArcObjects: dBASE III files as ArcGIS reads and writes them for shapefiles and dBASE tables (through NTS's DbfReader/DbfWriter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace ESRI.ArcGIS.Geodatabase
{
    internal static class Dbf
    {
        static readonly Encoding Enc = Encoding.GetEncoding(28591); // Latin-1: one byte per character
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Numeric N(w,0) with w up to 10 is Integer (boxed Int32), other numerics Double, everything else String.</summary>
        static FieldClass Field(DbfField d) => new FieldClass
        {
            Name = d.Name, Length = d.Length, Scale = d.NumericScale,
            Type = d is DbfNumericInt32Field ? esriFieldType.esriFieldTypeInteger : d is DbfNumericField ? esriFieldType.esriFieldTypeDouble : esriFieldType.esriFieldTypeString
        };

        static DbfField Nts(FieldClass f) => f.Type == esriFieldType.esriFieldTypeInteger ? new DbfNumericInt32Field(f.Name, f.Length)
            : f.Type == esriFieldType.esriFieldTypeDouble ? new DbfNumericDoubleField(f.Name, f.Length, f.Scale) : (DbfField)new DbfCharacterField(f.Name, f.Length);

        /// <summary>The dBASE field ArcGIS makes for a field of a new shapefile or table.</summary>
        internal static FieldClass Define(IField f)
        {
            string name = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return Field(new DbfNumericInt32Field(name, 4));
                case esriFieldType.esriFieldTypeInteger: return Field(new DbfNumericInt32Field(name, 9));
                case esriFieldType.esriFieldTypeSingle: return Field(new DbfNumericDoubleField(name, 13, 11));
                case esriFieldType.esriFieldTypeDouble: return Field(new DbfNumericDoubleField(name, 19, 11));
                default: return Field(new DbfCharacterField(name, f.Length > 0 ? Math.Min(f.Length, 254) : 50));
            }
        }

        /// <summary>Appends the file's fields to <paramref name="fields"/> and returns its records (deleted ones too) sized to all fields; blanks read 0 or "".</summary>
        internal static List<object[]> Read(string path, FieldsClass fields)
        {
            var recs = new List<object[]>();
            using (var r = new DbfReader(path, Enc))
            {
                int first = fields.FieldCount;
                foreach (var f in r.Fields) fields.AddField(Field(f));
                while (r.Read(out _))
                {
                    var v = new object[fields.FieldCount];
                    for (int j = first; j < v.Length; j++)
                    {
                        object x = r.Fields[j - first].Value;
                        var t = fields.list[j].Type;
                        v[j] = t == esriFieldType.esriFieldTypeInteger ? x ?? 0 : t == esriFieldType.esriFieldTypeDouble ? Convert.ToDouble(x ?? 0)
                            : x is DateTime d ? d.ToString("yyyyMMdd", Inv) : x is bool b ? (b ? "T" : "F") : x ?? ""; // dates and logicals as the file holds them
                    }
                    recs.Add(v);
                }
            }
            return recs;
        }

        /// <summary>The value as the field holds it once written and read back (ArcObjects converts strings and numbers as the field needs).</summary>
        internal static object Coerce(FieldClass f, object v)
        {
            string s = f.Type == esriFieldType.esriFieldTypeString ? Convert.ToString(v) : v as string;
            if (f.Type == esriFieldType.esriFieldTypeString) return (s.Length > f.Length ? s.Substring(0, f.Length) : s).TrimEnd();
            double d = v == null || v is DBNull || s != null && s.Trim() == "" ? 0 : s != null ? double.Parse(s) : Convert.ToDouble(v);
            s = d.ToString(f.Scale > 0 ? "0." + new string('#', f.Scale) : "0", Inv); // as DbfWriter writes it: out of range throws, extra decimals are cut
            int dot = s.IndexOf('.');
            if (dot >= f.Length || dot < 0 && s.Length > f.Length) throw new ArgumentOutOfRangeException(f.Name, d, "Field value out of range.");
            s = s.Length > f.Length ? s.Substring(0, f.Length) : s;
            return f.Type == esriFieldType.esriFieldTypeInteger ? (object)int.Parse(s, Inv) : double.Parse(s, Inv);
        }

        /// <summary>A dBASE file holding records [from, to) as DbfWriter writes it.</summary>
        static byte[] Bytes(List<FieldClass> fields, List<object[]> recs, int from, int to, int first)
        {
            var m = new MemoryStream();
            using (var w = new DbfWriter(m, fields.Select(Nts).ToList(), Enc))
                for (int i = from; i < to; i++)
                {
                    for (int j = 0; j < fields.Count; j++) w.Fields[j].Value = recs[i][first + j];
                    w.Write();
                }
            return m.ToArray();
        }

        internal static void Write(string path, List<FieldClass> fields, List<object[]> recs, int first) => File.WriteAllBytes(path, Bytes(fields, recs, 0, recs.Count, first));

        /// <summary>Writes record <paramref name="oid"/> in place, appending it (and any records before it the file lacks) at the end.</summary>
        internal static void Put(string path, List<FieldClass> fields, List<object[]> recs, int oid, int first)
        {
            using (var s = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            {
                var h = new byte[12];
                s.Read(h, 0, 12);
                int n = BitConverter.ToInt32(h, 4), rl = BitConverter.ToUInt16(h, 10), from = Math.Min(oid, n), len = (oid + 1 - from) * rl;
                var b = Bytes(fields, recs, from, oid + 1, first);
                s.Position = BitConverter.ToUInt16(h, 8) + (long)from * rl;
                s.Write(b, b.Length - 1 - len, oid < n ? len : len + 1); // the records, and the end mark when they are the last
                if (oid >= n) { s.Position = 4; s.Write(BitConverter.GetBytes(oid + 1), 0, 4); }
            }
        }
    }
}
