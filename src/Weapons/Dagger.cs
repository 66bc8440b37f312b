/*
 * Dagger weapon data whose fields hide Weapon's same-named fields.
 */
using UnityEngine;

namespace Weapons
{
    [System.Serializable]
    public class Dagger : Weapon
    {
        public float damage = 10f;
        public float speed = 200f;
    }
}
