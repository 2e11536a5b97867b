/*
 * Exposes Revit's untyped FaceArray, EdgeArray and EdgeArrayArray collections as lazily evaluated
 * typed sequences for foreach and LINQ. Each extension walks the collection's forward iterator and
 * yields only the items of the expected type.
 */
using Autodesk.Revit.DB;
using Common;
using System.Collections.Generic;

namespace RevitCommon
{
    public static class RevitArrayUtils
    {
        public static IEnumerable<Face> AsIEnumerable(this FaceArray faces)
        {
            // Because this is an iterator method, the null check runs on the first MoveNext, not
            // when AsIEnumerable is called.
            faces.AssertNotNull(nameof(faces));

            var iterator = faces.ForwardIterator();
            while (iterator.MoveNext() == true)
            {
                // The type pattern skips null entries and items of any other type instead of
                // throwing.
                if (iterator.Current is Face face)
                    yield return face;
            }
        }

        public static IEnumerable<Edge> AsIEnumerable(this EdgeArray edges)
        {
            edges.AssertNotNull(nameof(edges));

            var iterator = edges.ForwardIterator();
            while (iterator.MoveNext() == true)
            {
                if (iterator.Current is Edge edge)
                    yield return edge;
            }
        }

        public static IEnumerable<EdgeArray> AsIEnumerable(this EdgeArrayArray edgeArrays)
        {
            edgeArrays.AssertNotNull(nameof(edgeArrays));

            var iterator = edgeArrays.ForwardIterator();
            while (iterator.MoveNext() == true)
            {
                if (iterator.Current is EdgeArray edgeArray)
                    yield return edgeArray;
            }
        }
    }
}
