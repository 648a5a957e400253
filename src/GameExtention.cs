using UnityEngine;
using System.Collections;
using UniLinq;

/// <summary>
/// Extension helpers for Transform and GameObject. Each single-axis setter rebuilds a whole
/// Vector3, because the components of transform.position and similar properties cannot be assigned
/// one at a time.
/// </summary>
public static class GameExtention
{
	#region Transformクラス用

	/// <summary>
	/// Positionのx座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void SetPositionX( this Transform transform, float x )
	{
		// Reads and writes world space. On a parented object the local position changes in
		// whatever way the parent's transform requires.
		transform.position = new Vector3( x, transform.position.y, transform.position.z );
	}
	/// <summary>
	/// Positionのy座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void SetPositionY( this Transform transform, float y )
	{
		transform.position = new Vector3( transform.position.x, y, transform.position.z );
	}
	/// <summary>
	/// Positionのz座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void SetPositionZ( this Transform transform, float z )
	{
		transform.position = new Vector3( transform.position.x, transform.position.y, z );
	}

	/// <summary>
	/// Positionのx座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void AddPositionX( this Transform transform, float x )
	{
		// The offset is added to the current world x, so calling this every frame with x = 0.1
		// moves the object 0.1 world units per frame.
		transform.SetPositionX( x + transform.position.x );
	}
	/// <summary>
	/// Positionのy座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void AddPositionY( this Transform transform, float y )
	{
		transform.SetPositionY( y + transform.position.y );
	}
	/// <summary>
	/// Positionのz座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void AddPositionZ( this Transform transform, float z )
	{
		transform.SetPositionZ( z + transform.position.z );
	}

	/// <summary>
	/// LocalPositionのx座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void SetLocalPositionX( this Transform transform, float x )
	{
		transform.localPosition = new Vector3( x, transform.localPosition.y, transform.localPosition.z );
	}
	/// <summary>
	/// LocalPositionのy座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void SetLocalPositionY( this Transform transform, float y )
	{
		transform.localPosition = new Vector3( transform.localPosition.x, y, transform.localPosition.z );
	}
	/// <summary>
	/// LocalPositionのz座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void SetLocalPositionZ( this Transform transform, float z )
	{
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, z );
	}

	/// <summary>
	/// LocalPositionのx座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void AddLocalPositionX( this Transform transform, float x )
	{
		transform.SetLocalPositionX( x + transform.localPosition.x );
	}
	/// <summary>
	/// LocalPositionのy座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void AddLocalPositionY( this Transform transform, float y )
	{
		transform.SetLocalPositionY( y + transform.localPosition.y );
	}
	/// <summary>
	/// LocalPositionのz座標を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void AddLocalPositionZ( this Transform transform, float z )
	{
		transform.SetLocalPositionZ( z + transform.localPosition.z );
	}

	/// <summary>
	/// EulerAngleのx角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void SetEulerAngleX( this Transform transform, float x )
	{
		// Unity derives eulerAngles from the rotation and returns them in the range 0 to 360. The
		// other two axes read back may differ from the values that were set, for example near x =
		// 90.
		transform.eulerAngles = new Vector3( x, transform.eulerAngles.y, transform.eulerAngles.z );
	}
	/// <summary>
	/// EulerAngleのy角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void SetEulerAngleY( this Transform transform, float y )
	{
		transform.eulerAngles = new Vector3( transform.eulerAngles.x, y, transform.eulerAngles.z );
	}
	/// <summary>
	/// EulerAngleのz角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void SetEulerAngleZ( this Transform transform, float z )
	{
		transform.eulerAngles = new Vector3( transform.eulerAngles.x, transform.eulerAngles.y, z );
	}

	/// <summary>
	/// EulerAngleのx角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void AddEulerAngleX( this Transform transform, float x )
	{
		// The sum may go past 360 or below 0. Unity normalises it when the rotation is stored, so
		// adding 10 to 355 reads back as 5.
		transform.SetEulerAngleX( transform.eulerAngles.x + x );
	}
	/// <summary>
	/// EulerAngleのy角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void AddEulerAngleY( this Transform transform, float y )
	{
		transform.SetEulerAngleY( transform.eulerAngles.y + y );
	}
	/// <summary>
	/// EulerAngleのz角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void AddEulerAngleZ( this Transform transform, float z )
	{
		transform.SetEulerAngleZ( transform.eulerAngles.z + z );
	}

	/// <summary>
	/// LocalEulerAngleのx角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void SetLocalEulerAngleX( this Transform transform, float x )
	{
		transform.localEulerAngles = new Vector3( x, transform.localEulerAngles.y, transform.localEulerAngles.z );
	}
	/// <summary>
	/// LocalEulerAngleのy角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void SetLocalEulerAngleY( this Transform transform, float y )
	{
		transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, y, transform.localEulerAngles.z );
	}
	/// <summary>
	/// LocalEulerAngleのz角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void SetLocalEulerAngleZ( this Transform transform, float z )
	{
		transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, transform.localEulerAngles.y, z );
	}

	/// <summary>
	/// LocalEulerAngleのx角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void AddLocalEulerAngleX( this Transform transform, float x )
	{
		transform.SetLocalEulerAngleX( transform.localEulerAngles.x + x );
	}
	/// <summary>
	/// LocalEulerAngleのy角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void AddLocalEulerAngleY( this Transform transform, float y )
	{
		transform.SetLocalEulerAngleY( transform.localEulerAngles.y + y );
	}
	/// <summary>
	/// LocalEulerAngleのz角度を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void AddLocalEulerAngleZ( this Transform transform, float z )
	{
		transform.SetLocalEulerAngleZ( transform.localEulerAngles.z + z );
	}

	/// <summary>
	/// LocalScaleのx倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void SetLocalScaleX( this Transform transform, float x )
	{
		transform.localScale = new Vector3( x, transform.localScale.y, transform.localScale.z );
	}
	/// <summary>
	/// LocalScaleのy倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void SetLocalScaleY( this Transform transform, float y )
	{
		transform.localScale = new Vector3( transform.localScale.x, y, transform.localScale.z );
	}
	/// <summary>
	/// LocalScaleのz倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void SetLocalScaleZ( this Transform transform, float z )
	{
		transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, z );
	}

	/// <summary>
	/// LocalScaleのx倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="x"></param>
	public static void AddLocalScaleX( this Transform transform, float x )
	{
		// This adds to the scale; it does not multiply. Adding -1 to a scale of 1 gives 0 and
		// collapses the axis.
		transform.SetLocalScaleX( transform.localScale.x + x );
	}
	/// <summary>
	/// LocalScaleのy倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="y"></param>
	public static void AddLocalScaleY( this Transform transform, float y )
	{
		transform.SetLocalScaleY( transform.localScale.y + y );
	}

	/// <summary>
	/// LocalScaleのz倍率を変更する
	/// </summary>
	/// <param name="transform"></param>
	/// <param name="z"></param>
	public static void AddLocalScaleZ( this Transform transform, float z )
	{
		transform.SetLocalScaleZ( transform.localScale.z + z );
	}
	#endregion

	#region GameObject用
	/// <summary>
	/// 子供オブジェクトの削除
	/// </summary>
	public static void ClearChildAll( this GameObject i_parentObject )
	{
		// Object.Destroy is deferred to the end of the frame, so the loop can enumerate the
		// children safely. The children still exist, and childCount is unchanged, until that
		// point.
		foreach( Transform childTrans in i_parentObject.transform ) {
			Object.Destroy( childTrans.gameObject );
		}
	}
	public static void ClearChildAllTypeScrollMenu( this GameObject i_parentObject )
	{
		var parentObjTrans = i_parentObject.transform;
		// Walks the indices from last to first, so each GetChild index is valid even if the child
		// list shrinks during the loop.
		for( int childCount = parentObjTrans.childCount - 1; childCount >= 0; childCount-- ) {
			Object.Destroy( parentObjTrans.GetChild( childCount ).gameObject );
		}
	}


	/// <summary>
	/// 指定名前のオブジェクトを検索する
	/// </summary>
	public static GameObject FindChild( this GameObject i_parentObject, string i_findName )
	{
		// Depth-first search. A matching direct child is found before any deeper match, but a
		// match inside an earlier child's subtree wins over a later sibling. Returns null when
		// nothing matches.
		foreach( Transform childTrans in i_parentObject.transform ) {
			if( childTrans.name == i_findName ) {
				return childTrans.gameObject;
			}

			var findObj = childTrans.gameObject.FindChild( i_findName );
			if( findObj != null ) {
				return findObj;
			}
		}
		return null;
	}
	/// <summary>
	/// 指定名前のオブジェクトを取得する
	/// </summary>
	public static T GetFindChildAndComponent<T>( this GameObject i_parentObject, string i_findName )
	{
		var findObj = i_parentObject.FindChild( i_findName );

		// Stops here if the child is missing. Otherwise findObj would be null and the GetComponent
		// call below would throw.
		DebugUtility.Assert( findObj != null, "子供Object(" + i_findName + ")が見つかりません" );

		return findObj.GetComponent<T>();
	}

	/// <summary>
	/// 指定タグのオブジェクトを検索する
	/// </summary>
	public static GameObject FindChildTag( this GameObject i_parentObject, string i_findTag )
	{
		// Same depth-first order as FindChild, but matches on the tag and returns the first hit.
		foreach( Transform childTrans in i_parentObject.transform ) {
			if( childTrans.tag == i_findTag ) {
				return childTrans.gameObject;
			}

			var findObj = childTrans.gameObject.FindChildTag( i_findTag );
			if( findObj != null ) {
				return findObj;
			}
		}

		return null;
	}

	/// <summary>
	/// 指定タグのオブジェクトに対して、何か処理する
	/// </summary>
	public static void ExecuteChildTags( this GameObject i_parentObject, string i_findTag, System.Action<GameObject> i_action )
	{
		// Visits every matching descendant, not only the first, and also descends into the
		// subtrees of matches.
		foreach( Transform childTrans in i_parentObject.transform ) {
			if( childTrans.tag == i_findTag ) {
				i_action( childTrans.gameObject );
			}

			childTrans.gameObject.ExecuteChildTags( i_findTag, i_action );
		}
	}

	/// <summary>
	/// テキストフォーマットを変更する
	/// </summary>
	public static void SetLabelText( this GameObject i_labelObject, string i_text )
	{
		UILabel label = i_labelObject.GetComponent<UILabel>();
		if( label != null ) {
			// URLを追加していた場合、白にしておく
			if( i_text.IndexOf( "[" ) >= 0 ) {
				label.color = Color.white;
			}
			label.text = i_text;
		}
	}

	/// <summary>
	/// テキストフォーマットを変更する
	/// </summary>
	public static void SetChildLabelText( this GameObject i_parentObject, string i_findName, string i_text )
	{
		// Uses the asserting lookup, so the null check below only matters when that assert does
		// not stop execution.
		UILabel label = i_parentObject.GetFindChildAndComponent<UILabel>( i_findName );
		if( label != null ) {
			// URLを追加していた場合、白にしておく
			if( i_text.IndexOf( "[" ) >= 0 ) {
				label.color = Color.white;
			}
			label.text = i_text;
		}
	}

	/// <summary>
	/// テキストフォーマットを変更する
	/// </summary>
	public static void SetChildTagLabelText( this GameObject i_parentObject, string i_tagName, string i_text )
	{
		var createObject = i_parentObject.FindChildTag( i_tagName );
		if( createObject != null ) {
			createObject.SetLabelText( i_text );
		}
	}

	#endregion

	#region Linq


	/// <summary>
	/// Enumerates with foreach, so the action must not add or remove items from the list.
	/// </summary>
	public static void Foreach<T>( this System.Collections.Generic.IList<T> i_iList, System.Action<T> i_action )
	{
		foreach( var i in i_iList ) {
			i_action( i );
		}
	}

	/// <summary>
	/// foreachの中にiを入れる
	/// </summary>
	public static void Foreach<T>( this System.Collections.Generic.IList<T> i_iList, System.Action<int, T> i_action )
	{
		// Count is read again on every pass, so items added by the action are also visited.
		for( int i = 0; i < i_iList.Count; i++ ) {
			i_action( i, i_iList[i] );
		}
	}

	/// <summary>
	/// foreachの中でfalseを返すと中断する
	/// </summary>
	public static void ForeachB<T>( this System.Collections.Generic.IList<T> i_iList, System.Predicate<T> i_action )
	{
		// Stops at the first element for which the predicate returns false. An empty list never
		// calls the predicate.
		foreach( var i in i_iList ) {
			if( !i_action( i ) ) {
				break;
			}
		}
	}

	/// <summary>
	/// foreachの逆
	/// </summary>
	public static void ForeachR<T>( this System.Collections.Generic.IList<T> i_iList, System.Action<T> i_action )
	{
		// Goes backwards, so the action may remove the current element without skipping the next
		// one.
		for( int i = i_iList.Count - 1; 0 <= i; i-- ) {
			i_action( i_iList[i] );
		}
	}
	/// <summary>
	/// foreachの逆
	/// </summary>
	public static void ForeachR<T>( this System.Collections.Generic.IList<T> i_iList, System.Action<int, T> i_action )
	{
		for( int i = i_iList.Count - 1; 0 <= i; i-- ) {
			i_action( i, i_iList[i] );
		}
	}
	/// <summary>
	/// foreachの逆、falseを返すと中断する
	/// </summary>
	public static void ForeachRB<T>( this System.Collections.Generic.IList<T> i_iList, System.Predicate<T> i_action )
	{
		for( int i = i_iList.Count - 1; 0 <= i; i-- ) {
			if( !i_action( i_iList[i] ) ) {
				break;
			}
		}
	}
	#endregion
	#region Linq

	/// <summary>
	/// Sorts the whole sequence by random keys, which costs O(n log n). First throws on an empty
	/// sequence.
	/// </summary>
	public static T RandomOrderBy<T>( System.Collections.Generic.IEnumerable<T> i_Enumerable )
	{
		return i_Enumerable.OrderBy( x => Random.value ).First();
	}

	public static T RandomElementAt<T>( System.Collections.Generic.IEnumerable<T> i_Enumerable )
	{
		// The int overload of Random.Range excludes the maximum, so the index runs from 0 to
		// Count-1. On an empty sequence the index is 0 and ElementAt throws.
		return i_Enumerable.ElementAt( Random.Range( 0, i_Enumerable.Count() ) );
	}
	public static T RandomSkip<T>( System.Collections.Generic.IEnumerable<T> i_Enumerable )
	{
		// Enumerates the sequence twice, once to count and once to skip. Throws on an empty
		// sequence.
		return i_Enumerable.Skip( Random.Range( 0, i_Enumerable.Count() ) ).First();
	}
	#endregion
}
