// A plain stand-in for the Unity engine: values, input, chance, saved preferences and the plain components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
        public static float Abs(float value) => Math.Abs(value);
        public static int FloorToInt(float value) => (int)Math.Floor(value);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static float value => (float)random.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
    }

    /// <summary>The game's log goes to standard error; standard output is the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public enum KeyCode { E }

    /// <summary>Reads what the host set; unset reads 0 or false.</summary>
    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key); else keys.Remove(key);
        }

        internal static void Clear()
        {
            axes.Clear();
            keys.Clear();
        }
    }

    /// <summary>Saved to PlayerPrefs.txt in the working directory and read back at the next start.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> values = new Dictionary<string, int>();

        static PlayerPrefs() => Load();

        public static int GetInt(string key) => values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static void Save() => File.WriteAllLines(FileName, values.Select(pair => pair.Key + "=" + pair.Value));

        internal static void Load()
        {
            values = File.Exists(FileName)
                ? File.ReadAllLines(FileName).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                : new Dictionary<string, int>();
        }
    }

    public static class Application
    {
        /// <summary>Host-only: set once the game has quit, and the host stops.</summary>
        public static bool hasQuit { get; internal set; }

        public static void Quit() => hasQuit = true;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Game time and real time are one here: the host runs no faster or slower.</summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    /// <summary>Each body falls under gravity and moves by its velocity (mass 1); the ground is y = 0.</summary>
    public class Rigidbody2D : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force)
        {
            velocity.x += force.x * Engine.StepSeconds;
            velocity.y += force.y * Engine.StepSeconds;
        }
    }

    /// <summary>A trigger box of its size around its object.</summary>
    public class Collider2D : Component
    {
        public Vector3 size = new Vector3(1f, 1f, 0f);
    }

    /// <summary>Parameters only: no state machine.</summary>
    public class Animator : Component
    {
        Dictionary<string, int> parameters = new Dictionary<string, int>();

        public void SetBool(string parameter, bool value) => parameters[parameter] = value ? 1 : 0;
        public void SetInteger(string parameter, int value) => parameters[parameter] = value;
        public bool GetBool(string parameter) => GetInteger(parameter) != 0;
        public int GetInteger(string parameter) => parameters.GetValueOrDefault(parameter);

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.parameters = new Dictionary<string, int>(parameters);
            return copy;
        }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>A blank placeholder clip: it has only its name.</summary>
    public class AudioClip : Object { }

    /// <summary>Playing writes a line naming the clip to the log.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Sound: " + clip?.name + (loop ? " (looping)" : ""));
        }

        public void PlayOneShot(AudioClip oneShot) => Debug.Log("Sound: " + oneShot?.name);
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}
