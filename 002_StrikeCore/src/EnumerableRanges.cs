using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace StrikeCore
{
    /// <summary>
    /// Enumerators that iterate on the range of a list without copying the elements
    /// or needing to make a new list.
    ///
    /// They automatically clamp the startIndex and stopIndex to the size of the list,
    /// avoiding custom index calculations when you need to only process part of a list.
    ///
    /// They enter an invalid state if either index is negative, the list is empty,
    /// or, going forward, startIndex is past the end of the list.
    /// </summary>
    public static class EnumerableRanges
    {
        /// <summary>
        /// Enumerates list elements starting from startIndex until endIndex(inclusive) or Array bounds.
        /// </summary>
        public static ValueRangeEnumerator<T> EnumerateRange<T>(
            IList<T> input, int startIndex, int endIndex = int.MaxValue)
        {
            // endIndex defaults to int.MaxValue, which clamps to the last index, so the range runs
            // to the end of the list.
            return new ValueRangeEnumerator<T>(input, startIndex, endIndex, RangeDirection.Forward);
        }
        /// <summary>
        /// Enumerates list elements backwards from startIndex (clamped to the end of the list) down to endIndex(inclusive).
        /// </summary>
        public static ValueRangeEnumerator<T> EnumerateRangeReversed<T>(
            IList<T> input, int startIndex = int.MaxValue, int endIndex = 0)
        {
            // With the defaults the whole list is walked from last to first. A start past the end
            // is clamped, not rejected.
            return new ValueRangeEnumerator<T>(input, startIndex, endIndex, RangeDirection.Reverse);
        }

        /// <summary>
        /// Enumerates list elements with their position index starting from startIndex until endIndex(inclusive) or Array bounds.
        /// </summary>
        public static IndexedRangeEnumerator<T> EnumerateRangeIndexed<T>(
            IList<T> input, int startIndex, int endIndex = int.MaxValue)
        {
            return new IndexedRangeEnumerator<T>(input, startIndex, endIndex, RangeDirection.Forward);
        }
        /// <summary>
        /// Enumerates list elements backwards with their position index from startIndex (clamped to the end of the list) down to endIndex(inclusive).
        /// </summary>
        public static IndexedRangeEnumerator<T> EnumerateRangeReversedIndexed<T>(
            IList<T> input, int startIndex = int.MaxValue, int endIndex = 0)
        {
            return new IndexedRangeEnumerator<T>(input, startIndex, endIndex, RangeDirection.Reverse);
        }

        /// <summary>
        /// Enumerator type to combine start and length operations.
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        public struct ValueRangeEnumerator<T>
        {
            /// <summary>
            /// A struct with GetEnumerator, MoveNext and Current, so foreach uses it without
            /// boxing. It does not implement IEnumerable, so LINQ cannot take it. GetEnumerator
            /// returns a copy, so foreach never advances the caller's variable.
            /// </summary>
            private int currentPos;
            private readonly int start;
            private readonly RangeDirection direction;
            private readonly IList<T> input;
            private readonly int minMaxIndex;
            private readonly bool isValid;
            /// <summary>
            /// Creates an enumerator instance, you should not be in here, unless you use this API!
            /// </summary>
            public ValueRangeEnumerator(IList<T> input, int start, int end, RangeDirection dir)
            {
                this.input = input;
                // Count is read once here. Later changes to the list are not seen, and removing
                // items can make Current index past the end.
                int maxIndex = input.Count - 1;
                // For an empty list maxIndex is -1 and Clamp returns 0 or -1. isValid is false
                // then, so that start is never used.
                this.start = Numerics.Clamp(start, 0, maxIndex);
                direction = dir;
                // Checked on the raw arguments, not the clamped ones. Forward with start 2 and end
                // 0 is still valid but yields nothing.
                if (start >= 0 && end >= 0 && maxIndex >= 0 && (start <= maxIndex || dir == RangeDirection.Reverse))
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
                // Placed one step outside start, so the first MoveNext lands on it. Forward start
                // 2 begins at 1; reverse start 4 begins at 5.
                currentPos = dir == RangeDirection.Forward ? this.start - 1 : this.start + 1;
                // For reverse, an end above start yields nothing. Reverse start 1 with end 3 stops
                // at once.
                minMaxIndex = Numerics.Clamp(end,0,maxIndex);
            }

            /// <summary>
            /// Moves to the next element in the range, called automatically by <see langword="foreach"/>,
            /// you probably don't need to call it manually.
            /// </summary>
            /// <returns>Whether there are any further elements in range, <see langword="false"/> means the end is reached.</returns>
            public bool MoveNext()
            {
                if (!isValid)
                {
                    return false;
                }
                //start=0,end=4
                if (direction == RangeDirection.Forward)
                {
                    //0-1 = -1
                    //0to4 current pos -1 with immediate  ++ =>0 at first
                    currentPos++;
                    // Once past the end, each further call moves on again and keeps returning
                    // false.
                    if (currentPos <= minMaxIndex)
                    {
                        return true;
                    }
                }
                //start=4,end=0
                if (direction == RangeDirection.Reverse)
                {
                    //(4+1) = 5 at first --
                    currentPos--;
                    if (currentPos >= minMaxIndex)
                    {
                        return true;
                    }
                }

                // After false, currentPos sits outside the range. Current reads the list with no
                // check, so it must not be read then.
                return false;
            }

            /// <summary>
            /// Current element in the list.
            /// </summary>
            public T Current => input[currentPos];

            /// <summary>
            /// Gets an enumerator for this instance.
            /// </summary>
            public ValueRangeEnumerator<T> GetEnumerator() => this;
        }
        /// <summary>
        /// Enumerator type to combine start and length operations with element position operation.
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        public struct IndexedRangeEnumerator<T>
        {
            private int currentPos;
            private readonly int start;
            private readonly RangeDirection direction;
            private readonly IList<T> input;
            private readonly int minMaxIndex;
            private readonly bool isValid;
            /// <summary>
            /// Creates an enumerator instance, you should not be in here, unless you use this API!
            /// </summary>
            public IndexedRangeEnumerator(IList<T> input, int start, int end, RangeDirection dir)
            {
                // Same bounds and validity rules as ValueRangeEnumerator. pos in Current is the
                // list index, not the offset within the range: a range from 3 yields pos 3 first.
                this.input = input;
                int maxIndex = input.Count - 1;
                this.start = Numerics.Clamp(start, 0, maxIndex);
                direction = dir;
                if (start>=0 && end >= 0 && maxIndex >= 0 && (start <= maxIndex || dir == RangeDirection.Reverse))
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
                currentPos = dir == RangeDirection.Forward ? this.start - 1 : this.start + 1;
                minMaxIndex = Numerics.Clamp(end,0,maxIndex);
            }

            /// <summary>
            /// Moves to the next element in the range, called automatically by <see langword="foreach"/>,
            /// you probably don't need to call it manually.
            /// </summary>
            /// <returns>Whether there are any further elements in range, <see langword="false"/> means the end is reached.</returns>
            public bool MoveNext()
            {
                if (!isValid)
                {
                    return false;
                }
                //start=0,end=4
                if (direction == RangeDirection.Forward)
                {
                    //0-1 = -1
                    //0to4 current pos -1 with immediate  ++ =>0 at first
                    currentPos++;
                    if (currentPos <= minMaxIndex)
                    {
                        return true;
                    }
                }
                //start=4,end=0
                if (direction == RangeDirection.Reverse)
                {
                    //(4+1) = 5 at first --
                    currentPos--;
                    if (currentPos >= minMaxIndex)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Current tuple of pos+value in the list.
            /// </summary>
            public (int pos, T value) Current => (currentPos, input[currentPos]);

            /// <summary>
            /// Gets an enumerator for this instance.
            /// </summary>
            public IndexedRangeEnumerator<T> GetEnumerator() => this;
        }
        /// <summary>
        /// Forward counts up and Reverse counts down. For Reverse, start is the higher index and
        /// end the lower.
        /// </summary>
        public enum RangeDirection
        {
            Forward,Reverse,
        }
    }
}
