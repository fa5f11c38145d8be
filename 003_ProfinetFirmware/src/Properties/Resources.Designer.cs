namespace ProfinetFirmware.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ProfinetFirmware.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap bomb {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("bomb")));
            }
        }
        
        internal static System.Drawing.Bitmap application_edit {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("application_edit")));
            }
        }
        
        internal static System.Drawing.Bitmap magnifier {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("magnifier")));
            }
        }
        
        internal static System.Drawing.Bitmap basket_put {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("basket_put")));
            }
        }
        
        internal static System.Drawing.Bitmap control_stop {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("control_stop")));
            }
        }
        
        internal static System.Drawing.Bitmap control_play {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("control_play")));
            }
        }
        
        internal static System.Drawing.Bitmap lightbulb {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("lightbulb")));
            }
        }
    }
}
