using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
  /// <summary>
  /// Base class for sorted sequences. It keeps the unsorted source and sorts it through the
  /// subclass's Sort each time it is enumerated. CreateOrderedEnumerable adds a further key level
  /// with this object as parent over the same source, so the new key only breaks ties left by
  /// earlier keys.
  /// </summary>
  internal abstract class OrderedEnumerable<TElement> : IEnumerable, IEnumerable<TElement>, IOrderedEnumerable<TElement>
  {
    private IEnumerable<TElement> source;

    public abstract SortContext<TElement> CreateContext(SortContext<TElement> current);

    protected abstract IEnumerable<TElement> Sort(IEnumerable<TElement> source);

    protected OrderedEnumerable(IEnumerable<TElement> source)
    {
      this.source = source;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public virtual IEnumerator<TElement> GetEnumerator()
    {
      // The sort is redone on every enumeration, so later changes to the source are picked up.
      return Sort(source).GetEnumerator();
    }

    public IOrderedEnumerable<TElement> CreateOrderedEnumerable<TKey>(Func<TElement, TKey> selector, IComparer<TKey> comparer, Boolean descending)
    {
      return new OrderedSequence<TElement, TKey>(this, source, selector, comparer, descending ? SortDirection.Descending : SortDirection.Ascending);
    }
  }
}
