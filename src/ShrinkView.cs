/*
 * Drives a slide-out settings menu: ClickMenu toggles a dimming overlay and slides the background
 * panel, and the sound and vibration switches flip the states stored in UserBaseInfoControl. Each
 * switch shows "on" as the crm_voice_02 sprite with its knob at x 40, and "off" as crm_voice_01
 * with the knob at x -40. Start applies the same mapping from the stored states.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShrinkView : ViewBase<ShrinkView>
{
	public Image m_SoundSwitch;

	public Image m_VibrationSwitch;

	public Image m_SoundIcon;

	public Image m_VibrationIcon;

	public Image m_AdsBtn;

	/// <summary>
	/// Whether the panel is out; the moves are relative, so this flag keeps show and hide
	/// alternating and the panel returns to its starting place.
	/// </summary>
	private bool m_IsShow;

	private void Start()
	{
		// The hidden overlay must not catch clicks meant for the game below it.
		GetComponent<Image>().raycastTarget = false;
		if (ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
		{
			m_SoundSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_02");
			m_SoundSwitch.SetNativeSize();
			m_SoundIcon.transform.localPosition = new Vector3(40f, 0f);
		}
		else
		{
			m_SoundSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_01");
			m_SoundSwitch.SetNativeSize();
			m_SoundIcon.transform.localPosition = new Vector3(-40f, 0f);
		}
		if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
		{
			m_VibrationSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_02");
			m_VibrationSwitch.SetNativeSize();
			m_VibrationIcon.transform.localPosition = new Vector3(40f, 0f);
		}
		else
		{
			m_VibrationSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_01");
			m_VibrationSwitch.SetNativeSize();
			m_VibrationIcon.transform.localPosition = new Vector3(-40f, 0f);
		}
	}

	// Update is called once per frame
	private void Update()
	{
	}

	public void ClickMenu()
	{
		// The menu stays closed until the guide reaches Step_6, and the picked car is cleared.
		if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
		{
			ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
			ViewBase<MergerGameView>.Instance.m_PickCarId = 0;
		}
		else if (m_IsShow)
		{
			m_IsShow = false;
			GetComponent<Image>().DOFade(0f, 0.5f);
			GetComponent<Image>().raycastTarget = false;
			base.transform.Find("background").DOBlendableLocalMoveBy(new Vector3(-288f, 0f), 0.5f * Time.timeScale);
		}
		else
		{
			m_IsShow = true;
			// The overlay dims to 0.7 alpha and starts catching clicks, and the panel slides 288
			// units right; hiding reverses both. Only the slide duration is scaled by
			// Time.timeScale.
			GetComponent<Image>().DOFade(0.7f, 0.5f);
			GetComponent<Image>().raycastTarget = true;
			base.transform.Find("background").DOBlendableLocalMoveBy(new Vector3(288f, 0f), 0.5f * Time.timeScale);
		}
	}

	public void ClickAds()
	{
	}

	public void ClickSound()
	{
		// Writes the flipped state first, then redraws the switch with the same mapping Start
		// uses.
		if (ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
		{
			ControlsBase<UserBaseInfoControl>.Instance.setSoundState(false);
			m_SoundSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_01");
			m_SoundSwitch.SetNativeSize();
			m_SoundIcon.transform.localPosition = new Vector3(-40f, 0f);
		}
		else
		{
			ControlsBase<UserBaseInfoControl>.Instance.setSoundState(true);
			m_SoundSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_02");
			m_SoundSwitch.SetNativeSize();
			m_SoundIcon.transform.localPosition = new Vector3(40f, 0f);
		}
	}

	public void ClcikVibration()
	{
		if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
		{
			ControlsBase<UserBaseInfoControl>.Instance.setVibrationState(false);
			m_VibrationSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_01");
			m_VibrationSwitch.SetNativeSize();
			m_VibrationIcon.transform.localPosition = new Vector3(-40f, 0f);
		}
		else
		{
			ControlsBase<UserBaseInfoControl>.Instance.setVibrationState(true);
			m_VibrationSwitch.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/shrink/crm_voice_02");
			m_VibrationSwitch.SetNativeSize();
			m_VibrationIcon.transform.localPosition = new Vector3(40f, 0f);
		}
	}

	public void RefreshView()
	{
	}
}
