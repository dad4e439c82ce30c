/*
 * Drives the player's car in the first phase. Each frame it spins the tyres and raises
 * OnPlayerMove. Each press of the Fire action picks an animation from the map spawner's next
 * obstacle type, and releasing Fire hides the glow object that the press showed. A new gesture
 * starts only after SetGesturefalse has cleared the previous one. Run hands control to Player2,
 * and stone or cliff triggers drain Player2's health rather than this component's.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SportCar : ObjBase
{
    [SerializeField]
    private string JudgeState = "Ground";


    public float Ground_Y;
    [SerializeField]
    private bool isground;
    private bool isDie;

    /// <summary>
    /// The setter sets a Fall state back to Ground. When the car was grounded before the
    /// assignment, it stores the current y in Ground_Y, so Ground_Y keeps the height at the last
    /// change away from a grounded state.
    /// </summary>
    private bool IsGround
    {
        set
        {
            if (JudgeState.Contains("Fall"))
            {
                JudgeState = "Ground";
            }
            if (isground)
            {
                Ground_Y = M_Transform.position.y;
            }
            isground = value;
        }
        get
        {
            return isground;
        }
    }

    public bool Alive()
    {
        return Health > 0;
    }
    /// <summary>
    /// Adds the signed amount, so damage is passed as a negative number. At zero or below it hides
    /// the car, spawns the pooled fireball at its position, hands it to PutObject with 4, and opens
    /// the game-over UI.
    /// </summary>
    public void Dodelta(float health)
    {
        Health += health;
        if (Health <= 0)
        {
            M_Gameobjct.SetActive(false);


            GameCenter.instance.PutObject(
                GameCenter.instance.GetObject_Preload_Name("ExplosionFireballSharpFire", M_Transform.position, Quaternion.identity), 4
                );

            GameCenter.instance.UIFUNCTION_GameOver();
            //火球动画
        }
    }

    [SerializeField]
    private Vector3 FootOffset;
    [SerializeField]
    private UnityEngine.Animator MyAnimator;

    public delegate void NormalAction();
    /// <summary>
    /// Starts as an empty lambda so PlayerMove can invoke it without a null check.
    /// </summary>
    public NormalAction OnPlayerMove=()=> { };
    private NormalAction myupdate;

    private bool MoveStop;
    public float RunSpeed=1;
    
    private bool FlyMode;

    [SerializeField]
    private float Health=1000;

    public 召唤器 zhaohuan;

    private bool IsAction;
    public Transform SpawnPos;
    public float Randius =1;
    private void Awake()
    {
        
        // Update invokes myupdate each frame, so PlayerMove runs only because it is added here.
        myupdate += PlayerMove;
        GameCenter.instance.playerinput.Player.Fire.started += (a) =>
        {
            SelectGesture();
        };
        GameCenter.instance.playerinput.Player.Fire.canceled += (a) =>
        {
            光芒.SetActive(false);
        };
        StartCoroutine(Shake());
    }
    
    public GameObject 光芒;

    public void PlaySound(string name)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(name);
    }

    [SerializeField]
    private List<ObjBase> tyres;
    private void Update()
    {
        myupdate?.Invoke();
    }
    public bool Reflect;
    IEnumerator Shake()
    {
        yield return new WaitForSeconds(0.3f);
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }
    private DG.Tweening.Tween 连招;
    private void PlayerMove()
    {
        if (!MoveStop && !FlyMode)
        {
            foreach(var b in tyres)
            {
                // -240 * 10 * deltaTime turns each tyre -2400 degrees per second around z,
                // whatever the frame rate.
                b.M_Transform.Rotate(new Vector3(0, 0, -240 * Time.deltaTime * 10));
            }
            OnPlayerMove();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(M_Transform.position+FootOffset, Randius);
    }


    [SerializeField]
    private bool Gestureing = false;
    public void SetGesturefalse()
    {
        Gestureing = false;
    }
    void SelectGesture()
    {
        // Gestureing blocks further presses until SetGesturefalse resets it; nothing in this
        // method clears it.
        if (enabled&& !Gestureing)
        {
            光芒.SetActive(true);
            int state = GameCenter.instance.mapSpawn.NextObstacle;
            Gestureing = true;
            switch (state)
            {
                case 0:
                    MyAnimator.Play("Destroy", 0, 0);
                    break;
                case 1:
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("踢");
                    MyAnimator.Play("FootCar", 0, 0);
                    break;
                case 2:
                    // Vector2.Distance drops z, so only x and y count. The splash sound plays only
                    // when the first obstacle is closer than 30 units.
                    if (Vector2.Distance(M_Transform.position, GameCenter.instance.mapSpawn.obstacle[0].M_Transform.position) < 30)
                    {
                        DarkTonic.MasterAudio.MasterAudio.PlaySound("踩水");
                    }

                    MyAnimator.Play("WaterCross", 0, 0);
                    //跨越水面
                    break;
                case 3:
                    Reflect = true;
                    MyAnimator.Play("Beat_Back_4", 0, 0);

                    //反射光线
                    break;
                case 4:
                    int timer = 0;
                    // Random.Range with ints excludes the upper bound, so this picks Beat_Back_1,
                    // 2 or 3.
                    MyAnimator.Play($"Beat_Back_{UnityEngine.Random.Range(1,4)}", 0, 0);
                    bool first = true;
                    // Killing the previous tween keeps two dashes from moving the car in the same
                    // frames.
                    if (连招 != null)
                    {
                        连招.Kill();
                    }
                    // The tween runs for 0.3 seconds, and its OnUpdate does the work on each of
                    // those frames.
                    连招 = (DOTween.To(() => { return timer; }, (int X) =>
                    {
                        X = timer;
                    }, 1, 0.3f).OnUpdate(()=> {
                        if (Vector2.Distance(M_Transform.position, GameCenter.instance.恶魔兽.M_Transform.position) > 5)
                        {
                            
                            // Each frame closes 20% of the gap to a point 4 units above and 5 to
                            // the left of the enemy, until the car is within 5 units of the enemy.
                            M_Transform.position = Vector3.Lerp(M_Transform.position, GameCenter.instance.恶魔兽.M_Transform.position + Vector3.up * 4 + Vector3.left * 5, 0.2f);
                        }
                        else
                        {
                            // first makes the shake, explosion and punch sound happen once per
                            // dash, on the first frame within range. The explosion and sound are
                            // skipped within 5 units of SpawnPos. Random.Range(2,4) picks 打拳_2 or
                            // 打拳_3.
                            if (first)
                            {
                                GameCenter.instance.Shake_Camera();
                                if (Vector2.Distance(M_Transform.position, SpawnPos.position) > 5)
                                {
                                    GameCenter.instance.PutObject(GameCenter.instance.GetObject_Preload_Name("ScanExplosion", M_Transform.position, Quaternion.identity), 2);

                                    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3($"打拳_{UnityEngine.Random.Range(2,4)}", UnityEngine.Camera.main.transform.position);
                                }
                                first = false;

                            }

                        }
                    })).OnComplete(()=> {
                        MyAnimator.Play($"Run", 0, 0);
                        // When the 0.3 seconds end, the car returns to SpawnPos over 0.1 seconds.
                        M_Transform.DOMove(SpawnPos.position,0.1f);
                    });
                    
                    
                    break;
                default:
                    MyAnimator.Play("Destroy", 0, 0);
                    break;
            }
        }
    }
    public void GetHurt()
    {
        MyAnimator.Play("GetHurt");

    }
    public void Run()
    {
        MyAnimator.Play("Change");
        // Disables this phase's car, enables Player2, shows its on-screen controls and sets the
        // map speed to 3.5.
        GameCenter.instance.Player.enabled =false;
        GameCenter.instance.Player2.enabled =true;
        GameCenter.instance.Player2.AndroidControl.SetActive(true);
        GameCenter.instance.mapSpawn.MapSpeed = 3.5f;
        
        M_Transform.DOMoveY(M_Transform.position.y + 0.79f,1);
    }




    private void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.name)
        {
            case "石头":
                // At Player2's default Health of 1000, one hit of -1000 brings it to 0 and
                // triggers its game over.
                GameCenter.instance.Player2.Dodelta(-1000);
                MyAnimator.Play($"trip_{UnityEngine.Random.Range(1, 3)}");
                break;
            case "水":
                MyAnimator.Play("Water");
                break;
            case "悬崖":
                GameCenter.instance.Player2.Dodelta(-1000);
                MyAnimator.Play("pit");
                break;
        }
        // Runs on every trigger entry, including names not listed above.
        GameCenter.instance.Shake_Camera();
    }
}
