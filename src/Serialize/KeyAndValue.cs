/*
 * A serializable pair that TableBase lists in place of dictionary entries.
 */
using System;

namespace Serialize
{
	[Serializable]
	public class KeyAndValue<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

	}
}
