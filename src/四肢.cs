/*
 * Adds one extra Transform reference, 肢, to ObjBase.
 */
using UnityEngine;

public class 四肢 : ObjBase
{
    public Transform 肢;
}
