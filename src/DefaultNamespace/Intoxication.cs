/*
 * Holds an intoxication amount that SetValue clamps to 0 to 100, and the increase and decrease
 * helpers also pass through SetValue. The amount can be read raw, as a 0 to 1 fraction, or as a
 * whole level.
 */
using UnityEngine;
using DefaultNamespace;

namespace DefaultNamespace
{
    [System.Serializable]
    public class Intoxication
    {

        public const float MIN_VALUE = 0f;
        public const float MAX_VALUE = 100f;

        [SerializeField]
        private float value;

        public float GetProgress()
        {
            return value / MAX_VALUE;
        }
        
        public float GetValue()
        {
            return value;
        }

        public float SetValue(float newValue)
        {
            value = Mathf.Clamp(newValue, MIN_VALUE, MAX_VALUE);
            return value;
        }
        
        public float IncreaseValue(float modifier = 1f)
        {
            return SetValue(value + modifier);
        }

        public float DecreaseValue(float modifier = 1f)
        {
            return SetValue(value - modifier);
        }

        public int GetLevel()
        {
            // Floors the fraction, so a value of 50 gives level 0 and 100 gives level 1.
            return Mathf.FloorToInt(value / MAX_VALUE);
        }
    }
}
