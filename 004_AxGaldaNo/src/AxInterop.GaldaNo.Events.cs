namespace AxGaldaNo {
    using System.Runtime.InteropServices;
    
    
    // The event sink that AxGaldaNoX.CreateSink hands to the control's IGaldaNoEvents connection point:
    // each event the control fires is passed on to the wrapper through its RaiseOn... method.
    [ClassInterface(ClassInterfaceType.None)]
    public class AxGaldaNoXEventMulticaster : GaldaNo.IGaldaNoEvents {
        
        private AxGaldaNoX parent;
        
        public AxGaldaNoXEventMulticaster(AxGaldaNoX parent) {
            this.parent = parent;
        }
        
        public virtual void OnActivate() {
            this.parent.RaiseOnOnActivate(this.parent, new System.EventArgs());
        }
        
        public virtual void OnClick() {
            this.parent.RaiseOnOnClick(this.parent, new System.EventArgs());
        }
        
        public virtual void OnCreate() {
            this.parent.RaiseOnOnCreate(this.parent, new System.EventArgs());
        }
        
        public virtual void OnDblClick() {
            this.parent.RaiseOnOnDblClick(this.parent, new System.EventArgs());
        }
        
        public virtual void OnDestroy() {
            this.parent.RaiseOnOnDestroy(this.parent, new System.EventArgs());
        }
        
        public virtual void OnDeactivate() {
            this.parent.RaiseOnOnDeactivate(this.parent, new System.EventArgs());
        }
        
        // The key travels by reference: a handler may change e.key, and the control gets the new value back.
        public virtual void OnKeyPress(ref short key) {
            IGaldaNoEvents_OnKeyPressEvent onkeypressevent = new IGaldaNoEvents_OnKeyPressEvent(key);
            this.parent.RaiseOnOnKeyPress(this.parent, onkeypressevent);
            key = onkeypressevent.key;
        }
        
        public virtual void OnPaint() {
            this.parent.RaiseOnOnPaint(this.parent, new System.EventArgs());
        }
        
        public virtual void OnResize() {
            this.parent.RaiseOnOnResize(this.parent, new System.EventArgs());
        }
    }
    
    public delegate void IGaldaNoEvents_OnKeyPressEventHandler(object sender, IGaldaNoEvents_OnKeyPressEvent e);
    
    public class IGaldaNoEvents_OnKeyPressEvent {
        
        public short key;
        
        public IGaldaNoEvents_OnKeyPressEvent(short key) {
            this.key = key;
        }
    }
}
