using System;
using System.IO;
using UnityEngine;
using Xunit;

// The activity tells the AndroidManager the app's version and package at launch; once the texts
// have loaded, the manager checks the store page and offers the update when its version differs.
public class AndroidTests
{
    static GameObject UpdatePopup(string storeVersion)
    {
        string server = Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(server, "store", "apps"));
        Directory.CreateDirectory(Path.Combine(server, "QuaviZo"));
        File.WriteAllText(Path.Combine(server, "store", "apps", "details"), "<div itemprop=\"softwareVersion\">" + storeVersion + "</div>");
        File.WriteAllText(Path.Combine(server, "QuaviZo", "quavizo_verchk_android.txt"), "{\"forceUpdate\":[\"0.9.0\"]}");
        Fresh.Boot(null, new Uri(server).AbsoluteUri);
        // The check's downloads run on threads in real time.
        var until = DateTime.Now.AddSeconds(10);
        while (GameObject.Find("DownloadThreadInfo_") != null && DateTime.Now < until) EngineHost.Frame();
        return EngineHost.FindByPath("UICamera/MessageBoxSingletonObj");
    }

    [Fact]
    public void ANewerStoreVersionThanTheAppsOffersTheUpdateAndTheSameOneDoesNot()
    {
        Assert.Equal("Update", UpdatePopup("1.0.1").transform.Find("ConfirmButton/Label").GetComponent<UILabel>().text);
        Assert.Equal("1.0.0", GlobalConfig.GetInstance().AppVersion);
        Assert.Null(UpdatePopup(Program.Revision.Split('|')[0]));
    }
}
