/*
 * Pickup that raises BuffController.Damage by one when caught.
 */
using Script;
using UnityEngine;

public class BuffDamage : Buff
{
    protected override void AddBuff()
    {
        BuffController.Damage += 1;
    }
}
