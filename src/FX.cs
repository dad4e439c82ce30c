/*
 * Pooled effect that plays a named sound and fires its inspector events on every enable. AddForce
 * pops it from zero scale to 0.17 and flings it with a random upward push.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class FX : ObjBase
{
    public UnityEvent OnEnable_Function;
    [SerializeField]
    private Rigidbody2D M_rigidbody2D;
    public string BeginSound;
    private void OnEnable()
    {
        MasterAudio.PlaySound(BeginSound);
        OnEnable_Function.Invoke();
    }

    public void AddForce()
    {
        M_Transform.localScale = Vector3.zero;
        M_Transform.DOScale(0.17f, 0.2f);
        M_rigidbody2D.AddForce(new Vector2(Random.Range(-200, 200), Random.Range(100, 300)));
    }
}
