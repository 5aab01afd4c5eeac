/*
 * Pickup that multiplies the built-up GameController.Damage by 1.5 and truncates, so 7 becomes 10.
 */
using Script;
using UnityEngine;

public class BuffX : Buff
{
    protected override void AddBuff()
    {
        var damage = FindAnyObjectByType<GameController>().Damage;
        FindAnyObjectByType<GameController>().Damage = (int)(damage * 1.5f);
    }
}
