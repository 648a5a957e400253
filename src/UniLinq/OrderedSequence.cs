/*
 * A single sort-key level in an ordering chain. CreateContext builds the comparer chain from the
 * last level upward: each level wraps the context it receives as its child and hands the result to
 * its parent. For OrderBy(a).ThenBy(b), the b level builds ctx(b) and the a level then builds
 * ctx(a, child ctx(b)), so a is compared first and b only on ties.
 */
using System;
using System.Collections.Generic;

namespace UniLinq
{
  internal class OrderedSequence<TElement, TKey> : OrderedEnumerable<TElement>
  {
    private OrderedEnumerable<TElement> parent;
    private Func<TElement, TKey> selector;
    private IComparer<TKey> comparer;
    private SortDirection direction;

    internal OrderedSequence(IEnumerable<TElement> source, Func<TElement, TKey> key_selector, IComparer<TKey> comparer, SortDirection direction)
        : base(source)
    {
      this.selector = key_selector;
      // A null comparer falls back to Comparer<TKey>.Default.
      this.comparer = comparer ?? Comparer<TKey>.Default;
      this.direction = direction;
    }

    internal OrderedSequence(OrderedEnumerable<TElement> parent, IEnumerable<TElement> source, Func<TElement, TKey> keySelector,
        IComparer<TKey> comparer, SortDirection direction)
      : this(source, keySelector, comparer, direction)
    {
      this.parent = parent;
    }

    public override IEnumerator<TElement> GetEnumerator()
    {
      return base.GetEnumerator();
    }

    public override SortContext<TElement> CreateContext(SortContext<TElement> current)
    {
      SortContext<TElement> new_current = new SortSequenceContext<TElement, TKey>(selector, comparer, direction, current);
      return parent != null ? parent.CreateContext(new_current) : new_current;
    }

    protected override IEnumerable<TElement> Sort(IEnumerable<TElement> source)
    {
      // Builds the context from this level upward and sorts the full source with it.
      return QuickSort<TElement>.Sort(source, CreateContext(null));
    }
  }
}
