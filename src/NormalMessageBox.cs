/*
 * Shows a short text notice that hides itself after a delay. GetInstnace creates one persistent
 * panel from a prefab on first call and finds its Label child. ShowMessageBox activates the panel,
 * sets the text, plays its animation and schedules CloseMessageBox.
 */
using UnityEngine;

public class NormalMessageBox : MonoBehaviour
{
    static NormalMessageBox singleton = null;
    public UILabel MessageLabel;
    UIPlayAnimation UIPlayAnimationComp;

    void Awake()
    {
        UIPlayAnimationComp = gameObject.GetComponent<UIPlayAnimation>();
    }

    public static NormalMessageBox GetInstnace()
    {
        if (singleton == null)
        {
            GameObject NormarlMB = Instantiate(Resources.Load("Common/NormalMessageBox")) as GameObject;
            NormarlMB.name = "NormalMessageBox";

            singleton = NormarlMB.AddComponent<NormalMessageBox>();
            DontDestroyOnLoad(NormarlMB);

            singleton.MessageLabel = NormarlMB.transform.Find("Label").GetComponent<UILabel>();
        }

        return singleton;
    }

    public void ShowMessageBox(string message, float fadetime = 5f)
    {
        gameObject.SetActive(true);
        MessageLabel.text = message;

        UIPlayAnimationComp.Play(true, false);

        // Cancelling the earlier timer means each new message stays up for its full fadetime.
        CancelInvoke();
        Invoke("CloseMessageBox", fadetime);
    }

    public void CloseMessageBox()
    {
        gameObject.SetActive(false);
    }

    UILabel MakeLabel()
    {
        UILabel label = WidgetFactory.AddWidget<UILabel>(gameObject);

        label.name = "label";
        label.ambigiousFont = Resources.Load("Common/Fonts/CALIBRI");
        label.fontSize = 25;
        label.fontStyle = FontStyle.Normal;
        label.hasShadow = false;
        label.pivot = UIWidget.Pivot.Center;
        label.width = 300;
        label.height = 300;
        label.depth = 2000;

        return label;
    }
}
