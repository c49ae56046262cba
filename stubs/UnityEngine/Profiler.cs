// Stand-in for Unity's engine (UnityEngine): Profiler and QualitySettings, as a player without a
// profiler and with the default quality levels answers.
namespace UnityEngine
{
    public static class Profiler
    {
        public static int GetRuntimeMemorySize(Object o)
        {
            var t = o as Texture;
            return t != null ? t.width * t.height * 4 : 0;
        }
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
