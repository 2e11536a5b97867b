/*
 * Static extension helpers for arrays: copying parts of an array into new arrays, building new
 * arrays by appending, inserting, combining or growing, rotating in place, filling
 * one-dimensional, rectangular and jagged arrays with a constant or generated values, shuffling in
 * place, and disposing collections of disposables. The copying and building methods leave their
 * input untouched and return new arrays, but any zero-length result is the one shared instance
 * from Empty<T>, and Add, Insert and Extend hand back the input itself when there is nothing to
 * add. Fill, Shift and Random change the array they are given, and Fill and Random return it for
 * chaining. The public Fill overloads on Array and T[] check arguments and then delegate the loop
 * to a private Fill0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace Common
{
    /// <summary>
    /// 提供数组的扩展函数。
    /// </summary>
    public static class ArrayExt
    {

        #region Sub-array
        /// <summary>
        /// Copies the first length elements into a new array. A length above array.Length is
        /// clamped, so the whole array is copied: on [a,b,c,d], Left(2) gives [a,b] and Left(10)
        /// gives a fresh copy of all four. A negative length throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Left<T>(this T[] array, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (length < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            // A zero length returns the shared cached empty array from Empty<T> rather than
            // allocating a new one.
            if (length == 0)
            {
                return ArrayExt.Empty<T>();
            }
            if (length > array.Length)
            {
                length = array.Length;
            }
            var target = new T[length];
            Array.Copy(array, target, length);
            return target;
        }

        /// <summary>
        /// Copies the last length elements in their original order, clamping length as Left does.
        /// On [a,b,c,d], Right(3) copies from source index 4 - 3 = 1 and yields [b,c,d].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Right<T>(this T[] array, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (length < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            if (length == 0)
            {
                return ArrayExt.Empty<T>();
            }
            if (length > array.Length)
            {
                length = array.Length;
            }

            var target = new T[length];
            Array.Copy(array, array.Length - length, target, 0, length);
            return target;
        }

        /// <summary>
        /// Returns a copy from startIndex to the end. startIndex may range from -array.Length to
        /// array.Length, and a negative value counts back from the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Subarray<T>(this T[] array, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < -array.Length || startIndex > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }

            // startIndex equal to the length is legal and yields the shared empty array. This runs
            // before the negative adjustment, so -Length maps to 0 and yields a full copy.
            if (startIndex == array.Length)
            {
                return ArrayExt.Empty<T>();
            }
            // Example: on a five-element array, -2 becomes 3, and the copy holds the last two
            // elements.
            if (startIndex < 0)
            {
                startIndex = startIndex + array.Length;
            }
            var target = new T[array.Length - startIndex];
            Array.Copy(array, startIndex, target, 0, target.Length);
            return target;
        }

        /// <summary>
        /// Copies length elements starting at startIndex, where a negative startIndex counts back
        /// from the end; on six elements, Subarray(1, 3) returns elements 1, 2 and 3. A start below
        /// -Length is reported through ArgumentOutOfRange, and a bad length through
        /// InvalidOffsetLength.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Subarray<T>(this T[] array, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < -array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }

            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.InvalidOffsetLength();
            }

            // A zero length returns the shared empty array before anything is copied.
            if (length == 0)
            {
                return ArrayExt.Empty<T>();
            }

            if (startIndex < 0)
            {
                startIndex = startIndex + array.Length;
            }

            var target = new T[length];
            Array.Copy(array, startIndex, target, 0, length);
            return target;
        }

        /// <summary>
        /// Behaves exactly as Subarray(startIndex): the same bounds, the same negative-from-end
        /// rule and the same shared empty result when startIndex equals the length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Slice<T>(this T[] array, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < -array.Length || startIndex > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }

            if (startIndex == array.Length)
            {
                return ArrayExt.Empty<T>();
            }
            if (startIndex < 0)
            {
                startIndex = startIndex + array.Length;
            }
            var target = new T[array.Length - startIndex];
            Array.Copy(array, startIndex, target, 0, target.Length);
            return target;
        }

        /// <summary>
        /// Copies the half-open range from startIndex up to but not including endIndex. Each bound
        /// lies in -Length..Length, and negatives count back from the end; on five elements,
        /// Slice(-3, 4) becomes Slice(2, 4) and returns elements 2 and 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Slice<T>(this T[] array, int startIndex, int endIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < -array.Length || startIndex > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (endIndex < -array.Length || endIndex > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(endIndex), endIndex);
            }

            // This early exit only catches bounds that are equal as given, so pairs such as -1 and
            // Length - 1, which are equal after normalising, reach the later check instead.
            if (startIndex == endIndex)
            {
                return ArrayExt.Empty<T>();
            }
            if (startIndex < 0)
            {
                startIndex = startIndex + array.Length;
            }
            if (endIndex < 0)
            {
                endIndex = endIndex + array.Length;
            }
            // After normalising, a start at or past the end returns the empty array rather than
            // throwing. On five elements, Slice(4, 1) and Slice(-1, 0), which becomes (4, 0), both
            // yield empty.
            if (startIndex >= endIndex)
            {
                return ArrayExt.Empty<T>();
            }

            var target = new T[endIndex - startIndex];
            Array.Copy(array, startIndex, target, 0, target.Length);
            return target;
        }
        #endregion


        #region Change
        /// <summary>
        /// Returns one zero-length T[] per element type, created once and shared by every caller.
        /// It has no slots, so sharing it cannot carry writes between callers, but empty results
        /// from this class can be the same reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Empty<T>() => EmptyOfT<T>.Instance;

        /// <summary>
        /// Holder whose static constructor the runtime runs once for each closed T, before Instance
        /// is first read, so each element type gets exactly one empty array.
        /// </summary>
        private static class EmptyOfT<T>
        {
            public static readonly T[] Instance;
            static EmptyOfT()
            {
                ArrayExt.EmptyOfT<T>.Instance = new T[0];
            }
        }

        /// <summary>
        /// Returns a new array holding array's elements followed by items, so [1,2].Add(3) gives
        /// [1,2,3]. If items is null or empty, the input array itself comes back rather than a
        /// copy, and later writes to the result also change the input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Add<T>(this T[] array, params T[] items)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (items == null || items.Length == 0)
            {
                return array;
            }

            var length = array.Length + items.Length;
            var target = new T[length];
            array.CopyTo(target, 0);
            items.CopyTo(target, array.Length);
            return target;
        }

        /// <summary>
        /// Returns a new array with items placed before position index: [a,b,c].Insert(1, x, y)
        /// gives [a,x,y,b,c], and an index equal to the length appends. A negative index is
        /// reported as ArgumentNegative and a larger one as ArgumentOutOfRange. With no items, the
        /// input array is returned after those checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Insert<T>(this T[] array, int index, params T[] items)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (index < 0)
            {
                throw ExceptionHelper.ArgumentNegative(nameof(index), index);
            }

            if (index > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(index), index);
            }

            if (items == null || items.Length == 0)
            {
                return array;
            }

            var length = array.Length + items.Length;
            var target = new T[length];

            // The head is copied only when it exists. The tail copy below still runs with a count
            // of zero when index equals the length, which Array.Copy accepts.
            if (index > 0)
            {
                Array.Copy(array, 0, target, 0, index);
            }
            items.CopyTo(target, index);
            Array.Copy(array, index, target, index + items.Length, array.Length - index);
            return target;
        }

        /// <summary>
        /// Concatenates the arrays in order into one new array and skips null entries, so [1,2],
        /// null, [3] gives [1,2,3]. A zero total, including the case where every entry is null or
        /// empty, gives the shared empty array. The outer array must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Combine<T>(params T[][] arrays)
        {
            ArgumentHelperExtensions.AssertNotNull(arrays, nameof(arrays));

            // The total is computed first so the target is allocated once, and a null entry counts
            // as zero. Enumerable.Sum over int is checked arithmetic, so a total past int.MaxValue
            // throws OverflowException.
            var length = arrays.Sum(v => v != null ? v.Length : 0);

            if (length == 0)
            {
                return ArrayExt.Empty<T>();
            }
            var target = new T[length];

            // index is the next write position in target, and it advances by the length of each
            // array copied.
            var index = 0;
            for (var i = 0; i < arrays.Length; i++)
            {
                if (arrays[i] != null)
                {
                    arrays[i].CopyTo(target, index);
                    index = index + arrays[i].Length;
                }
            }

            return target;
        }

        /// <summary>
        /// Grows the array to length by copying it into a new array whose extra slots hold
        /// default(T). A length no larger than the current one returns the input unchanged, so this
        /// method never truncates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Extend<T>(this T[] array, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            if (length <= array.Length)
            {
                return array;
            }

            var target = new T[length];
            array.CopyTo(target, 0);
            return target;
        }

        /// <summary>
        /// Works like the other Extend, but the added slots are set to value through Fill:
        /// [1,2].Extend(4, 9) gives [1,2,9,9].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Extend<T>(this T[] array, int length, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            if (length <= array.Length)
            {
                return array;
            }

            var target = new T[length];
            array.CopyTo(target, 0);
            target.Fill(value, array.Length, length - array.Length);
            return target;
        }

        /// <summary>
        /// Rotates the array in place by step positions. A positive step moves elements toward
        /// higher indices and wraps the tail to the front; a negative step does the reverse. The
        /// array must be non-null and non-empty, which also keeps the modulo below from dividing by
        /// zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Shift<T>(this T[] array, int step)
        {
            ArgumentHelperExtensions.AssertNotNullOrEmpty(array, nameof(array));

            if (step == 0)
            {
                return;
            }

            var isNegative = step < 0;
            if (isNegative)
            {
                step = -step;
            }

            // Full turns are dropped, so a step of 7 on five elements acts as 2, and a multiple of
            // the length leaves the array as it is.
            var length = step % array.Length;
            if (length == 0)
            {
                return;
            }

            // Only the part that wraps around is buffered. The rest slides within the same array,
            // which Array.Copy handles correctly even though source and destination overlap.
            var buffer = new T[length];
            // Rotation toward lower indices: [1,2,3,4,5] with step -2 buffers [1,2], slides
            // [3,4,5] to the front and writes the buffer at the end, giving [3,4,5,1,2].
            if (isNegative)
            {
                Array.Copy(array, buffer, length);
                Array.Copy(array, length, array, 0, array.Length - length);
                Array.Copy(buffer, 0, array, array.Length - length, buffer.Length);
            }
            else
            {
                // Rotation toward higher indices: with step 2, the buffer takes [4,5], [1,2,3]
                // moves to indices 2..4 and the buffer lands at 0..1, giving [4,5,1,2,3].
                Array.Copy(array, array.Length - length, buffer, 0, length);
                Array.Copy(array, 0, array, length, array.Length - length);
                Array.Copy(buffer, 0, array, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Disposes each non-null element of source in enumeration order; a null source does
        /// nothing. An exception from Dispose leaves the loop, so later items are not disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BatchDispose<T>(this IEnumerable<T> source) where T : IDisposable
        {
            if (source == null)
            {
                return;
            }

            foreach (var item in source)
            {
                if (item == null)
                {
                    continue;
                }

                item.Dispose();
            }
        }

        /// <summary>
        /// Disposes each non-null value of the dictionary in enumeration order; keys are not
        /// disposed, and a null dictionary does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BatchDispose<TKey, TValue>(this IDictionary<TKey, TValue> source) where TValue : IDisposable
        {
            if (source == null)
            {
                return;
            }

            foreach (var item in source)
            {
                var value = item.Value;
                if (value == null)
                {
                    continue;
                }

                value.Dispose();
            }
        }



        /// <summary>
        /// The Array overloads write through Array.SetValue, which throws InvalidCastException when
        /// value cannot be stored as the element type and ArgumentException when the array is not
        /// one-dimensional. Each of these overloads returns the same array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, object value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        /// <summary>
        /// startIndex must name an existing element, from 0 to Length - 1, so on an empty array
        /// this overload always throws, even though the one-argument Fill accepts an empty array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, object value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        /// <summary>
        /// The range may end exactly at array.Length, and a length of 0 leaves the array unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, object value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        /// <summary>
        /// Shared loop for a constant value. It walks the range from its last index down, and with
        /// a single value the order of writes has no visible effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Array Fill0(this Array array, object value, int startIndex, int length)
        {
            for (int i = startIndex + length - 1; i >= startIndex; i--)
            {
                array.SetValue(value, i);
            }
            return array;
        }

        /// <summary>
        /// These overloads call value once per element, so each slot may receive a different
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<object> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<object> value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<object> value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        /// <summary>
        /// The generator loop runs upward, so value is invoked in ascending index order; a
        /// counter-based generator filling indices 2..4 is called for 2, then 3, then 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Array Fill0(this Array array, Func<object> value, int startIndex, int length)
        {
            int end = startIndex + length;
            for (int i = startIndex; i < end; i++)
            {
                array.SetValue(value(), i);
            }
            return array;
        }

        /// <summary>
        /// value receives the index being written, so x =&gt; x * x over a three-element array
        /// stores 0, 1 and 4, boxed as objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<int, object> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<int, object> value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Array Fill(this Array array, Func<int, object> value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Array Fill0(this Array array, Func<int, object> value, int startIndex, int length)
        {
            int end = startIndex + length;
            for (int i = startIndex; i < end; i++)
            {
                array.SetValue(value(i), i);
            }
            return array;
        }

        /// <summary>
        /// The generic T[] overloads mirror the Array ones but write through the indexer, so the
        /// element type is checked at compile time rather than by SetValue at run time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        /// <summary>
        /// Same rule as the Array overload: startIndex must be below array.Length, so an empty
        /// array throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, T value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, T value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        /// <summary>
        /// Constant fill for T[], walking downward like the object-based Fill0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T[] Fill0<T>(this T[] array, T value, int startIndex, int length)
        {
            for (int i = startIndex + length - 1; i >= startIndex; i--)
            {
                array[i] = value;
            }
            return array;
        }

        /// <summary>
        /// The generator is called once per slot, in ascending index order through Fill0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<T> value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<T> value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T[] Fill0<T>(this T[] array, Func<T> value, int startIndex, int length)
        {
            int end = startIndex + length;
            for (int i = startIndex; i < end; i++)
            {
                array[i] = value();
            }
            return array;
        }

        /// <summary>
        /// value(i) computes each element from its index, so Fill(i =&gt; i * 10) on three ints
        /// gives [0,10,20].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<int, T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            return Common.ArrayExt.Fill0(array, value, 0, array.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<int, T> value, int startIndex)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0 || startIndex >= array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, array.Length - startIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Fill<T>(this T[] array, Func<int, T> value, int startIndex, int length)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));
            if (startIndex < 0)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(startIndex), startIndex);
            }
            if (length < 0 || startIndex + length > array.Length)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(length), length);
            }
            return Common.ArrayExt.Fill0(array, value, startIndex, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T[] Fill0<T>(this T[] array, Func<int, T> value, int startIndex, int length)
        {
            int end = startIndex + length;
            for (int i = startIndex; i < end; i++)
            {
                array[i] = value(i);
            }
            return array;
        }

        /// <summary>
        /// Sets every cell of a rectangular array, from the last cell to the first. GetLength(0)
        /// and GetLength(1) give the row and column counts, so an array with either dimension zero
        /// is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,] Fill<T>(this T[,] array, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            var xLength = array.GetLength(0) - 1;
            var yLength = array.GetLength(1) - 1;
            for (var i = xLength; i >= 0; i--)
                for (var j = yLength; j >= 0; j--)
                {
                    array[i, j] = value;
                }

            return array;
        }

        /// <summary>
        /// The generator is called in row-major order: every column of row 0, then row 1, and so
        /// on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,] Fill<T>(this T[,] array, Func<T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.GetLength(0);
            var yLength = array.GetLength(1);
            for (var i = 0; i < xLength; i++)
                for (var j = 0; j < yLength; j++)
                {
                    array[i, j] = value();
                }

            return array;
        }

        /// <summary>
        /// value receives (row, column), so (i, j) =&gt; i * 10 + j on a 2x2 array stores 0, 1, 10
        /// and 11.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,] Fill<T>(this T[,] array, Func<int, int, T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.GetLength(0);
            var yLength = array.GetLength(1);
            for (var i = 0; i < xLength; i++)
                for (var j = 0; j < yLength; j++)
                {
                    array[i, j] = value(i, j);
                }

            return array;
        }

        /// <summary>
        /// Each inner array is filled over its own length, so rows may differ in size. Every row
        /// must be non-null, because its Length is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][] Fill<T>(this T[][] array, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            var xLength = array.Length - 1;
            for (var i = xLength; i >= 0; i--)
            {
                var yLength = array[i].Length - 1;
                for (var j = yLength; j >= 0; j--)
                {
                    array[i][j] = value;
                }
            }

            return array;
        }

        /// <summary>
        /// The generator is called row by row, each row in ascending order; every row must be
        /// non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][] Fill<T>(this T[][] array, Func<T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.Length;
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array[i].Length;
                for (var j = 0; j < yLength; j++)
                {
                    array[i][j] = value();
                }
            }

            return array;
        }

        /// <summary>
        /// value receives the row index and the position within that row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][] Fill<T>(this T[][] array, Func<int, int, T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.Length;
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array[i].Length;
                for (var j = 0; j < yLength; j++)
                {
                    array[i][j] = value(i, j);
                }
            }

            return array;
        }



        /// <summary>
        /// GetLength is read again inside each loop, but the bounds of a rectangular array are
        /// fixed, so every pass uses the same limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,,] Fill<T>(this T[,,] array, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            var xLength = array.GetLength(0);
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array.GetLength(1);
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array.GetLength(2);
                    for (var k = 0; k < zLength; k++)
                    {
                        array[i, j, k] = value;
                    }
                }
            }

            return array;
        }

        /// <summary>
        /// The generator is called with k varying fastest, then j, then i, each ascending.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,,] Fill<T>(this T[,,] array, Func<T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.GetLength(0);
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array.GetLength(1);
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array.GetLength(2);
                    for (var k = 0; k < zLength; k++)
                    {
                        array[i, j, k] = value();
                    }
                }
            }

            return array;
        }

        /// <summary>
        /// value receives all three indices (i, j, k) of the cell it fills.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,,] Fill<T>(this T[,,] array, Func<int, int, int, T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.GetLength(0);
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array.GetLength(1);
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array.GetLength(2);
                    for (var k = 0; k < zLength; k++)
                    {
                        array[i, j, k] = value(i, j, k);
                    }
                }
            }

            return array;
        }



        /// <summary>
        /// Every array at the first two levels must be non-null. Innermost arrays may differ in
        /// length, and each is filled from its end down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][][] Fill<T>(this T[][][] array, T value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            var xLength = array.Length;
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array[i].Length;
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array[i][j].Length - 1;
                    for (var k = zLength; k >= 0; k--)
                    {
                        array[i][j][k] = value;
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// The generator is called in ascending i, j, k order; no array at the first two levels may
        /// be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][][] Fill<T>(this T[][][] array, Func<T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.Length;
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array[i].Length;
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array[i][j].Length;
                    for (var k = 0; k < zLength; k++)
                    {
                        array[i][j][k] = value();
                    }
                }
            }

            return array;
        }

        /// <summary>
        /// value receives the indices at all three levels for each element it fills.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[][][] Fill<T>(this T[][][] array, Func<int, int, int, T> value)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));
            ArgumentHelperExtensions.AssertNotNull(value, nameof(value));

            var xLength = array.Length;
            for (var i = 0; i < xLength; i++)
            {
                var yLength = array[i].Length;
                for (var j = 0; j < yLength; j++)
                {
                    var zLength = array[i][j].Length;
                    for (var k = 0; k < zLength; k++)
                    {
                        array[i][j][k] = value(i, j, k);
                    }
                }
            }

            return array;
        }
        #endregion


        #region Random
        /// <summary>
        /// Shuffles in place and returns the same array. It walks from the last index down to 1 and
        /// swaps position i with j from RandomExt.Next(i + 1), which is the Fisher–Yates scheme
        /// when Next(n) yields 0..n-1. Arrays with fewer than two elements are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Random<T>(this T[] array)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            for (var i = array.Length - 1; i > 0; i--)
            {
                var j = RandomExt.Next(i + 1);
                // A draw equal to i leaves the element where it is, so no swap with itself is
                // performed.
                if (j != i)
                {
                    var temp = array[i];
                    array[i] = array[j];
                    array[j] = temp;
                }
            }
            return array;
        }

        /// <summary>
        /// Applies the same scheme to the cells in row-major order. count starts at the total cell
        /// count and is passed before being decremented, so at cell (i, j) it equals i * yLength +
        /// j + 1, and the draw covers this cell and every cell before it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,] Random<T>(this T[,] array)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            var yLength = array.GetLength(1);
            var count = array.Length;
            for (var i = array.GetLength(0) - 1; i >= 0; i--)
                for (var j = yLength - 1; j >= 0; j--)
                {
                    var index = RandomExt.Next(count--);
                    // The draw is turned back into coordinates: with three columns, index 7 gives
                    // lineNumber 2 and rowNumber 1, because 7 = 2 * 3 + 1.
                    var lineNumber = index / yLength;
                    var rowNumber = index - lineNumber * yLength;
                    if (lineNumber != i || rowNumber != j)
                    {
                        var temp = array[i, j];
                        array[i, j] = array[lineNumber, rowNumber];
                        array[lineNumber, rowNumber] = temp;
                    }
                }

            return array;
        }

        /// <summary>
        /// Same scheme for three dimensions: at cell (i, j, k), count equals (i * yLength + j) *
        /// zLength + k + 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[,,] Random<T>(this T[,,] array)
        {
            ArgumentHelperExtensions.AssertNotNull(array, nameof(array));

            var yLength = array.GetLength(1);
            var zLength = array.GetLength(2);
            var count = array.Length;
            for (var i = array.GetLength(0) - 1; i >= 0; i--)
                for (var j = yLength - 1; j >= 0; j--)
                    for (var k = zLength - 1; k >= 0; k--)
                    {
                        var index = RandomExt.Next(count--);
                        // Decoding example with yLength 3 and zLength 4: index 17 gives level 4
                        // and depth 1, then lineNumber 1 and rowNumber 1, the cell at flat
                        // position (1 * 3 + 1) * 4 + 1 = 17.
                        var level = index / zLength;
                        var depth = index - level * zLength;
                        var lineNumber = level / yLength;
                        var rowNumber = level - lineNumber * yLength;
                        if (lineNumber != i || rowNumber != j || depth != k)
                        {
                            var temp = array[i, j, k];
                            array[i, j, k] = array[lineNumber, rowNumber, depth];
                            array[lineNumber, rowNumber, depth] = temp;
                        }
                    }
            return array;
        }
        #endregion
    }
}
