/*
 * Sword weapon data whose fields hide Weapon's same-named fields.
 */
using UnityEngine;

namespace Weapons
{
	[System.Serializable]
    public class Sword : Weapon
    {
        public float damage = 50f;
        public float speed = 100f;
    }
}
