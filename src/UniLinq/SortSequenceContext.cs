using System;
using System.Collections.Generic;

namespace UniLinq
{
    /// <summary>
    /// One key level of a sort comparison. Keys are computed once per element in Initialize and
    /// then compared by index.
    /// </summary>
    internal class SortSequenceContext<TElement, TKey> : SortContext<TElement>
    {
        private Func<TElement, TKey> selector;
        private IComparer<TKey> comparer;
        private TKey[] keys;

        public SortSequenceContext(Func<TElement, TKey> selector, IComparer<TKey> comparer, SortDirection direction, SortContext<TElement> child_context)
            : base(direction, child_context)
        {
            this.selector = selector;
            this.comparer = comparer;
        }

        public override void Initialize(TElement[] elements)
        {
            // The child is initialised first so that its keys exist when ties are passed down to
            // it.
            if (child_context != null)
                child_context.Initialize(elements);
            keys = new TKey[elements.Length];
            for (int i = 0; i < keys.Length; i++)
                keys[i] = selector(elements[i]);
        }

        public override int Compare(int first_index, int second_index)
        {
            int result = comparer.Compare(keys[first_index], keys[second_index]);
            if (result == 0)
            {
                if (child_context != null)
                    return child_context.Compare(first_index, second_index);
                result = direction == SortDirection.Descending
                  ? second_index - first_index
                  : first_index - second_index;
            }
            return direction == SortDirection.Descending
             ? -result
             : result;
        }
    }
}
