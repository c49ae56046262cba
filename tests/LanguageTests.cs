using System.IO;
using UnityEngine;
using Xunit;

// The device's language chooses the texts among UpdateInfo's supported languages, English otherwise.
public class LanguageTests
{
    static void Boot(SystemLanguage language)
    {
        Fresh.Process();
        Application.systemLanguage = language;
        Program.Boot(Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName()), "http://127.0.0.1:9");
        EngineHost.Run(20f);
        // The intro's button opens the board through the module's own entry, with its missions.
        Program.Command("click IntroScript/DailyMissionButton");
    }

    static string Label(string path)
    {
        return EngineHost.FindByPath(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheDeviceLanguageChoosesTheTextsAndAnUnsupportedOneFallsBackToEnglish()
    {
        Boot(SystemLanguage.Korean);
        Assert.Equal("일일 미션 3개 완료", Label("DailyMissionModule/ListItems0/DescriptionLabel"));
        Program.Command("click DailyMissionModule/CloseButton");
        Program.Command("click IntroScript/OptionButton");
        UIPopupList list = UITopPanel.Instance.OptionPanel.LanguagePopupList;
        Assert.Equal(new[] { "English", "Korean" }, list.items);
        Assert.Equal("Korean", list.value);
        // Picking English reloads the texts in English, which the panel shows when it opens again.
        Program.Command("choose UI Root/UITopPanel/OptionPanel/LanguagePopupList English");
        Program.Command("click UI Root/UITopPanel/OptionPanel/CloseButton");
        Program.Command("click IntroScript/OptionButton");
        Assert.Equal("On", Label("UI Root/UITopPanel/OptionPanel/SoundToggleButton/label"));

        Boot(SystemLanguage.Chinese);
        Assert.Equal("English", LocalizeModule.Instance.CurrentLanguage);
        Assert.Equal("Complete 3 daily missions", Label("DailyMissionModule/ListItems0/DescriptionLabel"));
    }
}
