/*
 * Runs a pooled summon. It plays show, and near the end of that animation it aims its head at the
 * first enemy within 20 units (mask 64) and fires Fx[0]. After 0.6 seconds it plays back and
 * returns itself to the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class jialu : ObjBase
{
    [SerializeField]
    public AnimationCollictiones animator;
    [SerializeField]
    private List<GameObject> Fx;
    [SerializeField]
    private Transform ShootPos;
    // Start is called before the first frame update
    void Start()
    {
        animator.GotoAnimtion("show", 0, 0.15f, Animancer.FadeMode.FromStart, null, null, AppendAction: new List<Animancer.AnimancerEvent>() { new Animancer.AnimancerEvent(0.99f, () => {

            Show2();
        })}, false);
        // OnEnable runs before Start on first activation, so begin keeps the show animation from
        // starting twice. Later re-enables from the pool replay it through OnEnable.
        begin = true;
    }
    bool begin = false;
    [SerializeField]
    private Transform head;
    private void OnEnable()
    {
        if (begin)
        {
            animator.GotoAnimtion("show", 0, 0.15f, Animancer.FadeMode.FromStart, null, null, AppendAction: new List<Animancer.AnimancerEvent>() { new Animancer.AnimancerEvent(0.99f, () =>
            {
                Show2();
            })}, false);
        }
    }
    public void Show2()
    {
        Collider2D[] enemys = Physics2D.OverlapCircleAll(M_Transform.position, 20, 64);
        if (enemys.Length != 0)
        {
            // The head moves to 5 units left of and 6 above the first enemy found, and the shot
            // waits until it arrives.
            head.DOMove(enemys[0].transform.position + new Vector3(-5, 6, 0), 0.5f).OnComplete(() =>
            {
                Show();
            });
        }
        else
        {

            Show();
        }
    }
    public void Show()
    {
        // The shot is spawned at a fixed tilt of -130.582 degrees about z.
        GameCenter.instance.PutObject(GameCenter.instance.GetObject(Fx[0], ShootPos.position, Quaternion.AngleAxis(-130.582f, Vector3.forward)), 3);

        GameCenter.instance.AddTimingAction(0.6f, null, () =>
       {
           animator.GotoAnimtion("back", 0, 0.15f, Animancer.FadeMode.FromStart, () =>
           {
               GameCenter.instance.PutObject(gameObject); 
           }, null, AppendAction:null,true);
       });
    }
}
