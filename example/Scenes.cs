/*
 * Builds every scene and prefab of the game in code and registers them with Host under the names
 * that SceneManager.LoadScene and Resources.Load look up. Register has to run before the first
 * load: it only stores the scene builders, which run at each load, but it builds the three prefabs
 * at once and keeps two of them in static fields that every later unit and minigame terrain
 * manager is bound to. Builders make objects through Obj and UI and fill script fields by name
 * with Set, which throws when neither the component's type nor any of its bases declares that
 * field. Sprites are blank and 1×1 unless sized, and each sound lasts one second.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The game's scenes and prefabs, built in code in place of Unity's scene files: just the objects,
/// names, tags, children and serialized fields that the scripts look up or bind. Sprites and
/// sounds set in the scenes are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Filled by Register and read by Unit and MiniGame, which run later, when their scenes load; a
    /// scene built before Register would bind null here.
    /// </summary>
    static GameObject dropMarker, terrainPatch;

    public static void Register()
    {
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("GameView", GameView);
        // GameManager.EnterDrop loads "MiniGame" plus the active unit's tag, and Unit tags each
        // unit with its type, so these suffixes must match the types GameView passes to Unit. The
        // numbers are the start speed, the minimum and maximum speeds and the pitch rate, which
        // MiniGame doubles into pitchCoefficient.
        Host.RegisterScene("MiniGameAW139", () => MiniGame<AW139>("AW139M", 60, 0, 120, 20));
        Host.RegisterScene("MiniGameP3", () => MiniGame<P3>("P3M", 160, 60, 260, 30));
        Host.RegisterScene("MiniGameDC10", () => MiniGame<DC10>("DC10M", 190, 80, 300, 25));

        // Registered under a path, so Resources.Load returns this object from Host's prefabs
        // before it looks for a file with that name.
        Host.RegisterPrefab("Prefabs/FireYellow", Host.BuildPrefab(() =>
        {
            var fire = Obj("FireYellow");
            fire.AddComponent<SpriteRenderer>().sprite = Art("FireYellow");
            fire.AddComponent<FireObject>()
                .Set("fireRedSprite", Art("FireRed")).Set("fireOrangeSprite", Art("FireOrange")).Set("fireYellowSprite", Art("FireYellow"));
            Box(fire, 10, 10, true);
            return fire;
        }));
        // Not registered under any path, so it is reachable only through the dropEllipsisPrefab
        // field that Unit gives each unit.
        dropMarker = Host.BuildPrefab(() =>
        {
            var marker = Obj("DropMarker", null, 0, 0, "Drop");
            marker.AddComponent<SpriteRenderer>().sprite = Art("DropEllipsis");
            marker.AddComponent<CapsuleCollider2D>().size = new Vector2(40, 24);
            return marker;
        });
        terrainPatch = Host.BuildPrefab(() =>
        {
            // Built as its own root, not as a child of the patch, so it is no part of the patch's
            // tree; the patch holds it only as particlePrefab.
            var stuck = Obj("StuckParticle");
            stuck.AddComponent<SpriteRenderer>().sprite = Art("Droplet");
            var patch = UI("FirePatch");
            patch.AddComponent<Image>();
            patch.AddComponent<CanvasGroup>();
            // 34×40, the same size as the terrain sprites that MiniGame makes.
            Box(patch, 34, 40, false);
            patch.AddComponent<TerrainComponent>().Set("particlePrefab", stuck);
            return patch;
        });
    }

    /// <summary>
    /// The types are added by the GameObject constructor, and the parent is set before the
    /// position, so x and y are local to the parent, or world coordinates when there is no parent.
    /// z always starts at 0, and callers that need another depth set transform.position afterwards,
    /// as MainCamera and the HQ do.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged", params Type[] types)
    {
        var go = new GameObject(name, types) { tag = tag };
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// RectTransform goes in through the constructor's types, so the object is a UI element from
    /// the start.
    /// </summary>
    static GameObject UI(string name, Transform parent = null, float x = 0, float y = 0) => Obj(name, parent, x, y, "Untagged", typeof(RectTransform));

    static T UI<T>(string name, Transform parent) where T : Component, new() => UI(name, parent).AddComponent<T>();

    /// <summary>
    /// The texture holds no pixels, so the rect alone gives the size: Art("TerrainLeft0", 34, 40)
    /// is 34×40. The pivot is the bottom-left corner, and the name is the only thing that tells one
    /// placeholder from another.
    /// </summary>
    static Sprite Art(string name, int width = 1, int height = 1)
    {
        var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// 44100 mono samples at 44100 Hz, so each clip lasts 1 s.
    /// </summary>
    static AudioClip Sound(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// Three clips suffixed 1 to 3: "departure" gives departure1, departure2 and departure3.
    /// </summary>
    static AudioClip[] Sounds(string name) => Enumerable.Range(1, 3).Select(i => Sound(name + i)).ToArray();

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Adds a CanvasGroup and passes it to CanvasGroupDisplayer.Hide, so each object built with
    /// this starts hidden.
    /// </summary>
    static CanvasGroup Hidden(GameObject go)
    {
        var group = go.AddComponent<CanvasGroup>();
        CanvasGroupDisplayer.Hide(group);
        return group;
    }

    /// <summary>
    /// The MainCamera tag lets Camera.main find it, and it sits 10 units behind the z = 0 plane the
    /// scene lies on. orthographicSize is half the view's height in world units, so 700 shows y
    /// from -700 to 700 around the camera.
    /// </summary>
    static GameObject MainCamera(float size)
    {
        var cam = Obj("Main Camera", null, 0, 0, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = size;
        return cam;
    }

    static void MainMenu()
    {
        var canvas = UI("Canvas-Menu");
        canvas.AddComponent<Canvas>();
        var buttons = new[] { ("CampaignButton", "MainMenuUICampaignButton", 40f), ("OptionsButton", "MainMenuUIOptionsButton", -75f), ("QuitButton", "MainMenuUIQuitButton", -187f) };
        foreach (var (name, tag, y) in buttons)
        {
            var button = UI(name, canvas.transform, 0, y);
            button.tag = tag;
            button.transform.localScale = new Vector3(1.5f, 1.2f, 1);
            button.AddComponent<Image>().sprite = Art(name);
            button.AddComponent<AudioSource>();
            button.AddComponent<MenuButtonHover>().Set("ogSprite", Art(name)).Set("hoverSprite", Art(name + "Hover")).Set("hoverSound", Sound("hover"));
        }
    }

    static void GameView()
    {
        MainCamera(700).AddComponent<CameraController>().Set("panSpeed", 500f);
        Obj("Service").AddComponent<Service>();

        var ui = UI("Canvas-UI");
        ui.AddComponent<Canvas>();
        // Eight dots in dial order. Each UI<Image> adds the newest child, so GetChild(i) is the
        // dot just made, and its windInt i is the Wind value at that place, from 0 for North to 7
        // for Northwest.
        var dots = UI("WindDots", ui.transform, -840, 380);
        for (int i = 0; i < 8; i++)
        {
            UI<Image>("WindDot" + i, dots.transform);
            dots.transform.GetChild(i).gameObject.AddComponent<WindInt>().windInt = i;
        }
        UI<TextMeshProUGUI>("WindText", ui.transform);

        var clock = UI("Clock", ui.transform, 840, 380);
        clock.AddComponent<ClockController>()
            .Set("minuteHand", UI("MinuteHand", clock.transform)).Set("hourHand", UI("HourHand", clock.transform)).Set("timeScale", 1f);

        var panel = UI("WarningPanel", ui.transform, 840, -380);
        panel.AddComponent<AudioSource>();
        var caution = UI<Image>("Caution", panel.transform);
        caution.sprite = Art("CautionStd");
        var danger = UI<Image>("Danger", panel.transform);
        danger.sprite = Art("DangerStd");
        // The images' GameObjects go in as cautionStd and dangerStd, while the lit versions are
        // loose sprites. The three text fields get bare RectTransform objects.
        var warnings = panel.AddComponent<WarningManager>()
            .Set("cautionStd", caution.gameObject).Set("cautionLit", Art("CautionLit"))
            .Set("dangerStd", danger.gameObject).Set("dangerLit", Art("DangerLit"))
            .Set("caution", Sound("caution")).Set("danger", Sound("danger")).Set("clickOff", Sound("clickOff"))
            .Set("textMorale", UI("Text-Morale", panel.transform)).Set("textWind", UI("Text-Wind", panel.transform)).Set("textFuel", UI("Text-Fuel", panel.transform));

        var burn = UI("Text-Burn", ui.transform, 0, 300);
        burn.AddComponent<TextMeshProUGUI>().enabled = false;
        burn.AddComponent<TextVibrate>();

        var triangle = Obj("WarningTriangle");
        triangle.AddComponent<SpriteRenderer>().sprite = Art("WarningTriangle");
        Hidden(triangle);
        Obj("Arrow", triangle.transform).AddComponent<SpriteRenderer>().sprite = Art("WarningArrow");

        var zones = Obj("WarningZones");
        Obj("ZoneNorth", zones.transform, 0, 1200);
        Obj("ZoneSouth", zones.transform, 0, -1200);
        Obj("ZoneWest", zones.transform, -1200, 0);

        var towns = Obj("TownColliders");
        // Each town is a square trigger tagged Town and centred on its position: Millbrook covers
        // x from -900 to -700 and y from -700 to -500.
        foreach (var (name, x, y, size) in new[] { ("Ashford", 620f, 740f, 60f), ("Millbrook", -800f, -600f, 200f), ("Pinecrest", 200f, -1200f, 150f) })
            Box(Obj(name, towns.transform, x, y, "Town"), size, size, true);
        Box(Obj("Lake", null, 540, 740, "Water"), 46, 80, true);

        var pause = Obj("PauseManager").AddComponent<PauseManager>();
        // The HQ sits at the units' flying depth (fixedZPosition), where landing measures from.
        var hq = Obj("HQ", null, 0, -300);
        // Obj leaves z at 0, so the depth of -1 is set here; x and y repeat Obj's values.
        hq.transform.position = new Vector3(0, -300, -1);
        // The units are children of the Grid, so their x offsets are local: AW139's -40 puts it at
        // world (-40, -300), beside the HQ at (0, -300).
        var grid = Obj("Grid", null, 0, -300);
        Unit("AW139", -40, 20, 0.5f, ui, hq, grid, warnings, pause);
        Unit("P3", 0, 35, 0.4f, ui, hq, grid, warnings, pause);
        Unit("DC10", 40, 45, 0.6f, ui, hq, grid, warnings, pause);

        var blocker = UI("Canvas-Blocker");
        blocker.AddComponent<Canvas>();
        blocker.AddComponent<CanvasGroup>();
        UI<VideoPlayer>("Video", blocker.transform);
        foreach (var name in new[] { "FullBlock", "UIBlock", "ClockBlock", "WindBlock", "UnitBlock", "WarningBlock" })
            Hidden(UI(name, blocker.transform));
        UI<TextMeshProUGUI>("Text-Tutorial", blocker.transform);
        UI<Button>("NextButton", blocker.transform);
        blocker.AddComponent<TutorialScreen>();
    }

    static void Unit(string type, float x, float speed, float burnRate, GameObject ui, GameObject hq, GameObject grid, WarningManager warnings, PauseManager pause)
    {
        // Every unit's panel sits at the same spot, (-700, -380) under Canvas-UI, and starts
        // hidden; the type prefix keeps the names apart, as in AW139-Panel.
        var canvas = UI(type + "-Panel", ui.transform, -700, -380);
        Hidden(canvas);
        foreach (var bars in new[] { "Fuel", "Payload" })
        {
            var parent = UI(bars, canvas.transform);
            for (int i = 0; i < 10; i++) UI<Image>(bars + "Bar" + i, parent.transform);
        }
        var crash = UI(type + "-Crash", ui.transform);
        crash.AddComponent<Canvas>();
        Hidden(crash);
        var back = UI<Button>(type + "-Return", crash.transform);

        // The unit's name and its tag are both its type: GameManager finds the unit by name and
        // picks its minigame scene by tag.
        var unit = Obj(type, grid.transform, x, 0, type);
        unit.AddComponent<SpriteRenderer>().sprite = Art(type);
        Box(unit, 30, 30, false);
        unit.AddComponent<CanvasGroup>();
        unit.AddComponent<AudioSource>();
        unit.AddComponent<AudioSource>().clip = Sound(type + "Cruise");
        // All three units share the same dropMarker prefab, and crashCanvas takes the Canvas
        // component rather than the object.
        var manager = unit.AddComponent<UnitSelectManager>()
            .Set("moveSpeed", speed).Set("burnRate", burnRate).Set("hq", hq).Set("grid", grid).Set("unitCanvas", canvas)
            .Set("selectedSprite", Art(type + "Selected")).Set("defaultSprite", Art(type)).Set("destroyedSprite", Art(type + "Destroyed"))
            .Set("warningManager", warnings).Set("pauseManager", pause).Set("crashCanvas", crash.GetComponent<Canvas>()).Set("returnFromCrashButton", back)
            .Set("dropEllipsisPrefab", dropMarker).Set("dropLock", Art("DropLock")).Set("dropLockClip", Sound("dropLock"))
            .Set("departureClips", Sounds("departure")).Set("arrivalClips", Sounds("arrival"));
        // Each of these names is set through Set as a field of UnitSelectManager or one of its
        // bases, and each holds a one-second clip of the same name.
        foreach (var clip in new[] { "staticJump", "warbleAlarm", "switch1", "switch2", "radioClick", "explosion", "quarterTick", "helicopterTakeOff",
                     "helicopterLanding", "turbopropTakeOff", "turbopropLanding", "jetTakeOff", "jetLanding" })
            manager.Set(clip, Sound(clip));
    }

    static void MiniGame<T>(string name, float speed, float minSpeed, float maxSpeed, float pitchRate) where T : Aircraft, new()
    {
        // The drop run lies east of the overworld map, clear of the fires that outlive the load.
        const float east = 4000;
        // The bounds run 1600 units either side of east: x from 2400 to 5600 and y from -100 to
        // 600. The aircraft starts on the left bound, at x 2400.
        MainCamera(900).AddComponent<CameraFollow>()
            .Set("minBounds", new Vector2(east - 1600, -100)).Set("maxBounds", new Vector2(east + 1600, 600));

        var terrainCanvas = UI("Canvas-Terrain", null, east, 0);
        var terrain = Obj("TerrainManager").AddComponent<TerrainManager>();
        // Four left and four right terrain sprites, each 34×40 like the FirePatch prefab's box.
        terrain.leftSprites = Enumerable.Range(0, 4).Select(i => Art("TerrainLeft" + i, 34, 40)).ToArray();
        terrain.rightSprites = Enumerable.Range(0, 4).Select(i => Art("TerrainRight" + i, 34, 40)).ToArray();
        terrain.terrainPrefab = terrainPatch;
        terrain.parentCanvas = terrainCanvas.transform;
        // A trigger at x 4100, 1700 units past the aircraft's start, and 3000 tall, so it spans
        // every altitude within the camera bounds.
        Box(Obj("Finish", null, east + 100, 0), 20, 3000, true);

        // Builds one hidden result canvas named after its result, with Title, Text and Image
        // children and Return and Retry buttons such as Fail-Retry, and returns the Canvas added
        // last.
        Canvas Result(string result)
        {
            var canvas = UI("Canvas-" + result);
            Hidden(canvas);
            foreach (var part in new[] { "Title", "Text", "Image" }) UI(result + "-" + part, canvas.transform);
            UI<Button>(result + "-Return", canvas.transform);
            UI<Button>(result + "-Retry", canvas.transform);
            return canvas.AddComponent<Canvas>();
        }

        // Starts at (2400, 250), which matches the altitude of 250 set below.
        var aircraft = Obj(name, null, east - 1600, 250);
        UI<TextMeshProUGUI>("SpeedText", UI("SpeedHUD", aircraft.transform, 0, 40).transform);
        UI<TextMeshProUGUI>("AltText", UI("AltHUD", aircraft.transform, 0, 60).transform);
        UI<Image>("Payload", aircraft.transform);
        Obj("Body", aircraft.transform).AddComponent<SpriteRenderer>().sprite = Art(name);
        var start = Obj("StartParticles", aircraft.transform, 0, -15).AddComponent<ParticleSystem>();
        var cont = Obj("ContinueParticles", aircraft.transform, 0, -15).AddComponent<ParticleSystem>();
        aircraft.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(aircraft, 60, 20, false);
        // speed and defaultSpeed start equal, and pitchCoefficient is twice the pitch rate, so
        // AW139's 20 gives 40.
        aircraft.AddComponent<T>()
            .Set("speed", speed).Set("defaultSpeed", speed).Set("minSpeed", minSpeed).Set("maxSpeed", maxSpeed)
            .Set("speedCoefficient", 60f).Set("pitchCoefficient", pitchRate * 2).Set("altitude", 250f).Set("ambient", Sound(name + "Ambient"))
            .Set("successCanvas", Result("Success")).Set("failCanvas", Result("Fail")).Set("crashCanvas", Result("Crash"))
            .Set("startParticles", start).Set("continueParticles", cont).Set("terrainManager", terrain);

        var intro = UI("Canvas-Start");
        intro.AddComponent<Canvas>();
        var left = UI("LeftPanel", intro.transform, 0, 0);
        UI<Image>("LeftArt", left.transform);
        var right = UI("RightPanel", intro.transform, 960, 0);
        UI<Image>("RightArt", right.transform);
        var resume = UI<Button>("ResumeButton", intro.transform);
        var tutorial = intro.AddComponent<Tutorial>();
        tutorial.leftBackground = (RectTransform)left.transform;
        tutorial.rightBackground = (RectTransform)right.transform;
        tutorial.info = (RectTransform)UI("Info", intro.transform, 0, 200).transform;
        tutorial.resumeButton = resume.gameObject;
        tutorial.collisionSound = Sound("panelsClose");
        tutorial.slide = Sound("panelsSlide");
        // Program's button command finds ResumeButton by name and invokes its onClick, which runs
        // Tutorial.ResumeGame through this listener.
        resume.onClick.AddListener(tutorial.ResumeGame);
    }
}
