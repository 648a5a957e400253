/*
 * Holds a nested enum naming the two menu layout sides, left and right.
 */
using UnityEngine;

namespace Game
{
	public class GameTypes {
		public enum MenuLayoutType {
			Left,
			Right,
		};
	}
}
