/*
 * Formats integers with thousands separators, converts between DateTime and Unix seconds, and
 * copies fixed-layout values to and from byte arrays through unmanaged memory. getNowUT adds the
 * shared static addSecond to the current UTC Unix time, so any change to that field shifts every
 * later reading. The Unix-time conversions all measure from UNIX_EPOCH.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class GameUtility
{
	#region 変換

    /// <summary>
    /// 数値にカンマを付ける
    /// </summary>
    public static string CommaToNumber( int i_number )
    {
        // "#,0" groups digits in threes with the current culture's separator, e.g. 1234567 gives
        // "1,234,567" under an English culture, and 0 still prints "0".
        return string.Format( "{0:#,0}",i_number);
    }
    #endregion

	#region 時間関連
	/// <summary>
	/// デバッグで経過させた秒数
	/// </summary>
	public static long addSecond = 0;

	/// <summary>
	/// 1970年1月1日からの経過から現在の秒
	/// </summary>
	public static long getNowUT()
	{
		return dateTimeToUnixTime( DateTime.UtcNow ) + addSecond;
	}

	/// <summary>
	/// 時間セットからDateTime化
	/// </summary>
	public static DateTime unixTimeToDateTime( long i_unixTime )
	{
		var epoch = UNIX_EPOCH;
		// The result is converted to local time, so the same Unix value formats differently
		// depending on the machine's time zone.
		var nowTime = epoch.AddSeconds( i_unixTime ).ToLocalTime();

		return nowTime;
	}

	/// <summary>
	/// 時間をUnix風に変更
	/// </summary>
	public static long dateTimeToUnixTime( DateTime i_dateTime )
	{
		var epoch = UNIX_EPOCH;
		// ToUniversalTime treats an Unspecified-kind value as local time, and the cast below
		// truncates fractional seconds toward zero.
		TimeSpan span = i_dateTime.ToUniversalTime() - epoch;

		return (long)span.TotalSeconds;
	}

	/// <summary>
	/// 時間セットから時間化
	/// </summary>
	public static string unixTimeToDateTimeString( long i_unixTime )
	{
		var nowTime = unixTimeToDateTime( i_unixTime );

		return nowTime.ToString( "yyyy/MM/dd HH:mm:ss" );
	}

	/// <summary>
	/// UNIXTIMEの基準日時
	/// </summary>
    private static readonly DateTime UNIX_EPOCH = new DateTime( 1970,1,1,0,0,0,DateTimeKind.Utc );
	#endregion

	#region 構造体、クラス関連

	/// <summary>
	/// バイナリ化
	/// </summary>
	public static byte[] toBinary<T>( T i_obj )
	{
		// The unmanaged marshalled size, which can differ from the managed size, decides both the
		// buffer and the array length.
		int typeLength = Marshal.SizeOf( typeof( T ) );

		IntPtr ptr = IntPtr.Zero;
		byte[] buf = null;

		try {
			ptr = Marshal.AllocHGlobal( typeLength );
			buf = new byte[typeLength];

			// fDeleteOld is false because the freshly allocated block holds no earlier structure
			// to release.
			Marshal.StructureToPtr( i_obj, ptr, false );
			Marshal.Copy( ptr, buf, 0, typeLength );
		}
		finally {
			if( ptr != IntPtr.Zero ) {
				Marshal.FreeHGlobal( ptr );
			}
		}
		return buf;
	}

	/// <summary>
	/// 構造体化
	/// </summary>
	public static T toStructure<T>( byte[] i_binary )
	{
		int typeLength = Marshal.SizeOf( typeof( T ) );


		IntPtr ptr = IntPtr.Zero;
		T obj;

		try {
			ptr = Marshal.AllocHGlobal( typeLength );
			// i_binary must hold at least typeLength bytes, or Marshal.Copy throws before any
			// structure is read.
			Marshal.Copy( i_binary, 0, ptr, typeLength );

			obj = (T)Marshal.PtrToStructure( ptr, typeof( T ) );
		}
		finally {
			if( ptr != IntPtr.Zero ) {
				Marshal.FreeHGlobal( ptr );
			}
		}
		return obj;
	}
	#endregion
}
