/*
 * Caches its Transform and GameObject in serialized fields; Init fills them from the component
 * itself.
 */
using UnityEngine;

public class ObjBase : MonoBehaviour
{
    [SerializeField] Transform m_transform;
    [SerializeField] GameObject m_gameobjct;
    public Transform M_Transform { get => m_transform; }
    public GameObject M_Gameobjct { get => m_gameobjct; }
    public virtual void Init() {
        m_transform = transform;
        m_gameobjct = gameObject;
    }




}
