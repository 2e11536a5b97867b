#nullable enable

using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AppContext;

namespace Detection
{
  /// <summary>
  /// 碰撞检查规则类别管理。
  /// </summary>
  public static class RuleCategoryManager
  {
    /// <summary>
    /// 所有可用至少一种碰撞检查规则配置的构件类别，内置。
    /// </summary>
    public static ISet<BuiltInCategory> AllCategories { get; } = new HashSet<BuiltInCategory>();

    /// <summary>
    /// 获取指定检查类型及权重级别的所有类别。
    /// </summary>
    /// <param name="detectType">
    /// 检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 权重级别。
    /// </param>
    /// <returns>
    /// 符合条件的所有可用规则类型。
    /// </returns>
    public static IList<CategoryKind> GetRuleKinds(DetectType detectType, KindRank kindRank)
    {
      var result = new List<CategoryKind>();
      // Each entry of the returned list is built from one category of that type and rank, in set
      // enumeration order. The result is empty when the pair was never configured.
      var bics = GetSupportedCategories(detectType, kindRank);

      foreach (var type in bics)
      {
        var cat = new CategoryKind(type);
        result.Add(cat);
      }

      return result;
    }

    /// <summary>
    /// 根据参数类型从静态成员获取引用。
    /// </summary>
    /// <param name="type">
    /// 参数类型。
    /// </param>
    /// <returns>
    /// 对应的静态成员的引用。
    /// </returns>
    /// <exception cref="ArgumentException">
    /// 参数类型不合法。
    /// </exception>
    private static object GetCategories(Type type)
    {
      object result;

      // Only BuiltInCategory and string have a backing map, so the generic IsCategoryMatch
      // overloads are usable only with these two type arguments.
      if (type == typeof(BuiltInCategory))
        result = categoryMap;
      else if (type == typeof(string))
        result = categoryNameMap;
      else
        throw new ArgumentException("Category 参数类型不正确。", nameof(type));

      return result;
    }

    /// <summary>
    /// 判断某个类别是否在指定检查类型及重要等级的类型范围中。
    /// </summary>
    /// <typeparam name="T">
    /// 类别参数的类型。
    /// </typeparam>
    /// <param name="category">
    /// 要判断的类别。
    /// </param>
    /// <param name="detectType">
    /// 规则检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 要查询的规则权重级别。
    /// </param>
    /// <returns>
    /// <paramref name="category"/> 是否在 <paramref name="detectType"/> 及 <paramref name="kindRank"/> 指定的规则类型构件类型范围内。
    /// </returns>
    private static bool IsCategoryMatch<T>(T category, DetectType detectType, KindRank kindRank)
    {
      // GetCategories returns object, so dynamic binding is needed to call TryGetValue on
      // whichever map matches T. The out variable type must be exactly IDictionary<KindRank,
      // ISet<T>> for the runtime binder to accept it.
      dynamic catTable = GetCategories(typeof(T));

      // A detect type with no header in the file has no entry, and the query returns false instead
      // of throwing.
      if (!catTable.TryGetValue(detectType, out IDictionary<KindRank, ISet<T>> set))
        return false;

      // A type present without the requested rank also yields false.
      return set.TryGetValue(kindRank, out var catColl) && catColl.Contains(category);
    }

    /// <summary>
    /// 判断指定构件类别是否在指定检查类型及权重级别中。
    /// </summary>
    /// <param name="bic">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="bic"/> 是否在 <paramref name="ruleType"/> 及 <paramref name="kindRank"/> 指定的规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(BuiltInCategory bic, DetectType ruleType, KindRank kindRank) =>
      IsCategoryMatch<BuiltInCategory>(bic, ruleType, kindRank);

    /// <summary>
    /// 判断指定构件类别是否在指定检查类型及权重级别中。
    /// </summary>
    /// <param name="name">
    /// 要判断的构件类别名称。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="name"/> 是否在 <paramref name="ruleType"/> 及 <paramref name="kindRank"/> 指定的规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(string name, DetectType ruleType, KindRank kindRank) =>
      IsCategoryMatch<string>(name, ruleType, kindRank);

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的任一构件类别是否可在指定检查类型及权重级别中查询。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中是否有类别符合 <paramref name="ruleType"/> 及 <paramref name="kindRank"/> 指定的规则类型构件
    /// 类型范围内。
    /// </returns>
    public static bool IsAnyCategoryMatch(IEnumerable<BuiltInCategory> categories, DetectType ruleType, KindRank kindRank)
    {
      // Returns false for an empty sequence.
      foreach (var category in categories)
      {
        if (IsCategoryMatch(category, ruleType, kindRank))
          return true;
      }

      return false;
    }

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的所有构件类别是否可在指定检查类型及权重级别中查询。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中所有类别是否都符合 <paramref name="ruleType"/> 及 <paramref name="kindRank"/> 指定的规则
    /// 类型构件类型范围内。
    /// </returns>
    public static bool IsAllCategoriesMatch(IEnumerable<BuiltInCategory> categories, DetectType ruleType, KindRank kindRank)
    {
      // Returns true for an empty sequence, because there is no category that fails the check.
      foreach (var category in categories)
      {
        if (!IsCategoryMatch(category, ruleType, kindRank))
          return false;
      }

      return true;
    }

    /// <summary>
    /// 判断某个类别是否在指定检查类型的类型范围中。
    /// </summary>
    /// <typeparam name="T">
    /// 类别类型参数的类型。
    /// </typeparam>
    /// <param name="category">
    /// 要判断的类别。
    /// </param>
    /// <param name="detectType">
    /// 规则检查类型。
    /// </param>
    /// <returns>
    /// <paramref name="category"/> 是否在 <paramref name="detectType"/> 的规则类型构件类型范围内。
    /// </returns>
    private static bool IsCategoryMatch<T>(T category, DetectType detectType)
    {
      // 根据类别类型获取类别集合。
      dynamic categories = GetCategories(typeof(T));

      // 检查是否可取出该检查类型下所有的构件类别。
      if (!categories.TryGetValue(detectType, out IDictionary<KindRank, ISet<T>> groups))
        return false;

      // 检查是否为主要类别。
      if (groups.TryGetValue(KindRank.Primary, out var catsPrimary) && catsPrimary.Contains(category))
        return true;

      // 检查是否为次要类别。
      if (groups.TryGetValue(KindRank.Secondary, out var catsSecondary) && catsSecondary.Contains(category))
        return true;

      return false;
    }

    /// <summary>
    /// 判断指定构件类别是否在指定检查类型的类别列表中。
    /// </summary>
    /// <remarks>
    /// 一般如果构件类别不在类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于碰撞检查；
    /// （2）构件类别本身被 Revit 支持用于碰撞检查，但未配置该类别的碰撞检查能力。
    /// </remarks>
    /// <param name="bic">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <returns>
    /// <paramref name="bic"/> 是否在 <paramref name="ruleType"/> 的规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(BuiltInCategory bic, DetectType ruleType) =>
      IsCategoryMatch<BuiltInCategory>(bic, ruleType);

    /// <summary>
    /// 判断指定构件名称是否在指定检查类型的类别列表中。
    /// </summary>
    /// <remarks>
    /// 一般如果构件类别不在类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于碰撞检查；
    /// （2）构件类别本身被 Revit 支持用于碰撞检查，但未配置该类别的碰撞检查能力。
    /// </remarks>
    /// <param name="name">
    /// 要判断的构件类别名称。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <returns>
    /// <paramref name="name"/> 是否在 <paramref name="ruleType"/> 的规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(string name, DetectType ruleType) =>
      IsCategoryMatch<string>(name, ruleType);

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的任一构件类别是否可在指定检查类型的类别列表中查询。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中是否有类别符合 <paramref name="ruleType"/> 的规则类型构件类型范围内。
    /// </returns>
    public static bool IsAnyCategoryMatch(IEnumerable<BuiltInCategory> categories, DetectType ruleType)
    {
      // Returns false for an empty sequence.
      foreach (var category in categories)
      {
        if (IsCategoryMatch(category, ruleType))
          return true;
      }

      return false;
    }

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的所有构件类别是否可在指定检查类型的类别列表中查询。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="ruleType">
    /// 规则检查类型。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中所有类别是否都符合 <paramref name="ruleType"/> 的规则类型构件类型范围内。
    /// </returns>
    public static bool IsAllCategoriesMatch(IEnumerable<BuiltInCategory> categories, DetectType ruleType)
    {
      // Returns true for an empty sequence.
      foreach (var category in categories)
      {
        if (!IsCategoryMatch(category, ruleType))
          return false;
      }

      return true;
    }

    /// <summary>
    /// 判断某个类别是否在指定规则类型构件类型范围中。
    /// </summary>
    /// <typeparam name="T">
    /// 类别参数的类型。
    /// </typeparam>
    /// <param name="category">
    /// 要判断的类别。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="category"/> 是否在碰撞、平行、贯通及洞口检查 <paramref name="kindRank"/> 指定的
    /// 规则类型构件类型范围内。
    /// </returns>
    private static bool IsCategoryMatch<T>(T category, KindRank kindRank)
    {
      dynamic catCollision = GetCategories(typeof(T));

      // 首先尝试从碰撞规则中查询。
      if (catCollision.TryGetValue(DetectType.Collision, out IDictionary<KindRank, ISet<T>> catsCollision))
      {
        // 判断是否为碰撞规则中该级别的构件。
        if (catsCollision.TryGetValue(kindRank, out var catsPrimary) && catsPrimary.Contains(category))
          return true;
      }

      // 不存在于碰撞规则则尝试从平行规则开始查询。

      dynamic catParallel = GetCategories(typeof(T));

      // The same map is fetched again for each detect type. Only the key passed to TryGetValue
      // differs.
      if (catParallel.TryGetValue(DetectType.Parallel, out IDictionary<KindRank, ISet<T>> catsParallel))
      {
        // 判断是否为平行规则中该级别的构件。
        if (catsParallel.TryGetValue(kindRank, out var catsPrimary) && catsPrimary.Contains(category))
          return true;
      }

      // 不存在于平行规则则尝试从贯通规则开始查询。

      dynamic catCross = GetCategories(typeof(T));

      if (catCross.TryGetValue(DetectType.Cross, out IDictionary<KindRank, ISet<T>> catsCross))
      {
        // 判断是否为贯通规则中该级别的构件。
        if (catsCross.TryGetValue(kindRank, out var catsPrimary) && catsPrimary.Contains(category))
          return true;
      }

      // 不存在于贯通规则则尝试从洞口规则开始查询。

      dynamic catOpening = GetCategories(typeof(T));

      if (catOpening.TryGetValue(DetectType.Opening, out IDictionary<KindRank, ISet<T>> catsOpening))
      {
        // 判断是否为洞口规则中该级别的构件。
        if (catsOpening.TryGetValue(kindRank, out var catsPrimary) && catsPrimary.Contains(category))
          return true;
      }

      // Reached only when the category is absent from the given rank of all four detect types. The
      // order of the checks changes only how early the method returns, not its result.
      return false;
    }

    /// <summary>
    /// 判断指定构件类别是否在指定规则类型构件类型范围中。
    /// </summary>
    /// <param name="bic">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="bic"/> 是否在 碰撞、平行、贯通及洞口检查的 <paramref name="kindRank"/> 指定的
    /// 规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(BuiltInCategory bic, KindRank kindRank) =>
      IsCategoryMatch<BuiltInCategory>(bic, kindRank);

    /// <summary>
    /// 判断指定构件类别是否在指定规则类型构件类型范围中。
    /// </summary>
    /// <param name="name">
    /// 要判断的构件类别名称。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="name"/> 是否在碰撞、平行、贯通及洞口检查的 <paramref name="kindRank"/> 指定的
    /// 规则类型构件类型范围内。
    /// </returns>
    public static bool IsCategoryMatch(string name, KindRank kindRank) =>
      IsCategoryMatch<string>(name, kindRank);

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的任一构件类别是否可在指定类别类型中查询。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中是否有类别符合 碰撞、平行、贯通及洞口检查的 <paramref name="kindRank"/> 指定的
    /// 规则类型构件类型范围内。
    /// </returns>
    public static bool IsAnyCategoryMatch(IEnumerable<BuiltInCategory> categories, KindRank kindRank)
    {
      // Returns false for an empty sequence.
      foreach (var category in categories)
      {
        if (IsCategoryMatch(category, kindRank))
          return true;
      }

      return false;
    }

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的所有构件类别是否可在碰撞、平行、贯通及洞口检查的 <paramref name="kindRank"/>
    /// 指定的规则类型构件类型范围内。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <param name="kindRank">
    /// 规则种类重要级别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中所有类别是否都符合 碰撞、平行、贯通及洞口检查的 <paramref name="kindRank"/> 指定的
    /// 规则类型构件类型范围内。
    /// </returns>
    public static bool IsAllCategoriesMatch(IEnumerable<BuiltInCategory> categories, KindRank kindRank)
    {
      // Returns true for an empty sequence.
      foreach (var category in categories)
      {
        if (!IsCategoryMatch(category, kindRank))
          return false;
      }

      return true;
    }

    /// <summary>
    /// 判断某个类别是否在碰撞、平行、贯通及洞口检查进行的候选类别中。
    /// </summary>
    private static bool IsCategoryMatch<T>(T category)
    {
      dynamic catCollision = GetCategories(typeof(T));

      // 首先尝试从碰撞规则中查询。
      if (catCollision.TryGetValue(DetectType.Collision, out IDictionary<KindRank, ISet<T>> catsCollision))
      {
        // 判断是否为碰撞主要规则构件。
        if (catsCollision.TryGetValue(KindRank.Primary, out var catsPrimary) && catsPrimary.Contains(category))
          return true;

        // 判断是否为碰撞次要规则构件。
        if (catsCollision.TryGetValue(KindRank.Secondary, out var catsSecondary) && catsSecondary.Contains(category))
          return true;
      }

      // 不存在于碰撞规则则尝试从平行规则开始查询。

      dynamic catParallel = GetCategories(typeof(T));

      if (catParallel.TryGetValue(DetectType.Parallel, out IDictionary<KindRank, ISet<T>> catsParallel))
      {
        // 判断是否为平行主要规则构件。
        if (catsParallel.TryGetValue(KindRank.Primary, out var catsPrimary) && catsPrimary.Contains(category))
          return true;

        // 判断是否为平行次要规则构件。
        if (catsParallel.TryGetValue(KindRank.Secondary, out var catsSecondary) && catsSecondary.Contains(category))
          return true;
      }

      // 不存在于平行规则则尝试从贯通规则开始查询。

      dynamic catCross = GetCategories(typeof(T));

      if (catCross.TryGetValue(DetectType.Cross, out IDictionary<KindRank, ISet<T>> catsCross))
      {
        // 判断是否为贯通主要规则构件。
        if (catsCross.TryGetValue(KindRank.Primary, out var catsPrimary) && catsPrimary.Contains(category))
          return true;

        // 判断是否为贯通次要规则构件。
        if (catsCross.TryGetValue(KindRank.Secondary, out var catsSecondary) && catsSecondary.Contains(category))
          return true;
      }

      // 不存在于贯通规则则尝试从洞口规则开始查询。

      dynamic catOpening = GetCategories(typeof(T));

      if (catOpening.TryGetValue(DetectType.Opening, out IDictionary<KindRank, ISet<T>> catsOpening))
      {
        // 判断是否为洞口主要规则构件。
        if (catsOpening.TryGetValue(KindRank.Primary, out var catsPrimary) && catsPrimary.Contains(category))
          return true;

        // 判断是否为洞口次要规则构件。
        if (catsOpening.TryGetValue(KindRank.Secondary, out var catsSecondary) && catsSecondary.Contains(category))
          return true;
      }

      // Reached only when neither rank of any of the four detect types contains the category.
      return false;
    }

    /// <summary>
    /// 判断指定构件类别是否在候选构件类别中。
    /// </summary>
    /// <remarks>
    /// 碰撞如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于碰撞检查；
    /// （2）构件类别本身被 Revit 支持用于碰撞检查，但未配置该类别的碰撞检查能力。
    /// 平行如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于平行检查；
    /// （2）构件类别本身被 Revit 支持用于平行检查，但未配置该类别的平行检查能力。
    /// 贯通如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于贯通检查；
    /// （2）构件类别本身被 Revit 支持用于贯通检查，但未配置该类别的贯通检查能力。
    /// 洞口如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于洞口检查；
    /// （2）构件类别本身被 Revit 支持用于洞口检查，但未配置该类别的洞口检查能力。
    /// </remarks>
    /// <param name="bic">
    /// 要判断的构件类别。
    /// </param>
    /// <returns>
    /// <paramref name="bic"/> 是否在 碰撞、平行、贯通及洞口的构件类别的范围范围内。
    /// </returns>
    public static bool IsCategoryMatch(BuiltInCategory bic) =>
      IsCategoryMatch<BuiltInCategory>(bic);

    /// <summary>
    /// 判断指定构件类别是否在候选构件类别中。
    /// </summary>
    /// <remarks>
    /// 碰撞如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于碰撞检查；
    /// （2）构件类别本身被 Revit 支持用于碰撞检查，但未配置该类别的碰撞检查能力。
    /// 平行如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于平行检查；
    /// （2）构件类别本身被 Revit 支持用于平行检查，但未配置该类别的平行检查能力。
    /// 贯通如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于贯通检查；
    /// （2）构件类别本身被 Revit 支持用于贯通检查，但未配置该类别的贯通检查能力。
    /// 洞口如果构件类别不在构件类别列表中的原因通常包括：（1）构件类别本身不被 Revit 支持用于洞口检查；
    /// （2）构件类别本身被 Revit 支持用于洞口检查，但未配置该类别的洞口检查能力。
    /// </remarks>
    /// <param name="name">
    /// 要判断的构件类别名称。
    /// </param>
    /// <returns>
    /// <paramref name="name"/> 是否在碰撞、平行、贯通及洞口检查的范围内。
    /// </returns>
    public static bool IsCategoryMatch(string name) =>
      IsCategoryMatch<string>(name);

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的任一构件类别是否在碰撞、平行、贯通及洞口检查的候选类别中。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中是否有类别符合 碰撞、平行、贯通及洞口检查。
    /// </returns>
    public static bool IsAnyCategoryMatch(IEnumerable<BuiltInCategory> categories)
    {
      // Returns false for an empty sequence.
      foreach (var category in categories)
      {
        if (IsCategoryMatch(category))
          return true;
      }

      return false;
    }

    /// <summary>
    /// 判断给定的 <paramref name="categories"/> 中的所有构件类别是否在碰撞、平行、贯通及洞口检查的候选类别中。
    /// </summary>
    /// <param name="categories">
    /// 要判断的构件类别。
    /// </param>
    /// <returns>
    /// <paramref name="categories"/> 中所有类别是否都符合 碰撞、平行、贯通及洞口检查。
    /// </returns>
    public static bool IsAllCategoriesMatch(IEnumerable<BuiltInCategory> categories)
    {
      // Returns true for an empty sequence.
      foreach (var category in categories)
      {
        if (!IsCategoryMatch(category))
          return false;
      }

      return true;
    }

    /// <summary>
    /// 获取指定检查类型及权重级别的构件类别列表。
    /// </summary>
    /// <param name="ruleType">
    /// 检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 权重级别。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="ruleType"/> 的类别列表。
    /// </returns>
    public static IList<BuiltInCategory> GetSupportedCategories(DetectType ruleType, KindRank kindRank)
    {
      // A fresh list is returned each time, so callers may modify it without touching the loaded
      // sets.
      var categories = new List<BuiltInCategory>();

      if (categoryMap.TryGetValue(ruleType, out var map) && map.TryGetValue(kindRank, out var set))
        categories.AddRange(set);

      return categories;
    }

    /// <summary>
    /// 获取指定检查类型及权重级别的构件类别名称列表。
    /// </summary>
    /// <param name="ruleType">
    /// 检查类型。
    /// </param>
    /// <param name="kindRank">
    /// 权重级别。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="ruleType"/> 的类别名称列表。
    /// </returns>
    public static IList<string> GetSupportedCategoryNames(DetectType ruleType, KindRank kindRank)
    {
      // A fresh list is returned each time. It is empty when the type and rank pair is not
      // configured.
      var categories = new List<string>();

      if (categoryNameMap.TryGetValue(ruleType, out var map) && map.TryGetValue(kindRank, out var set))
        categories.AddRange(set);

      return categories;
    }

    /// <summary>
    /// 获取指定检查类型的构件类别列表。
    /// </summary>
    /// <param name="ruleType">
    /// 检查类型。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="ruleType"/> 的类别列表。
    /// </returns>
    public static IList<BuiltInCategory> GetSupportedCategories(DetectType ruleType)
    {
      var categories = new List<BuiltInCategory>();

      // Primary entries come before secondary ones. Because the result is a list, a category
      // listed under both ranks appears twice. For example, Walls in both Collision sections gives
      // two Walls entries.
      if (categoryMap.TryGetValue(ruleType, out var map))
      {
        if (map.TryGetValue(KindRank.Primary, out var primary))
          categories.AddRange(primary);

        if (map.TryGetValue(KindRank.Secondary, out var secondary))
          categories.AddRange(secondary);
      }

      return categories;
    }

    /// <summary>
    /// 获取指定检查类型的构件类别列表。
    /// </summary>
    /// <param name="ruleType">
    /// 检查类型。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="ruleType"/> 的类别名称列表。
    /// </returns>
    public static IList<string> GetSupportedCategoryNames(DetectType ruleType)
    {
      var names = new List<string>();

      // Primary names come first, then secondary names. A name configured under both ranks appears
      // twice.
      if (categoryNameMap.TryGetValue(ruleType, out var map))
      {
        if (map.TryGetValue(KindRank.Primary, out var primary))
          names.AddRange(primary);

        if (map.TryGetValue(KindRank.Secondary, out var secondary))
          names.AddRange(secondary);
      }

      return names;
    }

    /// <summary>
    /// 获取指定权重级别的碰撞、平行等构件类别列表。
    /// </summary>
    /// <param name="kindRank">
    /// 权重级别。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="kindRank"/> 的碰撞、平行等构件类别列表。
    /// </returns>
    public static IList<BuiltInCategory> GetSupportedCategories(KindRank kindRank)
    {
      // The sets of the four types are concatenated, not merged. A category configured for
      // Collision and Parallel at this rank is listed twice.
      var categories = new List<BuiltInCategory>();

      // 碰撞
      if (categoryMap.TryGetValue(DetectType.Collision, out var mapCollision) &&
        mapCollision.TryGetValue(kindRank, out var setCollision))
        categories.AddRange(setCollision);

      // 平行
      if (categoryMap.TryGetValue(DetectType.Parallel, out var mapParallel) &&
        mapParallel.TryGetValue(kindRank, out var setParallel))
        categories.AddRange(setParallel);

      // 贯通
      if (categoryMap.TryGetValue(DetectType.Cross, out var mapCross) &&
        mapCross.TryGetValue(kindRank, out var setCross))
        categories.AddRange(setCross);

      // 洞口
      if (categoryMap.TryGetValue(DetectType.Opening, out var mapOpening) &&
        mapOpening.TryGetValue(kindRank, out var setOpening))
        categories.AddRange(setOpening);

      return categories;
    }

    /// <summary>
    /// 获取指定权重级别的碰撞、平行等构件类别名称列表。
    /// </summary>
    /// <param name="kindRank">
    /// 权重级别。
    /// </param>
    /// <returns>
    /// 对应于 <paramref name="kindRank"/> 的碰撞、平行等构件类别名称列表。
    /// </returns>
    public static IList<string> GetSupportedCategoryNames(KindRank kindRank)
    {
      // The names of the four types are concatenated, so a duplicated name across types is kept.
      var categories = new List<string>();

      // 碰撞
      if (categoryNameMap.TryGetValue(DetectType.Collision, out var mapCollision) &&
        mapCollision.TryGetValue(kindRank, out var setCollision))
        categories.AddRange(setCollision);

      // 平行
      if (categoryNameMap.TryGetValue(DetectType.Parallel, out var mapParallel) &&
        mapParallel.TryGetValue(kindRank, out var setParallel))
        categories.AddRange(setParallel);

      // 贯通
      if (categoryNameMap.TryGetValue(DetectType.Cross, out var mapCross) &&
        mapCross.TryGetValue(kindRank, out var setCross))
        categories.AddRange(setCross);

      // 洞口
      if (categoryNameMap.TryGetValue(DetectType.Opening, out var mapOpening) &&
        mapOpening.TryGetValue(kindRank, out var setOpening))
        categories.AddRange(setOpening);

      return categories;
    }

    /// <summary>
    /// 从数据字典获取指定规则类型的类别名称集。根据需要创建必要的容器。
    /// </summary>
    /// <param name="kind">
    /// 规则类型。
    /// </param>
    /// <param name="kindRank">
    /// 类型重要级别。
    /// </param>
    /// <returns>
    /// 数据字典中 <paramref name="kind"/> 及 <paramref name="kindRank"/> 的相应的数据存储容器。
    /// </returns>
    private static ISet<string> GetNameSet(DetectType kind, KindRank kindRank)
    {
      // 先从 DetectType 开始查询，拿不到就创建。
      if (!categoryNameMap.ContainsKey(kind))
        categoryNameMap[kind] = new Dictionary<KindRank, ISet<string>>();
      // The nested containers are created on demand, so Init can open a section for any type and
      // rank pair without setting anything up first.
      var kvSet = categoryNameMap[kind];

      // 继续查询 KindRank，拿不到就创建。
      if (!kvSet.ContainsKey(kindRank))
        kvSet[kindRank] = new HashSet<string>();

      // The live set stored in the map is returned, so adds made through it change query results
      // directly.
      return kvSet[kindRank];
    }

    /// <summary>
    /// 获取指定构件类别所属的规则类型及权重组合。
    /// </summary>
    /// <param name="bic">
    /// 要检查的构件类型。
    /// </param>
    /// <returns>
    /// <paramref name="bic"/> 身属的构件类别主族分类集合。
    /// </returns>
    public static ISet<RuleKindFamily> GetKindFamilies(BuiltInCategory bic)
    {
      // Unlike IsCategoryMatch, every type and rank pair is checked, so the result can contain
      // several families. For example, Walls under Collision/Primary and Cross/Secondary yields
      // CollisionPrimary and CrossSecondary. An unconfigured category yields an empty set.
      var result = new HashSet<RuleKindFamily>();

      if (categoryMap.TryGetValue(DetectType.Collision, out var pCol))
      {
        if (pCol.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(bic))
          result.Add(RuleKindFamily.CollisionPrimary);

        if (pCol.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(bic))
          result.Add(RuleKindFamily.CollisionSecondary);
      }

      if (categoryMap.TryGetValue(DetectType.Parallel, out var pPa))
      {
        if (pPa.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(bic))
          result.Add(RuleKindFamily.ParallelPrimary);

        if (pPa.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(bic))
          result.Add(RuleKindFamily.ParallelSecondary);
      }

      if (categoryMap.TryGetValue(DetectType.Cross, out var pCr))
      {
        if (pCr.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(bic))
          result.Add(RuleKindFamily.CrossPrimary);

        if (pCr.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(bic))
          result.Add(RuleKindFamily.CrossSecondary);
      }

      if (categoryMap.TryGetValue(DetectType.Opening, out var pOp))
      {
        if (pOp.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(bic))
          result.Add(RuleKindFamily.OpeningPrimary);

        if (pOp.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(bic))
          result.Add(RuleKindFamily.OpeningSecondary);
      }

      return result;
    }

    /// <summary>
    /// 获取指定构件类别名称所属的规则类型及权重组合。
    /// </summary>
    /// <param name="name">
    /// 要检查的构件类型。
    /// </param>
    /// <returns>
    /// <paramref name="name"/> 身属的构件类别主族分类集合。
    /// </returns>
    public static ISet<RuleKindFamily> GetKindFamilies(string name)
    {
      // Matching uses the exact trimmed name stored during loading. Every pair is checked, not
      // just the first match.
      var result = new HashSet<RuleKindFamily>();

      if (categoryNameMap.TryGetValue(DetectType.Collision, out var pCol))
      {
        if (pCol.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(name))
          result.Add(RuleKindFamily.CollisionPrimary);

        if (pCol.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(name))
          result.Add(RuleKindFamily.CollisionSecondary);
      }

      if (categoryNameMap.TryGetValue(DetectType.Parallel, out var pPa))
      {
        if (pPa.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(name))
          result.Add(RuleKindFamily.ParallelPrimary);

        if (pPa.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(name))
          result.Add(RuleKindFamily.ParallelSecondary);
      }

      if (categoryNameMap.TryGetValue(DetectType.Cross, out var pCr))
      {
        if (pCr.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(name))
          result.Add(RuleKindFamily.CrossPrimary);

        if (pCr.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(name))
          result.Add(RuleKindFamily.CrossSecondary);
      }

      if (categoryNameMap.TryGetValue(DetectType.Opening, out var pOp))
      {
        if (pOp.TryGetValue(KindRank.Primary, out var pcp) && pcp.Contains(name))
          result.Add(RuleKindFamily.OpeningPrimary);

        if (pOp.TryGetValue(KindRank.Secondary, out var pcs) && pcs.Contains(name))
          result.Add(RuleKindFamily.OpeningSecondary);
      }

      return result;
    }

    /// <summary>
    /// 从数据字典获取指定规则类型的构件类别集。根据需要创建必要的容器。
    /// </summary>
    /// <param name="kind">
    /// 规则类型。
    /// </param>
    /// <param name="kindRank">
    /// 类型重要级别。
    /// </param>
    /// <returns>
    /// 数据字典中 <paramref name="kind"/> 及 <paramref name="kindRank"/> 的相应的数据存储容器。
    /// </returns>
    private static ISet<BuiltInCategory> GetCategorySet(DetectType kind, KindRank kindRank)
    {
      // 先从 DetectType 开始查询，拿不到就创建。
      if (!categoryMap.ContainsKey(kind))
        categoryMap[kind] = new Dictionary<KindRank, ISet<BuiltInCategory>>();
      // The category map mirrors GetNameSet. Init calls both for every header, so the two maps
      // always have the same keys.
      var kvSet = categoryMap[kind];

      // 继续查询 KindRank，拿不到就创建。
      if (!kvSet.ContainsKey(kindRank))
        kvSet[kindRank] = new HashSet<BuiltInCategory>();

      // The live stored set is returned, and Init adds parsed categories to it.
      return kvSet[kindRank];
    }

    /// <summary>
    /// Static field initializers run before this constructor body, even though categoryNameMap and
    /// categoryMap are declared further down. So Init always sees both maps and AllCategories
    /// already created. If Init throws, the type fails to initialize, and every later use of any
    /// member of this class rethrows TypeInitializationException for the rest of the process.
    /// </summary>
    static RuleCategoryManager()
    {
      Init();
    }

    /// <summary>
    /// 加载类别配置数据。
    /// </summary>
    private static void Init()
    {
      // All three collections are cleared before loading, so a second Init call rebuilds them from
      // the file instead of merging with earlier contents.
      categoryNameMap.Clear();
      categoryMap.Clear();

      AllCategories.Clear();

      // The path comes from application settings. An empty value or a missing file stops
      // initialization with an exception instead of leaving the maps empty.
      string path = AppPathUtils.GetSupportedCategoriesFile();

      if (string.IsNullOrEmpty(path))
        throw new ArgumentNullException(nameof(path));

      if (!File.Exists(path))
        throw new InvalidOperationException("可用类别配置文件不存在：" + path + "。");

      // 从文件内容中读取类别数据。
      string[] lines = File.ReadAllLines(path, Encoding.UTF8);

      ISet<string>? curNameSet = null;
      ISet<BuiltInCategory>? curBicSet = null;

      // Expected file layout: a header line "#DetectType,KindRank" opens a section, and each
      // following non-blank line holds one category name until the next header. For example,
      // "#Collision,Primary" followed by "Walls" and "Floors" puts both names into the
      // Collision/Primary sets.
      foreach (var line in lines)
      {
        // Blank and whitespace-only lines are ignored anywhere, including inside a section, so
        // they never end the current section.
        if (line.IsNullOrWhiteSpace())
          continue;

        // A header is recognized only when '#' is the very first character. A line with leading
        // spaces before '#' is treated as a category name.
        if (line.StartsWith("#"))
        {
          // 行首为“#”，指定其后类别所属的检查类型及权重级别。
          string[] items = line.Substring(1).Split(new char[] { ',' });
          // Enum.Parse is case-sensitive here and throws on an unknown name. A header without a
          // comma makes items[1] throw IndexOutOfRangeException. Either failure aborts the whole
          // load.
          DetectType detectType = (DetectType)Enum.Parse(typeof(DetectType), items[0].Trim());
          KindRank kindRank = (KindRank)Enum.Parse(typeof(KindRank), items[1].Trim());

          // 开始新的数据集合。
          curNameSet = GetNameSet(detectType, kindRank);
          // GetNameSet and GetCategorySet return the existing set when the pair was already seen,
          // so a repeated header continues filling the same sets rather than replacing them.
          curBicSet = GetCategorySet(detectType, kindRank);
          // The name set and the BuiltInCategory set for one section are always opened together,
          // which keeps the two maps keyed by the same DetectType and KindRank pairs.
          continue;
        }

        // 若前置的类别集合未准备好则略过。
        if (curNameSet == null || curBicSet == null)
          continue;

        // Names are stored trimmed, and HashSet<string> compares ordinally and case-sensitively.
        // Name queries therefore match only the exact trimmed spelling used in the file.
        string catName = line.Trim();
        // The parsed category is added to three collections. Because these are sets, a name listed
        // twice in one section is kept once.
        var bic = CategoryParser.GetBuiltInCategory(catName);

        curNameSet.Add(catName);
        curBicSet.Add(bic);
        // AllCategories is the union over every section, so it holds a category that appears under
        // any type and rank.
        AllCategories.Add(bic);
      }
    }

    /// <summary>
    /// 按检查类型及权重级别分类的构件类别名称集合。
    /// </summary>
    private static readonly IDictionary<DetectType, IDictionary<KindRank, ISet<string>>> categoryNameMap =
      new Dictionary<DetectType, IDictionary<KindRank, ISet<string>>>();

    /// <summary>
    /// 按检查类型及权重级别分类的 <see cref="BuiltInCategory"/> 集合。
    /// </summary>
    private static readonly IDictionary<DetectType, IDictionary<KindRank, ISet<BuiltInCategory>>> categoryMap =
      new Dictionary<DetectType, IDictionary<KindRank, ISet<BuiltInCategory>>>();
  }
}
