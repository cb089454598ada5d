/*
 * Holds login and timeout flags in a LoginModel and runs a caller-set callback when the GAME_LOGIN
 * event fires. Init must run before the state getters and setters, since it creates the model they
 * read and write. Init also attaches the event listener, once.
 */
using UnityEngine;
using Engine;
using Util;

//登录管理,初始化登录模块
public class LoginControl : ControlsBase<LoginControl>
{

    private LoginModel m_LoginInfo;
    /// <summary>
    /// Public, so any caller may replace it; only the latest assignment runs on login.
    /// </summary>
    public LoginCallBack LoginCallback = null;
    private bool m_IsInit = false;

    //延迟加载
    public LoginControl()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // The guard keeps later calls from replacing the model and dropping stored state.
        if (m_IsInit == false)
        {
            m_IsInit = true;
            m_LoginInfo = new LoginModel();
            InitEventListener();
        }
    }


    /// <summary>
    /// 初始化事件
    /// </summary>
    public void InitEventListener()
    {
        EventsMgr.Instance.AttachEvent(GAME_EVENT_TYPE.GAME_LOGIN.ToString(), onLogin);
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    public void RemoveEventListener()
    {
        EventsMgr.Instance.DetachEvent(GAME_EVENT_TYPE.GAME_LOGIN.ToString(), onLogin);
    }

    void onLogin(object data)
    {
        // With no callback set, the login event is ignored.
        if (LoginCallback != null)
        {
            LoginCallback();
        }
    }

    public void setLoginState(bool state)
    {
        // Throws if Init has not run, because m_LoginInfo is still null.
        m_LoginInfo.IsLogin = state;
    }

    public bool getLoginState()
    {
        return m_LoginInfo.IsLogin;
    }

    public void setTimeOutState(bool state)
    {
        m_LoginInfo.IsTimeOut = state;

    }

    public bool getTimeOutState()
    {
        return m_LoginInfo.IsTimeOut;
    }

    public delegate void LoginCallBack();
}
