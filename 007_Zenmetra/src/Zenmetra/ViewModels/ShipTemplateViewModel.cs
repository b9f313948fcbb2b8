/*
 * Declares a view model that adds nothing to OriginModelBase, so all its behaviour comes from that
 * base.
 */
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Common = Zenmetra.Common.Models;
using Zenmetra.BLL;
using BarCodeType = BarcodeLib.BarCodeType;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public class ShipTemplateViewModel : OriginModelBase
    {
    }
}
