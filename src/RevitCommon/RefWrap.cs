/*
 * Wraps a Revit Reference picked in a host document and lazily works out, from it, the reference
 * type, the global point, the referenced element (in the host or inside a linked model) and the
 * geometry objects the reference points at. Each resolved value is stored in a Getter field and
 * reused. A getter called with realTime true recomputes its value instead. GetGeometryObjects
 * calls the other three getters and passes its realTime flag on, so one refresh cascades through
 * all of them. The wrapper also serves as a read-only list over those geometry objects, compares
 * by Reference.EqualTo, and on Dispose disposes the reference and any cached element wrap and
 * geometry.
 */
using Autodesk.Revit.DB;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;


namespace RevitCommon
{
	/// <summary>
	/// Count, the indexer and both enumerators all read GeometryObjects, so the first of them to be
	/// used triggers the full geometry resolution.
	/// </summary>
	public class RefWrap :
		IEquatable<RefWrap>,
		IDisposable,
		IEnumerable<GeometryObject>, IEnumerable,
		IReadOnlyCollection<GeometryObject>,
		IReadOnlyList<GeometryObject>
	{
		/// <summary>
		/// hostDoc and refer must be non-null. rayDir may be null, but a zero-length direction
		/// throws ZeroVectorException. Nothing is resolved here; every lookup waits for the first
		/// getter call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RefWrap(Document hostDoc, Reference refer, XYZ rayDir = null)
		{
			hostDoc.AssertNotNull("hostDoc");
			refer.AssertNotNull("refer");
			if (rayDir != null && rayDir.IsZeroLength())
			{
				throw new ZeroVectorException("rayDir");
			}
			HostDoc = hostDoc;
			Reference = refer;
			this.rayDir = rayDir;
		}


		/// <summary>
		/// The document the reference was picked in. For a linked pick, the reference's ElementId
		/// names a RevitLinkInstance in this document.
		/// </summary>
		private readonly Document HostDoc;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Document GetOwnerDocument()
		{
			return this.HostDoc;
		}


		public Reference Reference { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		private readonly XYZ rayDir;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XYZ GetRayDirection()
		{
			return this.rayDir;
		}

		/// <summary>
		/// 获取引用的真实表达类型
		/// </summary>
		/// <remarks>https://www.revitapidocs.com/2019.3/f58e229a-4db2-29ef-fab3-0e905a98d449.htm</remarks>
		public ElementReferenceType ElemRefType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetElemRefType(); }
		}
		/// <summary>
		/// Reads Reference.ElementReferenceType on the first call, or whenever realTime is true,
		/// and otherwise returns the stored value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ElementReferenceType GetElemRefType(bool realTime = false)
		{
			if (realTime || !Getter.HasValue(elemRefType))
			{
				Getter.SetValue(ref elemRefType, this.Reference.ElementReferenceType);
			}
			return Getter.GetValue(this.elemRefType);
		}
		private Getter<ElementReferenceType> elemRefType;




		/// <summary>
		/// 参考<see cref="Reference.GlobalPoint"/>,结果会被缓存.
		/// </summary>
		public XYZ GlobalPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetGlobalPoint(); }
		}

		/// <summary>
		/// 参考<see cref="Reference.GlobalPoint"/>,结果会被缓存.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XYZ GetGlobalPoint(bool realTime = false)
		{
			if (realTime || !Getter.HasValue(this.globalPnt))
			{
				Getter.SetValue(ref this.globalPnt, this.Reference.GlobalPoint);
			}
			return Getter.GetValue(this.globalPnt);
		}

		/// <summary>
		/// Cache for Reference.GlobalPoint. If it holds null, GetGeometryObjects yields an empty
		/// list.
		/// </summary>
		private Getter<XYZ> globalPnt;




		/// <summary>
		/// 获取从当前引用构建的<see cref="ElemWrap"/>对象,如果引用有误,那么将返回<see langword="null"/>.
		/// </summary>
		public ElemWrap ElemWrap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetElemWrap(); }
		}

		/// <summary>
		/// 获取从当前引用构建的<see cref="ElemWrap"/>对象,如果引用有误,那么将返回<see langword="null"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ElemWrap GetElemWrap(bool realTime = false)
		{
			if (realTime || !Getter.HasValue(this.elemWrap))
			{
				ElemWrap value = null;
				// Resolution takes two routes. With a valid LinkedElementId, ElementId is taken as
				// a link instance in the host and LinkedElementId is looked up in that link's
				// document. Otherwise ElementId is looked up in the host directly. A failed step
				// leaves value null, and that null is cached, so later calls return null until
				// realTime is passed.
				if (this.Reference.ElementId != null && this.Reference.ElementId != ElementId.InvalidElementId)
				{
					// 根据图元链接ID和链接图元ID,构建出引用中的图元:
					if (this.Reference.LinkedElementId != null && this.Reference.LinkedElementId != ElementId.InvalidElementId)
					{
						// If the host element is not a RevitLinkInstance, the result stays null.
						RevitLinkInstance revitLink = this.GetOwnerDocument().GetElement(this.Reference.ElementId) as RevitLinkInstance;
						if (revitLink != null)
						{
							Document linkDoc = revitLink.GetLinkDocument();
							Element elementFromLink = linkDoc.GetElement(this.Reference.LinkedElementId);
							if (elementFromLink != null)
							{
								value = new ElemWrap(elementFromLink, revitLink);
							}
						}
					}
					else
					{
						Element elementFromHost = this.GetOwnerDocument().GetElement(this.Reference.ElementId);
						if (elementFromHost != null)
						{
							value = new ElemWrap(elementFromHost);
						}
					}
				}
				Getter.SetValue(ref this.elemWrap, value);
			}

			return Getter.GetValue(this.elemWrap);
		}
		private Getter<ElemWrap> elemWrap;


		public ReadOnlyCollection<GeometryObject> GeometryObjects
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetGeometryObjects(); }

		}


		/// <summary>获取几何对象的数量.</summary>
		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GeometryObjects.Count; }
		}


		public GeometryObject this[int index]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GeometryObjects[index]; }
		}


		/// <summary>
		/// 获取一个几何对象,要么引用的获取的结果手动创出来的,但是可以保证类型
		/// <list type="number">
		/// <item>优先考虑API函数<see cref="Element.GetGeometryObjectFromReference(Reference)"/>,不过它的获取极有可能出现<see langword="null"/>;</item>
		/// <item>如果API调用失败,那么尝试走更加灵活的判断方法.</item>
		/// </list>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReadOnlyCollection<GeometryObject> GetGeometryObjects(bool realTime = false)
		{
			if (realTime || !Getter.HasValue(this.geomBjtList))
			{
				// outPut stays empty, and the empty list is cached, when the element is missing or
				// invalid, the reference type is neither LINEAR nor SURFACE, or there is no global
				// point.
				List<GeometryObject> outPut = new List<GeometryObject>();
				// All three inputs get the same realTime flag, so GetGeometryObjects(true) also
				// refreshes the cached type, point and element.
				ElementReferenceType refType = this.GetElemRefType(realTime);
				XYZ globalPoint = this.GetGlobalPoint(realTime);
				ElemWrap elemWrap = this.GetElemWrap(realTime);
				// The element's curve, used only as a fallback for linear references when the API
				// returns no geometry object.
				Curve locCurve = elemWrap?.GetCurve(realTime);

				if (elemWrap != null && elemWrap.IsValid && refRefTypes.Contains(refType) && globalPoint != null)
				{
					// For a host element, the original reference is passed straight to
					// GetGeometryObjectFromReference.
					if (!elemWrap.IsLinked)
					{
						// optional-api: 宿主图元

						GeometryObject pickedGeoObj = elemWrap.Elem.GetGeometryObjectFromReference(this.Reference);
						string hint = pickedGeoObj != null ? "pickedGeoObj is " + DiagnosticUtils.TypeName(pickedGeoObj) : "pickedGeoObj == null";
						DiagnosticUtils.PickerWriteLine("<RefWrap>,宿主图元," + refType.ToString() + "," + hint);

						if (pickedGeoObj != null)
						{
							bool curvePicked = false;
							// 参考 API 就拾取了一个 Curve, 这个情况也非常少见了已经
							if (refType == ElementReferenceType.REFERENCE_TYPE_LINEAR && pickedGeoObj is Curve curve)
							{
								// A curve returned by the API is kept only when it contains the
								// picked point. Otherwise control falls through to the solid
								// search below.
								if (curve != null && globalPoint != null && curve.Contains(globalPoint))
								{
									DiagnosticUtils.PickerWriteLine("API直接拾取了一个<Curve>对象");
									outPut.Add(curve);
									curvePicked = true;
								}
							}

							if (!curvePicked)
							{
								// FindInHost looks among these solids, with a tolerance of 1e-6,
								// for the object that matches the one the API returned.
								IList<Solid> snapSolids = elemWrap.GetSolids();
								Transform nonIdentityTransform = Transform.Identity;
								// For a family instance whose geometry source is GeoInstance, the
								// instance transform is handed to FindInHost together with the
								// picked object. For every other element, identity is passed.
								if (elemWrap.Elem is FamilyInstance famInst
								&& elemWrap.Elem.GetGeometrySource() == GeometrySource.GeoInstance)
								{
									nonIdentityTransform = famInst.GetTransform();
								}
								// pickedGeoObj is replaced by the match. A null match adds
								// nothing, so the list can end up empty even though the API found
								// an object.
								pickedGeoObj = GeometryObjectUtils.FindInHost(snapSolids, pickedGeoObj, nonIdentityTransform, 1e-6);
								if (pickedGeoObj != null)
								{
									outPut.Add(pickedGeoObj);
								}
							}

						}
						else if (refType == ElementReferenceType.REFERENCE_TYPE_LINEAR
							&& locCurve != null && globalPoint != null
							&& locCurve.Contains(globalPoint))
						{
							// API 获取获得对象失败了,但是拾取点确实在宿主图元的位置曲线,那么采用该曲线
							DiagnosticUtils.PickerWriteLine("API获取几何对象失败，但是拾取点命中宿主图元的位置曲线");
							// This fallback runs only when the API returned null, the reference is
							// LINEAR and the location curve contains the pick point. A SURFACE
							// reference in that case yields an empty list.
							outPut.Add(locCurve);
						}
					}
					else
					{
						// optional-api: 链接图元

						Reference refInLink = this.Reference.CreateReferenceInLink();
						// For a linked element, CreateReferenceInLink converts the host reference
						// so it can be resolved against the element inside the link document.
						Element elemInLink = elemWrap.Elem;
						GeometryObject pickedGeoObj = elemInLink.GetGeometryObjectFromReference(refInLink);
						string hint = pickedGeoObj != null ? "pickedGeoObj is " + DiagnosticUtils.TypeName(pickedGeoObj) : "pickedGeoObj == null";
						DiagnosticUtils.PickerWriteLine("RefWrap,链接图元," + refType.ToString() + "," + hint);

						IList<Solid> snapSolids = elemWrap.GetSolids();
						if (pickedGeoObj != null)
						{
							var linkInstWrap = elemWrap.LinkInstanceWrap;

							// RLT_X_IFT starts as the link instance wrap's TotalTransform. The
							// curve check applies it alone, and the returned curve is the
							// transformed one, not the original.
							Transform RLT_X_IFT = linkInstWrap.TotalTransform;
							bool curvePicked = false;
							// 参考 API 就拾取了一个 Curve, 这个情况也非常少见了已经
							if (refType == ElementReferenceType.REFERENCE_TYPE_LINEAR && pickedGeoObj is Curve curve)
							{
								if (curve != null && globalPoint != null)
								{
									// curvePicked is set only when the transformed curve holds the
									// point; otherwise the code falls through to the solid search.
									Curve transedCurve = curve.CreateTransformed(RLT_X_IFT);// 应用了最终变换到这个曲线了,那么曲线就变了,需要用变后的曲线来验证变换是否正确
									if (curve.CreateTransformed(RLT_X_IFT).Contains(globalPoint))
									{
										DiagnosticUtils.PickerWriteLine("API直接拾取了一个链接图元的<Curve>对象");
										outPut.Add(transedCurve);
										curvePicked = true;
									}
								}
							}

							if (!curvePicked)
							{
								var linkFamInst = elemWrap.Elem as FamilyInstance;
								if (linkFamInst != null && elemWrap.Elem.GetGeometrySource() == GeometrySource.GeoInstance)
								{
									Transform FIT = linkFamInst.GetTransform();
									// A.Multiply(B) applies B first, so a point in family
									// coordinates is moved by FIT before the link transform places
									// it in the host.
									RLT_X_IFT = RLT_X_IFT.Multiply(FIT);
								}
								// The solid search receives the combined transform. A null result
								// adds nothing to the list.
								pickedGeoObj = GeometryObjectUtils.FindInHost(snapSolids, pickedGeoObj, RLT_X_IFT, 1e-6);
								if (pickedGeoObj != null)
								{
									outPut.Add(pickedGeoObj);
								}
							}

						}
						else if (refType == ElementReferenceType.REFERENCE_TYPE_LINEAR
							&& locCurve != null && globalPoint != null
							&& locCurve.Contains(globalPoint)
							)
						{
							// API 获取获得对象失败了,但是拾取点确实在链接图元的位置曲线,那么采用该曲线
							DiagnosticUtils.PickerWriteLine("API获取几何对象失败，但是拾取点命中链接图元的位置曲线");
							// Same conditions as the host fallback: API returned null, the
							// reference is LINEAR, and the location curve contains the pick point.
							outPut.Add(locCurve);
						}
					}
				}

				// The list is cached read-only even when empty, so repeated access returns the
				// same collection until realTime is passed.
				Getter.SetValue(ref this.geomBjtList, outPut.AsReadOnly());
			}

			return Getter.GetValue(this.geomBjtList);
		}
		private Getter<ReadOnlyCollection<GeometryObject>> geomBjtList;	
		/// <summary>
		/// Only these two reference types go on to geometry resolution. Any other type gives an
		/// empty list.
		/// </summary>
		private static readonly ReadOnlyCollection<ElementReferenceType> refRefTypes = new List<ElementReferenceType>()
		{
			ElementReferenceType.REFERENCE_TYPE_LINEAR,
			ElementReferenceType.REFERENCE_TYPE_SURFACE,
		}.AsReadOnly();


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsAlmostContains(Curve elemCurve, XYZ globalPnt, XYZ rayDir,
			double epsilon = 1e-6)
		{
			elemCurve.AssertBound("elemCurve");
			globalPnt.AssertNotNull("globalPnt");
			rayDir.AssertNotZeroVector("rayDir");

			Line line = Line.CreateUnbound(globalPnt, rayDir);
			try
			{
				return line.Distance(elemCurve).IsAlmostZero(epsilon);
			}
			catch (ParallelException)
			{
				return ((Line)elemCurve).UnboundContains(globalPnt);
			}
			catch (ConcentricException)
			{
				return false;
			}
		}




		#region override virtual method

		/// <summary>
		/// Null and different runtime types return false. Everything else is delegated to the typed
		/// Equals.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			return this.Equals(obj as RefWrap);
		}

		/// <summary>
		/// Equality rests only on Reference.EqualTo. Two wrappers with equal references but
		/// different host documents or ray directions therefore compare equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(RefWrap other)
		{
			if (other == null)
			{
				return false;
			}

			// Compare runtime type only, not delivery relation.
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (this.GetType() != other.GetType())
			{
				return false;
			}

			// Note: this method will return false if this and other are the same element, but do not have the same LinkedElementId (possibly ElementId.InvalidElementId).
			return this.Reference.EqualTo(other.Reference);
		}

		/// <summary>
		/// With an invalid ElementId the hash falls back to Reference.GetHashCode. A host-only
		/// reference hashes to its ElementId integer, so id 12345 gives 12345. A linked reference
		/// combines ElementId and LinkedElementId through Hash.Combine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			if (this.Reference.ElementId == null || this.Reference.ElementId == ElementId.InvalidElementId)
			{
				return this.Reference.GetHashCode();
			}
			else if (this.Reference.LinkedElementId == null || this.Reference.LinkedElementId == ElementId.InvalidElementId)
			{
				return this.Reference.ElementId.IntegerValue;
			}
			else
			{
				return Hash.Combine(this.Reference.ElementId.IntegerValue, this.Reference.LinkedElementId.IntegerValue);
			}
		}

		#endregion

		#region implementation of IDisposable

		/// <summary>
		/// Passes false, so a finalizer run only sets the disposed flag. Revit objects are disposed
		/// only through the public Dispose.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		~RefWrap()
		{
			Dispose(false);
		}


		private bool disposed;
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls return early, so Dispose may be called more than once.
			if (this.disposed) { return; }
			if (disposing)
			{
				// Dispose also disposes the reference, the element wrap and each cached geometry
				// object, so none of them may be used elsewhere afterwards.
				((APIObject)this.Reference)?.Dispose();
				if (Getter.HasValue(this.elemWrap))
				{
					Getter.GetValue(this.elemWrap)?.Dispose();
				}
				// Only a list that was already cached has its items disposed.
				if (Getter.HasValue(this.geomBjtList) && Getter.GetValue(this.geomBjtList) != null)
				{
					foreach (GeometryObject geo in Getter.GetValue(this.geomBjtList))
					{
						((APIObject)geo)?.Dispose();
					}
				}
			}

			this.disposed = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			this.Dispose(true);
			// Cleanup has already run, so the finalizer is suppressed.
			GC.SuppressFinalize(this);
		}

		#endregion

		#region implementation of IEnumerable/<GeometryObject>

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerator<GeometryObject> GetEnumerator()
		{
			return this.GeometryObjects.GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GeometryObjects.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Lets a RefWrap be passed wherever a Reference is expected. A null wrapper converts to
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator Reference(RefWrap wrap) => wrap?.Reference;

		/// <summary>
		/// Reading ElemWrap, ElemRefType and GeometryObjects fills their caches, so calling
		/// ToString triggers full geometry resolution. A typical result is "Host,
		/// REFERENCE_TYPE_SURFACE, GeometryObjects.Count: 1".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			string whereInModel = this.ElemWrap.IsLinked ? "Link" : "Host";
			string refType = this.ElemRefType.ToString();
			string geomObjHint = $"{nameof(this.GeometryObjects)}.Count: {this.GeometryObjects.Count}";
			return $"{whereInModel}, {refType}, {geomObjHint}";
		}
	}
}
