/*
 * Holds one print-template barcode's settings (value, fixed flag, BarcodeLib symbology, rectangle)
 * as plain get/set properties with no validation.
 */
using DevExpress.Xpf.Printing;
using System.Resources;
using System.Windows.Controls;
using System.Windows;
using System.Drawing.Printing;
using System.Drawing;

namespace Zenmetra.ViewModels {
  /// <summary>
  /// 打印模板中的变量条码输出
  /// </summary>
  public class KDPrintTemplateBar {
    /// <summary>
    /// Backing value for Ucode, stored as assigned, including null.
    /// </summary>
    private string _ucode;
    /// <summary>
    /// 是否写死数据
    /// </summary>
    private bool _isFixed;
    /// <summary>
    /// 条码类型
    /// </summary>
    private BarcodeLib.BarCodeType _barCodeType;
    private System.Drawing.Rectangle _postion;

    public string Ucode {
      get {
        return _ucode;
      }

      set {
        _ucode = value;
      }
    }
    public bool IsFixed {
      get {
        return _isFixed;
      }

      set {
        _isFixed = value;
      }
    }
    public BarcodeLib.BarCodeType BarCodeType {
      get {
        return _barCodeType;
      }

      set {
        _barCodeType = value;
      }
    }
    /// <summary>
    /// Rectangle is a struct, so this getter returns a copy; writing position.X directly won't
    /// compile, so assign a whole new Rectangle.
    /// </summary>
    public System.Drawing.Rectangle position {
      get {
        return _postion;
      }

      set {
        _postion = value;
      }
    }
  }
}
