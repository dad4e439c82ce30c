/*
 * Paces obstacle spawning to a Koreographer track. Start loads the events of the track named by
 * EventID. Each Update while the player lives, it asks MapSpawn for one obstacle once the next
 * event's start time plus Delay has passed since Start. A positive leadInTime delays the audio
 * start; otherwise the clip starts -leadInTime seconds in. noOver turns false once playback passes
 * EndSample, which stops MapSpawn from placing obstacles. After OverTime seconds, Player2 is told
 * once that the game is passed.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using SonicBloom.Koreo;
using SonicBloom.Koreo.Players;
using System.Collections.Generic;
using UnityEngine;

public class 召唤器:ObjBase
{
    [SerializeField]
    GameObject 楼梯;
    [SerializeField]
    SpriteRenderer Spriter;
    [SerializeField]
    Transform SpawnTransform;
    [SerializeField]
    Transform LightAimpos;
    List<白光> Allnote = new List<白光>();
    [SerializeField]
    float ScrollSpeed = 1f;
    List<KoreographyEvent> laneEvents = new List<KoreographyEvent>();
    public List<GameObject> WillSpawn;
    Koreography playingKoreo;
    public string EventID = "鼓点";
    int Combo = 1;
    public int EndSample = 11232865;
    public bool noOver = true;
    public AudioSource audioCom;
    readonly float intevel = 2.2675737e-05f;
    /// <summary>
    /// 剩余Lead-in时间
    /// </summary>
    public float leadInTimeLeft;
    public float leadInTime;
    float timeLeftToPlay;
    float starttime;
    public float OverTime = 3f;
    int pendingEventIdx;
    public float Delay;
    [SerializeField]
    float DisappearDistance = 0.1f;
    bool over;
    void Start()
    {


        starttime = Time.time;
        InitializeLeadIn();
        playingKoreo = Koreographer.Instance.GetKoreographyAtIndex(0);
        laneEvents = playingKoreo.GetTrackByID(EventID)
                                   .GetAllEvents();
    }
    void InitializeLeadIn()
    {
        if (leadInTime > 0)
        {
            leadInTimeLeft = leadInTime;
            timeLeftToPlay = leadInTime - Koreographer.Instance.EventDelayInSeconds;
        }

        else
        {
            audioCom.time = -leadInTime;
            audioCom.Play();

        }
    }
    public int DelayedSampleTime
    {
        get
        {
            return playingKoreo.GetLatestSampleTime();
        }
    }
    void SpawnLight()
    {

        int playingSampleTime = DelayedSampleTime+(int)leadInTimeLeft;
        if (noOver)
        {
                // At most one event is consumed per frame, so several events that fall due
                // together are spread over the following frames.
                if (pendingEventIdx < laneEvents.Count
&&
(laneEvents[pendingEventIdx].StartSample * intevel + Delay) < Time.time - starttime)
                {
                    ++pendingEventIdx;
                GameCenter.instance.mapSpawn.SpawnObstacle();
                }

                if (playingSampleTime*intevel + Delay >= EndSample * intevel)
                {
                    noOver = false;
                }


        }
        // over makes this fire only once, and only after OverTime seconds from Start.
        if (!GameCenter.instance.GamePass && (Time.time - starttime) > OverTime&&!over && GameCenter.instance.Player2.Alive())
        {

            GameCenter.instance.Player2.PassGame();
            over = true;
        }

    }
    private void Update()
    {
        // Counts the lead-in down and starts the song once it is over.
        if (leadInTimeLeft > 0)
        {
            leadInTimeLeft -= Time.deltaTime;
        }
        // The assignment inside the condition counts down. The overshoot below zero becomes the
        // audio start offset, so -0.016 starts the clip 0.016 s in.
        if (timeLeftToPlay > 0 && (timeLeftToPlay -= Time.deltaTime) <= 0)
        {
            audioCom.time = -timeLeftToPlay;
            audioCom.Play();
        }
        if (GameCenter.instance&&GameCenter.instance.Player.Alive())
        {
            SpawnLight();
        }
    }

}
