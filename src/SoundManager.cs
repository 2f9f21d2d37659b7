/*
 * Plays looping background music on musicSource and one-shot effects for jump, shatter and gem
 * pickup on audioSource, all gated by the OnOff flag. Start begins the game music. StopPlay and
 * Play flip the flag and stop or restart both sources, and isPlayed reports whether the music
 * source is currently sounding.
 */
using UnityEngine;

public class SoundManager : ManagerBase {
    public AudioClip jumpSound;
    public AudioClip shatterSound;
    public AudioClip gemCollectSound;
    public AudioSource audioSource;

    public AudioClip gameMusic;
    public AudioSource musicSource;

    /// <summary>
    /// Only the play wrappers check this flag; playSound itself ignores it, so a direct call still
    /// sounds while the switch is off.
    /// </summary>
    public bool OnOff = true;

    public void Start() {
        PlayMusicGame();
    }

    #region Music Method
    public void PlayMusicGame() {
        if (OnOff)
            PlayMusic(gameMusic, true, 0.3f);
    }

    /// <summary>
    /// Stops whatever clip is playing before swapping it, then sets looping and volume; game music
    /// uses looping at 0.3 volume.
    /// </summary>
    void PlayMusic(AudioClip a, bool isLooping, float volume) {
        if (musicSource != null && musicSource.clip != null)
            musicSource.Stop();

        musicSource.clip = a;
        musicSource.loop = isLooping;
        musicSource.volume = volume;

        musicSource.Play();
    }
    #endregion

    #region Sound Methods
    public void playJumpSound() { //For Jump
        if (OnOff)
            playSound(jumpSound);
    }

    public void playShatterSound() { //For Brick Shatter
        if (OnOff)
            playSound(shatterSound);
    }

    public void playGemSound() { //For Gem Catch
        if (OnOff)
            playSound(gemCollectSound);
    }

    public void playSound(AudioClip audioClip) {
        audioSource.PlayOneShot(audioClip);
    }
    #endregion

    #region OnOff
    public void StopPlay() {
        OnOff = false;

        musicSource.Stop();

        audioSource.Stop();
    }

    public void Play() {
        OnOff = true;

        // Resumes the music source with whatever clip it last held, so PlayMusicGame is not needed
        // to turn music back on.
        musicSource.Play();

        audioSource.Play();
    }

    public bool isPlayed() {
        Debug.Log(musicSource.isPlaying + "  isPlaying");
        return musicSource.isPlaying;
    }

    #endregion

}
