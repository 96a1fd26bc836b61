// Stand-in for ArcObjects: query and spatial filters, table sorting and data statistics over the stand-in tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries.Prepared;
using NG = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public class SpatialFilterClass : QueryFilterClass, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
    }

    /// <summary>
    /// WHERE clauses: field names bare or double-quoted, numbers, single-quoted strings ('' escapes a quote),
    /// = &lt;&gt; &gt; &lt; &gt;= &lt;=, AND, OR, parentheses. Numbers compare numerically, strings as strings.
    /// </summary>
    internal class Query
    {
        static readonly Dictionary<string, Func<int, bool>> Ops = new Dictionary<string, Func<int, bool>>
        { ["="] = c => c == 0, ["<>"] = c => c != 0, [">"] = c => c > 0, ["<"] = c => c < 0, [">="] = c => c >= 0, ["<="] = c => c <= 0 };
        readonly DbfTable t;
        readonly string clause;
        readonly List<string> tokens;
        int p;

        Query(DbfTable t, string clause)
        {
            this.t = t;
            this.clause = clause;
            // ArcGIS where clauses also allow LIKE, IN, IS NULL and NOT; here these fail to parse
            // and raise ArgumentException.
            tokens = Regex.Matches(clause, @"""[^""]*""|'(?:[^']|'')*'|-?\d+(?:\.\d*)?(?:[eE][-+]?\d+)?|<>|<=|>=|[=<>()]|\w+").Cast<Match>().Select(m => m.Value).ToList();
        }

        internal static Func<int, bool> Predicate(DbfTable t, IQueryFilter filter)
        {
            Func<int, bool> where = i => true;
            if (!string.IsNullOrWhiteSpace(filter?.WhereClause))
            {
                var q = new Query(t, filter.WhereClause);
                where = q.Or();
                if (q.p < q.tokens.Count) throw q.Bad();
            }
            if (!(filter is ISpatialFilter sf) || sf.Geometry == null) return where;
            var g = PreparedGeometryFactory.Prepare(GeometryBridge.ToNts(sf.Geometry));
            return i => t.recs[i][1] is NG.Geometry s && g.Intersects(s) && where(i);
        }

        internal static int Compare(object a, object b) => a is string || b is string
            ? string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture))
            : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));

        Exception Bad() => new ArgumentException("Invalid WhereClause: " + clause);
        string Next() => p < tokens.Count ? tokens[p++] : throw Bad();

        bool Take(string word)
        {
            if (p == tokens.Count || !tokens[p].Equals(word, StringComparison.OrdinalIgnoreCase)) return false;
            p++;
            return true;
        }

        Func<int, bool> Or()
        {
            var a = And();
            while (Take("OR")) { var l = a; var r = And(); a = i => l(i) || r(i); }
            return a;
        }

        Func<int, bool> And()
        {
            var a = Comparison();
            while (Take("AND")) { var l = a; var r = Comparison(); a = i => l(i) && r(i); }
            return a;
        }

        Func<int, bool> Comparison()
        {
            if (Take("("))
            {
                var e = Or();
                return Take(")") ? e : throw Bad();
            }
            var l = Operand();
            if (!Ops.TryGetValue(Next(), out var op)) throw Bad();
            var r = Operand();
            return i => op(Compare(l(i), r(i)));
        }

        Func<int, object> Operand()
        {
            string s = Next();
            if (s[0] == '\'') { string v = s.Substring(1, s.Length - 2).Replace("''", "'"); return i => v; }
            if (s[0] == '-' || char.IsDigit(s[0])) { double d = double.Parse(s, CultureInfo.InvariantCulture); return i => d; }
            int k = t.FindField(s.Trim('"'));
            if (k < 0) throw Bad();
            return i => t.Val(i, k);
        }
    }

    public class TableSortClass : ITableSort
    {
        readonly Dictionary<string, bool> ascending = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        List<int> sorted;
        public string Fields { get; set; }
        public void set_Ascending(string field, bool ascending) => this.ascending[field] = ascending;
        public IQueryFilter QueryFilter { get; set; }
        public ITable Table { get; set; }
        public ICursor Rows => new Cursor((DbfTable)Table, sorted);

        /// <summary>A stable sort: rows with equal keys keep their OID order.</summary>
        public void Sort(object trackCancel)
        {
            var t = (DbfTable)Table;
            var keys = Fields.Split(',').Select(f => f.Trim()).Where(f => f != "")
                .Select(f => (field: t.FindField(f), sign: ascending.TryGetValue(f, out bool a) && !a ? -1 : 1)).ToList();
            sorted = t.Select(QueryFilter).OrderBy(i => i, Comparer<int>.Create((x, y) =>
                keys.Select(k => k.sign * Query.Compare(t.Val(x, k.field), t.Val(y, k.field))).FirstOrDefault(c => c != 0))).ToList();
        }
    }

    public class DataStatisticsClass : IDataStatistics, IStatisticsResults
    {
        ICursor cursor;
        List<object> values;
        public string Field { get; set; }
        public ICursor Cursor { set { cursor = value; values = null; } }
        public IEnumerator UniqueValues => Values.Distinct().OrderBy(v => v).ToList().GetEnumerator();
        /// <summary>
        /// Throws here, whereas ArcObjects returns the number of distinct values.
        /// </summary>
        public int UniqueValueCount => throw StandIn.NotHeld();
        public IStatisticsResults Statistics => this;
        public double Maximum => Values.Max(v => Convert.ToDouble(v));

        /// <summary>The field's values over the cursor, which is read once to its end.</summary>
        List<object> Values
        {
            get
            {
                if (values != null) return values;
                values = new List<object>();
                int k = cursor.FindField(Field);
                for (IRow r; (r = cursor.NextRow()) != null;) values.Add(r.get_Value(k));
                return values;
            }
        }
    }
}
