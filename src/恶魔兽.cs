using UnityEngine;

/// <summary>
/// The enemy of the second stage. It walks to Player2 and hits it every AttackCd seconds while in reach.
/// </summary>
public class 恶魔兽 : ObjBase
{
    [SerializeField]
    private UnityEngine.Animator MyAnimator;
    [SerializeField]
    private float BaseHealth = 200;
    [SerializeField]
    private float damage = -100;
    [SerializeField]
    private float MoveSpeed = 2;
    [SerializeField]
    private float reach = 0.2f;
    [SerializeField]
    private float AttackCd = 2;

    private float Health;
    private float attackTime;

    /// <summary>
    /// Fresh health for a new wave: BaseHealth at level 0, one BaseHealth more for each level.
    /// </summary>
    public void EmsInit(int level)
    {
        Health = BaseHealth * (level + 1);
        attackTime = AttackCd;
    }
    /// <summary>
    /// Adds the signed damage. Returns true while still alive; a kill lowers the enemy count so the
    /// next wave can come, puts this enemy back in the pool and returns false.
    /// </summary>
    public bool GetAttack(float damage)
    {
        Health += damage;
        if (Health > 0)
        {
            MyAnimator.Play("hurt", 0, 0);
            return true;
        }
        GameCenter.instance.mapSpawn.恶魔兽数量--;
        GameCenter.instance.PutObject(M_Gameobjct);
        return false;
    }
    private void Update()
    {
        var player = GameCenter.instance.Player2;
        if (Health <= 0 || !player.Alive() || !player.enabled)
        {
            return;
        }
        float x = player.M_Transform.position.x - M_Transform.position.x;
        if (Mathf.Abs(x) > reach)
        {
            M_Transform.Translate(Vector3.right * Mathf.Sign(x) * MoveSpeed * Time.deltaTime);
        }
        else if ((attackTime -= Time.deltaTime) <= 0)
        {
            attackTime = AttackCd;
            MyAnimator.Play("attack", 0, 0);
            // A hit that lands while Player2 is attacking does no damage.
            if (!player.GetAttack(M_Transform.position))
            {
                player.Dodelta(damage);
            }
        }
    }
}
