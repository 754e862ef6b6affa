/*
 * Plays a random playlist of clips over a pool of AudioSources on this GameObject, fading between
 * tracks. Start plays a random entry of startingSongs. Each frame Update records SongProgress and,
 * once the time left in the track reaches fadeDuration, calls SwitchSongRandomly, which fades the
 * old source out and fades a free one in, either overlapping or after a silence gap. songsPlayed
 * remembers recent clips so random picks avoid them. An underworld source can be swapped in for
 * the current track, and game over cancels all fades and fades the current track out over the
 * game-over delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MusicPlaylist : MonoBehaviour
{
    public AudioClip[] musicClips;
    [Tooltip("Specifiy which elements in Music Clips to choose from when starting game.")]
    public int[] startingSongs;

    public AudioSource underworldMusic;

    //read-only properties
    public int ClipCount
    {
        get
        {
            return musicClips.Length;
        }
    }

    public AudioSource CurrentlyUsedSource
    {
        get;
        private set;
    }

    /// <summary>
    /// Fraction from 0 to 1 of the current clip played. It is updated only while isPaused is false.
    /// </summary>
    public float SongProgress
    {
        get;
        private set;
    }

    [Header("Settings")]
    [Tooltip("The fade duration in seconds.")]
    public float fadeDuration;
    [Tooltip("Time in seconds between two tracks. Only applicable when crossfading is disabled")]
    public float silenceDuration;
    [Tooltip("Enable to crossfade between tracks.")]
    public bool crossfade;

    [Header("|--- Jukebox ---|")]
    [Tooltip("Enable to see controls in inspector while playing in Editor.")]
    public bool enable;

    List<AudioSource> audioSources = Memory.New<List<AudioSource>>();
    /// <summary>
    /// Oldest clip first; ForgetOldestSongs trims it from the front.
    /// </summary>
    List<AudioClip> songsPlayed = Memory.New<List<AudioClip>>();
    /// <summary>
    /// Starting at silenceDuration means the first FadeInDelayed waits only one frame. After that
    /// the timer is reset to 0, so later tracks wait the full gap.
    /// </summary>
    float silenceTimer;

    /// <summary>
    /// Set only by OnGameOver and never cleared here, so track switching stops for good after game
    /// over.
    /// </summary>
    bool isPaused;

    GameOverUI gameOverUI;
    
    /// <summary>
    /// A GameOverUI must exist in the scene, because the listener is added without a null check.
    /// </summary>
    void Awake()
    {
        audioSources = GetComponents<AudioSource>().ToList();
        silenceTimer = silenceDuration;
        gameOverUI = FindObjectOfType<GameOverUI>();
        gameOverUI.OnGameOver.AddListener(OnGameOver);
    }

    void OnDestroy()
    {
        gameOverUI.OnGameOver.RemoveListener(OnGameOver);
    }

    void Update()
    {
        if (CurrentlyUsedSource != null && !isPaused)
        {
            SongProgress = CurrentlyUsedSource.time / CurrentlyUsedSource.clip.length;

            float timeLeft = CurrentlyUsedSource.clip.length - CurrentlyUsedSource.time;

            // A 180 s clip with fadeDuration 3 switches at 177 s, so the fade-out ends as the clip
            // runs out.
            if(timeLeft <= fadeDuration)
            {
                SwitchSongRandomly();
            }
        }
    }

    void Start()
    {
        int rand = startingSongs[UnityEngine.Random.Range(0, startingSongs.Length)];

        SwitchToSpecificSong(rand);
    }

    public void SwitchSongRandomly()
    {
        if (CurrentlyUsedSource != null && CurrentlyUsedSource.isPlaying)
        {
            StartCoroutine("FadeOut", CurrentlyUsedSource);
        }

        AudioSource newSource = GetFreeAudioSource();

        // Chooses only among clips not in songsPlayed. The filter runs twice, once to count and
        // once to index; with 10 clips and 6 remembered, the index ranges over 0 to 3.
        newSource.clip = musicClips.WhereNot(songsPlayed.Contains).ElementAt(UnityEngine.Random.Range(0, musicClips.WhereNot(songsPlayed.Contains).Count()));
        // Sources start silent so that the fade coroutines raise them from 0.
        newSource.volume = 0;

        if (crossfade)
        {
            newSource.Play();
            StartCoroutine("FadeIn", newSource);
        }
        else
        {
            StartCoroutine("FadeInDelayed", newSource);
        }

        songsPlayed.Add(newSource.clip);

        // The random path remembers up to 6 clips, while SwitchToSpecificSong keeps only 4.
        ForgetOldestSongs(6);

        CurrentlyUsedSource = newSource;
    }


    /// <summary>
    /// Keeps at most the last keep songs, and never every clip, so a random pick always has a clip
    /// left.
    /// </summary>
    private void ForgetOldestSongs(int keep)
    {
        // The second condition covers short playlists: with 5 clips and keep 6, once all 5 are
        // listed the oldest goes, which leaves 4 and one candidate.
        while (songsPlayed.Count > keep || (songsPlayed.Count > 0 && musicClips.All(songsPlayed.Contains)))
        {
            songsPlayed.RemoveAt(0);
        }
    }

    /// <summary>
    /// Ignores the crossfade setting: the clip plays at once and fades in over fadeDuration. index
    /// is not range-checked.
    /// </summary>
    public void SwitchToSpecificSong(int index)
    {
        if (CurrentlyUsedSource != null)
        {
            StartCoroutine("FadeOut", CurrentlyUsedSource);
        }

        AudioSource newSource = GetFreeAudioSource();

        newSource.clip = musicClips[index];
        newSource.volume = 0;
        newSource.Play();

        songsPlayed.Add(newSource.clip);

        ForgetOldestSongs(4);

        CurrentlyUsedSource = newSource;
        StartCoroutine("FadeIn", newSource);
    }

    public void SwitchBetweenUnderworld(bool enter)
    {
        // Cancels any track fade in progress. The current track is paused by FadeOutCurrentSource
        // and resumed with UnPause when leaving, so it keeps its position.
        StopAllCoroutines();
        underworldMusic.time = 0;

        if (enter)
        {
            StartCoroutine("FadeOutCurrentSource", 1f);
            underworldMusic.Play();
            StartCoroutine("FadeIn", underworldMusic);
        }
        else
        {
            StartCoroutine("FadeInCurrentSource", 1f);
            StartCoroutine("FadeOut", underworldMusic);
        }
    }

    /// <summary>
    /// A paused source reports isPlaying as false, so sources paused by the fade-outs are reused.
    /// The pool grows only when every source is playing.
    /// </summary>
    AudioSource GetFreeAudioSource()
    {
        foreach (AudioSource source in audioSources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        var newSource = gameObject.AddComponent<AudioSource>();
        audioSources.Add(newSource);

        return newSource;
    }

    public float GetCurrentSongLength()
    {
        if (CurrentlyUsedSource != null)
        {
            return CurrentlyUsedSource.clip.length;
        }

        return 0;
    }

    public float GetCurrentPositionInSong()
    {
        if (CurrentlyUsedSource != null)
        {
            return CurrentlyUsedSource.time;
        }

        return 0;
    }

    //Stuff for fading
    IEnumerator FadeIn(AudioSource source)
    {
        while (source.volume < 1f)
        {
            // Unscaled time keeps fades running while Time.timeScale is 0; with fadeDuration 2,
            // volume rises by half per second.
            source.volume += Time.unscaledDeltaTime / fadeDuration;

            yield return null;
        }
    }

    IEnumerator FadeInDelayed(AudioSource source)
    {
        while (silenceTimer <= silenceDuration)
        {
            silenceTimer += Time.unscaledDeltaTime;

            yield return null;
        }

        silenceTimer = 0;

        source.Play();

        while (source.volume < 1f)
        {
            source.volume += Time.unscaledDeltaTime / fadeDuration;

            yield return null;
        }
    }

    IEnumerator FadeInCurrentSource(float duration)
    {
        CurrentlyUsedSource.UnPause();

        while (CurrentlyUsedSource.volume < 1f)
        {
            CurrentlyUsedSource.volume += Time.unscaledDeltaTime / duration;

            yield return null;
        }
    }

    IEnumerator FadeOutCurrentSource(float duration)
    {
        while (CurrentlyUsedSource.volume > 0f)
        {
            CurrentlyUsedSource.volume -= Time.unscaledDeltaTime / duration;

            // A source that is not playing is forced to 0 so the loop ends.
            if (!CurrentlyUsedSource.isPlaying)
                CurrentlyUsedSource.volume = 0;


            yield return null;
        }

        CurrentlyUsedSource.Pause();
    }

    IEnumerator FadeOut(AudioSource source)
    {
        while (source.volume > 0f)
        {
            source.volume -= Time.unscaledDeltaTime / fadeDuration;

            //just in case if the source is being faded out before it begins to play due to low silence duration.
            if (!source.isPlaying)
                source.volume = 0;

            yield return null;
        }

        // Pause rather than Stop keeps the position but frees the source for GetFreeAudioSource.
        source.Pause();
    }

    void OnGameOver()
    {
        isPaused = true;

        StopAllCoroutines();

        // The current track fades out over gameOverDelay seconds and is then paused.
        StartCoroutine(FadeOutCurrentSource(gameOverUI.gameOverDelay));
    }
}
