// Stand-in for Interop.GaldaNo.dll, the interop assembly that tlbimp makes from the type library of the
// GaldaNo print control (a printer driver's ActiveX/COM component, which these machines can't have).
// It only declares the two COM interfaces that 004_AxGaldaNo's AxGaldaNoX wrapper uses, with the
// signatures the wrapper calls and implements; nothing here creates or imitates the control.
// The interface GUIDs are placeholders and only the properties' dispatch ids are known (the wrapper
// names them): where the control is installed, the Interop.GaldaNo.dll that tlbimp makes from it
// takes this assembly's place (same assembly name and namespace).
namespace GaldaNo
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("f677b570-d12f-4910-9a94-621d5c155bb7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGaldaNoX
    {
        [DispId(-518)] string Caption { get; set; }
        [DispId(201)] object Color { get; set; }
        [DispId(202)] int Border { get; set; }
        [DispId(203)] object Inbrowse { get; set; }
        [DispId(204)] object CompanyName { get; set; }
        [DispId(205)] object License { get; set; }
        [DispId(206)] object LicenseA { get; set; }
        [DispId(207)] object LicenseB { get; set; }
        [DispId(208)] object Version { get; set; }
        [DispId(209)] object intVersion { get; set; }
        void ADD_PRINT_BARCODEA(string strItemName, object oTop, object oLeft, object oWidth, object oHeight, object oCodeType, object oCodeValue);
        void ADD_PRINT_CHART(object oTop, object oLeft, object oWidth, object oHeight, object oType, object strHtml);
        void SHOW_CHART();
        object GET_VALUE(object valueType, object valueIndex);
        object FACE_IN_OUT(object oType, object oSet);
        object FORMAT(object oType, object oValue);
        object GET_DIALOG_VALUE(object oType, object oPreValue);
        object GET_PAGESIZES_LIST(object oPrinterName, object strSplit);
        object DO_ACTION(object actName, object actValue);
        object SET_PRINT_CONTENT(object className, object oValue);
        object SET_PRINT_IDENTITY(object oIDSValue);
        object ADD_PRINT_DATA(object dataType, object oValue);
        object NewPage();
        object NewPageA();
        object PRINT_INIT(object strTaskName);
        object SET_PRINT_PAPER(object oTop, object oLeft, object oWidth, object oHeight, object strPrintName);
        object PRINT_INITA(object oTop, object oLeft, object oWidth, object oHeight, object strPrintTask);
        object PRINT();
        object PREVIEW();
        object PRINT_SETUP();
        void ADD_PRINT_TEXT(object oTop, object oLeft, object oWidth, object oHeight, object strContent);
        void ADD_PRINT_HTML(object oTop, object oLeft, object oWidth, object oHeight, object strHtml);
        void SET_PRINT_TEXT_STYLE(object intItemNO, object strFontName, int intSize, int intBold, int intItalic, int intUnderline, int intAlignment);
        void ADD_PRINT_HTM(object oTop, object oLeft, object oWidth, object oHeight, object strHtml);
        void SET_PRINT_STYLE(object strStyleName, object varStyleValue);
        void SET_PRINT_STYLEA(object varItemNameID, object strStyleName, object varStyleValue);
        object GET_PRINTER_COUNT();
        object GET_PRINTER_NAME(object intPrinterNO);
        object SET_PRINTER_INDEX(object oIndexOrName);
        object PRINTA();
        void ADD_PRINT_RECT(object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth);
        void ADD_PRINT_ELLIPSE(object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth);
        void SET_PRINT_TEXT_STYLEA(object varItemNO, object strFontName, object intSize, object intBold, object intItalic, object intUnderline, object intAlignment, object varColor);
        void ADD_PRINT_ELLIPSEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor);
        void ADD_PRINT_RECTA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor);
        object PREVIEWA();
        object PRINTB();
        object PREVIEWB();
        void SET_PRINT_PROPERTY(int intItemNO, int intPageType, int intHorzOrient, int intVertOrient);
        object PRINT_DESIGN();
        void ADD_PRINT_DNLINE(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth);
        void ADD_PRINT_DNLINEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor);
        void ADD_PRINT_UPLINE(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth);
        void ADD_PRINT_UPLINEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor);
        void ADD_PRINT_TEXTA(object strItemName, object oTop, object oLeft, object oWidth, object oHeight, object strContent);
        void ADD_PRINT_HTMLA(object strItemName, int intTop, int intLeft, int intWidth, int intHeight, object strContent);
        void SET_PRINT_TEXT_STYLEB(object strItemName, object strFontName, int intSize, int intBold, int intItalic, int intUnderline, int intAlignment, int intColor);
        void SET_PRINT_PROPERTYA(object strItemName, int intPageType, int intHorzOrient, int intVertOrient);
        void SET_PRINT_PAGESIZE(object intOrient, object oPageWidth, object oPageHeight, object strPageName);
        object SET_PRINTER_INDEXA(object oIndexOrName);
        void ADD_PRINT_SETUP_BKIMG(object strContent);
        object GET_FILE_TEXT(object strFileName);
        object IS_FILE_EXIST(object strFileName);
        object GET_FILE_TIME(object strFileName);
        object WRITE_FILE_TEXT(object writeMode, object strFileName, object strText);
        object GET_PRINT_INIFFNAME(object strPrintTaskName);
        object BURL_HOST();
        void ADD_PRINT_SHAPE(object intShapeType, object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth, object varColor);
        void ADD_PRINT_LINE(object oTop1, object oLeft1, object oTop2, object oLeft2, object intLineStyle, object intLineWidth);
        void ADD_PRINT_URL(object oTop, object oLeft, object oWidth, object oHeight, object strURL);
        object SELECT_PRINTER();
        object SET_PRINT_COPIES(object intCopies);
        void SET_PREVIEW_MODE(object intMode);
        void ADD_PRINT_TABLE(object oTop, object oLeft, object oWidth, object oHeight, object strHtml);
        void ADD_PRINT_TBURL(object oTop, object oLeft, object oWidth, object oHeight, object strURL);
        void ADD_PRINT_IMAGE(object oTop, object oLeft, object oWidth, object oHeight, object strHtml);
        void SET_PREVIEW_WINDOW(object intDispMode, object intToolMode, object blDirectPrint, object oWidth, object oHeight, object strPButtonCaptoin);
        object SEND_PRINT_RAWDATA(object strRawData);
        object WRITE_PORT_DATA(object strPortName, object strData);
        object SET_SHOW_MODE(object strModeType, object varModeValue);
        void SET_LICENSES(object strCompanyName, object strLicense, object strLicenseA, object strLicenseB);
        object READ_PORT_DATA(object strPortName);
        object SET_PRINT_MODE(object strModeType, object varModeValue);
        object SAVE_TO_FILE(object strFileName);
        object SET_SAVE_MODE(object varModeName, object varModeValue);
        object GET_SYSTEM_INFO(object infoType);
        void ADD_PRINT_BARCODE(object oTop, object oLeft, object oWidth, object oHeight, object oCodeType, object oCodeValue);
    }

    [ComImport, Guid("0458a826-0ef9-4bf3-9dc7-48a2fef5c0d9"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGaldaNoEvents
    {
        void OnActivate();
        void OnClick();
        void OnCreate();
        void OnDblClick();
        void OnDestroy();
        void OnDeactivate();
        void OnKeyPress(ref short key);
        void OnPaint();
        void OnResize();
    }
}
