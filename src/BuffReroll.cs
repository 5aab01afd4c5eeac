/*
 * Pickup that regenerates the circle field through GridBuilder.GenerateCircle.
 */
using Script;
using UnityEngine;

public class BuffReroll : Buff
{
    protected override void AddBuff()
    {
        FindFirstObjectByType<GridBuilder>().GenerateCircle();
    }
}
