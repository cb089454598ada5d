/*
 * Colors the attached Text white while the user's selected theme id is 5 to 7, and dark grey for
 * any other id.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChangeTextColor : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnEnable () 
	{
		if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId>=5 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId <= 7)
			GetComponent<Text>().color = new Color(1,1,1);
		else
			GetComponent<Text>().color = new Color(0.2f,0.2f,0.2f);
	}

	/// <summary>
	/// Running the check again on every GUI pass keeps the color matched to a theme chosen while
	/// this object stays enabled.
	/// </summary>
	void OnGUI(){

		if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId>=5 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId <= 7)
			GetComponent<Text>().color = new Color(1,1,1);
		else
			GetComponent<Text>().color = new Color(0.2f,0.2f,0.2f);
	}
}
