/*
 * Repeats a registered callback while the button is held. OnPress records the press and schedules
 * the next call intervalAction seconds ahead, and Update fires it each time that moment passes.
 */
using UnityEngine;

[RequireComponent( typeof( UIButton ) )]
public class HoldPressButton : MonoBehaviour
{
	public bool pressed
	{
		get; private set;
	}

	[SerializeField]
	float intervalAction = 0.2f;
	[SerializeField]
	bool callActionFirstPress;

	float nextTime = 0;

	System.Action actionHoldPress;


	void Update()
	{
		// realtimeSinceStartup is unscaled, so repeats continue when Time.timeScale is zero.
		if( pressed && nextTime < Time.realtimeSinceStartup ) {
			nextTime = Time.realtimeSinceStartup + intervalAction;
			if( actionHoldPress != null ) {
				actionHoldPress();
			}
		}
	}

	void OnPress( bool pressed )
	{
		this.pressed = pressed;
		nextTime = Time.realtimeSinceStartup + intervalAction;

		if( pressed && callActionFirstPress ) {
			if( actionHoldPress != null ) {
				actionHoldPress();
			}
		}
	}

	public void SetActionHoldPress( System.Action action )
	{
		actionHoldPress = action;
	}
} 
