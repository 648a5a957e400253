using System;
using UnityEngine;

/// <summary>
/// The touch on the screen: TouchStart when it begins, Drag each frame it moves, TouchEnd when it
/// lifts, each with its screen position.
/// </summary>
public class TouchManager : SingletonMonoBehaviour<TouchManager>
{
	public event EventHandler<CustomInputEventArgs> TouchStart;
	public event EventHandler<CustomInputEventArgs> Drag;
	public event EventHandler<CustomInputEventArgs> TouchEnd;

	private Vector3 m_lastPosition;

	private void Update()
	{
		Vector3 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			_Raise(TouchStart, pos);
		}
		else if (Input.GetMouseButton(0))
		{
			if (pos != m_lastPosition)
			{
				_Raise(Drag, pos);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_Raise(TouchEnd, pos);
		}
	}

	private void _Raise(EventHandler<CustomInputEventArgs> i_handler, Vector3 i_position)
	{
		m_lastPosition = i_position;
		if (i_handler != null)
		{
			i_handler(this, new CustomInputEventArgs(new CustomInput(i_position)));
		}
	}
}

/// <summary>
/// One touch as the events hand it on.
/// </summary>
public class CustomInput
{
	public Vector3 ScreenPosition { get; private set; }

	public CustomInput(Vector3 i_screenPosition)
	{
		ScreenPosition = i_screenPosition;
	}
}

public class CustomInputEventArgs : EventArgs
{
	public CustomInput Input { get; private set; }

	public CustomInputEventArgs(CustomInput i_input)
	{
		Input = i_input;
	}
}
