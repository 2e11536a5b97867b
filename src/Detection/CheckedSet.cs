/*
 * Keeps a set of element id pairs that have already been checked, on top of BigHashSet<IdPair>.
 * While RequireUnorderedIdPair is set, the Contains, Add and Remove overrides reject any key that
 * is not an UnorderedIdPair. The overloads taking ints, ElementIds, Elements or ElemWraps instead
 * build the key through MakeIdPair, which picks the pair kind from the same flag, and pass it
 * straight to the base set. RemoveRelated drops every pair that mentions a given id, on either
 * side.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Detection
{
    /// <summary>
    /// 表示已检测过的图元集合
    /// </summary>
    public class CheckedSet : BigHashSet<IdPair>
    {
        /// <summary>
        /// 是否要求使用无序<see cref="IdPair"/>
        /// </summary>
        public bool RequireUnorderedIdPair { get; set; }

        /// <summary>
        /// Same guard as in Add and Remove; with the flag off, any IdPair, ordered or not, is
        /// passed through.
        /// </summary>
        public override bool Contains(IdPair key)
        {
            // 过滤是否为无序
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair)) {
                throw new ArgumentException("参数类型不正确。");
            }

            return base.Contains(key);
        }

        public override bool Add(IdPair key)
        {
            // 过滤是否为无序
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair)) {
                throw new ArgumentException("参数类型不正确。");
            }

            return base.Add(key);
        }
    
        public bool Add(int idValue1, int idValue2)
        {
            // MakeIdPair already yields the pair kind the flag asks for, so calling base.Add skips
            // the type guard in the override without losing anything.
            var idPair = MakeIdPair(idValue1, idValue2);
            return base.Add(idPair);
        }

        public bool Add(ElementId id1, ElementId id2)
        {
            var idPair = MakeIdPair(id1, id2);
            return base.Add(idPair);
        }

        public bool Add(Element elem1, Element elem2)
        {
            var idPair = MakeIdPair(elem1, elem2);
            return base.Add(idPair);
        }

        public bool Add(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var idPair = MakeIdPair(elemWrap1, elemWrap2);
            return base.Add(idPair);
        }

        public override bool Remove(IdPair key)
        {
            // 过滤是否为无序
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair)) {
                throw new ArgumentException("参数类型不正确。");
            }

            return base.Remove(key);
        }

        /// <summary>
        /// Builds the key the same way as the matching Add overload, so with an unchanged flag it
        /// removes the same pair kind that was added.
        /// </summary>
        public bool Remove(int idValue1, int idValue2)
        {
            var idPair = MakeIdPair(idValue1, idValue2);
            return base.Remove(idPair);
        }

        public bool Remove(ElementId id1, ElementId id2)
        {
            var idPair = MakeIdPair(id1, id2);
            return base.Remove(idPair);
        }

        public bool Remove(Element elem1, Element elem2)
        {
            var idPair = MakeIdPair(elem1, elem2);
            return base.Remove(idPair);
        }

        public bool Remove(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var idPair = MakeIdPair(elemWrap1, elemWrap2);
            return base.Remove(idPair);
        }

        /// <summary>
        /// 移除与指定id相关的所有数据
        /// </summary>
        public int RemoveRelated(int idValue)
        {
            // A pair is removed when either side equals idValue, so removing id 7 drops both (7,
            // 3) and (3, 7); the result is the count RemoveWhere reports.
            return RemoveWhere(p => p.First == idValue || p.Second == idValue);
        }

        public int RemoveRelated(ElementId id)
        {
            // A null id falls back to the integer value of InvalidElementId, so only pairs holding
            // that value are removed.
            var idValue = id?.IntegerValue ?? ElementId.InvalidElementId.IntegerValue;
            return RemoveRelated(idValue);
        }

        public int RemoveRelated(Element elem)
        {
            var idValue = elem?.Id.IntegerValue ?? ElementId.InvalidElementId.IntegerValue;
            return RemoveRelated(idValue);
        }

        public int RemoveRelated(ElemWrap elemWrap)
        {
            var idValue = elemWrap?.IdValue ?? ElementId.InvalidElementId.IntegerValue;
            return RemoveRelated(idValue);
        }

        public int RemoveRelated(ICollection<int> idValues)
        {
            // Adds up the per-id counts; a pair touching two listed ids is removed on the first
            // id's pass, and a repeated id adds nothing the second time. A null collection makes
            // Sum throw.
            return idValues.Sum(RemoveRelated);
        }

        public int RemoveRelated(ICollection<ElementId> ids)
        {
            return ids.Sum(RemoveRelated);
        }

        public int RemoveRelated(ICollection<Element> elems)
        {
            return elems.Sum(RemoveRelated);
        }

        public int RemoveRelated(ICollection<ElemWrap> elemWraps)
        {
            return elemWraps.Sum(RemoveRelated);
        }

        /// <summary>
        /// 根据当前设置创建ID对
        /// </summary>
        IdPair MakeIdPair(int a, int b)
        {
            // The flag is read on every call, so pairs stored before and after a change of
            // RequireUnorderedIdPair can be of different kinds.
            if (RequireUnorderedIdPair) {
                return UnorderedIdPair.Create(a, b);
            } else {
                return IdPair.Create(a, b);
            }
        }

        /// <summary>
        /// 根据当前设置创建ID对
        /// </summary>
        IdPair MakeIdPair(ElementId a, ElementId b)
        {
            if (RequireUnorderedIdPair) {
                return UnorderedIdPair.Create(a, b);
            } else {
                return IdPair.Create(a, b);
            }
        }

        /// <summary>
        /// 根据当前设置创建ID对
        /// </summary>
        IdPair MakeIdPair(Element a, Element b)
        {
            if (RequireUnorderedIdPair) {
                return UnorderedIdPair.Create(a, b);
            } else {
                return IdPair.Create(a, b);
            }
        }

        /// <summary>
        /// 根据当前设置创建ID对
        /// </summary>
        IdPair MakeIdPair(ElemWrap a, ElemWrap b)
        {
            if (RequireUnorderedIdPair) {
                return UnorderedIdPair.Create(a, b);
            } else {
                return IdPair.Create(a, b);
            }
        }
    }
}
