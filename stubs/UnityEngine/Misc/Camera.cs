// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera at its transform looking along +z,
// viewing orthographicSize world units above and below its centre, over its rect of the Screen. Each
// frame, after LateUpdate, an enabled camera hands its blank image through the OnRenderImage of its
// object's enabled scripts, in order, as Unity's image effects.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // Normalized viewport rect on the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        Rect PixelRect()
        {
            Rect r = rect;
            return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
        }

        float HalfWidth()
        {
            Rect px = PixelRect();
            return px.height > 0f ? orthographicSize * px.width / px.height : 0f;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfWidth = HalfWidth();
            return new Vector3(
                halfWidth != 0f ? 0.5f + local.x / (2f * halfWidth) : 0.5f,
                orthographicSize != 0f ? 0.5f + local.y / (2f * orthographicSize) : 0.5f,
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect px = PixelRect();
            return new Vector3(px.x + v.x * px.width, px.y + v.y * px.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect px = PixelRect();
            float vx = px.width != 0f ? (position.x - px.x) / px.width : 0.5f;
            float vy = px.height != 0f ? (position.y - px.y) / px.height : 0.5f;
            var local = new Vector3((vx - 0.5f) * 2f * HalfWidth(), (vy - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    static class CameraRendering
    {
#pragma warning disable CA2255 // the stand-in engine hooks itself up when the assembly loads
        [ModuleInitializer]
        internal static void Subscribe()
        {
            Host.EndOfFrame += Render;
        }
#pragma warning restore CA2255

        static void Render()
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.enabled) continue;
                RenderTexture image = new RenderTexture();
                foreach (MonoBehaviour effect in cam.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = effect.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (m == null || !effect.isActiveAndEnabled) continue;
                    RenderTexture output = new RenderTexture();
                    try
                    {
                        m.Invoke(effect, new object[] { image, output });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    // Each effect's new blank output becomes the next effect's source whether or
                    // not it was written to, and the last one is dropped; Unity instead gives the
                    // last effect the camera's target and shows it.
                    image = output;
                }
            }
        }
    }
}
