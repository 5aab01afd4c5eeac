/*
 * Grid cell that destroys itself once Health reaches zero or below, then runs the UpdateBase hook
 * that subclasses override.
 */
using DG.Tweening;
using UnityEngine;

namespace Script
{
    public class Block : MonoBehaviour
    {
        public int X;
        public int Y;
        public int Health = 1;
        public int Buff = 0;

        void Update()
        {
            if (Health <= 0)
            {
                Destroy(gameObject);
            }
            
            // Destroy is deferred, so the hook still runs on the frame the block dies.
            UpdateBase();
        }

        public virtual void UpdateBase()
        {
            
        }
    }
}
