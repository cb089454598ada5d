/*
 * Subscribes shared UI event handlers through EventsMgr, so button and close-button clicks play
 * sound effects. Init attaches the handlers once; RemoveEventListener detaches the same six
 * delegates by event name. The flag does not reset on removal.
 */
using UnityEngine;
using Engine;
using JsonFx.Json;
using Util;

public class EventControl : ControlsBase<EventControl>
{
    public bool m_isInit = false;

    public EventControl()
	{
		
	}

    /// <summary>
    /// The flag stops a second call from attaching every handler again and firing each one twice.
    /// </summary>
    public void Init()
    {
        if (m_isInit == false)
        {
            m_isInit = true;
            InitEventListener();
        }
    }

    /// <summary>
    /// Each event type's name string is the key, so RemoveEventListener must use the same names and
    /// handlers to detach.
    /// </summary>
    public void InitEventListener()
    {
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_BUTTON_CLICK.ToString(), onButtonClick);
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_CLOSEBUTTON_CLICK.ToString(), onCloseButtonClick);
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_LIST_MOVE.ToString(), onListMove);
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_MENU_CHANGE.ToString(), onMenuChange);
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_DIALOG_OPEN.ToString(), onDialogOpen);
        EventsMgr.Instance.AttachEvent(PUBLIC_EVENT_TYPE.COMMON_DIALOG_CLOSE.ToString(), onDialogClose);
    }

    /// <summary>
    /// m_isInit stays true afterward, so calling Init again will not reattach the listeners.
    /// </summary>
    public void RemoveEventListener()
    {
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_BUTTON_CLICK.ToString(), onButtonClick);
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_CLOSEBUTTON_CLICK.ToString(), onCloseButtonClick);
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_LIST_MOVE.ToString(), onListMove);
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_MENU_CHANGE.ToString(), onMenuChange);
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_DIALOG_OPEN.ToString(), onDialogOpen);
        EventsMgr.Instance.DetachEvent(PUBLIC_EVENT_TYPE.COMMON_DIALOG_CLOSE.ToString(), onDialogClose);
    }

    void onButtonClick(object data)
    {
        // Clicks play a non-looping effect at 0.6 volume, the same level used for close clicks.
        float volume = 0.6f;
        AudioManager.PlayEffectAudio("B02", false, volume, false);
    }

    void onCloseButtonClick(object data)
    {
        float volume = 0.6f;
        // Close clicks play a different clip from ordinary clicks at the same volume.
        AudioManager.PlayEffectAudio("B01", false, volume, false);
    }

    void onListMove(object data)
    {
    }

    void onMenuChange(object data)
    {

    }

    void onDialogOpen(object data)
    {

    }

    void onDialogClose(object data)
    {

    }

}
