/*
 * Target circle whose health is set at Start, 2 for exact red and 1 otherwise, and saved as
 * MaxHealth. Each frame it pushes Color to its SpriteRenderer and destroys itself at zero health.
 */
using UnityEngine;

namespace Script
{
    public class Circle : MonoBehaviour
    {
        public float Width;
        public Color Color;
        public int Health;
        public int MaxHealth;
        public int FDamage = -1;

        private void Start()
        {
            Health = 1;

            if (Color == Color.red)
                Health = 2;

            MaxHealth = Health;
        }

        /// <summary>
        /// FDamage keeps only the first value passed; -1 means nothing has been recorded yet.
        /// </summary>
        public void SetFirstDamage(int fd)
        {
            if (FDamage == -1)
                FDamage = fd;
        }

        private void Update()
        {
            GetComponent<SpriteRenderer>().color = Color;

            if (Health <= 0)
                Destroy(gameObject);
        }
    }
}
