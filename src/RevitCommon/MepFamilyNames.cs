/*
 * Holds the built-in MEP family names in US English and Simplified Chinese for ducts, pipes, cable
 * trays and conduits. MepFamilyNames builds one FamilyNameByCategory per language when its type is
 * first used and exposes them as ENU and CHS. Each instance only points at the static read-only
 * lists for its language, so no name list is copied. Both types are marked obsolete.
 */
namespace RevitCommon
{
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using Autodesk.Revit.ApplicationServices;

   /// <summary>
   /// MEP类别名称和内建的常规族名称之间的对应
   /// </summary>
   [System.Obsolete]
   public static class MepFamilyNames
   {
      /// <summary>
      /// Created once during static initialisation. The constructor accepts both of these
      /// languages, so neither field throws when the type is first touched.
      /// </summary>
      private static readonly FamilyNameByCategory enuList = new FamilyNameByCategory(LanguageType.English_USA);
      /// <summary>
      /// Shares the same static Chinese lists as any other Chinese instance, so CHS always returns
      /// the same collection objects.
      /// </summary>
      private static readonly FamilyNameByCategory chsList = new FamilyNameByCategory(LanguageType.Chinese_Simplified);

      /// <summary>
      /// 获取英文指定名称
      /// </summary>
      public static FamilyNameByCategory ENU => enuList;

      /// <summary>
      /// 获取简体中文指定名称
      /// </summary>
      public static FamilyNameByCategory CHS => chsList;
   }

   /// <summary>
   /// 不同MEP类型的族名称列表
   /// </summary>
   [System.Obsolete]
   public class FamilyNameByCategory
   {
      /// <summary>
      /// Kept only to report which language was chosen; the lists below are picked from it once, in
      /// the constructor.
      /// </summary>
      private readonly LanguageType language;
      /// <summary>
      /// These read-only wrappers cannot be changed through this class, and they keep the declared
      /// order, for example rectangular, round and then oval for the English duct names.
      /// </summary>
      private readonly ReadOnlyCollection<string> ductList;
      private readonly ReadOnlyCollection<string> pipeList;
      private readonly ReadOnlyCollection<string> cableTrayList;
      private readonly ReadOnlyCollection<string> conduitList;

      /// <summary>
      /// 简体中文的风管类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> CHS_DUCT_FAMILIES = new List<string>
      {
            "矩形风管",
            "圆形风管",
            "椭圆形风管"
      }.AsReadOnly();

      /// <summary>
      /// 简体中文的管道类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> CHS_PIPE_FAMILIES = new List<string>
      {
            "管道类型"
      }.AsReadOnly();

      /// <summary>
      /// 简体中文的电缆桥架类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> CHS_CABLE_TRAY_FAMILIES = new List<string>
      {
                "带配件的电缆桥架",
                "无配件的电缆桥架"
      }.AsReadOnly();

      /// <summary>
      /// 简体中文的线管类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> CHS_CONDUIT_FAMILIES = new List<string>
      {
            "带配件的线管",
            "无配件的线管"
      }.AsReadOnly();

      /// <summary>
      /// 英文的风管类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> ENU_DUCT_FAMILIES = new List<string>
      {
            "Rectangular Duct",
            "Round Duct",
            "Oval Duct"
      }.AsReadOnly();

      /// <summary>
      /// 英文的管道类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> ENU_PIPE_FAMILIES = new List<string>
      {
            "Pipe Types"
      }.AsReadOnly();

      /// <summary>
      /// 英文的电缆桥架类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> ENU_CABLE_TRAY_FAMILIES = new List<string>
      {
            "Cable Tray with Fittings",
            "Cable Tray without Fittings"
      }.AsReadOnly();

      /// <summary>
      /// 英文的线管类型常规族名称列表
      /// </summary>
      public static readonly ReadOnlyCollection<string> ENU_CONDUIT_FAMILIES = new List<string>
      {
            "Conduit with Fittings",
            "Conduit without Fittings"
      }.AsReadOnly();

      /// <summary>
      /// 创建FamilyNameByCategory对象实例
      /// </summary>
      /// <param name="lang">语言的枚举</param>
      public FamilyNameByCategory(LanguageType lang)
      {
         // The language is stored first and then switched on. Each supported branch assigns
         // references to the shared static lists, so every instance for the same language returns
         // the same collections.
         switch (this.language = lang)
         {
            case LanguageType.English_USA:
               this.ductList = FamilyNameByCategory.ENU_DUCT_FAMILIES;
               this.pipeList = FamilyNameByCategory.ENU_PIPE_FAMILIES;
               this.cableTrayList = FamilyNameByCategory.ENU_CABLE_TRAY_FAMILIES;
               this.conduitList = FamilyNameByCategory.ENU_CONDUIT_FAMILIES;
               return;
            case LanguageType.Chinese_Simplified:
               this.ductList = FamilyNameByCategory.CHS_DUCT_FAMILIES;
               this.pipeList = FamilyNameByCategory.CHS_PIPE_FAMILIES;
               this.cableTrayList = FamilyNameByCategory.CHS_CABLE_TRAY_FAMILIES;
               this.conduitList = FamilyNameByCategory.CHS_CONDUIT_FAMILIES;
               return;
         }
         // Any other language throws NotSupportedException, including English_GB, which
         // MepCategoryUtils.ToString does accept.
         throw new System.NotSupportedException("FamilyNameByCategory，不支持的Revit语言设定：" + lang.ToString());
      }

      /// <summary>
      /// 获取构造此FamilyNameByCategory实例所使用的Revit界面语言
      /// </summary>
      public LanguageType RevitLanguage => this.language;

      /// <summary>
      /// 获取内建的风管族名称列表
      /// </summary>
      public ReadOnlyCollection<string> DuctFamilies => this.ductList;

      /// <summary>
      /// 获取内建的管道族名称列表
      /// </summary>
      public ReadOnlyCollection<string> PipeFamilies => this.pipeList;

      /// <summary>
      /// 获取内建的电缆桥架族名称列表
      /// </summary>
      public ReadOnlyCollection<string> CableTrayFamilies => this.cableTrayList;

      /// <summary>
      /// 获取内建的线管族名称列表
      /// </summary>
      public ReadOnlyCollection<string> ConduitFamilies => this.conduitList;
   }
}
