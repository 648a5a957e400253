/*
 * Version numbers for the save format; Current is the version that UserData writes and expects to
 * find.
 */
namespace Game {
	public class SaveVersionTypes {
		public const float Ver032 = 0.32f;
		public const float Ver100 = 1.00f;
		public const float Current = SaveVersionTypes.Ver032;
	}
}
