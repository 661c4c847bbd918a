// Stand-in for the Unity engine's built-in components, UI, events and TextMeshPro, as the scripts
// in src/ use them: values are kept and read back; nothing is drawn, played or simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Component
    {
        /// <summary>The values SetBool keeps.</summary>
        public readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => values[name] = value;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>A blank placeholder for a sound.</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1;

        /// <summary>Says which clip it plays.</summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log(name + " plays " + clip);
    }

    public class Rigidbody2D : Component
    {
        public void MovePosition(Vector2 position) => transform.position = position;
    }

    public class Collider2D : Component
    {
    }

    public static class Physics2D
    {
        /// <summary>The active colliders on the mask's layers whose object lies within the radius.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Engine.objects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<Collider2D>())
                .Where(collider => Vector2.Distance(collider.transform.position, point) <= radius)
                .ToArray();
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Component
    {
        public UnityEvent onClick;
    }

    public class Image : Component
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Slider : Component
    {
        float current;
        public float maxValue = 1;

        /// <summary>Kept between 0 and maxValue.</summary>
        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, 0, maxValue);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        /// <summary>Skips listeners whose object has been destroyed.</summary>
        public void Invoke()
        {
            foreach (var call in calls.ToArray())
                if (!(call.Target is Object target && target.destroyed))
                    call();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
