// Stand-in for NGUI (the UI library): the controls (UIButton, UIToggle, UIPopupList, UISlider,
// UIProgressBar, UIInput, UIPlayAnimation). Written from the game's callers. Input reaches them as
// NGUI delivers it, an OnClick message sent to their GameObject; they keep their value and run
// their EventDelegate lists. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButton : UIWidgetContainer
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> AEMFAPFKADG { get { return onClick; } }
    public bool CJPPPEFGLJB;
    public bool IsActiveBounce;
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;

    [SerializeField] bool mEnabled = true;
    [SerializeField] string mNormalSprite;

    // A disabled button ignores clicks.
    public bool isEnabled { get { return mEnabled; } set { mEnabled = value; } }

    // The sprite shown in the normal state: the UISprite on the button shows it.
    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite s = GetComponent<UISprite>();
            if (s != null) s.spriteName = value;
        }
    }

    void OnClick()
    {
        if (enabled && isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> BHPEEKGDBCL { get { return onChange; } }
    public bool PGKFCILHKEF { get { return value; } set { this.value = value; } }

    [SerializeField] bool mValue;

    // Setting a new value runs onChange.
    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }
}

public class UIPopupList : UIWidgetContainer
{
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> BHPEEKGDBCL { get { return onChange; } }
    public string PGKFCILHKEF { get { return value; } set { this.value = value; } }
    public List<string> LPDMBEBHKKN = new List<string>();

    [SerializeField] string mValue;

    // Setting a new value runs onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField] float mValue;

    // Kept within 0..1.
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
    public float PGKFCILHKEF;

    // Plain spelling callers use for value.
    public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIPlayAnimation : MonoBehaviour
{
    // Animation clips are art, which is not here: there is nothing to play.
    public void Play(bool forward, bool onlyIfDifferent) { }
}
