/*
 * Resets to one tenth scale each time it is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class 白光 : ObjBase
{
    public SpriteRenderer m_sprite;


    private void OnEnable()
    {
        M_Transform.localScale = Vector3.one * 0.1f;
    }
}
