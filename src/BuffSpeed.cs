/*
 * Pickup that raises BuffController.Speed by one, which makes the ball faster.
 */
using Script;
using UnityEngine;

public class BuffSpeed : Buff
{
    protected override void AddBuff()
    {
        BuffController.Speed += 1;
    }
}
