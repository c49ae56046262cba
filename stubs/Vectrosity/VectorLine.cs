// Stand-in for the Vectrosity line-drawing library (namespace Vectrosity): VectorLine, LineType and
// Joins with the members src calls. Plain: nothing is drawn, but each line keeps its points and
// color and texture settings, and the shared canvas is a real object that can be shown and hidden.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }

    public enum Joins { Fill }

    public class VectorLine
    {
        static Canvas sharedCanvas;

        public string name;
        public readonly List<Vector2> points2;
        public Color color = Color.white;
        public float textureScale;
        public float textureOffset;
        public int layer;

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            points2 = points;
        }

        /// <summary>The canvas that all lines are drawn on, made on first use.</summary>
        public static Canvas canvas
        {
            get
            {
                if (sharedCanvas == null)
                {
                    var go = new GameObject("VectorCanvas");
                    Object.DontDestroyOnLoad(go);
                    sharedCanvas = go.AddComponent<Canvas>();
                }
                return sharedCanvas;
            }
        }

        public void SetColor(Color color) { this.color = color; }

        /// <summary>Sets the points to the closed rectangle with corners a and b (five points).</summary>
        public void MakeRect(Vector3 a, Vector3 b)
        {
            points2.Clear();
            points2.Add(new Vector2(a.x, a.y));
            points2.Add(new Vector2(b.x, a.y));
            points2.Add(new Vector2(b.x, b.y));
            points2.Add(new Vector2(a.x, b.y));
            points2.Add(new Vector2(a.x, a.y));
        }

        /// <summary>Nothing is drawn.</summary>
        public void Draw() { }

        /// <summary>Removes the lines' points; the list itself is left to the caller.</summary>
        public static void Destroy(List<VectorLine> lines)
        {
            foreach (var line in lines)
                if (line != null) line.points2.Clear();
        }
    }
}
