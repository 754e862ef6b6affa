/*
 * Swaps the minimap image for a video-and-audio message chosen by bulletin message type, then
 * restores the map once the clip's time has run out. Timing is done by realtime coroutines.
 * PauseVideo stops them, and Update restarts a remaining-time wait once game speed leaves full
 * pause. _playingVideo and _videoPaused hold the state shared between these paths. While a video
 * plays, the camera is told the pointer is not on the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using System;

public class MiniMap : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")]
    [SerializeField] GameObject miniMapImage;
    [SerializeField] GameObject videoImage;
    [SerializeField] VideoPlayer videoPlayer;
    [SerializeField] AudioSource soundPlayer;
    [SerializeField] MiniMapCamera miniMapCamera;

    [Header("Video Messages")]
    [SerializeField] VideoMessage[] videoMessages;

    [Header("Info Page")]
    [SerializeField] Button _infoButton;
    [SerializeField] string _infoPageName;

    private bool _playingVideo;
    private bool _videoPaused;

    [Serializable] class VideoMessage
    {
        public BulletinMessage.MsgType messageType;
        public VideoClip clip;
        public AudioClip audioClip;
    }

    private void Awake()
    {
        _infoButton.onClick.AddListener(() => InformationPanel.instance.OpenPage(_infoPageName));
    }

    private void OnDestroy()
    {
        _infoButton.onClick.RemoveAllListeners();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer entry is ignored during a video, so the camera is not driven while the map image
        // is hidden.
        if (_playingVideo) { return; }

        miniMapCamera.TouchingMiniMap = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        miniMapCamera.TouchingMiniMap = false;
    }

    public void PlayVideoMessage(BulletinMessage.MsgType msgType)
    {
        // Cancels any earlier video's wait, so that wait cannot restore the map partway through
        // the new clip.
        StopAllCoroutines();
        StartCoroutine(PlayVideo(GetVideoFromMessageType(msgType)));
    }

    VideoMessage GetVideoFromMessageType(BulletinMessage.MsgType type)
    {
        for (int i = 0; i < videoMessages.Length; i++)
        {
            if (videoMessages[i].messageType == type)
            {
                return videoMessages[i];
            }
        }

        // Returns the first entry with a matching type, or null when none matches.
        return null;
    }

    public float GetClipDurationFromMessage(BulletinMessage.MsgType type)
    {
        for (int i = 0; i < videoMessages.Length; i++)
        {
            if (videoMessages[i].messageType == type)
            {
                return (float)videoMessages[i].clip.length;
            }
        }

        // A type with no entry reports a duration of zero.
        return 0;
    }

    public void PauseVideo()
    {
        if (_playingVideo)
        {
            // Stopping the coroutines halts the end-of-clip timer. Update later resumes playback
            // with a wait computed from the frames left.
            StopAllCoroutines();
            _videoPaused = true;
            videoPlayer.Pause();
            soundPlayer.Pause();
        }
    }

    private void OnDisable()
    {
        PauseVideo();
    }

    private void Update()
    {
        if (_playingVideo && !_videoPaused)
        {
            GameTimeSpeeds gts = GameTimeSpeeds.Instance;

            if (gts.CurrentSpeedIndex == GameTimeSpeeds.Index.FULLPAUSE)
            {
                PauseVideo();
            }
        }
        else if (_videoPaused)
        {
            GameTimeSpeeds gts = GameTimeSpeeds.Instance;

            if (gts.CurrentSpeedIndex != GameTimeSpeeds.Index.FULLPAUSE)
            {
                _videoPaused = false;
                StartCoroutine(ResumeVideo());
            }
        }
    }

    IEnumerator PlayVideo(VideoMessage videoMessage)
    {
        miniMapCamera.TouchingMiniMap = false;
        _playingVideo = true;
        videoPlayer.clip = videoMessage.clip;
        videoPlayer.frame = 0;
        videoPlayer.Play();
        soundPlayer.clip = videoMessage.audioClip;
        soundPlayer.Play();
        // The two waits add up to the clip length, e.g. a 5 s clip waits 0.1 s and then 4.9 s.
        float delay = 0.1f;
        yield return new WaitForSecondsRealtime(delay);
        miniMapImage.SetActive(false);
        videoImage.SetActive(true);
        //this is here because i want to wait for the video to actually display and then hide the bronze map. there is a brief 1 frame delay where the bronze map will get hidden too soon
        yield return new WaitForSecondsRealtime((float)videoMessage.clip.length-delay);
        SetBackFromVideo();
    }

    IEnumerator ResumeVideo()
    {
        videoPlayer.Play();
        soundPlayer.UnPause();
        int currentFrame = (int)videoPlayer.frame;
        int numFrames = (int)videoPlayer.frameCount;
        float frameRate = videoPlayer.frameRate;
        int framesLeft = numFrames - currentFrame;
        // framesLeft is an int divided by a float, so this is real division. For example, 300
        // frames at frame 120 and 30 fps leave 180 / 30 = 6 seconds.
        float secondsLeft = framesLeft / frameRate;

        yield return new WaitForSecondsRealtime(secondsLeft);

        SetBackFromVideo();
    }

    private void SetBackFromVideo()
    {
        videoImage.SetActive(false);
        miniMapImage.SetActive(true);
        _playingVideo = false;
    }
}
