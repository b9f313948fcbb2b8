/*
 * Loads the carrier record that a UserDlyFormsInfo item's DlyCorpId points to and shows the
 * element only when that carrier's TBCode is one of eight resource strings and the form's MdType
 * is 1. A value of another type or a carrier that is not found yields Collapsed, and the binding
 * is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Linq;

namespace Zenmetra.Converters
{
    public class ConvertDlyVisbility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            // The list is rebuilt from the resource lookup on every conversion.
            string[] whiteList = new string[8];
            whiteList[0] = Resources2.ResourceLookup.GetString2(29188);
            whiteList[1] = Resources2.ResourceLookup.GetString2(29196);
            whiteList[2] = Resources2.ResourceLookup.GetString2(29206);
            whiteList[3] = Resources2.ResourceLookup.GetString2(29218);
            whiteList[4] = Resources2.ResourceLookup.GetString2(29228);
            whiteList[5] = Resources2.ResourceLookup.GetString2(29238);
            whiteList[6] = Resources2.ResourceLookup.GetString2(29250);
            whiteList[7] = Resources2.ResourceLookup.GetString2(29260);

            object rst = System.Windows.Visibility.Collapsed;
            if (!(value is Zenmetra.Models.UserDlyFormsInfo))
                return System.Windows.Visibility.Collapsed; ;

            var form = value as Zenmetra.Models.UserDlyFormsInfo;
            // Each conversion creates a new DlyCorp business object and queries it by the form's
            // carrier id.
            var corp = new Zenmetra.BLL.DlyCorp();
            var mode = corp.GetBy(form.DlyCorpId);

            // When GetBy returns null, rst keeps its Collapsed starting value.
            if (mode != null)
            {
                // Both conditions must hold, so a listed carrier on a form with MdType 3 stays
                // Collapsed.
                if (whiteList.Contains(mode.TBCode) && form.MdType == 1)
                {
                    rst = System.Windows.Visibility.Visible;
                }
                else
                {
                    rst = System.Windows.Visibility.Collapsed;
                }
            }

            return rst;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
