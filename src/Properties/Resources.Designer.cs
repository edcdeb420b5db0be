namespace Rags.Properties {

using global::System;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class Resources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Rags.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap _300px_Compass_Rose_English_North {
        get {
            object obj = ResourceManager.GetObject("300px-Compass_Rose_English_North", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap _300px_Compass_Rose_UD {
        get {
            object obj = ResourceManager.GetObject("300px-Compass_Rose_UD", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap cr_2 {
        get {
            object obj = ResourceManager.GetObject("cr_2", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap cr_updown {
        get {
            object obj = ResourceManager.GetObject("cr_updown", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap e_no {
        get {
            object obj = ResourceManager.GetObject("e_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap e_yes {
        get {
            object obj = ResourceManager.GetObject("e_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap in_no {
        get {
            object obj = ResourceManager.GetObject("in-no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap in_yes {
        get {
            object obj = ResourceManager.GetObject("in_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap n_no {
        get {
            object obj = ResourceManager.GetObject("n_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap n_yes {
        get {
            object obj = ResourceManager.GetObject("n_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap ne_no {
        get {
            object obj = ResourceManager.GetObject("ne_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap ne_yes {
        get {
            object obj = ResourceManager.GetObject("ne_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap nw_no {
        get {
            object obj = ResourceManager.GetObject("nw_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap nw_yes {
        get {
            object obj = ResourceManager.GetObject("nw_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap out_no {
        get {
            object obj = ResourceManager.GetObject("out-no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap out_yes {
        get {
            object obj = ResourceManager.GetObject("out_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap s_no {
        get {
            object obj = ResourceManager.GetObject("s_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap s_yes {
        get {
            object obj = ResourceManager.GetObject("s_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap se_no {
        get {
            object obj = ResourceManager.GetObject("se_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap se_yes {
        get {
            object obj = ResourceManager.GetObject("se_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap sw_no {
        get {
            object obj = ResourceManager.GetObject("sw_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap sw_yes {
        get {
            object obj = ResourceManager.GetObject("sw_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap transparent_gif_circleex2 {
        get {
            object obj = ResourceManager.GetObject("transparent_gif_circleex2", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap udtest {
        get {
            object obj = ResourceManager.GetObject("udtest", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap udtest1 {
        get {
            object obj = ResourceManager.GetObject("udtest1", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap w_no {
        get {
            object obj = ResourceManager.GetObject("w_no", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
    
    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap w_yes {
        get {
            object obj = ResourceManager.GetObject("w_yes", resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
}
}
