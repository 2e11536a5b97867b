namespace Locale {
   /// <summary>
  ///   一个强类型的资源类，用于查找本地化的字符串等。
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  public class OpeningFamily {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal OpeningFamily() {
    }
    
    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Locale.OpeningFamily", typeof(OpeningFamily).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    ///   使用此强类型资源类，为所有资源查找
    ///   重写当前线程的 CurrentUICulture 属性。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    /// <summary>
    ///   查找类似 套管高度 的本地化字符串。
    /// </summary>
    public static string CasingHeight {
        get {
            return ResourceManager.GetString("CasingHeight", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 套管外径 的本地化字符串。
    /// </summary>
    public static string CasingOutsideDiameter {
        get {
            return ResourceManager.GetString("CasingOutsideDiameter", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 套管宽度 的本地化字符串。
    /// </summary>
    public static string CasingWidth {
        get {
            return ResourceManager.GetString("CasingWidth", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 中心线 的本地化字符串。
    /// </summary>
    public static string CenterLine {
        get {
            return ResourceManager.GetString("CenterLine", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 直径 的本地化字符串。
    /// </summary>
    public static string Diameter {
        get {
            return ResourceManager.GetString("Diameter", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 高度 的本地化字符串。
    /// </summary>
    public static string Height {
        get {
            return ResourceManager.GetString("Height", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 长度 的本地化字符串。
    /// </summary>
    public static string Length {
        get {
            return ResourceManager.GetString("Length", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 洞口高度 的本地化字符串。
    /// </summary>
    public static string OpeningHeight {
        get {
            return ResourceManager.GetString("OpeningHeight", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 洞口外径 的本地化字符串。
    /// </summary>
    public static string OpeningOutsideDiameter {
        get {
            return ResourceManager.GetString("OpeningOutsideDiameter", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 孔洞类型 的本地化字符串。
    /// </summary>
    public static string OpeningType {
        get {
            return ResourceManager.GetString("OpeningType", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 洞口宽度 的本地化字符串。
    /// </summary>
    public static string OpeningWidth {
        get {
            return ResourceManager.GetString("OpeningWidth", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 系统缩写 的本地化字符串。
    /// </summary>
    public static string SystemAbbreviation {
        get {
            return ResourceManager.GetString("SystemAbbreviation", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 宽度 的本地化字符串。
    /// </summary>
    public static string Width {
        get {
            return ResourceManager.GetString("Width", resourceCulture);
        }
    }
}
}
