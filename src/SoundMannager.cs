/*
 * Serves sound effects and background music for the scene. The first instance registers as the
 * static Instance, loads mute settings from PlayerPrefs into GameInfo, syncs the two toggles and
 * applies muting. Effects are loaded by name from the Resources folder's "Sounds/" path and played
 * through one shared source at a per-call volume. Music clips fade in and out in coroutines, and
 * toggle callbacks update the GameInfo flags, store them and mute the matching source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SoundMannager : MonoBehaviour
{
    private static SoundMannager _instance;
    public static SoundMannager Instance => _instance;

    [SerializeField]
    protected AudioSource bg_music;
    [SerializeField]
    protected Toggle sound_toggle;
    [SerializeField]
    protected Toggle music_toggle;

    [SerializeField]
    protected AudioSource Sound_Source;//SFX音效

    private void Awake()
    {
        // Only the first instance becomes Instance, but every instance still runs the setup below.
        if(_instance == null)
        {
            _instance = this;
        }
        // The order matters: SetUI and Confirm both read the flags that LoadSoundSet fills.
        LoadSoundSet();
        SetUI();
        Confirm();
    }


    /// <summary>
    /// 播放环绕音
    /// </summary>
    public void PlayAudioAtPositionByName(string name,Transform transform)
    {
        // Plays at a fixed 0.3 volume at the transform's position as it is when called.
        AudioClip clip = Resources.Load<AudioClip>("Sounds/"+name);
        AudioSource.PlayClipAtPoint(clip, transform.position,0.3f);
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    public void PlaySoundAudioByName(string name,float volunm)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        // The volume is stored on the shared source and stays there for later calls until another
        // call sets it.
        Sound_Source.volume = volunm;
        Sound_Source.PlayOneShot(clip);
    }

    public void PlayComfirmSound()
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + "决定音3");
        Sound_Source.volume = 0.5f;
        Sound_Source.PlayOneShot(clip);
    }

    public void PlaySoundAudioByName(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        Sound_Source.volume = 1f;
        Sound_Source.PlayOneShot(clip);
    }

    /// <summary>
    /// 开始播放音乐
    /// </summary>
    public void MusicBeggin(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        bg_music.clip = clip;
        // A fade still running would work against the new one, so it is stopped first.
        StopAllCoroutines();
        StartCoroutine(MusicFadeIn());
    }

    public void StopMusic()
    {
        StopAllCoroutines();
        StartCoroutine(MusicFadeOut());
    }

    /// <summary>
    /// 渐隐
    /// </summary>
    private IEnumerator MusicFadeOut()
    {
        // Volume falls by 1 per second, so a fade from full volume takes about one second.
        while (bg_music.volume >0f)
        {
            bg_music.volume -= 1 * Time.deltaTime;

            // AudioSource clamps volume to the range 0 to 1, so the subtraction lands exactly on 0
            // and this comparison can match.
            if(bg_music.volume == 0f)
            {
                break;
            }

            yield return null;
        }
        if (bg_music.isPlaying)
        {
            bg_music.Stop();
        }
    }

    private IEnumerator MusicFadeIn()
    {
        // Playback starts before the ramp, so the clip begins at whatever volume the last fade
        // left.
        bg_music.Play();
        while (bg_music.volume < 1f)
        {
            bg_music.volume += 1 * Time.deltaTime;

            // The clamp at 1 makes this exact comparison reachable.
            if (bg_music.volume == 1f)
            {
                break;
            }

            yield return null;
        }
    }

    private IEnumerator ChangeMusic(string name)
    {
        // The old clip fades out fully before the new clip is swapped in and fades in.
        yield return StartCoroutine(MusicFadeOut());
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        bg_music.clip = clip;
        yield return StartCoroutine(MusicFadeIn());
    }

    public void PlayMusicByName(string name)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeMusic(name));

    }

    /// <summary>
    /// 是否静音
    /// </summary>
    public void Confirm()
    {
        // The effect flag is applied to every AudioSource in the scene, bg_music included, and
        // then bg_music is overridden with the music flag.
        foreach(AudioSource item in FindObjectsOfType<AudioSource>())
        {
            item.mute = (GameInfo.effect_sound_mute);
        }
        bg_music.mute = (GameInfo.bg_music_mute);
    }

    /// <summary>
    /// 读取音频系统设置
    /// </summary>
    private void LoadSoundSet()
    {
        // A stored 1 means muted. A missing key reads as 0, so a first run starts unmuted.
        if (PlayerPrefs.GetInt("SoundMute", 0) == 1)
        {
            GameInfo.effect_sound_mute = true;
        }
        else
        {
            GameInfo.effect_sound_mute = false;
        }

        if (PlayerPrefs.GetInt("BgMusicMute", 0) == 1)
        {
            GameInfo.bg_music_mute = true;
        }
        else
        {
            GameInfo.bg_music_mute = false;
        }

    }

    private void SetUI()
    {
        // A toggle shows on when its sound is enabled, which is the inverse of the mute flag.
        sound_toggle.isOn = !GameInfo.effect_sound_mute;
        music_toggle.isOn = !GameInfo.bg_music_mute;
    }

    /*----------Toggle----------*/

    public void SoundMute(bool soundmute)
    {
        // Toggle on means sound enabled, so the flag is inverted. Only Sound_Source is muted here,
        // not the other scene sources that Confirm covered.
        GameInfo.effect_sound_mute = !soundmute;
        Save();
        Sound_Source.mute = !soundmute;
    }

    public void MusicMute(bool Musicmute)
    {
        GameInfo.bg_music_mute = !Musicmute;
        Save();
        bg_music.mute = !Musicmute;
    }

    /// <summary>
    /// Writes both flags as 1 or 0 under the same keys that LoadSoundSet reads.
    /// </summary>
    private void Save()
    {
        if (GameInfo.effect_sound_mute)
        {
            PlayerPrefs.SetInt("SoundMute", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SoundMute", 0);
        }

        if (GameInfo.bg_music_mute)
        {
            PlayerPrefs.SetInt("BgMusicMute", 1);
        }
        else
        {
            PlayerPrefs.SetInt("BgMusicMute", 0);
        }
    }

}
