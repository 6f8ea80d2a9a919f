// Stand-in for the step of Unity's 2D physics engine: moves dynamic bodies, then sends
// OnTrigger(Enter|Stay|Exit)2D and OnCollision(Enter|Stay|Exit)2D for overlapping collider pairs.
// Runs after each FixedUpdate, unless the game drove the step itself with Physics2D.Simulate this
// frame or the last one (the project's script simulation mode).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class PhysicsWorld2D
    {
        // Colliders within this distance touch (Unity's default contact offset).
        const float ContactOffset = 0.01f;

        internal static int scriptFrame = -10;

        // Pairs touching after the last step, keyed with the lower instance id first; the value says trigger.
        static Dictionary<(Collider2D, Collider2D), bool> touching = NewPairs();

        // Pairs compare by reference: a destroyed collider equals null under Unity's ==.
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            }

            public int GetHashCode((Collider2D, Collider2D) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        static Dictionary<(Collider2D, Collider2D), bool> NewPairs()
        {
            return new Dictionary<(Collider2D, Collider2D), bool>(new PairComparer());
        }

#pragma warning disable CA2255 // runs when the Stubs assembly loads, to hook the frame loop
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Install()
        {
            Host.FixedUpdated += OnFixedUpdated;
            Host.Resetting += OnResetting;
        }

        static void OnFixedUpdated()
        {
            if (Time.frameCount - scriptFrame <= 1) return;
            Step(Time.fixedDeltaTime);
        }

        static void OnResetting()
        {
            scriptFrame = -10;
            touching = NewPairs();
        }

        internal static void Step(float step)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb) rb.Integrate(step);
            }

            var colliders = Physics2D.Candidates(~0);
            var bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                // A static body counts as none.
                Rigidbody2D body = colliders[i].collider.AttachedBody();
                bodies[i] = body != null && body.bodyType != RigidbodyType2D.Static ? body : null;
            }

            var now = NewPairs();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    Collider2D a = colliders[i].collider, b = colliders[j].collider;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Collisions need a dynamic body, or a kinematic one with full contacts, on one side; triggers any body.
                    if (!trigger && !Contacts(ra) && !Contacts(rb)) continue;
                    if (!colliders[i].shape.Overlaps(colliders[j].shape, ContactOffset)) continue;
                    now[Key(a, b)] = trigger;
                }
            }

            var previous = touching;
            touching = now;
            foreach (var pair in previous)
            {
                if (!now.TryGetValue(pair.Key, out bool trigger) || trigger != pair.Value)
                {
                    Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
                }
            }
            foreach (var pair in now)
            {
                bool stays = previous.TryGetValue(pair.Key, out bool trigger) && trigger == pair.Value;
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, stays ? "Stay" : "Enter");
            }
        }

        static bool Contacts(Rigidbody2D rb)
        {
            return rb != null && (rb.bodyType == RigidbodyType2D.Dynamic || rb.useFullKinematicContacts);
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            SendTo(a, b, trigger, phase);
            SendTo(b, a, trigger, phase);
        }

        // The message goes to the collider's object and, when the body sits on a parent, to the body's object too.
        static void SendTo(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            // An object that was destroyed or deactivated has no script to tell.
            if (!self || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (!trigger)
            {
                arg = new Collision2D
                {
                    other = other,
                    contactPoints = new[] { new ContactPoint2D { point = ContactPoint(self, other) } },
                };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = self.AttachedBody();
            if (body && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The middle of the overlap of the two colliders' boxes.
        static Vector2 ContactPoint(Collider2D self, Collider2D other)
        {
            Shape2D a = self.GetShape(), b = other ? other.GetShape() : null;
            if (a == null || b == null) return self.transform.position;
            float x0 = System.Math.Max(a.min.x, b.min.x), x1 = System.Math.Min(a.max.x, b.max.x);
            float y0 = System.Math.Max(a.min.y, b.min.y), y1 = System.Math.Min(a.max.y, b.max.y);
            return new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
        }
    }
}
