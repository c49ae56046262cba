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

        panel.SoundToggleButton.gameObject.SendMessage("OnClick");

        Assert.Equal(!before, PlayerSettings.GetInstance().UseBgSound);
        var label = panel.SoundToggleButton.transform.Find("label").GetComponent<UILabel>();
        Assert.Equal(before ? "Off" : "On", label.text);
    }
}
