/*
 * LINQ-style helpers: iteration with an optional index, null filtering, random picks, pairwise
 * zipping, grouping into per-key lists, and GameObject hierarchy walking and lookup by interface.
 * The hierarchy walkers are lazy iterators that recurse through Children, so the transform tree is
 * read as the caller enumerates. The private DoCoroutineHelper pair turns a projection into a
 * coroutine that yields one instruction per element and then hands the results to a callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace UniLinq
{
	public static class MLEnumerable
	{
		#region Do

		public static void Do<TSource>( this IEnumerable<TSource> source, Action<TSource> action )
		{
			foreach( var i in source ) {
				action( i );
			}
		}

		public static void Do<TSource>( this IEnumerable<TSource> source, Action<TSource, int> action )
		{
			var count = 0;
			foreach( var i in source ) {
				// count is incremented after each call, so the first element gets index 0.
				action( i, count++ );
			}
		}

		public static IEnumerable<TSource> NotNull<TSource>( this IEnumerable<TSource> source )
		{
			return Enumerable.Where( source, elem => elem != null );
		}
		/// <summary>
		/// Constraining to UnityEngine.Object selects Unity's overloaded !=, so destroyed objects
		/// are dropped too; NotNull above compares plain references and keeps them.
		/// </summary>
		public static IEnumerable<TSource> NotNullForUnity<TSource>( this IEnumerable<TSource> source ) where TSource : UnityEngine.Object
		{
			return Enumerable.Where( source, elem => elem != null );
		}

		public static T RandomElement<T>( this IEnumerable<T> source )
		{
			// Count and ElementAt each enumerate the source, and the integer Range excludes its
			// maximum. An empty source gives index 0, and ElementAt throws.
			return Enumerable.ElementAt( source, UnityEngine.Random.Range( 0, Enumerable.Count( source ) ) );
		}

		public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>( this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector )
		{
			// This is an iterator method, so the null check runs only when enumeration starts, not
			// at the call.
			if( resultSelector == null ) {
				throw new ArgumentNullException( "resultSelector" );
			}

			using( IEnumerator<TFirst> first_enumerator = first.GetEnumerator() ) {
				using( IEnumerator<TSecond> second_enumerator = second.GetEnumerator() ) {
					// Pairing stops at the shorter sequence, e.g. 3 and 5 elements give 3 results;
					// once first ends, second is not advanced again.
					while( first_enumerator.MoveNext() && second_enumerator.MoveNext() ) {
						yield return resultSelector( first_enumerator.Current, second_enumerator.Current );
					}
				}
			}
		}

		#endregion

		#region MonoBeahviorよう

		private static System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> DoCoroutineHelper<TSource, TResult>( IEnumerable<TSource> source, Func<TSource, TResult> action, Action<IEnumerable<TResult>> complete, UnityEngine.YieldInstruction yieldInstruction )
		{
			// The inner overload runs action lazily, one element per MoveNext, so each projection
			// happens in its own resume of the coroutine.
			var e = DoCoroutineHelper<TSource, TResult>( source, action );
			var list = new List<TResult>();

			while( e.MoveNext() ) {
				list.Add( e.Current );
				// A source of N elements takes N resumes before complete gets the collected list;
				// an empty source calls complete on the first step without yielding.
				yield return yieldInstruction;
			}

			if( complete != null ) {
				complete( list );
			}
		}

		private static System.Collections.Generic.IEnumerator<TResult> DoCoroutineHelper<TSource, TResult>( IEnumerable<TSource> source,
			Func<TSource, TResult> action )
		{
			foreach( var i in source ) {
				yield return action( i );
			}
		}

		#endregion

		public static IDictionary<TKey, IList<TItem>> ToDictionarys<TKey, TItem>( this IEnumerable<TItem> itemList, Func<TItem, TKey> keySelector )
		{
			// Unlike Zip, this is not deferred, so a null keySelector throws at the call. A null
			// itemList gives an empty dictionary, and each list keeps the source order.
			if( keySelector == null ) {
				throw new ArgumentNullException( "keySelector" );
			}

			var dictionary = new Dictionary<TKey, IList<TItem>>();
			if( itemList != null ) {
				foreach( var item in itemList ) {
					var key = keySelector( item );
					if( !dictionary.ContainsKey( key ) ) {
						dictionary[key] = new List<TItem>();
					}

					dictionary[key].Add( item );
				}
			}

			return dictionary;
		}

		public static IEnumerable<T> AsSafeEnumerable<T>( this IEnumerable<T> source )
		{
			// Only an iterator is exposed, so a cast back to the source's list type fails, and
			// each enumeration reads the source again.
			foreach( var i in source ) {
				yield return i;
			}
		}
	}
}

namespace UniLinq
{
	/// <summary>
	/// LinqのUnity系拡張メソッド集
	/// </summary>
	public static class MLUnityEnumerable
    {
        /// <summary>
        /// 子要素を横断する列挙子
        /// </summary>
        public static IEnumerable<GameObject> Children( this GameObject obj )
        {
            // childCount is read on every step, so children added or removed during enumeration
            // change what is yielded.
            for( int i = 0; i < obj.transform.childCount; i++ ) {
                yield return obj.transform.GetChild( i ).gameObject;
            }
        }


        /// <summary>
        /// 子要素を横断する列挙子
        /// </summary>
        public static IEnumerable<GameObject> ChildrenAll( this GameObject obj )
        {
            return ChildrenAll( obj, gameObject => true );
        }

        /// <summary>
        /// 子要素を横断する列挙子
        /// </summary>
        public static IEnumerable<GameObject> ChildrenAll( this GameObject obj, Func<GameObject, bool> wherePredicateInHierarchy )
        {
            // A child that fails the predicate is skipped with its whole subtree; the order is
            // depth-first, e.g. A with children B (holding C) and D yields B, C, D.
            foreach( var child in Children( obj ).Where( wherePredicateInHierarchy ) ) {
                foreach( var c in ChildrenAllAndSelf( child, wherePredicateInHierarchy ) ) {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// 子孫+ ChildrenAll() + 自分自身
        /// </summary>
        public static IEnumerable<GameObject> ChildrenAllAndSelf( this GameObject obj )
        {
            return ChildrenAllAndSelf( obj, gameObject => true );
        }

        /// <summary>
        /// 子孫+ ChildrenAll() + 自分自身
        /// </summary>
        public static IEnumerable<GameObject> ChildrenAllAndSelf( this GameObject obj, Func<GameObject, bool> wherePredicateInHierarchy )
        {
            // obj itself is yielded without being tested against the predicate.
            yield return obj;
            foreach( var child in Children( obj ).Where( wherePredicateInHierarchy ) ) {
                foreach( var c in ChildrenAllAndSelf( child, wherePredicateInHierarchy ) ) {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// 階層内に見えているかどうか(Renderer.isVisibleと似てるが、isVisibleはシーンビュー、フラスタムにも依存する)
        /// </summary>
        public static bool IsHierarchy( this GameObject obj )
        {
            // Activating the object briefly makes activeInHierarchy reflect only its parents, and
            // then activeSelf is restored; toggling can run the components' OnEnable and
            // OnDisable.
            var visible = obj.activeSelf;
            obj.SetActive( true );
            var hierarchy = obj.activeInHierarchy;
            obj.SetActive( visible );
            return hierarchy;
        }

        /// <summary>
        /// インターフェースを取得する
        /// </summary>
        public static T GetInterface<T>( this GameObject obj ) where T : class
        {
            // Components are checked in GetComponents order, and null is returned when none
            // implements T.
            return obj.GetComponents<Component>().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// インターフェースを取得する(複数)
        /// </summary>
        public static IEnumerable<T> GetInterfaces<T>( this GameObject obj ) where T : class
        {
            return obj.GetComponents<Component>().OfType<T>();
        }
    }
}
