using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips under Audio/ on sources of the MonoManager object, while sound is on.
/// </summary>
public static class AudioManager
{
    private static AudioSource m_Bgm;
    private static string m_BgmName;
    private static Dictionary<string, AudioSource> m_Effects = new Dictionary<string, AudioSource>();

    public static void PlayEffectAudio(string name, bool loop = false, bool isSingle = false)
    {
        PlayEffectAudio(name, loop, 1f, isSingle);
    }

    /// <summary>One source per clip; isSingle skips the clip while it is still playing.</summary>
    public static void PlayEffectAudio(string name, bool loop, float volume, bool isSingle = false)
    {
        if (!ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
        {
            return;
        }
        AudioSource source;
        if (!m_Effects.TryGetValue(name, out source) || source == null)
        {
            source = Engine.MonoManager.Instance.gameObject.AddComponent<AudioSource>();
            m_Effects[name] = source;
        }
        if (isSingle && source.isPlaying)
        {
            return;
        }
        AudioClip clip = ResourcesLoad.Load<AudioClip>("Audio/" + name);
        source.volume = volume;
        if (loop || isSingle)
        {
            source.clip = clip;
            source.loop = loop;
            source.Play();
        }
        else
        {
            source.PlayOneShot(clip);
        }
    }

    public static void PlayBGM(string name)
    {
        m_BgmName = name;
        RefreshBGM();
    }

    public static void StopBGM()
    {
        m_BgmName = null;
        RefreshBGM();
    }

    /// <summary>Plays the music the view asked for while sound is on, and stops it otherwise.</summary>
    public static void RefreshBGM()
    {
        if (m_BgmName == null || !ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
        {
            if (m_Bgm != null)
            {
                m_Bgm.Stop();
            }
            return;
        }
        if (m_Bgm == null)
        {
            m_Bgm = Engine.MonoManager.Instance.gameObject.AddComponent<AudioSource>();
        }
        m_Bgm.clip = ResourcesLoad.Load<AudioClip>("Audio/" + m_BgmName);
        m_Bgm.loop = true;
        m_Bgm.Play();
    }
}
