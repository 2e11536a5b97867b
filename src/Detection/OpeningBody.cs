/*
 * Represents one opening family instance together with the host element it cuts and the pipe
 * element that passes through it, both identified by unique ids that may point into a linked
 * model. A body is usually built from the opening's stored data through CreateOpeningBody, and
 * GetEntity writes the same fields into a new extensible-storage entity. Host and pipe ids and
 * wrappers are resolved lazily on first read and kept in Getter fields; when an instance unique id
 * is present, the element is searched in the document of the RevitLinkInstance it names. The
 * parameter methods find the opening's family parameters by localized name and write size, length,
 * center-line elevation, opening type and system abbreviation, so Revit requires an open
 * transaction around them. Equality and hashing use only the opening id, which lets CreateIndexKey
 * build lightweight lookup keys.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common;
using Facilities.Upgrade;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Detection
{
  /// <summary>
  /// 洞口数据体。
  /// </summary>
  public sealed class OpeningBody : IEquatable<OpeningBody>
  {
    #region Properties And Fields - Non Public

    /// <summary>
    /// 文档编号。
    /// </summary>
    private readonly Guid docGuid;

    /// <summary>
    /// 文档。
    /// <para>在主文档中为主文档，在链接文档中为链接文档。</para>
    /// </summary>
    private Document doc;

    #region Opening

    /// <summary>
    /// 洞口族实例 Id。
    /// </summary>
    private readonly ElementId openingId;

    #endregion

    #region Host

    /// <summary>
    /// 主体族实例 Id。
    /// </summary>
    private Getter<ElementId> hostInstanceId;

    /// <summary>
    /// 主体族实例 UniqueId。
    /// <para>非链接模型中洞口所属类型为空。</para>
    /// </summary>
    private readonly string hostInstanceUniqueId = string.Empty;

    /// <summary>
    /// 主体 Id。
    /// </summary>
    private Getter<ElementId> hostId;

    /// <summary>
    /// 主体 UniqueId。
    /// </summary>
    private readonly string hostUniqueId = string.Empty;

    /// <summary>
    /// 主体和关联信息。
    /// </summary>
    private Getter<ElemWrap> hostElem;

    #endregion

    #region Pipe

    /// <summary>
    /// 管线族实例 Id。
    /// </summary>
    private Getter<ElementId> pipeInstanceId;

    /// <summary>
    /// 管线族实例 UniqueId。
    /// <para>非链接管线洞口所属类型为空。</para>
    /// </summary>
    private readonly string pipeInstanceUniqueId = string.Empty;

    /// <summary>
    /// 管线 Id。
    /// </summary>
    private Getter<ElementId> pipeId;

    /// <summary>
    /// 管线 UniqueId。
    /// </summary>
    private readonly string pipeUniqueId = string.Empty;

    /// <summary>
    /// 管线和关联信息。
    /// </summary>
    private Getter<ElemWrap> pipeElem;

    #endregion

    /// <summary>
    /// 保温
    /// </summary>
    private bool insulation;

    /// <summary>
    /// 正交/斜交。
    /// <para>false - 斜交，true - 正交。</para>
    /// </summary>
    private bool orthogonal = true;

    #endregion

    #region Construction

    /// <summary>
    /// 构造。
    /// </summary>
    /// <param name="instance">洞口实例。</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static OpeningBody CreateOpeningBody(FamilyInstance instance)
    {
      // Storage info is read from the instance through UpgradeOpening; when the instance carries
      // none, the method returns null instead of throwing, so callers must check the result before
      // use.
      instance.AssertNotNull(nameof(instance));
      var storageInfo = UpgradeOpening.GetOpeningStorageInfo(instance);
      if (storageInfo == null)
      {
        return null;
      }
      // Host and pipe unique ids come straight from the stored info, while Insulation and
      // Orthogonal are applied afterwards through the object initializer, since the constructor
      // takes only identity data.
      var body = new OpeningBody(
        instance.Document,
        instance.Id,
        storageInfo.HostInstanceUniqueId,
        storageInfo.HostUniqueId,
        storageInfo.PipeInstanceUniqueId,
        storageInfo.PipeUniqueId
        )
      {
        Insulation = storageInfo.Insulation,
        Orthogonal = storageInfo.Orthogonal
      };
      return body;
    }

    /// <summary>
    /// 构造。
    /// </summary>
    /// <param name="doc">洞口所在文档。</param>
    /// <param name="openingId">洞口 Id，需要是主文档中的洞口 Id。</param>
    /// <param name="hostInstanceUniqueId">洞口所属的宿主的链接实例 UniqueId。</param>
    /// <param name="hostUniqueId">洞口所属的宿主 UniqueId。</param>
    /// <param name="pipeLinkInstanceUniqueId">洞口所属的管线链接实例 UniqueId。</param>
    /// <param name="pipeUniqueId">洞口所属的管线 UniqueId。</param>
    /// <exception cref="ArgumentNullException">参数 doc 为 null。</exception>
    /// <exception cref="ArgumentException">文档没有编号。</exception>
    /// <exception cref="ArgumentException">参数 openingId 为 null 或无效。</exception>
    /// <exception cref="ArgumentException">参数 hostUniqueId 为 null 或空。</exception>
    /// <exception cref="ArgumentException">参数 pipeUniqueId 为 null 或空。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public OpeningBody(Document doc, ElementId openingId, string hostInstanceUniqueId, string hostUniqueId,
      string pipeLinkInstanceUniqueId, string pipeUniqueId)
    {
      // The document guid is resolved before any other argument is checked, and the lazy Doc
      // lookup later depends on it; a document without a guid fails here with
      // DocumentHasNoGuidException.
      doc.AssertNotNull(nameof(doc));
      if (!DocInfoManager.TryGetGuid(doc, out docGuid))
      {
        throw new DocumentHasNoGuidException("文档没有 Guid");
      }
      docGuid.AssertNotEmpty(nameof(DocGuid));
      // The opening id must be valid and both host and pipe unique ids non-empty; the two instance
      // unique ids are optional.
      openingId.AssertNotNullAndValid(nameof(openingId));
      hostUniqueId.AssertNotNullOrEmpty(nameof(hostUniqueId));
      pipeUniqueId.AssertNotNullOrEmpty(nameof(pipeUniqueId));
      this.doc = doc;
      this.openingId = openingId;
      this.hostUniqueId = hostUniqueId;
      this.pipeUniqueId = pipeUniqueId;
      // A null link instance unique id becomes empty, so every resolver below can use one
      // IsNullOrEmpty test to choose between the current document and a link document.
      this.hostInstanceUniqueId = hostInstanceUniqueId ?? string.Empty;
      this.pipeInstanceUniqueId = pipeLinkInstanceUniqueId ?? string.Empty;
    }

    /// <summary>
    /// 构造。
    /// <para>索引键值专用。</para>
    /// </summary>
    /// <param name="openingId">洞口 Id。</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private OpeningBody(ElementId openingId)
    {
      // Only the opening id is set; the document guid, document and unique ids keep their
      // defaults, so such a body is meant for comparisons through Equals and GetHashCode, which
      // read only OpeningId.
      openingId.AssertNotNull(nameof(openingId));
      this.openingId = openingId;
    }

    #endregion

    #region Properties And Fields - Public

    /// <summary>
    /// Guid under which the document is registered; Doc uses it to fetch the document again through
    /// Workspace when the field is empty.
    /// </summary>
    public Guid DocGuid
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return docGuid; }
    }

    /// <summary>
    /// 文档。
    /// <para>在主文档中为主文档，在链接文档中为链接文档。</para>
    /// </summary>
    public Document Doc
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The public constructor fills the field, so this lookup runs only when doc is null, for
        // example on a body created by CreateIndexKey.
        if (doc == null)
        {
          doc = Workspace.GetDocument(DocGuid);
        }
        return doc;
      }
    }

    #region Opening

    /// <summary>
    /// 洞口 Id。
    /// </summary>
    public ElementId OpeningId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return openingId; }
    }

    /// <summary>
    /// 洞口实例。
    /// </summary>
    public FamilyInstance OpeningInstance
    {
      // The element is looked up on every read, so the result becomes null once the opening has
      // been deleted from Doc.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Doc.GetElement(OpeningId) as FamilyInstance; }
    }

    #endregion

    #region Host

    /// <summary>
    /// 主体实例 Id。
    /// </summary>
    public ElementId HostInstanceId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The lookup runs only while no value has been stored through Getter.SetValue; the setter
        // below stores a value directly and so bypasses the lookup.
        if (!Getter.HasValue(hostInstanceId))
        {
          // An empty instance unique id means the host is not in a link, so there is no instance
          // id and null is stored.
          if (HostInstanceUniqueId.IsNullOrEmpty())
          {
            Getter.SetValue(ref hostInstanceId, null);
          }
          else
          {
            // The link instance is searched in Doc itself, so the returned id belongs to the
            // current document; an element that cannot be found yields null.
            Element e = Doc.GetElement(HostInstanceUniqueId);
            Getter.SetValue(ref hostInstanceId, e?.Id);
          }
        }
        return hostInstanceId.Value;
      }
      // Storing a value here replaces any cached lookup, and later reads return it without
      // consulting Doc.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { Getter.SetValue(ref hostInstanceId, value); }
    }

    /// <summary>
    /// 主体链接实例 UniqueId。
    /// </summary>
    public string HostInstanceUniqueId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return hostInstanceUniqueId; }
    }

    /// <summary>
    /// 主体 Id。
    /// <para>策略为在视图中独立获取，忽略跨文档获取。</para>
    /// </summary>
    public ElementId HostId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (!Getter.HasValue(hostId))
        {
          // The public constructor rejects an empty host unique id, so this null branch is reached
          // only for an id-only body.
          if (HostUniqueId.IsNullOrEmpty())
          {
            Getter.SetValue(ref hostId, null);
          }
          else
          {
            Element e;
            // Without a link instance the host is looked up in Doc directly; otherwise the
            // RevitLinkInstance is found in Doc and the host is searched in its link document, so
            // the id then belongs to the link document, not to Doc.
            if (HostInstanceUniqueId.IsNullOrEmpty())
            {
              e = Doc.GetElement(HostUniqueId);
            }
            else
            {
              var li = Doc.GetElement(HostInstanceUniqueId) as RevitLinkInstance;
              // GetLinkDocument returns null for a link that is not loaded, and the
              // null-conditional steps turn a missing link instance, unloaded link or deleted host
              // into a stored null id.
              Document linkDoc = li?.GetLinkDocument();
              e = linkDoc?.GetElement(HostUniqueId);
            }
            Getter.SetValue(ref hostId, e?.Id);
          }
        }
        return hostId.Value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { Getter.SetValue(ref hostId, value); }
    }

    /// <summary>
    /// 洞口主体 UniqueId。
    /// </summary>
    public string HostUniqueId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return hostUniqueId; }
    }

    /// <summary>
    /// 洞口主体。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ElemWrap GetHostElem()
    {
      // Builds the wrapper once and keeps it; a host in Doc is converted straight from the
      // element, while a linked host is wrapped together with its RevitLinkInstance through
      // ElemWrap.Create.
      if (!Getter.HasValue(hostElem))
      {
        ElemWrap e;
        if (HostInstanceUniqueId.IsNullOrEmpty())
        {
          e = (ElemWrap)Doc.GetElement(HostUniqueId);
        }
        else
        {
          var li = Doc.GetElement(HostInstanceUniqueId) as RevitLinkInstance;
          Document linkDoc = li?.GetLinkDocument();
          Element element = linkDoc?.GetElement(HostUniqueId);
          e = ElemWrap.Create(element, li);
        }
        Getter.SetValue(ref hostElem, e);
      }
      return hostElem.Value;
    }

    #endregion

    #region Pipe

    /// <summary>
    /// 管线实例 Id。
    /// </summary>
    public ElementId PipeInstanceId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Resolved the same way as HostInstanceId, but from PipeInstanceUniqueId and cached in its
        // own field.
        if (!Getter.HasValue(pipeInstanceId))
        {
          if (PipeInstanceUniqueId.IsNullOrEmpty())
          {
            Getter.SetValue(ref pipeInstanceId, null);
          }
          else
          {
            Element e = Doc.GetElement(PipeInstanceUniqueId);
            Getter.SetValue(ref pipeInstanceId, e?.Id);
          }
        }
        return pipeInstanceId.Value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { Getter.SetValue(ref pipeInstanceId, value); }
    }

    /// <summary>
    /// 管线链接实例 UniqueId。
    /// </summary>
    public string PipeInstanceUniqueId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return pipeInstanceUniqueId; }
    }

    /// <summary>
    /// 管线 Id。
    /// <para>策略为在视图中独立获取，忽略跨文档获取。</para>
    /// </summary>
    public ElementId PipeId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Mirrors HostId: the pipe is searched in Doc when no link instance unique id is stored,
        // else in the document of the RevitLinkInstance found in Doc; any missing step stores
        // null.
        if (!Getter.HasValue(pipeId))
        {
          if (PipeUniqueId.IsNullOrEmpty())
          {
            Getter.SetValue(ref pipeId, null);
          }
          else
          {
            Element e;
            if (PipeInstanceUniqueId.IsNullOrEmpty())
            {
              e = Doc.GetElement(PipeUniqueId);
            }
            else
            {
              var li = Doc.GetElement(PipeInstanceUniqueId) as RevitLinkInstance;
              Document linkDoc = li?.GetLinkDocument();
              e = linkDoc?.GetElement(PipeUniqueId);
            }
            Getter.SetValue(ref pipeId, e?.Id);
          }
        }
        return pipeId.Value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { Getter.SetValue(ref pipeId, value); }
    }

    /// <summary>
    /// 管线 UniqueId。
    /// </summary>
    public string PipeUniqueId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return pipeUniqueId; }
    }

    /// <summary>
    /// 洞口管线。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ElemWrap GetPipeElem()
    {
      // Same resolution as GetHostElem applied to the pipe unique ids; SetInfoParam reads this
      // cached wrapper for the level fallback and the system abbreviation.
      if (!Getter.HasValue(pipeElem))
      {
        ElemWrap e;
        if (PipeInstanceUniqueId.IsNullOrEmpty())
        {
          e = (ElemWrap)Doc.GetElement(PipeUniqueId);
        }
        else
        {
          var li = Doc.GetElement(PipeInstanceUniqueId) as RevitLinkInstance;
          Document linkDoc = li?.GetLinkDocument();
          Element element = linkDoc?.GetElement(PipeUniqueId);
          e = ElemWrap.Create(element, li);
        }
        Getter.SetValue(ref pipeElem, e);
      }
      return pipeElem.Value;
    }

    #endregion

    /// <summary>
    /// Whether the opening is insulated; copied from stored data in CreateOpeningBody and written
    /// back by GetEntity.
    /// </summary>
    public bool Insulation
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return insulation; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { insulation = value; }
    }

    /// <summary>
    /// True for an orthogonal crossing, false for an oblique one; it stays true for a body built
    /// without stored data.
    /// </summary>
    public bool Orthogonal
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return orthogonal; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { orthogonal = value; }
    }

    /// <summary>
    /// 洞口实例。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FamilyInstance GetInstance()
    {
      // Same lookup as OpeningInstance; the parameter methods call it each time, so they see the
      // element's current state.
      return Doc.GetElement(OpeningId) as FamilyInstance;
    }

    #endregion

    #region Methods - Set Family Parameter

    /// <summary>
    /// 洞口/套管是否是圆形。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsRound()
    {
      // Roundness is decided by the presence of the Diameter parameter, not by its value; a
      // missing opening instance also yields false.
      Parameter p = GetOpeningParameter(OpeningParameterType.Diameter);
      return p != null;
    }

    /// <summary>
    /// 洞口是否是套管。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsCasing()
    {
      // A round family counts as a casing when it has the casing outside diameter parameter, a
      // rectangular one when it has the casing width parameter.
      Parameter p = IsRound()
                      ? GetOpeningParameter(OpeningParameterType.CasingOutsideDiameter)
                      : GetOpeningParameter(OpeningParameterType.CasingWidth);
      return p != null;
    }

    /// <summary>
    /// 获取参数名称。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetParameterName(OpeningParameterType type)
    {
      // Maps each parameter kind to its localized family parameter name from Locale.OpeningFamily;
      // a value not listed throws InvalidOperationException, which also propagates out of
      // GetOpeningParameter.
      switch (type)
      {
        case OpeningParameterType.Diameter:
          return Locale.OpeningFamily.Diameter;
        case OpeningParameterType.Width:
          return Locale.OpeningFamily.Width;
        case OpeningParameterType.Height:
          return Locale.OpeningFamily.Height;
        case OpeningParameterType.Length:
          return Locale.OpeningFamily.Length;
        case OpeningParameterType.OpeningWidth:
          return Locale.OpeningFamily.OpeningWidth;
        case OpeningParameterType.OpeningHeight:
          return Locale.OpeningFamily.OpeningHeight;
        case OpeningParameterType.OpeningOutsideDiameter:
          return Locale.OpeningFamily.OpeningOutsideDiameter;
        case OpeningParameterType.CasingWidth:
          return Locale.OpeningFamily.CasingWidth;
        case OpeningParameterType.CasingHeight:
          return Locale.OpeningFamily.CasingHeight;
        case OpeningParameterType.CasingOutsideDiameter:
          return Locale.OpeningFamily.CasingOutsideDiameter;
        case OpeningParameterType.CenterLine:
          return Locale.OpeningFamily.CenterLine;
        case OpeningParameterType.SystemAbbreviation:
          return Locale.OpeningFamily.SystemAbbreviation;
        case OpeningParameterType.OpeningType:
          return Locale.OpeningFamily.OpeningType;
        default:
          throw new InvalidOperationException("不支持的参数类型。");
      }
    }

    /// <summary>
    /// 获取参数。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Parameter GetOpeningParameter(OpeningParameterType type)
    {
      // A missing opening instance yields null rather than an exception.
      FamilyInstance opening = GetInstance();
      if (opening == null)
      {
        return null;
      }
      string name = GetParameterName(type);
      // Parameters are matched by name, and when the family defines several with that name only
      // the first returned is used; an empty list yields null.
      IList<Parameter> ps = opening.GetParameters(name);
      return ps.FirstOrDefault();
    }

    /// <summary>
    /// 设置洞口/套管尺寸参数。
    /// </summary>
    /// <exception cref="ArgumentNullException">洞口实例不存在。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管“直径”参数设置失败。</exception>
    /// <exception cref="InvalidOperationException">洞口矩形族缺少“宽度”参数。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管“宽度”参数设置失败。</exception>
    /// <exception cref="InvalidOperationException">洞口矩形族缺少“高度”参数。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管“高度”参数设置失败。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSizeParameters(OpeningData openingData)
    {
      // An invalid opening id stops the method before any parameter lookup.
      if (!ElementIdUtils.IsValid(OpeningId))
      {
        throw new ArgumentNullException("洞口实例不存在。");
      }
      // The Diameter parameter decides the shape: when present only the diameter is written and
      // width and height are ignored; otherwise width and height are both required.
      Parameter parameter = GetOpeningParameter(OpeningParameterType.Diameter);
      var b = parameter != null;
      if (b)
      {
        // Parameter.Set with a double takes Revit internal units, so the OpeningData sizes must
        // already be in those units; a false result means Revit did not accept the value.
        bool isSuccess = parameter.Set(openingData.Diameter);
        if (!isSuccess)
        {
          throw new InvalidOperationException("洞口/套管“直径”参数设置失败。");
        }
      }
      else
      {
        Parameter widthParameter = GetOpeningParameter(OpeningParameterType.Width);
        if (widthParameter == null)
        {
          throw new InvalidOperationException("洞口/套管族缺少“宽度”参数。");
        }
        // Width is written before height is even looked up, so a failure on height leaves the new
        // width applied unless the surrounding transaction is rolled back.
        bool isSuccess = widthParameter.Set(openingData.Width);
        if (!isSuccess)
        {
          throw new InvalidOperationException("洞口/套管“宽度“参数设置失败。");
        }
        Parameter heightParameter = GetOpeningParameter(OpeningParameterType.Height);
        if (heightParameter == null)
        {
          throw new InvalidOperationException("洞口/套管族缺少“高度”参数。");
        }
        isSuccess = heightParameter.Set(openingData.Height);
        if (!isSuccess)
        {
          throw new InvalidOperationException("洞口/套管“高度”参数设置失败。");
        }
      }
    }

    /// <summary>
    /// 设置洞口/套管长度参数。
    /// </summary>
    /// <exception cref="ArgumentNullException">洞口实例不存在。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管族缺少“长度”参数。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管“长度”参数设置失败。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLengthParam(OpeningData openingData)
    {
      if (!ElementIdUtils.IsValid(OpeningId))
      {
        throw new ArgumentNullException("洞口实例不存在。");
      }
      // Length is required for every opening shape; its absence throws instead of being skipped.
      Parameter parameter = GetOpeningParameter(OpeningParameterType.Length);
      if (parameter == null)
      {
        throw new InvalidOperationException("洞口/套管族缺少“长度”参数。");
      }
      bool isSuccess = parameter.Set(openingData.Length);
      if (!isSuccess)
      {
        throw new InvalidOperationException("洞口/套管“长度”参数设置失败。");
      }
    }

    /// <summary>
    /// 洞口/套管信息参数。
    /// </summary>
    /// <exception cref="ArgumentNullException">洞口实例不存在。</exception>
    /// <exception cref="InvalidOperationException">洞口/套管信息参数设置失败。</exception>
    /// <exception cref="NotSupportedException">不支持的洞口主体类型或管线类型。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetInfoParam(OpeningData openingData)
    {
      if (!ElementIdUtils.IsValid(OpeningId))
      {
        throw new ArgumentNullException("洞口实例不存在。");
      }
      // Unlike the size setters, a missing opening instance makes this method return quietly; each
      // of the three info parameters below is also skipped when the family lacks it or it is
      // read-only.
      FamilyInstance opening = GetInstance();
      if (opening == null)
      {
        return;
      }
      var openingWrap = new ElemWrap(opening);
      // The pipe wrapper is fetched up front because both the level fallback and the system
      // abbreviation use it.
      ElemWrap pipeWrap = GetPipeElem();
      Parameter clParameter = GetOpeningParameter(OpeningParameterType.CenterLine);
      if (clParameter != null && !clParameter.IsReadOnly)
      {
        // A NaN elevation, returned when the opening has no elevation parameter, leaves the
        // center-line parameter untouched.
        double pipeCenterLineElevation = GetPipeCenterLineElevation(openingWrap);
        if (!pipeCenterLineElevation.IsNaN())
        {
          // When the opening has its own valid level the elevation is written as read; the level
          // search and subtraction below run only for an opening without a level.
          ElementId levelId = opening.GetLevelId();
          if (!ElementIdUtils.IsValid(levelId))
          {
            // Linked pipe and host are skipped as level sources because their level ids belong to
            // the link document, while the level is fetched from Doc below.
            if (!pipeWrap.IsLinked)
            {
              levelId = pipeWrap.GetLevelId(true);
            }
            if (!ElementIdUtils.IsValid(levelId))
            {
              ElemWrap host = GetHostElem();
              if (!host.IsLinked)
              {
                levelId = host.GetLevelId(false);
              }
            }
            Level level = ElementIdUtils.IsValid(levelId) ? Doc.GetElement(levelId) as Level : null;
            if (level != null)
            {
              // The written value becomes relative to the level found: an elevation of 12.0 with a
              // level at 3.5 is written as 8.5; when no level is found the raw elevation is
              // written.
              pipeCenterLineElevation -= level.Elevation;
            }
          }
          bool isSuccess = clParameter.Set(pipeCenterLineElevation);
          if (!isSuccess)
          {
            throw new InvalidOperationException("洞口/套管“中心标高CL”参数设置失败。");
          }
        }
      }
      Parameter otParameter = GetOpeningParameter(OpeningParameterType.OpeningType);
      if (otParameter != null && !otParameter.IsReadOnly)
      {
        // The label depends on the host element class: walls, roofs, ceilings and floors each map
        // to a fixed label, and family instances are split by structural column or framing
        // category; any other host throws NotSupportedException after the center line may already
        // have been written.
        ElemWrap host = GetHostElem();
        Type type = host.Elem.GetType();
        string value = string.Empty;
        switch (host.Elem)
        {
          case Wall _:
            value = "墙洞";
            break;
          case FootPrintRoof _:
          case ExtrusionRoof _:
          case Ceiling _:
          case Floor _:
            value = "板洞";
            break;
          case FamilyInstance _:
            switch (host.BuiltInCategory)
            {
              case BuiltInCategory.OST_StructuralColumns:
                value = "柱洞";
                break;
              case BuiltInCategory.OST_StructuralFraming:
                value = "梁洞";
                break;
              default:
                throw new NotSupportedException("不支持的洞口主体类型。");
            }
            break;
          default:
            throw new NotSupportedException("不支持的洞口主体类型。");
        }
        bool isSuccess = otParameter.Set(value);
        if (!isSuccess)
        {
          throw new InvalidOperationException("洞口/套管“洞口类型”参数设置失败。");
        }
      }
      Parameter saParameter = GetOpeningParameter(OpeningParameterType.SystemAbbreviation);
      if (saParameter != null && !saParameter.IsReadOnly)
      {
        string abbreviation = string.Empty;
        // The pipe category picks where the abbreviation comes from; a category that OpeningConfig
        // does not map to one of the four listed pipe types throws NotSupportedException.
        OpeningPipeType type = OpeningConfig.GetOpeningPipeType(pipeWrap.BuiltInCategory);
        switch (type)
        {
          case OpeningPipeType.Duct:
          case OpeningPipeType.CableTray:
            abbreviation = MepElementUtil.GetSystemAbbreviation(pipeWrap.Elem);
            // A duct or tray without a system abbreviation falls back to the system type name; a null
            // result leaves the parameter unchanged.
            if (abbreviation.IsNullOrEmpty())
            {
              MEPSystemType e = MepElementUtil.GetSystemType(pipeWrap.Elem);
              abbreviation = e?.Name;
            }
            break;
          case OpeningPipeType.Pipe:
          case OpeningPipeType.Conduit:
            // Pipes and conduits use the symbol name of the element instead of a system abbreviation.
            abbreviation = pipeWrap.SymbolName;
            break;
          default:
            throw new NotSupportedException("不支持的洞口管线类型。");
        }
        // An empty abbreviation, such as an empty symbol name, is still written.
        if (abbreviation != null)
        {
          bool isSuccess = saParameter.Set(abbreviation);
          if (!isSuccess)
          {
            throw new InvalidOperationException("洞口/套管“系统缩写”参数设置失败。");
          }
        }
      }
    }

    /// <summary>
    /// Reads the opening's instance elevation parameter through the wrapper and returns NaN as a
    /// sentinel when it is absent, which SetInfoParam checks before writing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private double GetPipeCenterLineElevation(ElemWrap openingWrap)
    {
      openingWrap.AssertNotNull("elem");
      Parameter param = openingWrap.GetParameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM, true);
      if (param != null)
      {
        return param.AsDouble();
      }
      return double.NaN;
    }

    /// <summary>
    /// 获取洞口/套管外径参数值。
    /// </summary>
    /// <exception cref="ArgumentNullException">洞口实例不存在。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetOuterDiameterParamValue()
    {
      if (!ElementIdUtils.IsValid(OpeningId))
      {
        throw new ArgumentNullException("洞口实例不存在。");
      }
      // Returns NaN instead of throwing when the instance is gone or its family has no casing
      // outside diameter parameter, so callers must test the result with IsNaN.
      Parameter parameter = GetOpeningParameter(OpeningParameterType.CasingOutsideDiameter);
      return parameter?.AsDouble() ?? double.NaN;
    }

    /// <summary>
    /// 放置洞口。
    /// </summary>
    /// <exception cref="ArgumentNullException">洞口实例不存在。</exception>
    /// <exception cref="InvalidOperationException">洞口位置为空。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Place(OpeningData openingData)
    {
      if (!ElementIdUtils.IsValid(OpeningId))
      {
        throw new ArgumentNullException("洞口实例不存在。");
      }
      // A missing instance returns without changes, while an instance that is not point-based
      // throws InvalidOperationException without a message.
      FamilyInstance opening = GetInstance();
      if (opening == null)
      {
        return;
      }
      var locationPoint = opening.Location as LocationPoint;
      if (locationPoint == null)
      {
        throw new InvalidOperationException();
      }
      // The insertion point is moved first and RotateOpening then runs with the same data; both
      // change the model, so Revit requires an open transaction.
      locationPoint.Point = openingData.Position;
      opening.RotateOpening(openingData);
    }

    #endregion

    #region Method - Easy Storage

    /// <summary>
    /// 获取简易存储。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Entity GetEntity()
    {
      // Builds a new entity on the opening schema holding six stored fields; the names must match
      // the fields of AppContext.SchemaFactory.OpeningSchema, and the entity is only returned, not
      // attached to any element here.
      var entity = new Entity(AppContext.SchemaFactory.OpeningSchema);
      entity.Set("HostInstanceUniqueId", HostInstanceUniqueId);
      entity.Set("HostUniqueId", HostUniqueId);
      entity.Set("PipeInstanceUniqueId", PipeInstanceUniqueId);
      entity.Set("PipeUniqueId", PipeUniqueId);
      entity.Set("Insulation", Insulation);
      entity.Set("Orthogonal", Orthogonal);
      return entity;
    }

    #endregion

    #region Implement - IEquatable<OpeningBody>

    /// <summary>
    /// Identity rests on OpeningId alone: two bodies for the same opening compare equal even if
    /// their host, pipe or flags differ.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Equals(OpeningBody other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      if (GetType() != other.GetType())
      {
        return false;
      }
      return OpeningId == other.OpeningId;
    }

    /// <summary>
    /// Falls through to the typed Equals after the null, reference and type checks, so both
    /// overloads give the same answer.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      if (GetType() != obj.GetType())
      {
        return false;
      }
      return Equals(obj as OpeningBody);
    }

    /// <summary>
    /// Hashes only OpeningId, matching Equals, so an index key from CreateIndexKey with the same id
    /// finds a full body in a hash-based collection.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHashCode()
    {
      return OpeningId.GetHashCode();
    }

    #endregion

    #region Method - Hash Code Key

    /// <summary>
    /// Builds the id-only body through the private constructor; apart from OpeningId, Equals and
    /// GetHashCode, such a key has no document data to work with.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static OpeningBody CreateIndexKey(ElementId id)
    {
      return new OpeningBody(id);
    }

    #endregion
  }
}
