/*
 * Pickup that turns on the magnet, letting the paddle catch the ball.
 */
using Script;
using UnityEngine;

public class BuffMagnit : Buff
{
    protected override void AddBuff()
    {
        BuffController.Magnit = true;
    }
}
