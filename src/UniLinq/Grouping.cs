using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
  /// <summary>
  /// Pairs a key with a sequence. Enumerating the grouping enumerates the wrapped sequence
  /// directly, so it reflects that sequence's current contents.
  /// </summary>
  internal class Grouping<K, T> : IEnumerable, IEnumerable<T>, IGrouping<K, T>
  {
    private K key;
    private IEnumerable<T> group;

    public Grouping(K key, IEnumerable<T> group)
    {
      this.group = group;
      this.key = key;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return group.GetEnumerator();
    }

    public K Key
    {
      get { return key; }
      set { key = value; }
    }

    public IEnumerator<T> GetEnumerator()
    {
      return group.GetEnumerator();
    }
  }
}
