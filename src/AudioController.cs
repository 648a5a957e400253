/// <summary>
/// Numbers of the BGM and SE clips the game plays by name.
/// </summary>
public class AudioController
{
	// PlaySoundBgm の clips の番号
	public enum Music
	{
		Title = 0,
	}

	// PlaySoundSe の clips の番号
	public enum Motion
	{
		PutMonster = 3,
	}
}

/// <summary>
/// Numbers of the UI sounds in PlaySoundSe's clips.
/// </summary>
public enum SE_Id
{
	Ui_Select0 = 0,
	Ui_Select1 = 1,
	Ui_Back = 2,
}
