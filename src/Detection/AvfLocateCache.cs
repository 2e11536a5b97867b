/*
 * Maps view ElementIds to the integer primitive ids stored for them, plus one RecordUniqueId for
 * the whole cache. Add stores a view's ids and then overwrites RecordUniqueId with the record
 * passed in. Remove drops one view and resets RecordUniqueId to Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
	/// <summary>
	/// AVF定位缓存，存储文档每个视图和图元集id的对应关系
	/// </summary>
	public class AvfLocateCache
	{
		#region Fields

        private Guid recordUniqueId; // 记录唯一id
		private readonly IDictionary<ElementId, ICollection<int>> dictionary;

		#endregion

		#region Properties

        public Guid RecordUniqueId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return recordUniqueId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                recordUniqueId = value;
            }
        }
		#endregion

		#region Ctors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AvfLocateCache()
        {
            dictionary = new Dictionary<ElementId, ICollection<int>>();
        }
		#endregion

		#region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<ElementId> GetAllViewIds()
        {
            // This is the dictionary's live key collection, not a copy; enumerating it while Add,
            // Remove or Clear runs throws InvalidOperationException.
            return dictionary.Keys;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Exists(ElementId viewId)
        {
            return dictionary.ContainsKey(viewId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<int> GetPrimitives(ElementId viewId)
		{
		    ICollection<int> result;
            dictionary.TryGetValue(viewId, out result);

			return result;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(ElementId viewId, Guid recordUniqueId, ICollection<int> primitives)
		{
			viewId.AssertNotNull("viewId");
			recordUniqueId.AssertNotEmpty("recordUniqueId");
		    primitives.AssertNotNull("primitives");

            // Dictionary.Add throws ArgumentException for a view that already has an entry;
            // RecordUniqueId is then left as it was, because the assignment comes after.
            dictionary.Add(viewId,  primitives);
			RecordUniqueId = recordUniqueId;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(ElementId viewId)
        {
            viewId.AssertNotNull("viewId");

            // The reset happens whether or not viewId had an entry, even when other views remain;
            // Clear, by contrast, leaves RecordUniqueId untouched.
            RecordUniqueId = Guid.Empty;

            return dictionary.Remove(viewId);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
		{
            dictionary.Clear();
        }
        #endregion
    }
}
