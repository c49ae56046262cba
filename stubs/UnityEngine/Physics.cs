// Stand-in for Unity's engine (UnityEngine): Physics. Nothing is simulated, so rays hit nothing.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2) { }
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
