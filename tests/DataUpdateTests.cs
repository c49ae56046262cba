/*
 * A loopback HttpListener serves a changed mission file and tutorial file on a background thread
 * and records every path asked for. The data folder is seeded with 0.9.0 copies before
 * Program.Boot. After launch the test checks for the served text in the saved files, in
 * UpdateModule and on the daily mission board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The load fetches the tutorial and the missions from the server when UpdateInfo's version is newer
// than the saved files' (the shipped UpdateInfo, even in the local load).
public class DataUpdateTests
{
    /// <summary>
    /// Four levels up from the test binary's folder, then Resources/Data.
    /// </summary>
    static readonly string Shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "Resources", "Data");

    [Fact]
    public void OlderSavedTutorialAndMissionsAreReplacedByTheServersAndTheBoardShowsThem()
    {
        string shipped = File.ReadAllText(Path.Combine(Shipped, "MissionInfo.xml"));
        // Challenge 7 instead of 3 makes the board text differ from the shipped file's, so
        // "Complete 7 daily missions" proves the served file was shown.
        string mission = shipped.Replace("challenge=\"3\"", "challenge=\"7\"");
        string tutorial = File.ReadAllText(Path.Combine(Shipped, "TutorialInfo.xml")) + "<!-- from the server -->";
        var files = new Dictionary<string, string> {
            { "/QuaviZo/data/mission/MissionInfo_1.0.0.xml", mission }, { "/QuaviZo/data/tutorial/TutorialInfo_1.0.0.xml", tutorial } };
        var asked = new List<string>();

        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        // Port 0 lets the OS pick a free loopback port. The port number is read and the listener
        // released so HttpListener can take it.
        string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(url + "/");
        server.Start();
        new Thread(() => {
            try {
                while (true) {
                    HttpListenerContext c = server.GetContext();
                    lock (asked) asked.Add(c.Request.Url.AbsolutePath);
                    // Known paths answer 200 with UTF-8 text; any other path gets an empty 404.
                    byte[] body = files.TryGetValue(c.Request.Url.AbsolutePath, out string text) ? System.Text.Encoding.UTF8.GetBytes(text) : new byte[0];
                    c.Response.StatusCode = body.Length > 0 ? 200 : 404;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            } catch (Exception) { }  // the listener stopped
        }) { IsBackground = true }.Start();

        try {
            string data = Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(data);
            // Lowering the saved version to 0.9.0 makes UpdateInfo's version newer, which is what
            // triggers the download.
            File.WriteAllText(Path.Combine(data, "MissionInfo.xml"), shipped.Replace("ver=\"1.0.0\"", "ver=\"0.9.0\""));
            File.WriteAllText(Path.Combine(data, "TutorialInfo.xml"), "<Data ver=\"0.9.0\"/>");
            Fresh.Process();
            Program.Boot(data, url);
            Fresh.UntilLaunched();
            EngineHost.Run(5f);

            // Every path the game asked for must be one of the two served files.
            lock (asked) Assert.Subset(new HashSet<string>(asked), new HashSet<string>(files.Keys));
            Assert.Equal(mission, File.ReadAllText(Path.Combine(data, "MissionInfo.xml")));
            Assert.Equal(mission, UpdateModule.Instance.MissionInfoXml);
            Assert.Equal(tutorial, File.ReadAllText(Path.Combine(data, "TutorialInfo.xml")));
            Program.Command("click IntroScript/DailyMissionButton");
            Assert.Equal("Complete 7 daily missions", EngineHost.FindByPath("DailyMissionModule/ListItems0/DescriptionLabel").GetComponent<UILabel>().text);
        } finally {
            // Closing the listener makes GetContext throw, which ends the server thread's loop.
            server.Close();
        }
    }
}
