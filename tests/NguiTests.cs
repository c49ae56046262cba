using UnityEngine;
using Xunit;

public class NguiTests
{
    // PausePanel.Awake registers its handler on each button with GameObjectHelper.MakeEventDelegate;
    // NGUI delivers a tap as OnClick sent to the button's object.
    [Fact]
    public void ClickOnSoundToggleReachesThePausePanelHandler()
    {
        EngineHost.Reset();
        var panel = EngineHost.MakePlaceholder("PausePanel").AddComponent<PausePanel>();
        EngineHost.Frame();
        bool before = PlayerSettings.GetInstance().UseBgSound;
        var label = panel.SoundToggleButton.transform.Find("label").GetComponent<UILabel>();

        // Two clicks: each flips the setting and its label, and the stored setting ends as it was.
        panel.SoundToggleButton.gameObject.SendMessage("OnClick");
        Assert.Equal(!before, PlayerSettings.GetInstance().UseBgSound);
        Assert.Equal(before ? "Off" : "On", label.text);
        panel.SoundToggleButton.gameObject.SendMessage("OnClick");
        Assert.Equal(before, PlayerSettings.GetInstance().UseBgSound);
        Assert.Equal(before ? "On" : "Off", label.text);
    }
}
