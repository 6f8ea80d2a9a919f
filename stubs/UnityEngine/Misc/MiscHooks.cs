// Stand-in glue for the misc UnityEngine stand-ins (Unity engine's own frame work): advances Animators and
// AudioSources each frame, ends Input's frame, and clears their static state on Host.Reset.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static partial class MiscHooks
    {
#pragma warning disable CA2255 // the stand-in engine hooks itself up when the assembly loads
        [ModuleInitializer]
        internal static void Subscribe()
        {
            Host.Updated += Updated;
            Host.EndOfFrame += Input.EndFrame;
            Host.Resetting += Resetting;
        }
#pragma warning restore CA2255

        // Animators run after Update on scaled time; audio plays in real time.
        static void Updated()
        {
            foreach (Animator anim in Object.FindObjectsOfType<Animator>())
            {
                if (anim.isActiveAndEnabled) anim.Advance(Time.deltaTime);
            }
            foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
            {
                if (source.isActiveAndEnabled) source.Advance(Time.unscaledDeltaTime);
            }
        }

        static void Resetting()
        {
            Input.Clear();
            PlayerPrefs.Clear();
            Application.Clear();
            Screen.Clear();
            Cursor.Clear();
            AudioListener.volume = 1f;
            Gizmos.color = Color.white;
        }
    }
}
