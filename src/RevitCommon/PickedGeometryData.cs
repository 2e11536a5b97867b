/*
 * Extends PickedData with one RefWrap per picked reference, each built with a ray direction, and
 * exposes them as a read-only indexed list. Initiate runs the base sorting first, so the base
 * collections are filled even when the direction check that follows fails. It then wraps every
 * reference in input order, including duplicates that the base class drops.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;

using System.Runtime.CompilerServices;



namespace RevitCommon
{
    public class PickedGeometryData : PickedData, IEnumerable<RefWrap>, IReadOnlyList<RefWrap>
    {
        private ReadOnlyCollection<RefWrap> _refWraps;


        #region 构造

        public PickedGeometryData()
        { }

        #endregion


        #region 操作

        public void Initiate(Document hostDoc, IEnumerable<Reference> references, XYZ rayDir)
        {
            base.Initiate(hostDoc, references);

            rayDir.AssertNotZeroVector(nameof(rayDir));

            var data = new List<RefWrap>();
            foreach (var @ref in references)
            {
                var refWrap = new RefWrap(hostDoc, @ref, rayDir);
                data.Add(refWrap);
            }
            RefWraps = data.AsReadOnly();
        }

        #endregion


        #region 属性

        public ReadOnlyCollection<RefWrap> RefWraps
        {
            get => _refWraps;
            private set => _refWraps = value;
        }

        #endregion


        #region 索引

        public RefWrap this[int i]
        {
            // Before Initiate, RefWraps is null: the indexer returns null and Count returns 0.
            // Enumerating needs Initiate to have run.
            get => RefWraps?[i] ?? null;
        }


        public int Count
        {
            get => RefWraps?.Count ?? 0;
        }

        #endregion


        #region IEnumerable

        public IEnumerator<RefWrap> GetEnumerator()
        {
            return RefWraps.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return RefWraps.GetEnumerator();
        }

        #endregion
    }
}
