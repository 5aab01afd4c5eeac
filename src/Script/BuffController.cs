/*
 * Holds the speed and damage buff levels plus a Magnit flag. The setters drop any value above 10,
 * so those two levels stay at or below 10, but the public backing fields skip that check.
 */
using UnityEngine;

namespace Script
{
    public class BuffController : MonoBehaviour
    {
        public int Speed
        {
            set
            {
                if(value <= 10)
                    _speed = value;

            }
            get => _speed;
        }
        
        public int _speed = 1;
    
    
        public int Damage
        {
            set
            {
                if(value <= 10)
                    _damage = value;

            }
            get => _damage;
        }
        public int _damage = 1;
        public bool Magnit = false;

        /// <summary>
        /// Levels go to 0, below their starting value of 1.
        /// </summary>
        public void Clear()
        {
            Damage = 0;
            Speed = 0;
            Magnit = false;
        }
    }
}
