/*
 * A read-only map from keys to groups, built from a dictionary of lists plus an optional set of
 * elements whose key is null. Null-keyed elements get a separate grouping because Dictionary
 * cannot hold a null key. Count, the indexer, Contains and enumeration all treat that group as one
 * extra group, and it comes first when enumerating.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
  public class Lookup<TKey, TElement> : IEnumerable, IEnumerable<IGrouping<TKey, TElement>>, ILookup<TKey, TElement>
  {
    private IGrouping<TKey, TElement> nullGrouping;
    private Dictionary<TKey, IGrouping<TKey, TElement>> groups;

    internal Lookup(Dictionary<TKey, List<TElement>> lookup, IEnumerable<TElement> nullKeyElements)
    {
      // Reuses the source dictionary's comparer so that key matching behaves the same.
      this.groups = new Dictionary<TKey, IGrouping<TKey, TElement>>(lookup.Comparer);

      foreach (KeyValuePair<TKey, List<TElement>> kvp in lookup)
      {
        groups.Add(kvp.Key, new Grouping<TKey, TElement>(kvp.Key, kvp.Value));
      }

      if (nullKeyElements != null)
      {
        this.nullGrouping = new Grouping<TKey, TElement>(default(TKey), nullKeyElements);
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public int Count
    {
      // For example, 3 keyed groups plus a null group give 4.
      get { return nullGrouping != null ? groups.Count + 1 : groups.Count; }
    }

    public IEnumerable<TElement> this[TKey key]
    {
      get
      {
        IGrouping<TKey, TElement> group;

        // A null key never reaches the dictionary; it is answered from nullGrouping or with the
        // empty result.
        if (key == null && nullGrouping != null) return nullGrouping;

        if (key != null && groups.TryGetValue(key, out group))
        {
          return group;
        }
        else
        {
          // A missing key yields an empty sequence rather than an exception.
          return new TElement[0];
        }
      }
    }

    public IEnumerable<TResult> ApplyResultSelector<TResult>(Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
    {
      // The null-key group is passed first, with default(TKey) as its key.
      if (nullGrouping != null)
        yield return resultSelector(nullGrouping.Key, nullGrouping);

      foreach (IGrouping<TKey, TElement> group in groups.Values)
      {
        yield return resultSelector(group.Key, group);
      }
    }

    public bool Contains(TKey key)
    {
      if (key == null) return nullGrouping != null;

      return groups.ContainsKey(key);
    }

    public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
    {
      if (nullGrouping != null)
        yield return nullGrouping;

      foreach (IGrouping<TKey, TElement> g in groups.Values)
      {
        yield return g;
      }
    }
  }
}
