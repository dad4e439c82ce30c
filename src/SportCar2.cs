/*
 * Controls the second-phase fighter. Start binds Move, Jump, the J combo and the K summon to the
 * shared input actions. Update moves the car, keeps its shadow on the ground below and counts down
 * both summon cooldowns. Each Attack call during a swing can hit at most one enemy, and
 * SetAttackFalse ends the swing. GetAttack and SetGetAttackFalse bracket the hurt state, which
 * blocks new attacks until it is cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic;
using System.Collections.Generic;
using DG.Tweening;
public class SportCar2 : ObjBase
{
    private float 暴龙兽CD = 0;
    private float 加鲁鲁兽CD = 0;
    public GameCenter.NormalAction OnPlayerMove =()=> { };
    [SerializeField]
    private float Health = 1000;

    private bool isDie;

    private float damage = -100;

    [SerializeField]
    private float JumpStrenth=100;

    private int attackid = 1;

    /// <summary>
    /// Holds one slot, so each Attack call can register at most one collider.
    /// </summary>
    private Collider2D[] attackjudge =new Collider2D[1];


    [SerializeField]
    private float CallCd = 10;

    /// <summary>
    /// Holds the objects already hit in the current swing. SetAttackFalse clears it, so each swing
    /// damages an object once.
    /// </summary>
    private List<GameObject> attacked = new List<GameObject>();

    [SerializeField]
    private float attackrange=0.5f;
    public GameObject AndroidControl;
    [SerializeField]
    private Vector3 FootOffset;
    [SerializeField]
    private UnityEngine.Animator MyAnimator;
    public Rigidbody2D rigidbody2D;
    [SerializeField]
    private Transform shadow;
    [SerializeField]
    private Transform attackPos;
    [SerializeField]
    private 召唤器 召唤_;
    public GameObject 白光;

    public Slider HealthBar;
    public bool Alive()
    {
        return Health > 0;
    }
    public void Dodelta(float health)
    {
        Health += health;
        // The slider value is Health over 1000, e.g. 750 shows 0.75.
        HealthBar.value = Health / 1000;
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

    public Transform getattackpos;
    public void SetGetAttackFalse()
    {
        getatttacking = false;
    }
    public void SetAttackFalse()
    {
        attacking = false;
        attacked.Clear();
    }

    [SerializeField]
    private float MoveSpeed;
    private UnityEngine.InputSystem.InputAction inputactionl;
    private void Start()
    {
        inputactionl = GameCenter.instance.playerinput.Player.Move;
        GameCenter.instance.playerinput.Player.Jump.started += (a) =>
        {
            rigidbody2D.AddForce(Vector2.up * JumpStrenth);
            MyAnimator.Play("jump");

        };
        GameCenter.instance.playerinput.Player.J.started += (a) =>
        {
            if (!attacking && !getatttacking)
            {
                attacking = true;
                // The post-increment plays the current number and then advances. After attack_3
                // the counter becomes 4 and is reset to 1, so the combo cycles 1, 2, 3.
                MyAnimator.Play($"attack_{attackid++}");
                if (attackid > 3)
                {
                    attackid = 1;

                }

            }
        };
        GameCenter.instance.playerinput.Player.K.started += (a) => {
            // 暴龙兽 takes priority: the other summon is used only while 暴龙兽 is cooling down. Both
            // summons use the same CallCd.
            if (暴龙兽CD <= 0||加鲁鲁兽CD<=0)
            {

                if (暴龙兽CD <= 0)
                {
                    GameCenter.instance.GetObject(Fx[2], Spawn兽pos.position, Quaternion.identity);
                    暴龙兽CD = CallCd;

                }
                else
                {
                    GameCenter.instance.GetObject(Fx[3], Spawn兽pos.position, Quaternion.identity);
                    加鲁鲁兽CD = CallCd;

                }
                // A white flash, hidden again after 0.1 seconds.
                白光.SetActive(true);
                GameCenter.instance.AddTimingAction(0.1f, null, () => {
                    白光.SetActive(false);
                });
            }
        };
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Touching a layer 3 collider plays standrun, unless a swing is in progress.
        if (other.gameObject.layer == 3)
        {
            if (attacking) return;

            MyAnimator.Play("standrun");

        }
    }
    private void PlayerMove()
    {
        if (!attacking)
            M_Transform.Translate(inputactionl.ReadValue<Vector2>() * Time.deltaTime * MoveSpeed);
    }

    private bool attacking;
    private bool getatttacking;
    public bool GetAttack(Vector3 attackpos)
    {
        if (!getatttacking)
        {
            // Returns true, with no hurt reaction, while an attack is playing.
            if (attacking)
            {
                return true;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySound("打铁");
            MyAnimator.Play("getattack");
            getatttacking = true;
            // Example: an attacker 3 units to the left gives x = -3 and sign -1, so the target is
            // position.x - 3. An attacker more than 0.2 units to the right sets x to 0, so the car
            // stays in place.
            float x = attackpos.x - M_Transform.position.x;
            float sign = Mathf.Sign(x);
            if (x > 0.2f)
            {
                x = 0;
            }
            M_Transform.DOMoveX(M_Transform.position.x - sign * x, 0.5f);
            return false;
        }
        return false;
    }
    public void Attack()
    {
        // The loop below treats null as no hit, so the slot is cleared first.
        for (int i = 0; i < attackjudge.Length; i++)
        {
            attackjudge[i] = null;
        }
        // Layer mask 64 selects layer 6 only, the same mask jialu searches.
        Physics2D.OverlapCircleNonAlloc(attackPos.position, attackrange, attackjudge, 64);

        for (int i = 0; i < attackjudge.Length; i++)
        {
            if (attackjudge[i] != null && !attacked.Contains(attackjudge[i].gameObject))
            {
                // The enemy's return value picks the effect: true gives Fx[0] with Lagframe(0.05,
                // 0), and false gives Fx[1] with Lagframe(0.2, 0.1).
                bool fx = attackjudge[i].GetComponent<恶魔兽>().GetAttack(damage);
                attacked.Add(attackjudge[i].gameObject);
                if (fx)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("打拳");
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject(Fx[0], attackPos.position, Quaternion.identity),1);
                    GameCenter.instance.Lagframe(0.05f, 0);
                }
                else
                {
                    // With int bounds, Random.Range(2, 3) always returns 2.
                    DarkTonic.MasterAudio.MasterAudio.PlaySound($"打拳_{UnityEngine.Random.Range(2, 3)}", 1, default, default, default, default);
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject(Fx[1], attackPos.position, Quaternion.identity), 1);
                    GameCenter.instance.Lagframe(0.2f, 0.1f);
                }
            }
        }
    }
    public List<GameObject> Fx;


    public Transform Spawn兽pos;
    public void PassGame()
    {
        // Slides 30 units right over 5 seconds, then shows the pass UI.
        M_Transform.DOMoveX(M_Transform.position.x+30, 5).OnComplete(() =>
        {
            GameCenter.instance.UIFUNCTION_GamePass();
        });

    }
    private void Update()
    {
        PlayerMove();
        UpdateShadow();
        // Cooldowns may end slightly below zero. The K handler treats any value at or below 0 as
        // ready.
        if (暴龙兽CD > 0)
        {
            暴龙兽CD -= Time.deltaTime;
        }
        if (加鲁鲁兽CD > 0)
        {
            加鲁鲁兽CD -= Time.deltaTime;
        }
    }



    private void UpdateShadow()
    {
        // Mask 8 selects layer 3. If nothing is hit within 10 units, the shadow stays where it
        // was.
        RaycastHit2D hit = Physics2D.Raycast(M_Transform.position, Vector2.down, 10, 8);

        if (hit.collider)
            shadow.position = hit.point + Vector2.up * 0.3f;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color= Color.red;
        Gizmos.DrawWireSphere(attackPos.position, attackrange);
    }

    public void PlaySound(string name)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(name);
    }
}
