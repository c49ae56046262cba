// The start: does the Unity player's part for the game's scripts (../shared/DESIGN.md, "The start").
// Sets the data folder, the server address and the frame step, loads the first scene, answers the
// load of "MainScene" with the scene's own scripts on placeholder objects, runs frames and reads
// the user's input as lines on standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    // The scripts of MainScene, each on an object named as the script, in the order they wake. A
    // script that an earlier one's field already holds stays where that field put it (as the
    // scene held it under that object), e.g. BlockManager/TouchControl.
    static readonly string[] MainScene =
    {
        "LayoutManager", "IntroScript", "MainPanelScript", "UI Root/UITopPanel", "TutorialManager", "BlockManager",
        "BlockTouchControl", "BlockMakeModule", "FeverControl", "GameOverBonusCount", "DailyMissionModule",
        "PlayMissionModule", "VSManager", "VSBlockManager", "VSBlockMakeModule", "VSFeverControl", "FacebookManager",
        "FacebookPanel", "IapManager", "AchievementModule", "GachaPanel", "CrosspromotionModule", "SavePlayerDataModule",
    };

    // Objects the scene held inactive until the game's code opens them by activating them (panels
    // whose LaunchPanel or StartGame does gameObject.SetActive(true), the intro's and the heart
    // shop's PanelObject, the intro's Facebook login and new-collection marks that its Update...State
    // shows), and objects it held under another parent than the field's owner: the
    // intro's heart counter and the heart shop's widgets ("/*") under the PanelObject that opens
    // with them, the how-to-play panel beside the option panel that closes as it opens.
    static readonly string[] HeldInactive =
    {
        "MainPanelScript/ContinuePanel", "MainPanelScript/ResultPanel", "MainPanelScript/GoldShop", "MainPanelScript/ItemShop", "VSManager/matchPanel",
        "UI Root/UITopPanel/OptionPanel", "UI Root/UITopPanel/OptionPanel/HowToPlayPanel",
        "IntroScript/PanelObject", "IntroScript/HeartView/PanelObject", "FacebookManager/Panel/RewardLastweek", "IntroScript/GachaView",
        "IntroScript/CollectionView", "IntroScript/FacebookLoginMark", "IntroScript/CollectionNewMark",
    };
    static readonly string[,] HeldUnder =
    {
        { "IntroScript/HeartDisplay", "IntroScript/PanelObject" }, { "IntroScript/HeartView/*", "IntroScript/HeartView/PanelObject" },
        { "UI Root/UITopPanel/OptionPanel/HowToPlayPanel", "UI Root/UITopPanel" },
    };

    const int FramesAfterCommand = 3;
    static bool quit;
    // What the game's Android activity sends the AndroidManager at launch: "version|package".
    public static string Revision = "1.0.0|com.example.blockpuzzle";

    static int Main(string[] args)
    {
        string data = Setting(args, "--data", "GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "block-puzzle-data"));
        string server = Setting(args, "--server", "GAME_SERVER_URL", "http://127.0.0.1:9");
        string step = Setting(args, "--step", "GAME_FRAME_STEP", EngineHost.FrameStep.ToString(CultureInfo.InvariantCulture));
        string friends = Setting(args, "--friends", "GAME_FRIENDS", "");
        string db = Setting(args, "--db", "GAME_DB", DBUtil.sqlString);
        string language = Setting(args, "--language", "GAME_LANGUAGE", Application.systemLanguage.ToString());
        string version = Setting(args, "--app-version", "GAME_APP_VERSION", Revision.Split('|')[0]);
        string package = Setting(args, "--app-package", "GAME_APP_PACKAGE", Revision.Split('|')[1]);
        if (data == null || server == null || step == null || db == null || language == null || version == null || package == null || friends == null) return 2;
        SystemLanguage device;
        if (!Enum.TryParse(language, true, out device)) { Console.Error.WriteLine("no language " + language + ": " + string.Join(", ", Enum.GetNames(typeof(SystemLanguage)))); return 2; }
        // The Facebook user's friends: "ID=NAME,ID=NAME".
        foreach (string friend in friends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            Facebook.Unity.FB.Friends[friend.Split('=')[0]] = friend.Substring(friend.IndexOf('=') + 1);

        EngineHost.FrameStep = float.Parse(step, CultureInfo.InvariantCulture);
        DBUtil.sqlString = db;
        Application.systemLanguage = device;
        Revision = version + "|" + package;
        Application.QuitRequested += () => quit = true;
        if (args.Contains("--make-conf")) { Setup(data, server); return MakeConf(); }
        Boot(data, server);

        string line;
        while (!quit && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("error in '" + line + "': " + e.Message); }
        }
        EngineHost.ApplicationQuit();
        return 0;
    }

    // Remakes Resources/Data/cacheBuiltInConfCrypt2_android.bytes from Resources/Data/Conf.xml with
    // the game's own encryption and UpdateModule's own save.
    static int MakeConf()
    {
        string data = Path.Combine(EngineHost.ResourcesRoot, "Data");
        var updateInfo = new System.Xml.XmlDocument();
        updateInfo.Load(Path.Combine(data, "UpdateInfo_renewal2_android.xml"));
        string version = updateInfo.SelectSingleNode("/Data/Conf").Attributes["ver"].Value;
        UpdateModule module = UpdateModule.GetInstance();
        string content = StringUtil.ToEncrypt(File.ReadAllText(Path.Combine(data, "Conf.xml")), module.CryptKey, module.CryptIv);
        typeof(UpdateModule).GetMethod("SaveConfDataAtPersistDisk", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(module, new object[] { new QuaviZoConfData(version, content), version, false });
        File.Copy(Path.Combine(Application.persistentDataPath, "cacheBuiltInConfCrypt2_android"), Path.Combine(data, "cacheBuiltInConfCrypt2_android.bytes"), true);
        Console.WriteLine("conf " + version + " written to " + Path.Combine(data, "cacheBuiltInConfCrypt2_android.bytes"));
        return 0;
    }

    static void Setup(string data, string server)
    {
        Directory.CreateDirectory(data);
        Application.persistentDataPath = Path.GetFullPath(data);
        GlobalConfig.ServerBaseUrl = server.TrimEnd('/');
        if (!Directory.Exists(EngineHost.ResourcesRoot))
            EngineHost.ResourcesRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "Resources");
        EngineHost.SceneLoader = LoadScene;
    }

    // What the Unity player does at launch: the data folder and the first scene, then a second of frames.
    public static void Boot(string data, string server)
    {
        Setup(data, server);
        EngineHost.MakePlaceholder("LoadingPage").AddComponent<LoadingPage>();
        EngineHost.Frame();
        GameObject.Find("AndroidManager").SendMessage("SetCurrentRevision", Revision);
        EngineHost.Run(1f);
    }

    static string Setting(string[] args, string option, string variable, string fallback)
    {
        int i = Array.IndexOf(args, option);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        if (i >= 0) { Console.Error.WriteLine(option + " needs a value"); return null; }
        return Environment.GetEnvironmentVariable(variable) ?? fallback;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame();
    }

    static void LoadScene(string name)
    {
        if (name != "MainScene") { Console.WriteLine("scene " + name + " has no objects here"); return; }
        var built = new System.Collections.Generic.List<GameObject>();
        foreach (string entry in MainScene)
        {
            // "Parent/Script": the scene held that script under a parent object.
            string parent = entry.Contains("/") ? entry.Substring(0, entry.LastIndexOf('/')) : null;
            string script = entry.Substring(entry.LastIndexOf('/') + 1);
            var type = typeof(LoadingPage).Assembly.GetType(script);
            if (type == null) { Console.WriteLine("MainScene: no script " + script); continue; }
            var held = UnityEngine.Object.FindObjectsOfTypeIncludingAssets(type).OfType<Component>().FirstOrDefault();
            if (held != null) { Console.WriteLine("MainScene: " + script + " is at " + PathOf(held.transform)); continue; }
            // Built inactive, so that no script wakes before the scripts its fields hold exist.
            var g = EngineHost.MakePlaceholder(script);
            g.SetActive(false);
            if (parent != null) g.transform.SetParent((EngineHost.FindByPath(parent) ?? EngineHost.MakePlaceholder(parent)).transform, false);
            g.AddComponent(type);
            built.Add(g);
        }
        MetaSceneValues(built);
        RoundSceneValues(built);
        // The versus score cards held their lead mark's label under ContentRoot.
        foreach (var card in built.SelectMany(g => g.GetComponentsInChildren<VSUserUI>(true))) card.ContentRoot.transform.Find("label").GetComponent<UILabel>();
        // The how-to-play list's page cells.
        foreach (var list in built.SelectMany(g => g.GetComponentsInChildren<HowtoPlayList>(true))) Cells<HowtoPlayListItem>(list);
        foreach (string path in HeldInactive) EngineHost.FindByPath(path)?.SetActive(false);
        for (int i = 0; i < HeldUnder.GetLength(0); i++)
        {
            var to = EngineHost.FindByPath(HeldUnder[i, 1]).transform;
            string from = HeldUnder[i, 0];
            var moved = from.EndsWith("/*") ? EngineHost.FindByPath(from.Substring(0, from.Length - 2)).GetComponentsInChildren<Transform>(true)
                .Where(t => t.parent == to.parent && t != to).ToArray() : new[] { EngineHost.FindByPath(from).transform };
            foreach (var t in moved) t.SetParent(to, false);
        }
        foreach (var g in built) g.SetActive(true);
    }

    // Values MainScene held on the meta panels that placeholders can't know: the daily mission
    // board's four rows (the top mission and one of each kind), the collection and ranking lists'
    // cells (one column of four rows and a spare) of the type each list shows, four jellies a row.
    static void MetaSceneValues(System.Collections.Generic.List<GameObject> built)
    {
        foreach (var daily in built.SelectMany(g => g.GetComponentsInChildren<DailyMissionModule>(true)))
            while (daily.ListItems.Count > 4) { UnityEngine.Object.DestroyImmediate(daily.ListItems[4].gameObject); daily.ListItems.RemoveAt(4); }
        foreach (var list in built.SelectMany(g => g.GetComponentsInChildren<CollectionList>(true))) Cells<CollectionListItem>(list);
        foreach (var list in built.SelectMany(g => g.GetComponentsInChildren<FacebookRankList>(true))) Cells<FacebookRankListItem>(list);
        foreach (var row in built.SelectMany(g => g.GetComponentsInChildren<CollectionListItem>(true))) row.JelatinItems = row.JelatinItems.Take(4).ToArray();
        // The gacha machine's balls, each a body with its ball script (the draw hides the two lowest).
        foreach (var gacha in built.SelectMany(g => g.GetComponentsInChildren<GachaPanel>(true)))
        {
            for (int i = 0; i < 4; i++) gacha.PanelRoot.transform.Find("BodyArea/balls/ball" + i).GetComponent<GachaBall>().GetComponent<Rigidbody2D>();
            // The drawn ball's animator sat on it; its drop clip sends the ball's events as it plays.
            gacha.BallAnimator = gacha.Ball.GetComponent<Animator>();
            gacha.BallAnimator.ClipEvents["GachaGetBallState=1"] = new[] { "OnComeOutBall", "OnCompleteComeoutGacha" }
                .Select(e => new System.Collections.Generic.KeyValuePair<float, string[]>(0.5f, new[] { "OnTriggerAnimationEvent", e })).ToList();
        }
        // The coin and jelly counters' labels held a number, which their tweens count on from.
        foreach (var coins in built.SelectMany(g => g.GetComponentsInChildren<CoinDispObj>(true))) coins.valueLabel.text = "0";
        foreach (var jellies in built.SelectMany(g => g.GetComponentsInChildren<JellybeanDispObj>(true))) jellies.CoinLabel.text = "0";
    }

    // Values MainScene held on the board that placeholders can't know: the turn timer's ten bars, the
    // game-over bonus count's ten fever marks (its most fevers a round), and the item buttons' buy
    // info in the order the item code reads it (undo, remove-disturb, two-line, shuffle), each with
    // its coin info and price label under its button.
    static void RoundSceneValues(System.Collections.Generic.List<GameObject> built)
    {
        foreach (var gage in built.SelectMany(g => g.GetComponentsInChildren<TimeGageUI>(true)))
            gage.GageSprites = Enumerable.Range(0, 10).Select(i => gage.transform.Find("GageSprites" + i).GetComponent<UISprite>()).ToArray();
        foreach (var bonus in built.SelectMany(g => g.GetComponentsInChildren<GameOverBonusCount>(true)))
            bonus.FeverSprites = Enumerable.Range(0, 10).Select(i => bonus.transform.Find("FeverSprites" + i).GetComponent<UISprite>()).ToArray();
        foreach (var items in built.SelectMany(g => g.GetComponentsInChildren<BlockItemManager>(true)))
            items.ItemBuyInfos = new[] { items.RollbackItemButton, items.RemoveDisturbButton, items.RemoveTwoLineButton, items.ShuffleItemButton }
                .Select(b => new BlockItemManager.BlockItemBuyInfo { uiBtn = b, coinInfoObj = b.transform.Find("CoinInfo").gameObject,
                    label_coin = b.transform.Find("CoinInfo/CoinLabel").GetComponent<UILabel>() }).ToArray();
        // The disturb blocks' explosion textures: lock, shield once, shield twice, buckler.
        foreach (var top in built.SelectMany(g => g.GetComponentsInChildren<UITopPanel>(true)))
            top.DisturbTextures = Enumerable.Range(0, 4).Select(i => new UITopPanel.DisturbExplodeTexture { a_texture = new Texture[] { new Texture2D(1, 1) } }).ToList();
        // The board's camera (the main camera) looked at the board from 10 units back, the side the
        // blocks sit toward; the touch panel held its touch collider itself (a box that its Start sizes and its opening motion enables), and the top panel's
        // jelly bean icon a trigger that the flying jelly beans meet.
        Camera.main.transform.position = new Vector3(0f, 0f, -10f);
        foreach (var touch in built.SelectMany(g => g.GetComponentsInChildren<BlockTouchControl>(true)))
        {
            UnityEngine.Object.DestroyImmediate(touch.TouchCollider.gameObject);
            touch.TouchCollider = touch.GetComponent<BoxCollider>();
        }
        foreach (var top in built.SelectMany(g => g.GetComponentsInChildren<UITopPanel>(true)))
            top.TopJewel.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        // The block prefab held the item overlay's own rubber script on SpecialBlock, copying the
        // block's, and its cube (with the cube's collider) on the block layer.
        foreach (var blocks in built.SelectMany(g => g.GetComponentsInChildren<BlockManager>(true)))
        {
            blocks.BlockPrefab.transform.Find("Block").gameObject.layer = LayerMask.NameToLayer("BlockLayer");
            var overlay = blocks.BlockPrefab.transform.Find("SpecialBlock").gameObject.AddComponent<RubberEffect_garronix_specialBlock>();
            UnityEngine.Object.DestroyImmediate(overlay.SourceEffect.gameObject);
            overlay.SourceEffect = blocks.BlockPrefab.transform.Find("Block").GetComponent<RubberEffect_garronix>();
            // The effect prefab (the preview blocks' clones) held the rubber script on its Block too.
            blocks.EffectPrefab.transform.Find("Block").GetComponent<RubberEffect_garronix>();
        }
    }

    static void Cells<T>(ViewList list) where T : ViewListItem
    {
        list.ColumnCount = 1;
        list.RowCount = list.ItemArray.Length - 1;
        for (int i = 0; i < list.ItemArray.Length; i++)
        {
            if (list.ItemArray[i] is T) continue;
            var g = list.ItemArray[i].gameObject;
            UnityEngine.Object.DestroyImmediate(list.ItemArray[i]);
            list.ItemArray[i] = g.AddComponent<T>();
        }
    }

    public static void Command(string line)
    {
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string verb = words[0].ToLowerInvariant();
        string rest = line.Substring(words[0].Length).Trim();
        switch (verb)
        {
            case "quit":
                quit = true;
                return;
            case "wait":
                EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                // The game's downloads run on threads in real time: the wait lasts until those under way have landed.
                for (var until = DateTime.Now.AddSeconds(10); UnityEngine.Object.FindObjectsOfType(typeof(DownloadThreadInfo)).Length > 0 && DateTime.Now < until; Frames(1))
                    System.Threading.Thread.Sleep(10);
                return;
            case "key":
                UnityEngine.KeyCode key;
                if (rest.Equals("back", StringComparison.OrdinalIgnoreCase)) key = UnityEngine.KeyCode.Escape;
                else if (!Enum.TryParse(rest, true, out key)) { Console.WriteLine("no key " + rest); return; }
                // The key is down for one frame and up the next.
                Input.PressKey(key);
                Frames(FramesAfterCommand);
                return;
            case "show":
                Show(rest);
                return;
            case "invite":
                GooglePlayGames.PlayGamesPlatform.Instance.RealTime.InviteFromOpponent();
                return;
            case "rematch":
                // The opponent asks for a rematch with the packets the game sends for its own request.
                GooglePlayGames.PlayGamesPlatform.Instance.RealTime.DeliverFromOpponentNextFrame(
                    MultiplayModule.GetInstance().MakeSendPacket(51, null), MultiplayModule.GetInstance().MakeSendPacket(53, null));
                return;
            case "click":
            case "press":
            case "release":
                Touch(verb, rest, 0f, 0f);
                return;
            case "choose":
                // A tap on one of a popup list's items, which NGUI's list makes its value.
                var list = words.Length < 3 ? null : Target(string.Join(" ", words.Skip(1).Take(words.Length - 2)))?.GetComponent<UIPopupList>();
                if (list == null || !list.items.Contains(words[words.Length - 1])) { Console.WriteLine("usage: choose PATH ITEM, ITEM one of the popup list's items"); return; }
                list.value = words[words.Length - 1];
                Frames(FramesAfterCommand);
                return;
            case "tap":
                Tap(rest);
                return;
            case "drag":
                float dx, dy;
                if (words.Length < 4 || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                    || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                { Console.WriteLine("usage: drag PATH DX DY"); return; }
                Touch(verb, string.Join(" ", words.Skip(1).Take(words.Length - 3)), dx, dy);
                return;
            default:
                Console.WriteLine("commands: click PATH, press PATH, release PATH, drag PATH DX DY, choose PATH ITEM, key NAME, wait SECONDS, show PATH, tap PATH, invite, rematch, quit");
                return;
        }
    }

    static GameObject Target(string path)
    {
        var g = path.Length == 0 ? null : EngineHost.FindByPath(path);
        if (g == null) Console.WriteLine("no object at " + path);
        else if (!g.activeInHierarchy) { Console.WriteLine("object at " + path + " is not shown"); g = null; }
        return g;
    }

    // Sends what NGUI's UICamera sends to the touched object, and to that object only.
    static void Touch(string verb, string path, float dx, float dy)
    {
        var g = Target(path);
        if (g == null) return;
        // A touch is the device's first mouse button going down, as Input reports it.
        if (verb != "release") Input.PressKey(UnityEngine.KeyCode.Mouse0);
        // NGUI's raycast hits only enabled colliders: the device has the touch, the object not.
        var colliders = g.GetComponents<Collider>();
        if (colliders.Length > 0 && colliders.All(c => !c.enabled))
        { Console.WriteLine("object at " + path + " takes no touch: its collider is disabled"); Frames(FramesAfterCommand); return; }
        UICamera.hoveredObject = g;
        if (verb == "press" || verb == "drag")
        {
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            UICamera.currentTouch.dragStarted = false;
            g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            Frames(1);
        }
        if (verb == "drag")
        {
            // The pointer moves over a few frames, then is held still a moment before it lifts.
            const int moves = 5;
            var delta = new Vector2(dx / moves, dy / moves);
            UICamera.currentTouch.dragStarted = true;
            for (int i = 0; i < moves && g.activeInHierarchy; i++)
            {
                Input.mousePosition += new Vector3(delta.x, delta.y, 0f);
                g.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
                Frames(1);
            }
            Frames(FramesAfterCommand);
        }
        if ((verb == "release" || verb == "drag") && g.activeInHierarchy)
            g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (verb == "click")
            g.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Frames(FramesAfterCommand);
        UICamera.currentTouch.dragStarted = false;
    }

    // A touch without a drag, the pointer over the object as the main camera shows it: NGUI sends
    // it to the nearest collider under the pointer on the layer its board camera takes touches on.
    static void Tap(string path)
    {
        var g = Target(path);
        if (g == null) return;
        Input.mousePosition = Camera.main.WorldToScreenPoint(g.transform.position);
        RaycastHit hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("BlockBGPanelLayer")))
        { Console.WriteLine("nothing to touch at " + path); return; }
        var touched = hit.collider.gameObject;
        UICamera.hoveredObject = touched;
        Input.PressKey(UnityEngine.KeyCode.Mouse0);
        UICamera.currentTouch.dragStarted = false;
        touched.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Frames(1);
        touched.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        touched.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Frames(FramesAfterCommand);
    }

    // The screen's stand-in: the text of the labels under the object.
    static void Show(string path)
    {
        var g = path.Length == 0 ? null : Target(path);
        if (g == null && path.Length > 0) return;
        var labels = g != null ? g.GetComponentsInChildren<UILabel>(true)
            : EngineHost.Roots.SelectMany(r => r.GetComponentsInChildren<UILabel>(true)).ToArray();
        if (labels.Length == 0) Console.WriteLine((path.Length == 0 ? "screen" : path) + ": no labels");
        foreach (var label in labels)
            Console.WriteLine(PathOf(label.transform) + (label.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + label.text);
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
