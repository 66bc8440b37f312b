/*
 * Base weapon data holding a damage value and a speed value, both with defaults.
 */
using UnityEngine;

namespace Weapons
{
    [System.Serializable]
    public class Weapon
    {
        public float damage = 50f;

        public float speed = 100f;
    }
}
