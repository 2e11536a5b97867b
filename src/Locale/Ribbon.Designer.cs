namespace Locale {
   /// <summary>
  ///   一个强类型的资源类，用于查找本地化的字符串等。
  /// </summary>
  // 此类是由 StronglyTypedResourceBuilder
  // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
  // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
  // (以 /str 作为命令选项)，或重新生成 VS 项目。
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  public class Ribbon {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Ribbon() {
    }
    
    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Locale.Ribbon", typeof(Ribbon).Assembly);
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
    ///   查找类似 调整 的本地化字符串。
    /// </summary>
    public static string Panel_Adjust {
        get {
            return ResourceManager.GetString("Panel_Adjust", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 创建 的本地化字符串。
    /// </summary>
    public static string Panel_Create {
        get {
            return ResourceManager.GetString("Panel_Create", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 侦测 的本地化字符串。
    /// </summary>
    public static string Panel_Detect {
        get {
            return ResourceManager.GetString("Panel_Detect", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 通用 的本地化字符串。
    /// </summary>
    public static string Panel_General {
        get {
            return ResourceManager.GetString("Panel_General", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 帮助 的本地化字符串。
    /// </summary>
    public static string Panel_Help {
        get {
            return ResourceManager.GetString("Panel_Help", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 管理 的本地化字符串。
    /// </summary>
    public static string Panel_Manage {
        get {
            return ResourceManager.GetString("Panel_Manage", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 预留 的本地化字符串。
    /// </summary>
    public static string Panel_Opening {
        get {
            return ResourceManager.GetString("Panel_Opening", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 测试 的本地化字符串。
    /// </summary>
    public static string Panel_Test {
        get {
            return ResourceManager.GetString("Panel_Test", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 关于 的本地化字符串。
    /// </summary>
    public static string PushButton_About {
        get {
            return ResourceManager.GetString("PushButton_About", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 水平对齐 的本地化字符串。
    /// </summary>
    public static string PushButton_AlignHorizontal {
        get {
            return ResourceManager.GetString("PushButton_AlignHorizontal", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 垂直对齐 的本地化字符串。
    /// </summary>
    public static string PushButton_AlignVertical {
        get {
            return ResourceManager.GetString("PushButton_AlignVertical", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 批量更新 的本地化字符串。
    /// </summary>
    public static string PushButton_BatchUpdate {
        get {
            return ResourceManager.GetString("PushButton_BatchUpdate", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 机电连接 的本地化字符串。
    /// </summary>
    public static string PushButton_ConnectMep {
        get {
            return ResourceManager.GetString("PushButton_ConnectMep", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 创建孔洞 的本地化字符串。
    /// </summary>
    public static string PushButton_CreateOpening {
        get {
            return ResourceManager.GetString("PushButton_CreateOpening", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 垂管
    /// 
    /// 创建 的本地化字符串。
    /// </summary>
    public static string PushButton_CreateVertical {
        get {
            return ResourceManager.GetString("PushButton_CreateVertical", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 侦测 的本地化字符串。
    /// </summary>
    public static string PushButton_Detect {
        get {
            return ResourceManager.GetString("PushButton_Detect", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 导出
    /// 
    /// 过滤器 的本地化字符串。
    /// </summary>
    public static string PushButton_ExportFilter {
        get {
            return ResourceManager.GetString("PushButton_ExportFilter", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 导入
    /// 
    /// 过滤器 的本地化字符串。
    /// </summary>
    public static string PushButton_ImportFilter {
        get {
            return ResourceManager.GetString("PushButton_ImportFilter", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 偏移标注 的本地化字符串。
    /// </summary>
    public static string PushButton_OffsetDimension {
        get {
            return ResourceManager.GetString("PushButton_OffsetDimension", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 偏移点 的本地化字符串。
    /// </summary>
    public static string PushButton_OffsetPoint {
        get {
            return ResourceManager.GetString("PushButton_OffsetPoint", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 关联孔洞 的本地化字符串。
    /// </summary>
    public static string PushButton_OpeningLinkage {
        get {
            return ResourceManager.GetString("PushButton_OpeningLinkage", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 关联视图 的本地化字符串。
    /// </summary>
    public static string PushButton_RelateViews {
        get {
            return ResourceManager.GetString("PushButton_RelateViews", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 取消关联视图 的本地化字符串。
    /// </summary>
    public static string PushButton_RelateViewsCancel {
        get {
            return ResourceManager.GetString("PushButton_RelateViewsCancel", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 规则 的本地化字符串。
    /// </summary>
    public static string PushButton_Rules {
        get {
            return ResourceManager.GetString("PushButton_Rules", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 自动检测鞍弯 的本地化字符串。
    /// </summary>
    public static string PushButton_SaddleBendAuto {
        get {
            return ResourceManager.GetString("PushButton_SaddleBendAuto", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 鞍弯标注 的本地化字符串。
    /// </summary>
    public static string PushButton_SaddleBendDimension {
        get {
            return ResourceManager.GetString("PushButton_SaddleBendDimension", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 鞍弯定位点 的本地化字符串。
    /// </summary>
    public static string PushButton_SaddleBendPoint {
        get {
            return ResourceManager.GetString("PushButton_SaddleBendPoint", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 运行日志 的本地化字符串。
    /// </summary>
    public static string PushButton_ShowConsole {
        get {
            return ResourceManager.GetString("PushButton_ShowConsole", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 宽高转换 的本地化字符串。
    /// </summary>
    public static string PushButton_SwapWidthHeight {
        get {
            return ResourceManager.GetString("PushButton_SwapWidthHeight", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 模板命令 的本地化字符串。
    /// </summary>
    public static string PushButton_TestCommand {
        get {
            return ResourceManager.GetString("PushButton_TestCommand", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 建立视图关联 的本地化字符串。
    /// </summary>
    public static string PushButton_ViewAssociation {
        get {
            return ResourceManager.GetString("PushButton_ViewAssociation", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 解除视图关联 的本地化字符串。
    /// </summary>
    public static string PushButton_ViewDisassociation1 {
        get {
            return ResourceManager.GetString("PushButton_ViewDisassociation1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   查找类似 简易机电 的本地化字符串。
    /// </summary>
    public static string Tab_NorneRix {
        get {
            return ResourceManager.GetString("Tab_NorneRix", resourceCulture);
        }
    }
  }
}
