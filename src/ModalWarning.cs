using UnityEngine;

/// <summary>
/// Warning dialog: a caption, a text, one or two buttons and a "don't show again" checkbox. The
/// values are set after Instantiate and shown at start. With one button Result stays as the caller
/// set it; with two, the first answers 1 and the second closes like the back key.
/// </summary>
public class ModalWarning : ModalBase
{
	public string Caption { get; set; }
	public string Text { get; set; }
	public string Button1Name { get; set; }
	public string Button2Name { get; set; }
	public bool Is2Button { get; set; }
	public bool IsUseCheckBox { get; set; }

	public bool CheckBoxValue
	{
		get { return GameExtention.GetFindChildAndComponent<UIToggle>(gameObject, "DontShowAgain").value; }
	}

	protected override void _OnStart()
	{
		base._OnStart();

		GameObject objBase = Base;
		GameExtention.FindChild(objBase, "Caption").SetActive(!string.IsNullOrEmpty(Caption));
		GameExtention.SetChildLabelText(objBase, "Caption", Caption ?? string.Empty);
		GameExtention.SetChildLabelText(objBase, "Text", Text ?? string.Empty);
		if (Button1Name != null)
		{
			GameExtention.SetChildLabelText(objBase, "Button1Label", Button1Name);
		}
		if (Button2Name != null)
		{
			GameExtention.SetChildLabelText(objBase, "Button2Label", Button2Name);
		}
		GameExtention.FindChild(objBase, "Button2").SetActive(Is2Button);
		GameExtention.FindChild(objBase, "DontShowAgain").SetActive(IsUseCheckBox);
	}

	public void OnButton1()
	{
		if (Is2Button)
		{
			Result = 1;
		}
		OnClose();
	}
}
