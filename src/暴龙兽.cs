/*
 * Ruins any obstacle whose collider name contains 石头, and shakes the camera on every trigger
 * entry.
 */
using UnityEngine;

public class 暴龙兽:ObjBase
{
    [SerializeField]
    private UnityEngine.Animator MyAnimator;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.Contains("石头"))
        {
            other.GetComponent<obstacle>().Ruin();
        }
        GameCenter.instance.Shake_Camera();

    }

}
