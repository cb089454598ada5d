/*
 * Logs each success or failure callback and forwards it to the matching AndroidControl handler.
 */
using UnityEngine;

public class AndroidHelper : ViewBase<AndroidHelper> {

	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void SuccCallback()
	{
		Debug.Log("android call succ");
        ControlsBase<AndroidControl>.Instance.SuccCallback();
	}
	
	public void FailCallback()
	{
		Debug.Log("android call Fail");
        ControlsBase<AndroidControl>.Instance.FailCallback();
	}
}
