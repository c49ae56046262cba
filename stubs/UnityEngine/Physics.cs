// Stand-in for Unity's engine (UnityEngine): Physics. Each collider is its axis-aligned world
// bounds; nothing moves under physics. A ray hits the nearest enabled collider of an active object
// on a layer in the mask (not one it starts inside, as in Unity); each frame, two enabled colliders
// of active objects, one a trigger, that come to overlap send OnTriggerEnter to both objects' scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (var c in Enabled())
            {
                float d;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Enter(ray, c.bounds, out d) && d <= nearest) { nearest = d; hitInfo.collider = c; }
            }
            return hitInfo.collider != null;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2) { }

        static Collider[] Enabled()
        {
            Collider.all.RemoveAll(c => c.destroyed);
            return Collider.all.Where(c => c.enabled && !c.gameObject.asset && c.gameObject.activeInHierarchy).ToArray();
        }

        // The slab test: where the ray enters the box, if it starts outside it.
        static bool Enter(Ray ray, Bounds b, out float enter)
        {
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            float exit = float.PositiveInfinity;
            enter = 0f;
            if (b.Contains(ray.origin)) return false;
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit;
        }

        // Called by the frame loop before Update, where Unity runs its physics step.
        internal static void SendTriggers()
        {
            var cs = Enabled();
            var bounds = cs.Select(c => c.bounds).ToArray();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    Bounds a = bounds[i], b = bounds[j];
                    if (!(cs[i].isTrigger || cs[j].isTrigger) || a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    var pair = Tuple.Create(cs[i], cs[j]);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    EngineHost.Send(cs[i].gameObject, "OnTriggerEnter", cs[j]);
                    EngineHost.Send(cs[j].gameObject, "OnTriggerEnter", cs[i]);
                }
            touching = now;
        }
    }

    // Layer names as the project's settings hold them: Unity's built-in ones, and each other name
    // gets the next free user layer (8 to 31) the first time it is asked for.
    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly System.Collections.Generic.List<string> s_UserNames = new System.Collections.Generic.List<string>();

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        public static int NameToLayer(string layerName)
        {
            int i = System.Array.IndexOf(s_Names, layerName);
            if (i >= 0) return i;
            lock (s_UserNames)
            {
                i = s_UserNames.IndexOf(layerName);
                if (i < 0)
                {
                    if (string.IsNullOrEmpty(layerName) || s_UserNames.Count >= 24) return -1;
                    s_UserNames.Add(layerName);
                    i = s_UserNames.Count - 1;
                }
                return 8 + i;
            }
        }
    }
}
