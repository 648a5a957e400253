using System.Collections.Generic;

namespace UniLinq
{
    /// <summary>
    /// A comparer over element positions. Initialize receives all elements before any comparison,
    /// and Compare takes two indices into that array. child_context holds the next key level, which
    /// is consulted on ties.
    /// </summary>
    internal abstract class SortContext<TElement> : IComparer<int>
    {
        protected SortDirection direction;
        protected SortContext<TElement> child_context;

        public abstract void Initialize(TElement[] elements);

        public abstract int Compare(int first_index, int second_index);

        protected SortContext(SortDirection direction, SortContext<TElement> child_context)
        {
            this.direction = direction;
            this.child_context = child_context;
        }
    }
}
