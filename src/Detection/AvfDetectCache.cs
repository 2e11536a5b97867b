/*
 * For one document, tracks which integer primitive ids were added under each Guid key, together
 * with a single View shared by every entry. Entries are filled through Add or GetOrCreate. The
 * RemoveHighlight methods pass a key's stored ids and the current View to
 * AvfUtils.RemovePrimitives and then drop the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary/>
    public class AvfDetectCache
    {
        #region Fields
        
        private readonly IDictionary<Guid, ICollection<int>> dictionary; // 唯一标识符对应图元集

        /// <summary>
        /// There is one view for the whole cache: RemoveHighlight reads it at removal time, so if
        /// it is reassigned between adding and removing, the removal call gets the new view.
        /// </summary>
        private View view;

        #endregion

        #region Properties
        
        public View View
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return view;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                view = value;
            }
        }
        #endregion

        #region Ctors
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AvfDetectCache()
        {
            dictionary = new Dictionary<Guid, ICollection<int>>();
        }
        #endregion

        #region Methods
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Exists(Guid uniqueId)
        {
            uniqueId.AssertNotEmpty("uniqueId");
            return dictionary.ContainsKey(uniqueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<int> GetPrimitives(Guid uniqueId)
        {
            uniqueId.AssertNotEmpty("uniqueId");

            ICollection<int> result;
            dictionary.TryGetValue(uniqueId, out result);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<int> GetOrCreate(Guid uniqueId)
        {
            uniqueId.AssertNotEmpty("uniqueId");

            ICollection<int> result;
            if (!dictionary.TryGetValue(uniqueId, out result))
            {
                // The new list is stored and returned by reference, so ids the caller adds to it
                // afterwards are the ones RemoveHighlight later passes on.
                result = new List<int>();
                dictionary.Add(uniqueId, result);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Guid uniqueId, ICollection<int> primitives)
        {
            uniqueId.AssertNotEmpty("uniqueId");
            primitives.AssertNotNull("primitives");

            // The caller's collection is stored by reference, not copied; Dictionary.Add throws
            // ArgumentException if the key already has an entry, where GetOrCreate would reuse it.
            dictionary.Add(uniqueId, primitives);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RemoveDictionary(Guid uniqueId)
        {
            uniqueId.AssertNotEmpty("uniqueId");

            return dictionary.Remove(uniqueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveHighlight(Guid uniqueId)
        {
            uniqueId.AssertNotEmpty("uniqueId");

            var primitives = GetPrimitives(uniqueId);
            // Unknown keys return false without touching the view; an empty but non-null
            // collection still goes through the removal call, and its entry is dropped.
            if (primitives == null)
            {
                return false;
            }

            AvfUtils.RemovePrimitives(View, primitives);

            return RemoveDictionary(uniqueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveHighlight(ICollection<Guid> uniqueIds)
        {
            uniqueIds.AssertNotNull("uniqueIds");

            foreach (var uniqueId in uniqueIds)
            {
                RemoveHighlight(uniqueId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAllHighlight()
        {
            // ToList snapshots the keys first because each RemoveHighlight call deletes from the
            // dictionary; enumerating Keys directly while it changes would throw
            // InvalidOperationException.
            foreach (var uniqueId in dictionary.Keys.ToList())
            {
                RemoveHighlight(uniqueId);
            }
        }
        #endregion
    }
}
