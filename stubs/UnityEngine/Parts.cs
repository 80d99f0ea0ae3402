// A plain stand-in for the Unity engine, written for the scripts in src/: camera, audio, rendering,
// particles, navigation, UI and TextMesh Pro, each in its plainest working form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The screen is 1920 x 1080; rays and screen points are those of an orthographic camera.
    public class Camera : Behaviour
    {
        public const float Width = 1920, Height = 1080;
        public bool orthographic;
        public float orthographicSize = 5f;

        public static Camera main => Engine.All<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 p)
        {
            float h = orthographicSize, w = h * Width / Height;
            Vector3 offset = new Vector3((p.x / Width * 2 - 1) * w, (p.y / Height * 2 - 1) * h, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }

        internal Vector2 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = orthographicSize, w = h * Width / Height;
            return new Vector2((local.x / w + 1) * Width / 2, (local.y / h + 1) * Height / 2);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam.WorldToScreenPoint(worldPoint);
    }

    public class AudioClip : Object { }

    // Nothing plays: Play and PlayOneShot print "sound NAME", as a speaker would be heard.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public void Play() { if (clip != null) Console.WriteLine("sound " + clip.name); }
        public void Stop() { }
        public void PlayOneShot(AudioClip c) { if (c != null) Console.WriteLine("sound " + c.name); }
    }

    public class Material : Object { }
    public class Texture2D : Object { }
    public class MeshRenderer : Component { public Material material; }

    public struct ParticleCollisionEvent { public Component colliderComponent; }

    // Plays from the start; each physics step while it plays, its particles meet the first collider
    // ahead along its forward and its object gets OnParticleCollision.
    public class ParticleSystem : Component
    {
        bool playing = true;
        Collider struck;
        public bool isPlaying => playing;
        public void Stop() => playing = false;

        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            if (struck != null && struck.gameObject == other) events.Add(new ParticleCollisionEvent { colliderComponent = struck });
            return events.Count;
        }

        internal void Emit()
        {
            if (!playing) return;
            struck = null;
            float best = float.PositiveInfinity;
            foreach (Collider c in Physics.Live().Where(c => c.gameObject != gameObject))
                if (Physics.Sweep(c, transform.position, transform.forward, 0f, false, out float t, out _) && t >= 0 && t < best)
                { best = t; struck = c; }
            if (struck != null) Engine.Send(gameObject, "OnParticleCollision", struck.gameObject);
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit { public Vector3 position; }

    public static class NavMesh
    {
        // The whole floor is walkable: a point samples to itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    // Walks straight toward its destination at speed, staying at its own height.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        Vector3 target;
        bool hasPath;

        public Vector3 destination { get => target; set { target = value; hasPath = true; } }

        Vector3 Flat(Vector3 p) => new Vector3(p.x, transform.position.y, p.z);
        public float remainingDistance => hasPath ? Vector3.Distance(Flat(target), transform.position) : 0f;

        internal void Move(float dt)
        {
            if (!hasPath || !enabled) return;
            Vector3 d = Flat(target) - transform.position;
            float step = speed * dt;
            transform.position += d.magnitude <= step ? d : d.normalized * step;
        }

        // True when a static collider (on an object without a Rigidbody) lies between the agent and the target.
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            Vector3 from = transform.position + Vector3.up, d = Flat(targetPosition) - transform.position;
            hit = new NavMeshHit { position = targetPosition };
            foreach (Collider c in Physics.Live().Where(c => !c.isTrigger && c.attachedRigidbody == null))
                if (Physics.Sweep(c, from, d, 0f, true, out float t, out _) && t >= 0 && t < 1)
                {
                    hit.position = from + d * t;
                    return true;
                }
            return false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour { public bool interactable = true; }
    public class Slider : Behaviour { public float value; }
    public class Image : Behaviour { public Color color = new Color(1, 1, 1, 1); }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
    public class TMP_Dropdown : Behaviour { public int value { get; set; } }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
