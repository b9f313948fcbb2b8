/*
 * Hosts a COM component, identified by the class id in the Clsid attribute, as a Windows Forms
 * control so that a form can place it and call it from .NET. AxHost creates the component,
 * AttachInterfaces casts it to GaldaNo.IGaldaNoX and keeps it in ocx, and CreateSink connects an
 * AxGaldaNoXEventMulticaster to the component's IGaldaNoEvents connection point. Every property
 * and method first checks ocx and then forwards its arguments unchanged to the member of the same
 * name. None of them work before AxHost has created the component. Component events come back
 * through the internal RaiseOnOn methods, which fire this control's public events, and DetachSink
 * ends the subscription through the stored cookie.
 */
namespace AxGaldaNo {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    
    
    /// <summary>
    ///GaldaNoX ActiveX Control Wrapper
    ///</summary>
    [System.Windows.Forms.AxHost.Clsid("{09896db8-1189-44b5-badc-d6db5286ac57}")]
    [DesignTimeVisibleAttribute(true)]
    public class AxGaldaNoX : AxHost {
        
        /// <summary>
        /// Set only by AttachInterfaces. It stays null until the underlying control has been
        /// created, and it also stays null if the cast to IGaldaNoX fails. While it is null, every
        /// property and method below throws InvalidActiveXStateException instead of calling
        /// through.
        /// </summary>
        private GaldaNo.IGaldaNoX ocx;
        
        /// <summary>
        /// The sink that CreateSink hands to the connection point. It is built with a reference to
        /// this control and is kept in a field for as long as the connection lasts.
        /// </summary>
        private AxGaldaNoXEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Set when CreateSink's connection succeeds, and used by DetachSink to disconnect. It
        /// stays at its earlier value, null at first, if the connection attempt throws.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Passes the same class id as the Clsid attribute, written without braces, to AxHost.
        /// AxHost creates the component from this string, so if one of the two ids is changed, the
        /// other must be changed to match.
        /// </summary>
        public AxGaldaNoX() : 
                base("09896db8-1189-44b5-badc-d6db5286ac57") {
        }
        
        /// <summary>
        /// The negative DispId is the standard OLE stock Caption id, while the other properties
        /// here use ids 201 to 209. Hidden keeps the forms designer from writing the value into
        /// InitializeComponent, and that matters because reading it before the component exists
        /// throws.
        /// </summary>
        [DispId(-518)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Caption {
            get {
                // The exception names the property and says whether a get or a set was attempted.
                // The caller can then tell which access came too early.
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Caption", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Nothing is cached, so each read goes into the component and returns whatever it
                // reports at that moment.
                return ocx.Caption;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Caption", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Writes straight through. The wrapper keeps no copy, so a later get reads the
                // value back from the component.
                ocx.Caption = value;
            }
        }
        
        /// <summary>
        /// Typed as object, so whatever the caller supplies goes to the component as is. No
        /// conversion to or from System.Drawing.Color happens here.
        /// </summary>
        [DispId(201)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object Color {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Color", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Color;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Color", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Color = value;
            }
        }
        
        /// <summary>
        /// Control already defines a CompanyName property, and reading that on this object gives
        /// the inherited value. Only this property reaches the component's CompanyName.
        /// </summary>
        [DispId(204)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object CtlCompanyName {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CtlCompanyName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.CompanyName;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CtlCompanyName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.CompanyName = value;
            }
        }
        
        /// <summary>
        /// Unlike most properties here, Border is typed int, so the compiler rejects non-integer
        /// values before they reach the component.
        /// </summary>
        [DispId(202)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int Border {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Border", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Border;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Border", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Border = value;
            }
        }
        
        /// <summary>
        /// Typed as object, so the component decides what values it accepts. The wrapper performs
        /// no validation.
        /// </summary>
        [DispId(203)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object Inbrowse {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Inbrowse", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Inbrowse;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Inbrowse", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Inbrowse = value;
            }
        }
        
        /// <summary>
        /// License, LicenseA and LicenseB are three separate object properties, each with its own
        /// DispId. SET_LICENSES further down takes a company name and three license values in one
        /// call, and any link between that call and these properties depends on the component.
        /// </summary>
        [DispId(205)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object License {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("License", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.License;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("License", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.License = value;
            }
        }
        
        [DispId(206)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object LicenseA {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LicenseA", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LicenseA;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LicenseA", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LicenseA = value;
            }
        }
        
        [DispId(207)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object LicenseB {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LicenseB", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LicenseB;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LicenseB", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LicenseB = value;
            }
        }
        
        /// <summary>
        /// Version and intVersion are separate properties with their own DispIds, and both are
        /// typed object despite the int prefix on the second one.
        /// </summary>
        [DispId(208)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object Version {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Version;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Version = value;
            }
        }
        
        [DispId(209)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object intVersion {
            get {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("intVersion", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.intVersion;
            }
            set {
                if ((ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("intVersion", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.intVersion = value;
            }
        }
        
        /// <summary>
        /// These events fire only when the matching RaiseOnOn method runs. They are separate from
        /// Control's own Click, Paint and Resize events, which this class does not raise.
        /// </summary>
        public event System.EventHandler OnActivate;
        
        /// <summary>
        /// Control declares protected methods named OnClick, OnPaint and OnResize. These event
        /// declarations hide those methods by name, so inside this class and its subclasses those
        /// names refer to the events.
        /// </summary>
        public event System.EventHandler OnClick;
        
        public event System.EventHandler OnCreate;
        
        public event System.EventHandler OnDblClick;
        
        public event System.EventHandler OnDestroy;
        
        public event System.EventHandler OnDeactivate;
        
        /// <summary>
        /// OnKeyPress is the only event with its own delegate and argument type rather than
        /// EventHandler with EventArgs. Its handlers receive an IGaldaNoEvents_OnKeyPressEvent
        /// object.
        /// </summary>
        public event AxGaldaNo.IGaldaNoEvents_OnKeyPressEventHandler OnKeyPress;
        
        public event System.EventHandler OnPaint;
        
        public event System.EventHandler OnResize;
        
        /// <summary>
        /// Like every method below, this throws InvalidActiveXStateException with its own name and
        /// MethodInvoke while ocx is null. Otherwise it forwards the arguments in the same order.
        /// strItemName is typed string here, while the otherwise similar ADD_PRINT_BARCODE has no
        /// item name at all.
        /// </summary>
        public virtual void ADD_PRINT_BARCODEA(string strItemName, object oTop, object oLeft, object oWidth, object oHeight, object oCodeType, object oCodeValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_BARCODEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_BARCODEA(strItemName, oTop, oLeft, oWidth, oHeight, oCodeType, oCodeValue);
        }
        
        /// <summary>
        /// Takes six object arguments: four position and size values, a type, and a content value.
        /// Returns nothing, so any failure shows up only as an exception from the component.
        /// </summary>
        public virtual void ADD_PRINT_CHART(object oTop, object oLeft, object oWidth, object oHeight, object oType, object strHtml) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_CHART", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_CHART(oTop, oLeft, oWidth, oHeight, oType, strHtml);
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing. The wrapper only forwards the call.
        /// </summary>
        public virtual void SHOW_CHART() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SHOW_CHART", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SHOW_CHART();
        }
        
        /// <summary>
        /// The result is whatever the interop layer returns for the component's value. Callers cast
        /// it themselves, because this method does not check its type.
        /// </summary>
        public virtual object GET_VALUE(object valueType, object valueIndex) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_VALUE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_VALUE(valueType, valueIndex);
        }
        
        /// <summary>
        /// Same shape as GET_VALUE: two object arguments go in and one object result comes back
        /// unchanged.
        /// </summary>
        public virtual object FACE_IN_OUT(object oType, object oSet) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FACE_IN_OUT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FACE_IN_OUT(oType, oSet);
        }
        
        /// <summary>
        /// Forwards a type and a value and returns the component's result. Any formatting rules
        /// live in the component, not here.
        /// </summary>
        public virtual object FORMAT(object oType, object oValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FORMAT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FORMAT(oType, oValue);
        }
        
        /// <summary>
        /// Two objects go in and the component's object result comes back. Whatever the component
        /// does during the call, the call does not return until it does.
        /// </summary>
        public virtual object GET_DIALOG_VALUE(object oType, object oPreValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_DIALOG_VALUE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_DIALOG_VALUE(oType, oPreValue);
        }
        
        /// <summary>
        /// The printer name and the separator are both passed as objects without checks. Whatever
        /// list format comes back is the component's own.
        /// </summary>
        public virtual object GET_PAGESIZES_LIST(object oPrinterName, object strSplit) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_PAGESIZES_LIST", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_PAGESIZES_LIST(oPrinterName, strSplit);
        }
        
        /// <summary>
        /// A name and a value pass straight through, so the set of accepted action names is defined
        /// only by the component.
        /// </summary>
        public virtual object DO_ACTION(object actName, object actValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("DO_ACTION", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.DO_ACTION(actName, actValue);
        }
        
        /// <summary>
        /// The same two-object form as DO_ACTION, and the result is returned unchanged.
        /// </summary>
        public virtual object SET_PRINT_CONTENT(object className, object oValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_CONTENT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINT_CONTENT(className, oValue);
        }
        
        /// <summary>
        /// Takes a single object and returns the component's result without inspecting it.
        /// </summary>
        public virtual object SET_PRINT_IDENTITY(object oIDSValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_IDENTITY", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINT_IDENTITY(oIDSValue);
        }
        
        /// <summary>
        /// A type and a value go to the component, and its object result is handed back to the
        /// caller.
        /// </summary>
        public virtual object ADD_PRINT_DATA(object dataType, object oValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_DATA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ADD_PRINT_DATA(dataType, oValue);
        }
        
        /// <summary>
        /// NewPage and NewPageA both take no arguments and return an object. The wrapper adds no
        /// difference between them.
        /// </summary>
        public virtual object NewPage() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("NewPage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.NewPage();
        }
        
        public virtual object NewPageA() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("NewPageA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.NewPageA();
        }
        
        /// <summary>
        /// Takes one object. PRINT_INITA, a few members below, takes four position and size values
        /// ahead of its task value.
        /// </summary>
        public virtual object PRINT_INIT(object strTaskName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINT_INIT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINT_INIT(strTaskName);
        }
        
        /// <summary>
        /// Has the same five-argument shape as PRINT_INITA: four position and size objects followed
        /// by a name.
        /// </summary>
        public virtual object SET_PRINT_PAPER(object oTop, object oLeft, object oWidth, object oHeight, object strPrintName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_PAPER", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINT_PAPER(oTop, oLeft, oWidth, oHeight, strPrintName);
        }
        
        /// <summary>
        /// PRINT_INIT with four extra leading position and size objects. All five values pass
        /// through unchanged.
        /// </summary>
        public virtual object PRINT_INITA(object oTop, object oLeft, object oWidth, object oHeight, object strPrintTask) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINT_INITA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINT_INITA(oTop, oLeft, oWidth, oHeight, strPrintTask);
        }
        
        /// <summary>
        /// PRINT, PREVIEW and PRINT_SETUP take no arguments and return the component's result as an
        /// object.
        /// </summary>
        public virtual object PRINT() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINT();
        }
        
        public virtual object PREVIEW() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PREVIEW", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PREVIEW();
        }
        
        public virtual object PRINT_SETUP() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINT_SETUP", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINT_SETUP();
        }
        
        /// <summary>
        /// Uses the top, left, width, height and content form that is shared by ADD_PRINT_HTML,
        /// ADD_PRINT_HTM, ADD_PRINT_TABLE, ADD_PRINT_URL, ADD_PRINT_TBURL and ADD_PRINT_IMAGE.
        /// </summary>
        public virtual void ADD_PRINT_TEXT(object oTop, object oLeft, object oWidth, object oHeight, object strContent) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_TEXT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_TEXT(oTop, oLeft, oWidth, oHeight, strContent);
        }
        
        /// <summary>
        /// Same five-object shape as ADD_PRINT_TEXT, forwarded to the component's ADD_PRINT_HTML.
        /// </summary>
        public virtual void ADD_PRINT_HTML(object oTop, object oLeft, object oWidth, object oHeight, object strHtml) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_HTML", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_HTML(oTop, oLeft, oWidth, oHeight, strHtml);
        }
        
        /// <summary>
        /// Mixed typing: the item number and font name are objects, while size, bold, italic,
        /// underline and alignment are ints. SET_PRINT_TEXT_STYLEA takes every value as an object
        /// and adds a color, and SET_PRINT_TEXT_STYLEB takes an item name and adds an int color.
        /// </summary>
        public virtual void SET_PRINT_TEXT_STYLE(object intItemNO, object strFontName, int intSize, int intBold, int intItalic, int intUnderline, int intAlignment) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_TEXT_STYLE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_TEXT_STYLE(intItemNO, strFontName, intSize, intBold, intItalic, intUnderline, intAlignment);
        }
        
        /// <summary>
        /// Same shape as ADD_PRINT_HTML. The one-letter difference in the name selects a different
        /// component member.
        /// </summary>
        public virtual void ADD_PRINT_HTM(object oTop, object oLeft, object oWidth, object oHeight, object strHtml) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_HTM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_HTM(oTop, oLeft, oWidth, oHeight, strHtml);
        }
        
        /// <summary>
        /// Takes a style name and a value. SET_PRINT_STYLEA adds a leading item identifier.
        /// </summary>
        public virtual void SET_PRINT_STYLE(object strStyleName, object varStyleValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_STYLE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_STYLE(strStyleName, varStyleValue);
        }
        
        /// <summary>
        /// SET_PRINT_STYLE with an extra first argument identifying an item. All three values are
        /// objects.
        /// </summary>
        public virtual void SET_PRINT_STYLEA(object varItemNameID, object strStyleName, object varStyleValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_STYLEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_STYLEA(varItemNameID, strStyleName, varStyleValue);
        }
        
        /// <summary>
        /// Takes no arguments. The count comes back as an object, so callers must convert it before
        /// using it as a number.
        /// </summary>
        public virtual object GET_PRINTER_COUNT() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_PRINTER_COUNT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_PRINTER_COUNT();
        }
        
        /// <summary>
        /// Takes a printer number as an object and returns the component's result unchanged.
        /// </summary>
        public virtual object GET_PRINTER_NAME(object intPrinterNO) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_PRINTER_NAME", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_PRINTER_NAME(intPrinterNO);
        }
        
        /// <summary>
        /// Accepts either kind of value in one object parameter, as the parameter name suggests,
        /// and leaves its interpretation to the component. SET_PRINTER_INDEXA has the same
        /// signature.
        /// </summary>
        public virtual object SET_PRINTER_INDEX(object oIndexOrName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINTER_INDEX", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINTER_INDEX(oIndexOrName);
        }
        
        /// <summary>
        /// Like PRINT, takes no arguments and returns an object, but forwards to a different
        /// component member.
        /// </summary>
        public virtual object PRINTA() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINTA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINTA();
        }
        
        /// <summary>
        /// ADD_PRINT_RECT and ADD_PRINT_ELLIPSE take six objects with no color. Their A forms take
        /// seven ints, the last being a color.
        /// </summary>
        public virtual void ADD_PRINT_RECT(object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_RECT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_RECT(oTop, oLeft, oWidth, oHeight, intLineStyle, intLineWidth);
        }
        
        /// <summary>
        /// Same argument list as ADD_PRINT_RECT, forwarded to the component's ADD_PRINT_ELLIPSE.
        /// </summary>
        public virtual void ADD_PRINT_ELLIPSE(object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_ELLIPSE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_ELLIPSE(oTop, oLeft, oWidth, oHeight, intLineStyle, intLineWidth);
        }
        
        /// <summary>
        /// The all-object form of SET_PRINT_TEXT_STYLE, with an extra color value at the end.
        /// </summary>
        public virtual void SET_PRINT_TEXT_STYLEA(object varItemNO, object strFontName, object intSize, object intBold, object intItalic, object intUnderline, object intAlignment, object varColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_TEXT_STYLEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_TEXT_STYLEA(varItemNO, strFontName, intSize, intBold, intItalic, intUnderline, intAlignment, varColor);
        }
        
        /// <summary>
        /// Every argument is an int, so callers must convert their values before the call. The
        /// seventh value is a color.
        /// </summary>
        public virtual void ADD_PRINT_ELLIPSEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_ELLIPSEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_ELLIPSEA(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth, intColor);
        }
        
        /// <summary>
        /// The int form of ADD_PRINT_RECT, with the same seven-int layout as ADD_PRINT_ELLIPSEA.
        /// </summary>
        public virtual void ADD_PRINT_RECTA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_RECTA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_RECTA(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth, intColor);
        }
        
        /// <summary>
        /// PREVIEWA, PRINTB and PREVIEWB follow PRINT and PREVIEW: no arguments and an object
        /// result.
        /// </summary>
        public virtual object PREVIEWA() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PREVIEWA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PREVIEWA();
        }
        
        /// <summary>
        /// No arguments. Returns the component's result unchanged.
        /// </summary>
        public virtual object PRINTB() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINTB", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINTB();
        }
        
        /// <summary>
        /// No arguments, and the object result passes through unchanged.
        /// </summary>
        public virtual object PREVIEWB() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PREVIEWB", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PREVIEWB();
        }
        
        /// <summary>
        /// Takes four ints: an item number and three settings. SET_PRINT_PROPERTYA identifies the
        /// item by an object name instead.
        /// </summary>
        public virtual void SET_PRINT_PROPERTY(int intItemNO, int intPageType, int intHorzOrient, int intVertOrient) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_PROPERTY", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_PROPERTY(intItemNO, intPageType, intHorzOrient, intVertOrient);
        }
        
        /// <summary>
        /// Takes no arguments and returns an object. Any dialog or window the component shows is
        /// opened by the component, not by this control.
        /// </summary>
        public virtual object PRINT_DESIGN() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PRINT_DESIGN", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.PRINT_DESIGN();
        }
        
        /// <summary>
        /// ADD_PRINT_DNLINE and ADD_PRINT_UPLINE take six ints each. Their A forms add a seventh
        /// int for color.
        /// </summary>
        public virtual void ADD_PRINT_DNLINE(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_DNLINE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_DNLINE(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth);
        }
        
        /// <summary>
        /// ADD_PRINT_DNLINE plus a trailing int color.
        /// </summary>
        public virtual void ADD_PRINT_DNLINEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_DNLINEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_DNLINEA(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth, intColor);
        }
        
        /// <summary>
        /// Same six-int layout as ADD_PRINT_DNLINE, forwarded to a different member.
        /// </summary>
        public virtual void ADD_PRINT_UPLINE(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_UPLINE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_UPLINE(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth);
        }
        
        /// <summary>
        /// ADD_PRINT_UPLINE plus a trailing int color.
        /// </summary>
        public virtual void ADD_PRINT_UPLINEA(int intTop, int intLeft, int intWidth, int intHeight, int intPenStyle, int intPenWidth, int intColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_UPLINEA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_UPLINEA(intTop, intLeft, intWidth, intHeight, intPenStyle, intPenWidth, intColor);
        }
        
        /// <summary>
        /// ADD_PRINT_TEXT with a leading item name. All six values are objects.
        /// </summary>
        public virtual void ADD_PRINT_TEXTA(object strItemName, object oTop, object oLeft, object oWidth, object oHeight, object strContent) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_TEXTA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_TEXTA(strItemName, oTop, oLeft, oWidth, oHeight, strContent);
        }
        
        /// <summary>
        /// Mixed typing: the item name and content are objects, while the four position and size
        /// values are ints, unlike ADD_PRINT_HTML.
        /// </summary>
        public virtual void ADD_PRINT_HTMLA(object strItemName, int intTop, int intLeft, int intWidth, int intHeight, object strContent) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_HTMLA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_HTMLA(strItemName, intTop, intLeft, intWidth, intHeight, strContent);
        }
        
        /// <summary>
        /// The item is named by an object, and size, style flags, alignment and color are ints.
        /// </summary>
        public virtual void SET_PRINT_TEXT_STYLEB(object strItemName, object strFontName, int intSize, int intBold, int intItalic, int intUnderline, int intAlignment, int intColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_TEXT_STYLEB", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_TEXT_STYLEB(strItemName, strFontName, intSize, intBold, intItalic, intUnderline, intAlignment, intColor);
        }
        
        /// <summary>
        /// Same as SET_PRINT_PROPERTY except that the first argument is an object item name instead
        /// of an int number.
        /// </summary>
        public virtual void SET_PRINT_PROPERTYA(object strItemName, int intPageType, int intHorzOrient, int intVertOrient) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_PROPERTYA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_PROPERTYA(strItemName, intPageType, intHorzOrient, intVertOrient);
        }
        
        /// <summary>
        /// Passes orientation, width, height and a page name as objects, all unchecked.
        /// </summary>
        public virtual void SET_PRINT_PAGESIZE(object intOrient, object oPageWidth, object oPageHeight, object strPageName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_PAGESIZE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PRINT_PAGESIZE(intOrient, oPageWidth, oPageHeight, strPageName);
        }
        
        /// <summary>
        /// Same signature as SET_PRINTER_INDEX, forwarded to the component's A member.
        /// </summary>
        public virtual object SET_PRINTER_INDEXA(object oIndexOrName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINTER_INDEXA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINTER_INDEXA(oIndexOrName);
        }
        
        /// <summary>
        /// Takes a single content object and returns nothing.
        /// </summary>
        public virtual void ADD_PRINT_SETUP_BKIMG(object strContent) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_SETUP_BKIMG", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_SETUP_BKIMG(strContent);
        }
        
        /// <summary>
        /// The file name is passed through without any check here. The read happens inside the
        /// component, and its result comes back as an object.
        /// </summary>
        public virtual object GET_FILE_TEXT(object strFileName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_FILE_TEXT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_FILE_TEXT(strFileName);
        }
        
        /// <summary>
        /// Returns the component's answer as an object rather than a bool, so callers must convert
        /// it.
        /// </summary>
        public virtual object IS_FILE_EXIST(object strFileName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("IS_FILE_EXIST", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.IS_FILE_EXIST(strFileName);
        }
        
        /// <summary>
        /// Forwards the file name and returns the result as an object. Whatever time format comes
        /// back is defined by the component.
        /// </summary>
        public virtual object GET_FILE_TIME(object strFileName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_FILE_TIME", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_FILE_TIME(strFileName);
        }
        
        /// <summary>
        /// Takes a mode, a file name and text, all objects. Any file access happens in the
        /// component, not in .NET code.
        /// </summary>
        public virtual object WRITE_FILE_TEXT(object writeMode, object strFileName, object strText) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("WRITE_FILE_TEXT", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.WRITE_FILE_TEXT(writeMode, strFileName, strText);
        }
        
        /// <summary>
        /// Takes a task name and returns the component's object result.
        /// </summary>
        public virtual object GET_PRINT_INIFFNAME(object strPrintTaskName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_PRINT_INIFFNAME", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_PRINT_INIFFNAME(strPrintTaskName);
        }
        
        /// <summary>
        /// Takes no arguments and returns an object.
        /// </summary>
        public virtual object BURL_HOST() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("BURL_HOST", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.BURL_HOST();
        }
        
        /// <summary>
        /// Takes a shape type first, then position, size, line style, line width and color, all as
        /// objects.
        /// </summary>
        public virtual void ADD_PRINT_SHAPE(object intShapeType, object oTop, object oLeft, object oWidth, object oHeight, object intLineStyle, object intLineWidth, object varColor) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_SHAPE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_SHAPE(intShapeType, oTop, oLeft, oWidth, oHeight, intLineStyle, intLineWidth, varColor);
        }
        
        /// <summary>
        /// Takes two points, given as top and left pairs, rather than a width and height, followed
        /// by line style and width.
        /// </summary>
        public virtual void ADD_PRINT_LINE(object oTop1, object oLeft1, object oTop2, object oLeft2, object intLineStyle, object intLineWidth) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_LINE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_LINE(oTop1, oLeft1, oTop2, oLeft2, intLineStyle, intLineWidth);
        }
        
        /// <summary>
        /// The URL is forwarded as an object. Any fetching is done by the component.
        /// </summary>
        public virtual void ADD_PRINT_URL(object oTop, object oLeft, object oWidth, object oHeight, object strURL) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_URL", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_URL(oTop, oLeft, oWidth, oHeight, strURL);
        }
        
        /// <summary>
        /// Takes no arguments and returns the component's result.
        /// </summary>
        public virtual object SELECT_PRINTER() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SELECT_PRINTER", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SELECT_PRINTER();
        }
        
        /// <summary>
        /// The copy count is an object, so a non-numeric value is only rejected, if at all, by the
        /// component.
        /// </summary>
        public virtual object SET_PRINT_COPIES(object intCopies) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_COPIES", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINT_COPIES(intCopies);
        }
        
        /// <summary>
        /// Takes one mode object and returns nothing.
        /// </summary>
        public virtual void SET_PREVIEW_MODE(object intMode) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PREVIEW_MODE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PREVIEW_MODE(intMode);
        }
        
        /// <summary>
        /// Same five-object shape as ADD_PRINT_HTML.
        /// </summary>
        public virtual void ADD_PRINT_TABLE(object oTop, object oLeft, object oWidth, object oHeight, object strHtml) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_TABLE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_TABLE(oTop, oLeft, oWidth, oHeight, strHtml);
        }
        
        /// <summary>
        /// Same shape as ADD_PRINT_URL, forwarded to a different member.
        /// </summary>
        public virtual void ADD_PRINT_TBURL(object oTop, object oLeft, object oWidth, object oHeight, object strURL) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_TBURL", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_TBURL(oTop, oLeft, oWidth, oHeight, strURL);
        }
        
        /// <summary>
        /// Five objects in the same order as ADD_PRINT_TEXT. The last one is passed along whatever
        /// its content.
        /// </summary>
        public virtual void ADD_PRINT_IMAGE(object oTop, object oLeft, object oWidth, object oHeight, object strHtml) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_IMAGE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_IMAGE(oTop, oLeft, oWidth, oHeight, strHtml);
        }
        
        /// <summary>
        /// Six objects, covering display mode, tool mode, a direct-print flag, width, height and a
        /// caption, all passed as is.
        /// </summary>
        public virtual void SET_PREVIEW_WINDOW(object intDispMode, object intToolMode, object blDirectPrint, object oWidth, object oHeight, object strPButtonCaptoin) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PREVIEW_WINDOW", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_PREVIEW_WINDOW(intDispMode, intToolMode, blDirectPrint, oWidth, oHeight, strPButtonCaptoin);
        }
        
        /// <summary>
        /// Sends one object of raw data and returns the component's result.
        /// </summary>
        public virtual object SEND_PRINT_RAWDATA(object strRawData) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SEND_PRINT_RAWDATA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SEND_PRINT_RAWDATA(strRawData);
        }
        
        /// <summary>
        /// Takes a port name and data, both objects. The write is done by the component.
        /// </summary>
        public virtual object WRITE_PORT_DATA(object strPortName, object strData) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("WRITE_PORT_DATA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.WRITE_PORT_DATA(strPortName, strData);
        }
        
        /// <summary>
        /// Takes a mode type and a value, in the same form as SET_PRINT_MODE and SET_SAVE_MODE.
        /// </summary>
        public virtual object SET_SHOW_MODE(object strModeType, object varModeValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_SHOW_MODE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_SHOW_MODE(strModeType, varModeValue);
        }
        
        /// <summary>
        /// Passes four values in one call and returns nothing. It does not update the wrapper's
        /// License properties itself.
        /// </summary>
        public virtual void SET_LICENSES(object strCompanyName, object strLicense, object strLicenseA, object strLicenseB) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_LICENSES", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SET_LICENSES(strCompanyName, strLicense, strLicenseA, strLicenseB);
        }
        
        /// <summary>
        /// Takes a port name and returns what the component reads, as an object.
        /// </summary>
        public virtual object READ_PORT_DATA(object strPortName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("READ_PORT_DATA", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.READ_PORT_DATA(strPortName);
        }
        
        /// <summary>
        /// Takes a mode type and a value, and returns the component's result.
        /// </summary>
        public virtual object SET_PRINT_MODE(object strModeType, object varModeValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_PRINT_MODE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_PRINT_MODE(strModeType, varModeValue);
        }
        
        /// <summary>
        /// Takes a file name and returns the component's result. The write is done by the
        /// component.
        /// </summary>
        public virtual object SAVE_TO_FILE(object strFileName) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SAVE_TO_FILE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SAVE_TO_FILE(strFileName);
        }
        
        /// <summary>
        /// Takes a mode name and a value, like SET_PRINT_MODE.
        /// </summary>
        public virtual object SET_SAVE_MODE(object varModeName, object varModeValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SET_SAVE_MODE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SET_SAVE_MODE(varModeName, varModeValue);
        }
        
        /// <summary>
        /// Takes an info type and returns the component's object result.
        /// </summary>
        public virtual object GET_SYSTEM_INFO(object infoType) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GET_SYSTEM_INFO", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GET_SYSTEM_INFO(infoType);
        }
        
        /// <summary>
        /// ADD_PRINT_BARCODEA without the leading item name. All six values are objects.
        /// </summary>
        public virtual void ADD_PRINT_BARCODE(object oTop, object oLeft, object oWidth, object oHeight, object oCodeType, object oCodeValue) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADD_PRINT_BARCODE", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ADD_PRINT_BARCODE(oTop, oLeft, oWidth, oHeight, oCodeType, oCodeValue);
        }
        
        /// <summary>Create a sink capable of listening to events from legacy COM servers</summary>
        /// <remarks>This is called automatically during ActiveX control creation.</remarks>
        protected override void CreateSink() {
            // Create a new sink to listen for events.
            try {
                // Assigned before the connection attempt, so eventMulticaster is set even when the
                // connection below fails.
                this.eventMulticaster = new AxGaldaNoXEventMulticaster(this);
                // This uses ocx, so it relies on AttachInterfaces having run first, which AxHost
                // does during control creation. If ocx is null, or the component has no
                // IGaldaNoEvents connection point, this throws, the catch swallows it, and no
                // events are ever raised.
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(GaldaNo.IGaldaNoEvents));
            }
            catch (System.Exception) {
            }
        }
        
        /// <summary>Detaches from events supplied by legacy COM servers</summary>
        protected override void DetachSink() {
            // Detach the event sink.
            try {
                // If CreateSink never stored a cookie, calling Disconnect on null throws, and the
                // catch absorbs it, so detaching does nothing.
                this.cookie.Disconnect();
            }
            catch (System.Exception) {
            }
        }
        
        /// <summary>Attaches to interfaces supplied by legacy COM servers</summary>
        protected override void AttachInterfaces() {
            try {
                // If the cast throws, the assignment never happens and ocx keeps whatever value it
                // held before.
                this.ocx = ((GaldaNo.IGaldaNoX)(this.GetOcx()));
            }
            catch (System.Exception) {
            }
        }
        
        /// <summary>
        /// Each RaiseOnOn method fires its event only when a handler is attached, and does nothing
        /// otherwise. They are internal, so only code in this assembly can call them.
        /// </summary>
        internal void RaiseOnOnActivate(object sender, System.EventArgs e) {
            if ((this.OnActivate != null)) {
                this.OnActivate(sender, e);
            }
        }
        
        /// <summary>
        /// Passes the caller's sender and args through unchanged, so handlers see whatever sender
        /// the caller supplied.
        /// </summary>
        internal void RaiseOnOnClick(object sender, System.EventArgs e) {
            if ((this.OnClick != null)) {
                this.OnClick(sender, e);
            }
        }
        
        internal void RaiseOnOnCreate(object sender, System.EventArgs e) {
            if ((this.OnCreate != null)) {
                this.OnCreate(sender, e);
            }
        }
        
        internal void RaiseOnOnDblClick(object sender, System.EventArgs e) {
            if ((this.OnDblClick != null)) {
                this.OnDblClick(sender, e);
            }
        }
        
        internal void RaiseOnOnDestroy(object sender, System.EventArgs e) {
            if ((this.OnDestroy != null)) {
                this.OnDestroy(sender, e);
            }
        }
        
        internal void RaiseOnOnDeactivate(object sender, System.EventArgs e) {
            if ((this.OnDeactivate != null)) {
                this.OnDeactivate(sender, e);
            }
        }
        
        /// <summary>
        /// The only raise method whose args are typed IGaldaNoEvents_OnKeyPressEvent rather than
        /// EventArgs.
        /// </summary>
        internal void RaiseOnOnKeyPress(object sender, AxGaldaNo.IGaldaNoEvents_OnKeyPressEvent e) {
            if ((this.OnKeyPress != null)) {
                this.OnKeyPress(sender, e);
            }
        }
        
        internal void RaiseOnOnPaint(object sender, System.EventArgs e) {
            if ((this.OnPaint != null)) {
                this.OnPaint(sender, e);
            }
        }
        
        /// <summary>
        /// Like the other raise methods, this forwards sender and args as given.
        /// </summary>
        internal void RaiseOnOnResize(object sender, System.EventArgs e) {
            if ((this.OnResize != null)) {
                this.OnResize(sender, e);
            }
        }
    }
}
