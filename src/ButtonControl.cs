/*
 * Lazily created singleton for buttons whose only working member, bindSound, logs the given
 * object's name.
 */
using UnityEngine;
using Engine;
using JsonFx.Json;
using Util;

public class ButtonControl : ControlsBase<ButtonControl>
{
	public ButtonControl()
	{
		
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
	}
	
	public void Init()
	{
	}
	
	public void bindSound(UnityEngine.GameObject btn)
	{
		Debug.Log(btn.name);
	}
}
