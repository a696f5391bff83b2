using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public static float bgmVolumeScale = 0.5f;
    public static float sfxVolumeScale = 1f;

    public AudioSource BGMSource;
    public AudioSource SFXSource;

    public AudioClip lobbyMusic;
    public AudioClip gameMusic;

    public AudioClip clickClip;
    public AudioClip startClip;
    public AudioClip explosionClip;
    public AudioClip itemUseClip;
    public AudioClip motherMaggotClip;
    public AudioClip playerDeathClip;
    public AudioClip rebornClip;
    public AudioClip enemyAttackedClip;
    public AudioClip[] boosterClip;
    public AudioClip[] resultClip;

    public float fadeOutTime = 1f;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        BGMSource.volume = DataManager.Instance.bgmOff ? 0f : bgmVolumeScale;
        SFXSource.volume = DataManager.Instance.sfxOff ? 0f : sfxVolumeScale;

        BGMSource.clip = lobbyMusic;
        BGMSource.Play();
    }

    public void ClickSound()
    {
        SFXSource.PlayOneShot(clickClip);
    }

    public void StartSound()
    {
        SFXSource.PlayOneShot(startClip);
    }

    public void ExplosionSound()
    {
        SFXSource.PlayOneShot(explosionClip);
    }

    public void ItemUseSound()
    {
        SFXSource.PlayOneShot(itemUseClip);
    }

    public void MotherMaggotSound()
    {
        SFXSource.PlayOneShot(motherMaggotClip);
    }

    public void PlayerDeathSound()
    {
        SFXSource.PlayOneShot(playerDeathClip);
    }

    public void RebornClipSound()
    {
        SFXSource.PlayOneShot(rebornClip);
    }

    public void EnemyAttackedSound()
    {
        SFXSource.PlayOneShot(enemyAttackedClip);
    }

    // 0: puff, 1: start boost
    public void BoosterSound(int num)
    {
        SFXSource.PlayOneShot(boosterClip[num]);
    }

    // 0: results, 1: results with a new unlock
    public void ResultSound(int num)
    {
        SFXSource.PlayOneShot(resultClip[num]);
    }

    public void FadeOutAndPlayMusic(bool lobby)
    {
        StartCoroutine(FadeOutAndPlayMusicCor(lobby));
    }

    IEnumerator FadeOutAndPlayMusicCor(bool lobby)
    {
        // Unscaled time, so the fade also ends while the game is paused.
        float startVolume = BGMSource.volume;
        while (BGMSource.volume > 0f)
        {
            BGMSource.volume -= startVolume * Time.unscaledDeltaTime / fadeOutTime;
            yield return null;
        }

        BGMSource.clip = lobby ? lobbyMusic : gameMusic;
        BGMSource.volume = DataManager.Instance.bgmOff ? 0f : bgmVolumeScale;
        BGMSource.Play();
    }
}
