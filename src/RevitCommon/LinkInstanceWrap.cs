/*
 * Wraps a RevitLinkInstance and caches its link document, transform and total transform in Getter
 * fields, each filled on first read. Methods that take a realtime or realTime flag re-query Revit
 * and overwrite the cache; the matching properties reuse whatever value is stored. Equality and
 * hashing use only the ElementId, so two wrappers around the same link instance compare equal and
 * hash alike. The instance converts implicitly into a new wrapper, and the wrapper converts
 * explicitly back to the instance.
 */
using System;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// RevitLinkInstance包装类
    /// </summary>
    public sealed class LinkInstanceWrap : IEquatable<LinkInstanceWrap>
    {
        private readonly ElemWrap _ElemWrap;
        private readonly RevitLinkInstance _RevitLinkInstance;
        /// <summary>
        /// Holds the link Document returned by GetLinkDocument and is shared by LinkDocument,
        /// GetLinkDocument and IsLoaded.
        /// </summary>
        private Getter<Document> _ReadType;
        private Getter<Transform> _Transform;
        private Getter<Transform> _TotalTransform;

        public LinkInstanceWrap(RevitLinkInstance instance)
        {
            // A null instance is rejected here, so the other members use RevitLinkInstance without
            // null checks.
            Common.ArgumentHelperExtensions.AssertNotNull(instance, "instance");
            _RevitLinkInstance = instance;
            _ElemWrap = ElemWrap.Create(instance);
        }

        /// <summary>
        /// 获取原始对象
        /// </summary>
        public RevitLinkInstance RevitLinkInstance => _RevitLinkInstance;
        /// <summary>
        /// 主模型Document
        /// </summary>
        public Document Document => _ElemWrap.HostDocument;

        /// <summary>
        /// 链接模型Document
        /// </summary>
        public Document LinkDocument => GetLinkDocument();

        /// <summary>
        /// 获取链接模型Document
        /// </summary>
        /// <param name="realtime"></param>
        /// <returns></returns>
        public Document GetLinkDocument(bool realtime = false)
        {
            // Passing true always re-reads and overwrites the cache. Passing false reads from
            // Revit only when nothing is stored yet, so a later reload is not seen until a true
            // call.
            if (realtime)
            {
                Getter.SetValue(ref _ReadType, RevitLinkInstance.GetLinkDocument());
            }
            else if (!Getter.HasValue(_ReadType))
            {
                Getter.SetValue(ref _ReadType, RevitLinkInstance.GetLinkDocument());
            }
            return _ReadType.Value;
        }

        /// <summary>
        /// 判断是否已加载
        /// </summary>
        /// <param name="readtime"></param>
        /// <returns></returns>
        public bool IsLoaded(bool readtime = false)
        {
            // With the default false, the answer comes from the cached document and can reflect
            // the link's state at the first query.
            return GetLinkDocument(readtime) != null;
        }

        /// <summary>
        /// ElementId
        /// </summary>
        public ElementId Id => _ElemWrap.Id;

        /// <summary>
        /// ElementId值
        /// </summary>
        public int IdValue => _ElemWrap.IdValue;

        /// <summary>
        /// 唯一ID
        /// </summary>
        public string UniqueId => _ElemWrap.UniqueId;

        /// <summary>
        /// 卸载链接模型
        /// </summary>
        /// <param name="callback"></param>
        public void Unload(ISaveSharedCoordinatesCallback callback = null)
        {
            // Unloading does not reset the cached document or transforms; pass true to
            // GetLinkDocument or IsLoaded afterward to read the current state.
            RevitLinkInstance.Unload(callback);
        }
        /// <summary>
        /// 链接模型变换
        /// </summary>
        public Transform Transform
        {
            get
            {
                // This property never refreshes on its own. Because GetTransform(true) writes to
                // the same field, its refreshed value is returned here afterward.
                if (!Getter.HasValue(_Transform))
                {
                    Getter.SetValue(ref _Transform, RevitLinkInstance.GetTransform());
                }
                return _Transform.Value;
            }
        }

        /// <summary>
        /// 获取链接模型变换
        /// </summary>
        /// <param name="realTime"></param>
        /// <returns></returns>
        public Transform GetTransform(bool realTime)
        {
            if (realTime || !Getter.HasValue(_Transform))
            {
                Getter.SetValue(ref _Transform, RevitLinkInstance.GetTransform());
            }
            return _Transform.Value;
        }

        /// <summary>
        /// 总变换
        /// </summary>
        public Transform TotalTransform
        {
            get
            {
                // The total transform is cached in its own field, independent of Transform;
                // GetTotalTransform(true) refreshes it.
                if (!Getter.HasValue(_TotalTransform))
                {
                    Getter.SetValue(ref _TotalTransform, RevitLinkInstance.GetTotalTransform());
                }
                return _TotalTransform.Value;
            }
        }

        /// <summary>
        /// 获取总变换
        /// </summary>
        /// <param name="realTime"></param>
        /// <returns></returns>
        public Transform GetTotalTransform(bool realTime)
        {
            if (realTime || !Getter.HasValue(_TotalTransform))
            {
                Getter.SetValue(ref _TotalTransform, RevitLinkInstance.GetTotalTransform());
            }
            return _TotalTransform.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check matches the one in the typed Equals, so both overloads agree.
            if (this.GetType() != obj.GetType())
                return false;

            return Equals(obj as LinkInstanceWrap);
        }

        public bool Equals(LinkInstanceWrap other)
        {
            //先比较指针地址
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (this.GetType() != other.GetType())
                return false;
            // Wrappers are equal when their Ids compare equal, even if they wrap different
            // RevitLinkInstance objects.
            return this.Id == other.Id;
        }

        /// <summary>
        /// 获取hash值，返回Id的值
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null Id is replaced by InvalidElementId, so hashing does not throw on it.
            var id = this.Id ?? ElementId.InvalidElementId;
            return id.GetHashCode();
        }
        /// <summary>
        /// 显式转换
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static explicit operator RevitLinkInstance(LinkInstanceWrap obj)
        {
            // A null wrapper converts to null instead of throwing.
            return obj?.RevitLinkInstance;
        }

        /// <summary>
        /// 显式转换
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static implicit operator LinkInstanceWrap(RevitLinkInstance obj)
        {
            // Each conversion creates a new wrapper with empty caches; two conversions of one
            // instance are equal by Id but share no cached values.
            if (obj != null)
            {
                return new LinkInstanceWrap(obj);
            }
            return null;
        }
    }
}
