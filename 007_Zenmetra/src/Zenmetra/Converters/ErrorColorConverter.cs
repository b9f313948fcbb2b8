/*
 * Returns one of two resource strings by comparing the bound value's text with other resource
 * strings fetched by numeric id. Null and the second pair of ids give one result; the first id and
 * every unmatched value give the other. It is one-way only.
 */
using System;

using System.Windows.Data;
using System.Windows;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Zenmetra.Converters
{
  public  class ErrorColorConverter : IValueConverter
    {
      #region IValueConverter 成员

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
          object res;
          // Null is handled first, because value.ToString() below would throw on it.
          if (value == null)
          {
              res = LookupString(29408);
          }
          else if (LookupString(29418).Equals(value.ToString()))
          {
              res = LookupString(29448);
          }
          else if (LookupString(29462).Equals(value.ToString()) || LookupString(29472).Equals(value.ToString()))
          {
              res = LookupString(29408);
          }
          else
          {
              // Unmatched values share the result of the first comparison.
              res = LookupString(29448);
          }

          return res;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
          throw new NotSupportedException();
      }

      #endregion

      /// <summary>
      /// Each call does a fresh lookup, so one Convert call may fetch up to four strings.
      /// </summary>
      private static string LookupString(int id)
      {
          return Resources2.ResourceLookup.GetString2(id);
      }
   }
}
