using BarcodeLib;
using log4net;
using MySql.Data.MySqlClient;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using BarCodeType = BarcodeLib.BarCodeType;
using Microsoft.Win32;
using Zenmetra.Utility;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {
    }
}
