/*
 * Reads a named attribute table in one of two ways: through the GIS table lookup, or as
 * comma-separated text whose first line holds the column names. The text path is used for names
 * ending in CSV or TXT, or when no table is found. Either way, callers query it by field name and
 * zero-based data row index and get trimmed strings back. The _dotable flag set in the constructor
 * picks the path in every method, and for a GIS table the constructor also records row object IDs
 * so that row positions map onto them.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MakeSFRPackageClasses
{
    public class SFRTableClass
    {
        private ITable _table;

        /// <summary>
        /// Lines of the text file, each trimmed, stripped of double quotes and split on commas.
        /// Element 0 is the header row, so data row N is stored at N+1.
        /// </summary>
        List<string[]> _list;

        // The object IDs of the table's rows in table order, so that row N is the N-th data row.
        List<int> _oids;

      /// <summary>
      /// True when reading through the GIS table. It is chosen once in the constructor and decides
      /// the path in every method.
      /// </summary>
      private bool _dotable ;
     private string _tablename ;

     public SFRTableClass(string tableName)
     {
   _tablename = tableName ;
    _table = GISBrowseUtilities.GetTable(_tablename);

      // The name's ending is checked in any case, so "csv" and "Txt" also count. On this path
      // _table is cleared, so only the list is used afterwards.
      if (tableName.ToUpper().EndsWith("CSV") || tableName.ToUpper().EndsWith("TXT") || _table == null)
         {
       _table = null ;
       _list = new List<string[]>() ;

          using (System.IO.StreamReader lines = new System.IO.StreamReader(_tablename))
          {
            string expl ;

            while ((expl = lines.ReadLine()) != null)
            {
              expl = expl.Trim().Replace("\"", "");

              string[] columns = expl.Split(',');
              _list.Add(columns) ;
            }
          }
       // hack lists to be like table
          _dotable = false;

         }
        else
        {
           _list = null  ;
          _dotable = true ;
          // Object IDs start at 1 in a geodatabase and at 0 in a dBASE table, and may have gaps.
          _oids = new List<int>();
          ICursor cursor = _table.Search(null, false);
          for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow()) _oids.Add(row.OID);
          if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
        }
     }

     public bool FieldExists(string FieldName)
     {
      bool res;

       if (_dotable)
       {
       res =  _table.FindField(FieldName) >= 0;
       }
      else
       {
       string chknm = FieldName.Trim().ToUpper();
         res = _list[0].Any(fld => fld.Trim().ToUpper() == chknm);
       }
 
       return res ;
     }

     public string GetRowValue(int RowIndex, string FieldName)
     {

       string res = "";

      if (_dotable)
        {
        // RowIndex is zero-based over data rows, as in the text path below.
        IRow currentrow = _table.GetRow(_oids[RowIndex]);
         if (currentrow != null && currentrow.Fields.FindField(FieldName) >= 0)
           {
           res = currentrow.get_Value(currentrow.Fields.FindField(FieldName)).ToString();
           }
        }
      else
      {
      string chknm = FieldName.Trim().ToUpper();

       // Counts the header names before the first trimmed, case-insensitive match. For example,
       // header "A,B,C" with "b" gives 1. With no match the count equals the header length, which
       // leaves the result empty.
       int colindex = _list[0].TakeWhile(fld => fld.Trim().ToUpper() != chknm).Count();

        if (colindex < _list[0].Count())
        {
         res = _list[RowIndex + 1][colindex];
        }

      }

     return res.Trim() ;

     }

     public int GetRowCount()
     {
      int res;

      if (_dotable)
       {
       res =  _table.RowCount(null);
       }
      else
       {
       // The header line is not a data row, so it is left out of the count.
       res = _list.Count - 1;
       }
 
       return res;

     }

    public void PopulateFieldsList(object listItems)
    {
    if (listItems is System.Collections.IList)
     {
      System.Collections.IList itemslist = listItems as System.Collections.IList;

       itemslist.Clear();

     if (_dotable)
     {
      for (int i = 0; i < _table.Fields.FieldCount; i++)
      {
       itemslist.Add(_table.Fields.get_Field(i).Name);
      }
      }
     else
     {
       foreach (string fldnm in _list[0])
       {
          itemslist.Add(fldnm);
       }
     }

    }

  }
    }
}
