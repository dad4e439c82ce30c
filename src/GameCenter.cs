/*
 * Scene-wide singleton that provides shared game services: a list of timed callbacks run each
 * frame, an object pool keyed by name, hit-stop and pause through Time.timeScale, score, and UI
 * panels looked up by GameObject name. Awake sets instance first so other components can reach it,
 * then pools every prefab in PrePrefabs and indexes UI_Init. PutObject does not deactivate an
 * object at once; it defers the return through a timed callback, so the pool depends on the timer
 * list being run. Going to the menu or restarting disposes the input actions and clears pending
 * timers before loading the scene.
 */
using System.Collections;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Security.Cryptography;
using UnityEngine.Events;
using UnityEngine.UI;

using Com.LuisPedroFonseca.ProCamera2D;
using DarkTonic.MasterAudio;
using UnityEngine.InputSystem;

/// <summary>
/// A timed callback. action runs every frame while Time.time is before BeginTime + DurationTime;
/// after that, KillAction runs once and the entry is dropped. BeginTime is set at construction, so
/// an instance added later through the TimeAction overload keeps its original start.
/// </summary>
public class TimeAction {
    public float BeginTime;
    public float DurationTime;
    public UnityAction action;
    public UnityAction KillAction;
    public TimeAction(float DurationTime, UnityAction action = null, UnityAction KillAction = null) {
        this.DurationTime = DurationTime;
        this.action = action;
        this.KillAction = KillAction;
        BeginTime = Time.time;
    }
    /// <summary>
    /// Compares field by field; SearchTimingAction uses it to find a stored entry that matches
    /// another instance. Delegates compare by their invocation lists.
    /// </summary>
    public bool Contains(TimeAction t) {
        if (t.BeginTime == BeginTime && t.DurationTime == DurationTime && t.action == action && t.KillAction == KillAction)
            return true;
        return false;
    }
    /// <summary>
    /// Changing the duration moves the expiry, because it is checked against BeginTime each frame.
    /// For example, an entry started at 10 with its duration changed from 2 to 5 now expires at 15.
    /// </summary>
    public float SetDurationTime(float value) {
        DurationTime = value;
        return DurationTime;
    }
}
public class GameCenter:MonoBehaviour
{
    private List<TimeAction> AllTimeAction = new List<TimeAction>();
    public SportCar Player;
    public SportCar2 Player2;
    public delegate void NormalAction();
    public int targetFrameRate = 60;
    bool lagstop = true;
    /// <summary>
    /// Queues of inactive objects keyed by GameObject name. Preload renames clones to the prefab
    /// name, so spawned and returned copies share one key.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> pool = new Dictionary<string, Queue<GameObject>>();
    public static GameCenter instance;
    public UnityAction MyUpdate;
    public ProCamera2DShake CameraShake;
    public ProCamera2D ProCamera2D;
    public ShakePreset shakePreset;
    public List<GameObject> UI_Init;
    private Dictionary<string, GameObject> UI_All;
    public PlayerInput playerinput;
    public MapSpawn mapSpawn;
    public 召唤器 召唤器;
    public 恶魔兽 恶魔兽;
    public int CatchPlayerCount = 0;
    public float MusicDelayEvent;
    private TMP_Text UI_CatchPlayerCount;
    public AudioSource Music;
    float begintime;
    float lagoktime;
    public bool GamePass;
    bool GamePause;
    int Score=0;
    [SerializeField]
    TMP_Text UI_分数;
    public List<GameObject> PrePrefabs;
    public Transform PoolTransform;
    [SerializeField]
    int PoolObjMaxCount;
    void Set_Frame() {

    }
    public void Shake_Camera() {
        CameraShake.Shake(shakePreset);
    }
    private void Awake()
    {
        instance = this;
        Set_Frame();
        InitInputSystem();
        // Scene prefabs go through PutObject, so these objects become the first pool entries. Each
        // is queued when its zero-length timer expires on the first Update.
        foreach (var item in PrePrefabs)
        {
            PutObject(item);
        }
        UI_All = new Dictionary<string, GameObject>();
        foreach (var item in UI_Init)
        {
            // Keys are object names, so two UI objects with the same name make Add throw.
            UI_All.Add(item.name, item);
        }
    }
    public void UI_F_AddPlayerCount() {
        if (UI_CatchPlayerCount == null) {
            UI_CatchPlayerCount = UI_All["CatchPlayerCount"].GetComponent<TMP_Text>();
        }
        CatchPlayerCount++;
        UI_CatchPlayerCount.text = string.Format("{0}",CatchPlayerCount);

    }
    void Start()
    {
        begintime = Time.time;
        // Cancel toggles pause. The input actions are created in Awake, so they exist by Start.
        playerinput.UI.Cancel.started += (a) => UIFUNCTION_Pause();
    }
    private void InitInputSystem() {
        playerinput = new PlayerInput();
        playerinput.Enable();
    }
    public TimeAction AddTimingAction(float time, UnityAction action = null, UnityAction Killaction = null) {
        TimeAction timeAction = new TimeAction(time, action, Killaction);
        AllTimeAction.Add(timeAction);
        return timeAction;
    }
    public TimeAction SearchTimingAction(TimeAction aim) {
        foreach (var item in AllTimeAction) {
            if (item.Contains(aim))
                return item;
        }
        return null;
    }
    public void RemoveTimingAction(TimeAction aim) {
        AllTimeAction.Remove(aim);
    }
    public void AddTimingAction(TimeAction timeaction) {
        AllTimeAction.Add(timeaction);
    }
    /// <summary>
    /// Uses an index loop so expired entries can be removed in place; i-- revisits the slot the
    /// next entry shifts into. A timer added by a KillAction is appended and reached later in the
    /// same pass, because Count is read on each iteration.
    /// </summary>
    public void RunTimingAction() {
        for (int i = 0; i < AllTimeAction.Count; i++) {
            if (Time.time < AllTimeAction[i].BeginTime + AllTimeAction[i].DurationTime)
                AllTimeAction[i].action?.Invoke();
            else {
                AllTimeAction[i].KillAction?.Invoke();
                AllTimeAction.RemoveAt(i);
                i--;
            }

        }
    }
    void Update()
    {
        if (MyUpdate != null &&MyUpdate.GetInvocationList().Length!=0)
        {
            MyUpdate.Invoke();
        }
        // Ends a hit-stop from Lagframe once its deadline in unscaled time passes. Unscaled time
        // keeps advancing while timeScale is lowered. The pause flag keeps this from undoing a
        // pause.
        if (Time.unscaledTime >= lagoktime&&!GamePause) {
            lagstop = true;
            Time.timeScale = 1f;
        }
        RunTimingAction();
    }
    /// <summary>
    /// Hit-stop: sets timeScale to frame for time real seconds. For example, Lagframe(0.1f, 0.05f)
    /// runs the game at 5% speed until 0.1 s of unscaled time pass, after which Update restores 1.
    /// </summary>
    public void Lagframe(float time,float frame) {
        lagoktime = Time.unscaledTime + time;
        lagstop = false;
        Time.timeScale = frame;
    }
    public void UIFUNCTION_GotoPelbevexSpace() {
        Application.OpenURL("https://space.example/creator");
    }
    /// <summary>
    /// Expects scene names of the form prefix_number, so "Level_3" loads "Level_4". A name without
    /// an underscore, or with a non-numeric suffix, makes the index or int.Parse throw.
    /// </summary>
    public void UIFUNCTION_NextLevel() {
        playerinput.Dispose();
        var NowLv = SceneManager.GetActiveScene().name.Split("_");
        instance = null;
        int NextLv = int.Parse(NowLv[1]) + 1;
        SceneManager.LoadScene(string.Format("{0}_{1}", NowLv[0], NextLv));
    }
    public void UIFUNCTION_GotoMenu() {
        playerinput.Dispose();
        AllTimeAction.Clear();
        SceneManager.LoadScene("Menu");
    }
    public void UIFUNCTION_GameRestart() {

        Destroy(instance);
        playerinput?.Dispose();
        AllTimeAction.Clear();
        instance = null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    /// <summary>
    /// Shows the end panel and keeps the best score in PlayerPrefs under "历史". GetInt returns 0
    /// when the key is absent, so the first positive score is stored. For example, with a best of 4
    /// and a score of 6, 6 is saved and shown.
    /// </summary>
    public void UIFUNCTION_GamePass() {

        int 历史 = PlayerPrefs.GetInt("历史");
        int 分数 = Score;
        UI_All["总分"].GetComponent<TMP_Text>().text = Score.ToString();
        UI_All["游戏结束"].gameObject.SetActive(true);
        UI_All["游戏结束"].transform.DOScale(1, 0.2f);

        if (分数 > 历史) {
            PlayerPrefs.SetInt("历史", 分数);
            历史 = 分数;
        }
        UI_All["历史"].GetComponent<TMP_Text>().text = 历史.ToString();

    }
    public void UIFUNCTION_QuitGame() {
        Application.Quit();
    }
    /// <summary>
    /// Music stops now; the end panel appears from the KillAction when the 2-second timer expires.
    /// </summary>
    public void UIFUNCTION_GameOver() {
        Music.enabled = false;
        instance.AddTimingAction(2f, null, () => {
            UIFUNCTION_GamePass();
        });
    }
    public void UIFUNCTION_Continue() {

        Time.timeScale = 1f;
        GamePause = false;
    }
    public void UIFUNCTION_Pause() {
        if (!GamePause) {
            // Not paused: a hit-stop at time scale 0 ends, otherwise the game pauses.
            if (Time.timeScale == 0) {
                Time.timeScale = 1f;
                GamePause = false;

            } else {
                Time.timeScale = 0;
                GamePause = true;
            }


        } else {
            UIFUNCTION_Continue();
        }
    }
    /// <summary>
    /// Sets rather than adds: Score becomes the argument, which MapSpawn passes as its level
    /// counter.
    /// </summary>
    public void AddScore(int score) {
        Score = score;
        if (UI_分数 == null) {
            UI_分数 = UI_All["分数"].GetComponent<TMP_Text>();
        }
        UI_分数.gameObject.SetActive(true);
        UI_分数.text = string.Format("level:{0}",Score);
        UI_分数.transform.DOPunchScale(Vector3.up * 1.2f, 0.2f);
    }
    public GameObject GetObject_Path(string PathName, Vector3 position, Quaternion rotation) {
        return GetObject(Resources.Load<GameObject>(PathName), position, rotation);
    }
    /// <summary>
    /// Dequeues without checking the count, so the name must already have a queued object; an
    /// unknown name or an empty queue throws.
    /// </summary>
    public GameObject GetObject_Preload_Name(string name, Vector3 position, Quaternion rotation)
    {

        var go = pool[name].Dequeue();
        go.SetActive(true);
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }
    /// <summary>
    /// Looks up the pool by prefab name and makes one clone when the queue is empty. A first
    /// request for a prefab creates its queue, preloads one copy and hands that copy out.
    /// </summary>
    public GameObject GetObject(GameObject go, Vector3 position, Quaternion rotation) {
        if (!pool.ContainsKey( go.name)) {
            pool.Add(go.name, new Queue<GameObject>());
        }
        if (pool[go.name].Count == 0) {
            Preload(go, 1);
        }
        var ob = pool[go.name].Dequeue();


        ob.SetActive(true);
        ob.transform.position = position;
        ob.transform.rotation = rotation;
        return ob;
    }
    
    /// <summary>
    /// Returns the object to the pool after t seconds. It stays active until the timer expires;
    /// then action runs, the object is reparented under PoolTransform, deactivated and queued. The
    /// cap is checked at call time, not at expiry.
    /// </summary>
    public void PutObject(GameObject go,float t=0,UnityAction action=null) {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        if (pool[go.name].Count >= PoolObjMaxCount) {
            Destroy(go, t);
            Debug.Log("物体大于最大个数");
            return;
        }
        AddTimingAction(t, null, () =>
         {
             ExecutePut(go, t, action);
         });


    }
    private void ExecutePut(GameObject go, float t = 0, UnityAction action = null) {
        action?.Invoke();
        go.transform.SetParent(PoolTransform);
        
        go.SetActive(false);
        pool[go.name].Enqueue(go);

    }
    /// <summary>
    /// Clones take the prefab's name so GetObject and PutObject find the same queue despite the
    /// "(Clone)" suffix Instantiate adds.
    /// </summary>
    public void Preload(GameObject go,int number) {
        if (!pool.ContainsKey(go.name)) {
            pool.Add(go.name, new Queue<GameObject>());
        }
        for (int i = 0; i < number; i++) {
            var ob = Instantiate(go);
            ob.name = go.name;
            ob.SetActive(false);
            ob.transform.SetParent(PoolTransform);
            pool[go.name].Enqueue(ob);
        }
       
    }

}
