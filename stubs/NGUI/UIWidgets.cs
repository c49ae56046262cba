// Stand-in for NGUI (the UI library): the widgets (UIWidget, UILabel, UISprite, UITexture), the
// panel, the root, the scroll view and the widget-bounds helpers. Written from the game's
// callers: widgets keep their state (text, sprite, size, colour, alpha, depth); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { Center, EJGAJIGPKNH }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public Pivot pivot = Pivot.Center;

    public int NPIJMLNJFEE;
    public int BCDNFBMGNMO;
    public Vector3[] MKGFANDJGHD = new Vector3[4];
    public Transform DKJAAPPLDHC { get; set; }

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    // Sizes come from the art, which is not here: the size stays as set.
    public void MakePixelPerfect() { }
}

public class ThemeColors
{
    public enum Alignment { Center }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ResizeFreely, ResizeHeight }
    public enum NFKECNJMFKH { DGNLNFKMOOF, GIEOEGFMKKA }

    public string text = "";
    public Font trueTypeFont;
    public UIFont bitmapFont;
    public int fontSize = 16;
    public FontStyle fontStyle;
    public bool supportEncoding = true;
    public bool multiLine = true;
    public Overflow overflowMethod;
    public ThemeColors.Alignment alignment;

    public bool hasShadow;
    public bool isStaticWidth;
    public bool _hasKeyWordParsing;

    public string DHOKCLIBBPF { get { return text; } set { text = value; } }
    public Font OBCMGAGLJNH;
    public Color HPDBIJHOPOF;
    public int FCDMHINBDGE;
    public NFKECNJMFKH JBEOIHOEBEE;

    // Plain spellings callers use for the font and the font size.
    public Font font { get { return trueTypeFont; } set { trueTypeFont = value; } }
    public int _fontSize { get { return fontSize; } set { fontSize = value; } }

    // Either kind of font: a Font or a UIFont.
    public Object ambigiousFont
    {
        get { return trueTypeFont != null ? (Object)trueTypeFont : bitmapFont; }
        set { trueTypeFont = value as Font; bitmapFont = value as UIFont; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
    public string OAEKOKDLNGE;
    public int _fontSize;
    public int mAlignHorizontalOffset;
    public int mAlignVerticalOffset;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Texture EFGAKCNOLBK;
    public Material FANFFJJLICJ;
}

// A bitmap font asset; art, which is not here.
public class UIFont : Object { }

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public int depth;
    public Vector2 clipOffset;
}

public class UIRoot : MonoBehaviour
{
    // The UI is laid out in screen pixels: one UI unit per pixel.
    public static float GetPixelSizeAdjustment(GameObject go) { return 1f; }
}

public class UIScrollView : MonoBehaviour
{
    // There are no scroll bars to update.
    public void UpdateScrollbars(bool recalculateBounds) { }
}

public static class WidgetBounds
{
    // Bounds of the widgets under root (root's own included), in root's local space. A widget
    // spans width x height around its position; inactive ones count only when asked.
    public static Bounds CalculateRelativeWidgetBounds(Transform root, bool considerInactive = false)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            float hw = w.width * 0.5f, hh = w.height * 0.5f;
            Transform t = w.transform;
            foreach (Vector3 c in new[] { new Vector3(-hw, -hh), new Vector3(-hw, hh), new Vector3(hw, hh), new Vector3(hw, -hh) })
            {
                Vector3 p = root.InverseTransformPoint(t.TransformPoint(c));
                min = any ? Vector3.Min(min, p) : p;
                max = any ? Vector3.Max(max, p) : p;
                any = true;
            }
        }
        Bounds b = new Bounds(min, Vector3.zero);
        b.Encapsulate(max);
        return b;
    }

    // Grows the widget's NPIJMLNJFEE x BCDNFBMGNMO size by the drag offset, within the limits.
    public static void ResizeWidget(UIWidget w, UIWidget.Pivot pivot, float x, float y, int minWidth, int minHeight, int maxWidth, int maxHeight)
    {
        w.NPIJMLNJFEE = Mathf.Clamp(Mathf.RoundToInt(w.NPIJMLNJFEE + x), minWidth, maxWidth);
        w.BCDNFBMGNMO = Mathf.Clamp(Mathf.RoundToInt(w.BCDNFBMGNMO + y), minHeight, maxHeight);
    }

    // Moves from towards to as a spring of the given strength would over deltaTime.
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
    }
}

public static class WidgetFactory
{
    // A new child object of parent holding a widget of type T.
    public static T AddWidget<T>(GameObject parent) where T : UIWidget
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.layer = parent.layer;
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    // Nothing is drawn, so there is no geometry to rebuild.
    public static void MarkParentAsChanged(GameObject go) { }
}
