/*
 * Wraps a Revit Element, optionally seen through a linked-model instance, and caches what is read
 * from it so that repeated queries skip the Revit API. Each cached value sits in a Getter field
 * that is filled on the first read. Most Get methods take a realTime flag, which recomputes the
 * value and overwrites the cache. When the wrapper has a link instance, geometry (bounding box,
 * solids, curve, line) is moved into host coordinates with the link's transform, Document resolves
 * to the linked document, and HostDocument resolves to the one holding the link instance. Equality
 * and hashing use the element id plus, for linked elements, the link instance, so wrappers can act
 * as set or dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <inheritdoc cref="IElemWrap" />
    /// <summary>
    /// 图元包装类。
    ///
    /// 重要性能优化第一原则：
    /// 当大批量赋值及新建对象后，对象询问性能将远低于单例模式下图元对象的询问，原因可能是图元对象数据缓存，如果批量赋值后再询问图元对象则需要从新缓存所有数据
    /// </summary>
    public class ElemWrap : IElemWrap, IEquatable<ElemWrap>, IDisposable
    {
        /// <summary>
        /// The wrapped element. It is null when the wrapper was built from a bare ElementId or when
        /// a lookup by id or unique id found nothing, and the null-conditional reads below then
        /// yield null.
        /// </summary>
        private readonly Element             m_elem;
        /// <summary>
        /// Lazily filled caches: each stays unset until its property or Get method first runs, then
        /// keeps the result until a realTime call replaces it.
        /// </summary>
        private          Getter<ElementId>   m_elemId;
        private          Getter<int>         m_elemIdValue;
        private          Getter<Pair<int, int>> m_idValuePair;
        private          Getter<string>      m_uniqueId;
        private          Getter<string>      m_name;
        private          Getter<Category>    m_category;
        private          Getter<BuiltInCategory>               m_builtInCategory;
        private          Getter<Document>                      m_hostDocument;
        private          Getter<Guid>                          m_hostDocGuid;
        /// <summary>
        /// Set only in constructors. Null means the element belongs to the document it was looked
        /// up in, and IsLinked tests exactly this.
        /// </summary>
        private readonly LinkInstanceWrap                      m_linkInstanceWrap;
        private          Getter<string>                        m_categoryName;
        private          Getter<BoundingBoxXYZ>                m_boundingBox;
        private          Getter<Outline>                       m_outline;
        private          Getter<IList<Solid>>                  m_solids;
        private          Getter<Solid>                         m_unionSolid;
        private          Getter<IList<Solid>>                  m_originalSolids;
        private          Getter<Solid>                         m_unionOriginalSolid;
        private          Getter<ElementId>                     m_typeId;
        private          Getter<ElementType>                   m_elementType;
        private          Getter<Family>                        m_family;
        private          Getter<string>                        m_familyName;
        private          Getter<string>                        m_symbolName;
        /// <summary>
        /// Per-parameter caches keyed by BuiltInParameter and created on first use. Unlike the
        /// Getter fields they store an entry even when the value is null, so a parameter the
        /// element lacks is not looked up again.
        /// </summary>
        private          IDictionary<BuiltInParameter, Parameter> m_paramDict;
        /// <summary>
        /// The ElementId value read from each cached parameter.
        /// </summary>
        private          IDictionary<BuiltInParameter, ElementId> m_paramElemIdDict;
        /// <summary>
        /// The element each cached parameter id resolves to in Document.
        /// </summary>
        private          IDictionary<BuiltInParameter, Element>   m_paramElemDict;
        private          Getter<ElementId>                        m_levelIdGetter;
        private          Getter<string>                           m_levelNameGetter;
        private          Getter<double>                           m_offsetGetter;
        private          Getter<InsulationLiningBase>             m_insulationGetter;
        private          Getter<Curve>                            m_curveGetter;
        private          Getter<Line>                             m_lineGetter;
        /// <summary>
        /// Set by Dispose(bool) so that a second call returns early.
        /// </summary>
        private bool m_disposed;
        private Getter<Solid> m_insulationSolidGetter;
        private Getter<string> m_tipGetter;

        #region Constructors

        /// <summary>
        /// Same as passing a null link instance wrap, so the element is treated as belonging to its
        /// own document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( Element elem )
            : this( elem, null )
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Element elem )
        {
            return new ElemWrap( elem );
        }

        /// <summary>
        /// Resolves the link instance by its unique id in doc, then resolves the element by
        /// uniqueId inside that link's document. The unique id is cached first, so UniqueId keeps
        /// answering even when Elem ends up null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( Document doc, string uniqueId, string linkInstanceUniqueId )
        {
            doc.AssertNotNull( "doc" );
            uniqueId.AssertNotNullOrEmpty( "uniqueId" );
            Getter.SetValue( ref m_uniqueId, uniqueId );
            // A null or empty link id means a host element, looked up directly in doc.
            if ( !linkInstanceUniqueId.IsNullOrEmpty() )
            {
                var linkElem     = doc.GetElement( linkInstanceUniqueId );
                var linkInstance = linkElem as RevitLinkInstance;
                var linkDoc      = linkInstance?.GetLinkDocument();
                // Elem is null when the link element is not a RevitLinkInstance or its document is
                // not loaded, since GetLinkDocument then gives null.
                var elem         = linkDoc?.GetElement( uniqueId );
                m_linkInstanceWrap = linkInstance;
                m_elem             = elem;
            }
            else
            {
                m_linkInstanceWrap = null;
                m_elem             = doc.GetElement( uniqueId );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Document doc, string uniqueId, string linkInstanceUniqueId )
        {
            return new ElemWrap( doc, uniqueId, linkInstanceUniqueId );
        }

        /// <summary>
        /// The RevitLinkInstance reaches the (Element, LinkInstanceWrap) constructor through a
        /// conversion to LinkInstanceWrap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Element elem, RevitLinkInstance linkInstance )
        {
            return new ElemWrap( elem, linkInstance );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( Element elem, LinkInstanceWrap linkInstanceWrap )
        {
            m_elem             = elem;
            m_linkInstanceWrap = linkInstanceWrap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Element elem, LinkInstanceWrap linkInstanceWrap )
        {
            return new ElemWrap( elem, linkInstanceWrap );
        }

        /// <summary>
        /// Holds only the id. Elem stays null, so IsValid is false and element-derived values are
        /// null, while Id, IdValue, Equals and GetHashCode still work from the cached id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( ElementId elemId )
        {
            elemId.AssertNotNull( "elemId" );
            Getter.SetValue( ref m_elemId, elemId );
            m_linkInstanceWrap = null;
            m_elem             = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( ElementId elemId )
        {
            return new ElemWrap( elemId );
        }

        /// <summary>
        /// The id is cached up front, so Id returns the given id even if doc has no such element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( Document doc, ElementId elemId )
        {
            doc.AssertNotNull( "doc" );
            elemId.AssertNotNull( "elemId" );
            Getter.SetValue( ref m_elemId, elemId );
            m_linkInstanceWrap = null;
            m_elem             = doc.GetElement( elemId );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Document doc, ElementId elemId )
        {
            return new ElemWrap( doc, elemId );
        }

        /// <summary>
        /// The unique id is cached up front, so UniqueId returns it even if the lookup in doc
        /// fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElemWrap( Document doc, string uniqueId )
        {
            doc.AssertNotNull( "doc" );
            uniqueId.AssertNotNullOrEmpty( "uniqueId" );
            Getter.SetValue( ref m_uniqueId, uniqueId );
            m_linkInstanceWrap = null;
            m_elem             = doc.GetElement( uniqueId );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElemWrap Create( Document doc, string uniqueId )
        {
            return new ElemWrap( doc, uniqueId );
        }

        #endregion

        #region IElemWrap members

        public Element     Elem    => m_elem;
        /// <summary>
        /// False for id-only wrappers, for failed lookups, and for elements deleted or otherwise
        /// invalidated after wrapping.
        /// </summary>
        public bool        IsValid => Elem != null && Elem.IsValidObject;

        public ElementId Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Prefers the id given at construction and otherwise reads it from Elem once.
                if ( !Getter.HasValue( m_elemId ) )
                    Getter.SetValue( ref m_elemId, Elem?.Id );
                return m_elemId.Value;
            }
        }

        public int IdValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_elemIdValue ) )
                    Getter.SetValue( ref m_elemIdValue, Id.GetIdValue() );
                return m_elemIdValue.Value;
            }
        }

        /// <summary>
        /// Pair of (link instance id value, element id value). For example, element 1234 seen
        /// through link instance 56 gives (56, 1234), so the same element id in two link instances
        /// yields distinct pairs.
        /// </summary>
        public Pair<int, int> IdValuePair
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_idValuePair ) )
                    Getter.SetValue( ref m_idValuePair, CalcIdValuePair() );
                return m_idValuePair.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pair<int, int> CalcIdValuePair() { return Pair.Create( ( LinkInstanceWrap?.Id ).GetIdValue(), IdValue ); }

        public string UniqueId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_uniqueId ) )
                    Getter.SetValue( ref m_uniqueId, Elem?.UniqueId );
                return m_uniqueId.Value;
            }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_name ) )
                    Getter.SetValue( ref m_name, Elem?.Name );
                return m_name.Value;
            }
        }

        public Category Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_category ) )
                    Getter.SetValue( ref m_category, Elem?.Category );
                return m_category.Value;
            }
        }

        /// <summary>
        /// Casts the category's integer id straight to the enum. A null Category gives -1 cast to
        /// BuiltInCategory.
        /// </summary>
        public BuiltInCategory BuiltInCategory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_builtInCategory ) )
                    Getter.SetValue( ref m_builtInCategory, (BuiltInCategory) ( Category == null ? -1 : Category.Id.IntegerValue ) );
                return m_builtInCategory.Value;
            }
        }

        /// <summary>
        /// For a linked element this is the document that contains the link instance, not the
        /// element's own document; Document gives the latter.
        /// </summary>
        public Document HostDocument
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_hostDocument ) )
                {
                    var document = IsLinked ? LinkInstanceWrap.Document : Elem?.Document;
                    Getter.SetValue( ref m_hostDocument, document );
                }
                return m_hostDocument.Value;
            }
        }

        /// <summary>
        /// Asks DocInfoManager for the guid of HostDocument and throws DocumentHasNoGuidException
        /// when none is known. The throw happens before SetValue, so the next read asks again.
        /// </summary>
        public Guid HostDocGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_hostDocGuid ) )
                {
                    if ( !DocInfoManager.TryGetGuid( HostDocument, out var guid ) )
                        throw new DocumentHasNoGuidException( HostDocument );
                    Getter.SetValue( ref m_hostDocGuid, guid );
                }
                return m_hostDocGuid.Value;
            }
        }

        /// <summary>
        /// The document the element lives in: the link's document for linked elements, otherwise
        /// HostDocument.
        /// </summary>
        public Document Document                                           => LinkInstanceWrap?.LinkDocument ?? HostDocument;
        public LinkInstanceWrap LinkInstanceWrap                           => m_linkInstanceWrap;
        public int LinkInstanceIdValue                                     => ( LinkInstanceWrap?.Id ).GetIdValue();
        public bool IsLinked                                               => LinkInstanceWrap != null;

        public string CategoryName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_categoryName ) )
                    Getter.SetValue( ref m_categoryName, Category?.Name );
                return m_categoryName.Value;
            }
        }

        /// <summary>
        /// The box is read in the element's own coordinates. For a linked element its Transform is
        /// composed with the link instance transform so it is placed in host coordinates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoundingBoxXYZ GetBoundingBox( bool realTime = false, View view = null )
        {
            // The view argument only affects a fresh read: a cached box is returned for any view
            // until realTime is set. realTime also asks the link wrapper for a fresh transform.
            if ( realTime || !Getter.HasValue( m_boundingBox ) )
            {
                var boundingBox = Elem?.get_BoundingBox( view );
                if ( boundingBox != null && IsLinked )
                    boundingBox.Transform = boundingBox.Transform.Multiply( LinkInstanceWrap.GetTransform( realTime ) );
                Getter.SetValue( ref m_boundingBox, boundingBox );
            }
            return m_boundingBox.Value;
        }

        /// <summary>
        /// Built from GetBoundingBox with realTime passed through and no view, so it includes the
        /// link transform. A null box gives a null outline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Outline GetOutline( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_outline ) )
            {
                Outline  outline = null;
                var box = GetBoundingBox( realTime );
                if ( box != null )
                {
                    outline = box.ToOutline();
                }
                Getter.SetValue( ref m_outline, outline );
            }
            return m_outline.Value;
        }

        /// <summary>
        /// The discard drops the out value of the GetSolids extension. Linked solids are passed
        /// through ApplyTransform with the link transform so they sit in host coordinates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Solid> GetSolids( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_solids ) )
            {
                var solids = ( Elem?.GetSolids( out _ ) );
                if ( IsLinked && solids != null )
                    solids = solids.ApplyTransform( LinkInstanceWrap.GetTransform( realTime ) );
                Getter.SetValue( ref m_solids, solids );
            }
            return m_solids.Value;
        }

        /// <summary>
        /// Always pulls fresh solids with GetSolids(true), so computing the union also refreshes
        /// the cached solid list. Once the union is cached, later non-realTime calls skip both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Solid GetUnionSolid( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_unionSolid ) )
            {
                var solids     = GetSolids( true );
                Solid outline = null;
                if ( solids != null )
                    outline = solids.UnionSolids();
                Getter.SetValue( ref m_unionSolid, outline );
            }
            return m_unionSolid.Value;
        }

        /// <summary>
        /// Same flow as GetSolids but over GetOriginalSolids, again moved into host coordinates
        /// when linked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Solid> GetOriginalSolids( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_originalSolids ) )
            {
                var solids = ( Elem?.GetOriginalSolids() );
                if ( IsLinked && solids != null )
                    solids = solids.ApplyTransform( LinkInstanceWrap.GetTransform( realTime ) );
                Getter.SetValue( ref m_originalSolids, solids );
            }
            return m_originalSolids.Value;
        }

        /// <summary>
        /// Refreshes the cached original solids through GetOriginalSolids(true) before merging them
        /// with UnionSolids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Solid GetUnionOriginalSolid( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_unionOriginalSolid ) )
            {
                var solids = GetOriginalSolids( true );
                var solid  = solids.UnionSolids();
                Getter.SetValue( ref m_unionOriginalSolid, solid );
            }
            return m_unionOriginalSolid.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementId GetTypeId( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_typeId ) )
            {
                var id = Elem?.GetTypeId();
                Getter.SetValue( ref m_typeId, id );
            }
            return m_typeId.Value;
        }

        /// <summary>
        /// Looks the type id up in Document, which is the linked document for linked elements,
        /// because the type lives beside the element. A null id or a result that is not an
        /// ElementType caches null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementType GetElementType( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_elementType ) )
            {
                var typeId = GetTypeId( realTime );
                ElementType elemType = null;
                if ( typeId != null )
                    elemType = Document?.GetElement( typeId ) as ElementType;
                Getter.SetValue( ref m_elementType, elemType );
            }
            return m_elementType.Value;
        }

        /// <summary>
        /// Cached shorthand for GetFamily(false).
        /// </summary>
        public Family Family => GetFamily();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Family GetFamily( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_family ) )
            {
                var family = Elem.GetFamily();
                Getter.SetValue( ref m_family, family );
            }
            return m_family.Value;
        }

        public virtual string FamilyName => GetFamilyName();

        /// <summary>
        /// Taken from the element type's FamilyName, so it is null when the element has no
        /// ElementType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFamilyName( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_familyName ) )
            {
                var elemType = GetElementType( realTime );
                Getter.SetValue( ref m_familyName, elemType?.FamilyName );
            }
            return m_familyName.Value;
        }

        public virtual string SymbolName => GetSymbolName();

        /// <summary>
        /// A realTime call first refreshes the cache, using the element's own Name when Elem is
        /// itself a FamilySymbol and the type's Name otherwise; the cached branch below then finds
        /// that value. Without realTime, the first fill uses GetElementType(false)?.Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSymbolName( bool realTime = false )
        {
            if ( realTime )
            {
                Getter.SetValue( ref m_symbolName, Elem is FamilySymbol symbol ? symbol.Name : GetElementType( true )?.Name );
            }
            if ( !Getter.HasValue( m_symbolName ) )
            {
                var elemType = GetElementType( false );
                Getter.SetValue( ref m_symbolName, elemType?.Name );
            }
            return m_symbolName.Value;
        }

        /// <summary>
        /// A realTime read overwrites the entry through the indexer. A first cached read uses Add,
        /// which cannot meet a duplicate key because TryGetValue just failed. Null parameters are
        /// stored too, so each missing parameter is queried once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Parameter GetParameter( BuiltInParameter bip, bool realTime = false )
        {
            m_paramDict = m_paramDict ?? new Dictionary<BuiltInParameter, Parameter>();
            if ( realTime )
            {
                var paramValue = Elem?.get_Parameter( bip );
                m_paramDict[ bip ] = paramValue;
                return paramValue;
            }
            if ( m_paramDict.TryGetValue( bip, out var value ) ) return value;
            {
                var paramValue = Elem?.get_Parameter( bip );
                m_paramDict.Add( bip, paramValue );
                return paramValue;
            }
        }

        /// <summary>
        /// Mirrors GetParameter one level up: it returns the parameter's ElementId value, cached
        /// per parameter, and realTime also forces a fresh parameter read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ElementId _GetParameterElementId( BuiltInParameter bip, bool realTime = false )
        {
            m_paramElemIdDict = m_paramElemIdDict ?? new Dictionary<BuiltInParameter, ElementId>();
            if ( realTime )
            {
                var param = GetParameter( bip, true );
                var value = param?.AsElementId();
                m_paramElemIdDict[ bip ] = value;
                return value;
            }
            if ( m_paramElemIdDict.TryGetValue( bip, out var p ) ) return p;
            {
                var param = GetParameter( bip );
                var value = param?.AsElementId();
                m_paramElemIdDict.Add( bip, value );
                return value;
            }
        }

        /// <summary>
        /// Resolves the parameter's element id in Document. A missing parameter or id yields null,
        /// which is cached like any other result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Element _GetParameterElement( BuiltInParameter bip, bool realTime = false )
        {
            m_paramElemDict = m_paramElemDict ?? new Dictionary<BuiltInParameter, Element>();
            if ( realTime )
            {
                var elemId   = _GetParameterElementId( bip, true );
                var element = elemId == null ? null : Document?.GetElement( elemId );
                m_paramElemDict[ bip ] = element;
                return element;
            }
            if ( m_paramElemDict.TryGetValue( bip, out var p ) ) return p;
            {
                var elemId  = _GetParameterElementId( bip );
                var element = elemId == null ? null : Document?.GetElement( elemId );
                m_paramElemDict.Add( bip, element );
                return element;
            }
        }

        /// <summary>
        /// Cached shorthand for GetLevelId(false).
        /// </summary>
        public ElementId LevelId => GetLevelId();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementId GetLevelId( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_levelIdGetter ) )
            {
                var id = Elem.GetLevelId();
                Getter.SetValue( ref m_levelIdGetter, id );
            }
            return m_levelIdGetter.Value;
        }

        /// <summary>
        /// Shares m_levelNameGetter with GetLevelName, so whichever fills it first serves both.
        /// </summary>
        public string LevelName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ( !Getter.HasValue( m_levelNameGetter ) )
                {
                    Getter.SetValue( ref m_levelNameGetter, _GetLevelName() );
                }
                return m_levelNameGetter.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLevelName( bool realTime = false )
        {
            if ( realTime )
            {
                string name = _GetLevelName();
                Getter.SetValue( ref m_levelNameGetter, name );
                return name;
            }
            if ( !Getter.HasValue( m_levelNameGetter ) )
            {
                Getter.SetValue( ref m_levelNameGetter, _GetLevelName() );
            }
            return m_levelNameGetter.Value;
        }

        /// <summary>
        /// Tries, in order: the element's level id resolved in Document; ReferenceLevel for MEP
        /// curves; otherwise the element referenced by the start-level parameter and then by the
        /// reference-level parameter. Returns null when none applies or there is no element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string _GetLevelName()
        {
            if ( Elem == null )
                return null;
            // Uses the cached LevelId even when GetLevelName was called with realTime, so a
            // changed level id is only seen after GetLevelId(true).
            var id = LevelId;
            if ( id.IsValid() )
            {
                var level = Document.GetElement( id );
                if ( level == null )
                    return null;
                return level.Name;
            }
            switch ( Elem )
            {
                case MEPCurve curve:
                    return curve.ReferenceLevel?.Name;

                default:
                {
                    // These lookups pass realTime, so the caches for these two parameters are
                    // refreshed on every fallback.
                    var elem = _GetParameterElement( BuiltInParameter.RBS_START_LEVEL_PARAM, true );
                    if ( elem != null )
                        return elem.Name;
                    elem = _GetParameterElement( BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, true );
                    if ( elem != null )
                        return elem.Name;
                    return null;
                }
            }
        }

        public double Offset => GetOffset();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetOffset( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_offsetGetter ) )
            {
                var offset   = _GetOffset();
                Getter.SetValue( ref m_offsetGetter, offset );
            }

            return m_offsetGetter.Value;
        }

        /// <summary>
        /// Returns the first of four offset parameters the element has, in this order, and 0.0 when
        /// it has none. For example, an element with both a base-level offset and an elevation
        /// parameter reports the base-level offset. Parameters come through the cached
        /// GetParameter, so GetOffset(true) recomputes from the cached parameter objects rather
        /// than looking them up again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double _GetOffset()
        {
            var offset = 0.0;
            var param  = GetParameter( BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM );
            if ( param != null )
                offset = param.AsDouble();
            else
            {
                param = GetParameter( BuiltInParameter.INSTANCE_ELEVATION_PARAM );
                if ( param != null )
                    offset = param.AsDouble();
                else
                {
                    param = GetParameter( BuiltInParameter.WALL_BASE_OFFSET );
                    if ( param != null )
                        offset = param.AsDouble();
                    else
                    {
                        param = GetParameter( BuiltInParameter.RBS_OFFSET_PARAM );
                        if ( param != null )
                            offset = param.AsDouble();
                    }
                }
            }
            return offset;
        }

        public InsulationLiningBase Insulation => GetInsulation();

        /// <summary>
        /// Both branches call MepElementUtil.GetInsulation on Elem; realTime only skips the cache
        /// check before storing the new result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InsulationLiningBase GetInsulation( bool realTime = false )
        {
            if ( realTime )
            {
                var value = MepElementUtil.GetInsulation( Elem );
                Getter.SetValue( ref m_insulationGetter, value );
                return value;
            }
            else
            {
                if ( !Getter.HasValue( m_insulationGetter ) )
                    Getter.SetValue( ref m_insulationGetter, MepElementUtil.GetInsulation( Elem ) );
                return m_insulationGetter.Value;
            }
        }

        /// <summary>
        /// Falls back to the analytical curve when the element has no curve of its own. A linked
        /// curve is replaced by CreateTransformed with the link transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve GetCurve( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_curveGetter ) )
            {
                var curve = Elem.GetCurve() ?? Elem.GetAnalyCurve();
                if ( curve != null && IsLinked )
                    curve = curve.CreateTransformed( LinkInstanceWrap.GetTransform( realTime ) );
                Getter.SetValue( ref m_curveGetter, curve );
            }
            return m_curveGetter.Value;
        }

        /// <summary>
        /// The transformed curve is cast back with as, which gives null if the result is not a
        /// Line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line GetLine( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_lineGetter ) )
            {
                var line = Elem.GetLine();
                if ( line != null && IsLinked )
                    line = line.CreateTransformed( LinkInstanceWrap.GetTransform( realTime ) ) as Line;
                Getter.SetValue( ref m_lineGetter, line );
            }
            return m_lineGetter.Value;
        }

        #endregion



        /// <summary>
        /// Rejects null and any other runtime type (subclasses included), then defers to the typed
        /// overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals( object obj )
        {
            if ( ReferenceEquals( null, obj ) ) return false;
            if ( ReferenceEquals( this, obj ) ) return true;
            if ( GetType() != obj.GetType() ) return false;
            return Equals( obj as ElemWrap );
        }

        /// <summary>
        /// Two host wrappers are equal when their ids match. A linked wrapper also needs an equal
        /// link instance wrap, and a linked wrapper never equals an unlinked one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals( ElemWrap other )
        {
            if ( ReferenceEquals( null, other) ) return false;
            if ( ReferenceEquals( this, other) ) return true;
            if ( GetType() != other.GetType() ) return false;
            if ( IsLinked )
            {
                return Id == other.Id && LinkInstanceWrap.Equals( other.LinkInstanceWrap );
            }
            return Id == other.Id && !other.IsLinked;
        }

        /// <summary>
        /// Agrees with Equals: the element id value alone for host elements, combined with the link
        /// instance id value for linked ones, so equal wrappers hash alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            int hashCode = IdValue;
            if ( IsLinked )
            {
                hashCode = Hash.Combine( hashCode, LinkInstanceWrap.IdValue );
            }
            return hashCode;
        }

        #region IDispose

        /// <summary>
        /// Calls Dispose(false), marking the wrapper disposed if Dispose was never called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~ElemWrap()
        {
            Dispose( false );
        }

        /// <summary>
        /// Sets the disposed flag once; derived classes can override this to add their own cleanup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose( bool disposing )
        {
            if ( m_disposed )
                return;
            m_disposed = true;
        }

        /// <summary>
        /// Suppresses finalization after disposing, so the finalizer does not run the same path
        /// again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// A null wrapper converts to null; otherwise the result is the wrapped element, which may
        /// itself be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static explicit operator Element( ElemWrap wrap )
        {
            return wrap?.Elem;
        }

        /// <summary>
        /// Wraps a non-null element as a host element with no link; null maps to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static explicit operator ElemWrap( Element elem )
        {
            return elem != null ? new ElemWrap( elem ) : null;
        }

        #endregion

        /// <summary>
        /// Handles three cases. An MEP main element or fitting yields the union of its insulation
        /// element's solids, or null when there is none. A duct or pipe insulation element yields
        /// the union of its own solids, and anything else yields null. The insulation comes from
        /// MepElementExt.GetInsulation, not from the cached Insulation property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Solid GetInsulationSolid( bool realTime = false )
        {
            if ( realTime || !Getter.HasValue( m_insulationSolidGetter ) )
            {
                if ( Elem.IsMepMainElem() || Elem.IsMepFitting() )
                {
                    var insulation = MepElementExt.GetInsulation( Elem );
                    var solids     = insulation?.GetSolids( out _ );
                    Solid solid    = solids == null || !solids.Any() ? null : solids.UnionSolids();
                    Getter.SetValue( ref m_insulationSolidGetter, solid );
                }
                else if ( Elem is DuctInsulation || Elem is PipeInsulation )
                {
                    var solids  = Elem.GetSolids( out _ );
                    var unionSolid = solids.UnionSolids();
                    Getter.SetValue( ref m_insulationSolidGetter, unionSolid );
                }
                else
                {
                    Getter.SetValue( ref m_insulationSolidGetter, null );
                }
            }
            return m_insulationSolidGetter.Value;
        }

        /// <summary>
        /// Built once and never refreshed. It joins the element's ToString2 text, the family name
        /// and, for linked elements, the link instance id with LineConcat, and gives STR_NULL when
        /// there is no element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            if ( !Getter.HasValue( m_tipGetter ) )
            {
                Getter.SetValue( ref m_tipGetter, Elem != null
                    ? StringExt.LineConcat( StringExt.LineConcat( Elem.ToString2(),
                        FamilyName ?? string.Empty ),
                        IsLinked
                            ? LinkInstanceWrap.Id.ToString()
                            : string.Empty )
                    : StringExt.STR_NULL );
            }
            return m_tipGetter.Value;
        }
    }

    
}
