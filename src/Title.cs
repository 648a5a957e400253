using UnityEngine;
using Game;

public class Title : ObjectBase
{
	protected override void	_OnStart()
	{
		base._OnStart();
		if ( GlobalObjects.Instance.LangType == GlobalObjects.LanguageType.JaJP) {
		} else
		{
			UISprite sprite = GameExtention.GetFindChildAndComponent<UISprite>( gameObject, "spr_00_TitleLogo(002)");
			sprite.spriteName = "TitleLogoE";
		}
		GameExtention.SetChildLabelText( gameObject, "txg_CmnFontA00_ac(004)", GO.MsgMaster.GetText( "KEY_copyright_01" ) );
	}
	
	public void OnClose()
	{
		// Sets the touch flag on the animator, then the fade-out runs and enables swiping and the
		// main menu before removing the title.
		GameExtention.GetFindChildAndComponent<Animator>(gameObject, "Contents").SetBool("isTouch", true);

		FadeOut( () => {
			GO.IsTitleDisp = true;
            GO.GC.IsSwipe = true;
            GO.GC.CreateMainMenu();
			DestroyObject( gameObject );
		} );
	}
}
