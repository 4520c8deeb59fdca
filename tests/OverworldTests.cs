/*
 * Plays GameView from a fixed random seed through Play's commands and checks the overworld: the
 * Service singleton and its managers, fire outbreaks, spread and heat, the wind and its dial, the
 * camera, the tutorial, voice lines, the clock, burning towns and the warning panel. Most tests
 * begin with Play.FirstFire, which skips the tutorial with T and waits 5 s for the first fire, so
 * positions and times repeat from run to run. Play.Wind sets the wind to steer a spread, Play.Run
 * covers long stretches in coarse frames, and reloading GameView shows what Service keeps across a
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class OverworldTests
{
    [Fact]
    public void ServiceMakesTheManagersOnceAndAReloadedServiceIsDropped()
    {
        Play.Start();
        var service = Service.Instance;
        Assert.NotNull(service.gameManager);
        Assert.NotNull(service.fireController);
        Assert.NotNull(service.windController);
        Assert.NotNull(service.audioManager);
        // The object is renamed so that after the reload Find("Service") can only return the
        // scene's new Service object.
        service.gameObject.name = "KeptService";

        SceneManager.LoadScene("GameView");
        Play.Do("wait 0.1");
        // The first Service outlives the reload and keeps a single GameManager, while the rebuilt
        // scene's copy has neither its Service nor its GameManager component left.
        Assert.Same(service, Service.Instance);
        Assert.Single(service.GetComponents<GameManager>());
        var reloaded = GameObject.Find("Service");
        Assert.Null(reloaded.GetComponent<Service>());
        Assert.Null(reloaded.GetComponent<GameManager>());
    }

    [Fact]
    public void FiresBreakOutFirstAtTheRidgeThenAwayFromTheTowns()
    {
        Play.FirstFire();
        var first = Assert.Single(Play.Fires);
        // With seed 1 the first fire breaks out at (577, 740), on the ridge.
        Assert.Equal(new Vector3(577, 740, -1), first.transform.position);
        Play.Do("wait 0.1");
        Assert.Equal(1, Play.Heard("newfire[123]"));
        // Above the camera's view: pinned inside the screen edge, with its arrow.
        var triangle = GameObject.Find("WarningTriangle");
        Assert.Equal(1, triangle.GetComponent<CanvasGroup>().alpha);
        Assert.True(triangle.transform.Find("Arrow").gameObject.activeSelf);
        Assert.InRange(Camera.main.WorldToViewportPoint(triangle.transform.position).y, 0, 1);

        // Each child of TownColliders stands for a town, and each must be at least 200 from the
        // fire.
        void AssertFarFromTheTowns(GameObject fire)
        {
            foreach (Transform town in GameObject.Find("TownColliders").transform)
                Assert.True(Vector3.Distance(town.position, fire.transform.position) >= 200);
        }
        Play.Do("wait 60");
        // Spreading moves a fire 12 at a step, so after 60 s the one fire more than 100 from the
        // first is the second outbreak.
        AssertFarFromTheTowns(Assert.Single(Play.Fires, f => Vector3.Distance(f.transform.position, first.transform.position) > 100));
        Assert.Equal(2, Play.Heard("newfire[123]"));

        // Also once GameView is rebuilt, as on a return from a drop.
        SceneManager.LoadScene("GameView");
        for (int i = 0; i < 10; i++)
        {
            // With the list emptied, the next outbreak is the only fire Play.Fires returns; each
            // round goes on from the random state the last one left, so ten different draws are
            // tested.
            Service.Instance.fireController._fireObjects.Clear();
            Play.Run(60, 0.5f);
            AssertFarFromTheTowns(Assert.Single(Play.Fires));
        }
    }

    [Fact]
    public void FiresSpreadEveryFifteenSecondsToAFreeNeighbour()
    {
        Play.FirstFire();
        Play.Wind(Wind.North);
        Play.Do("wait 9.8");
        // The first spread comes between 9.8 and 10.1 s after FirstFire, and the north wind moves
        // it 12 up, to y 752.
        Assert.Single(Play.Fires);
        Play.Do("wait 0.3");
        Assert.Equal(new Vector3(577, 752, -1), Play.Fires[1].transform.position);

        Play.Do("wait 5");
        // The wind controller picks its own wind at 20 s, which falls inside this 5 s wait, so
        // North is set again before the second spread.
        Play.Wind(Wind.North);
        Play.Do("wait 10");
        // The first fire's northern spot is taken, so only the second spreads.
        Assert.Equal(new Vector3(577, 764, -1), Assert.Single(Play.Fires.Skip(2)).transform.position);

        // Nor does a spot taken earlier in the same check: no two fires ever share one.
        Play.Run(120, 0.5f);
        Assert.Equal(Play.Fires.Length, Play.Fires.Select(f => f.transform.position).Distinct().Count());
    }

    [Fact]
    public void SpreadLeansWithTheWindAndOnlyPureWindsGainFromSpeed()
    {
        Play.FirstFire();
        var fire = Play.Fires[0].GetComponent<FireObject>();
        int[] Spread(Wind direction)
        {
            Play.Wind(direction, 5);
            var counts = new int[4];
            for (int i = 0; i < 2000; i++)
            {
                var step = fire.GetSpreadPosition() - fire.transform.position;
                // Each step goes into one bucket: north if it rises, otherwise east if it goes
                // right, otherwise south if it falls, otherwise west.
                counts[step.y > 0 ? 0 : step.x > 0 ? 1 : step.y < 0 ? 2 : 3]++;
            }
            return counts;
        }

        // North at speed 5: 0.6 against 0.1 each, so about two thirds north.
        var north = Spread(Wind.North);
        // 0.6 / (0.6 + 0.3) of 2000 draws is about 1333 north, and 0.1 / 0.9 gives about 222 for
        // each other side.
        Assert.InRange(north[0], 1260, 1410);
        Assert.All(north.Skip(1), c => Assert.InRange(c, 160, 290));
        // Northeast: 0.4 north and east, 0.1 south and west, with no speed boost.
        var northeast = Spread(Wind.Northeast);
        // The weights total 1.0 here, so about 800 draws each go north and east and about 200 each
        // go south and west.
        Assert.All(northeast.Take(2), c => Assert.InRange(c, 720, 880));
        Assert.All(northeast.Skip(2), c => Assert.InRange(c, 130, 270));
    }

    [Fact]
    public void FiresHeatUpEveryFiveSecondsAndChangeColour()
    {
        Play.FirstFire();
        var fire = Play.Fires[0].GetComponent<FireObject>();
        var sprite = fire.GetComponent<SpriteRenderer>();
        // Heat starts at 500 and rises 100 every 5 s: two steps by 12.5 s give 700 and yellow,
        // three by 17.5 s give 800 and orange, ten by 52.5 s reach 1500 and red, and 10 s more
        // leave it capped there.
        Assert.Equal(500, fire.Heat);
        Play.Do("wait 12.5");
        Assert.Equal(700, fire.Heat);
        Assert.Equal("FireYellow", sprite.sprite.name);
        Play.Do("wait 5");
        Assert.Equal(800, fire.Heat);
        Assert.Equal("FireOrange", sprite.sprite.name);
        Play.Do("wait 35");
        Assert.Equal(1500, fire.Heat);
        Assert.Equal("FireRed", sprite.sprite.name);
        Play.Do("wait 10");
        Assert.Equal(1500, fire.Heat);
    }

    [Fact]
    public void WindDialShowsEachChangeWithABlinkingDotAndABeep()
    {
        Play.Start();
        Play.Do("press T", "wait 20.1");
        var wind = Service.Instance.windController;
        // The text shows the speed between dashes, as -30- for a speed of 30.
        Assert.Equal($"-{wind.currentSpeed}-", Play.Get<TextMeshProUGUI>("WindText").text);
        var dots = GameObject.Find("WindDots").transform;
        for (int i = 0; i < 8; i++)
            Assert.Equal(i == (int)wind.currentDirection ? "windDotLit" : "windDotStd", dots.GetChild(i).GetComponent<Image>().sprite.name);
        // One beep as the dial is first found, one for the change.
        Assert.Equal(2, Play.Heard("LongBeep"));
        // The lit dot blinks: it is hidden 0.2 s later and shown again by 0.45 s.
        Play.Do("wait 0.2");
        Assert.False(dots.GetChild((int)wind.currentDirection).gameObject.activeSelf);
        Play.Do("wait 0.25");
        Assert.True(dots.GetChild((int)wind.currentDirection).gameObject.activeSelf);
    }

    [Fact]
    public void CameraPansWithinBoundsAndTheWheelZooms()
    {
        Play.Start();
        Play.Do("press T", "key D", "wait 0.2");
        var camera = Camera.main;
        // Eased: behind the 100 units the target moved.
        Assert.InRange(camera.transform.position.x, 1, 99);
        Play.Do("wait 5", "up D", "wait 2");
        // At 100 units per 0.2 s the target would reach about 2600, so 1320 is where the
        // right-hand bound stops the camera.
        Assert.Equal(1320, camera.transform.position.x, 0);

        Play.Do("scroll 1", "scroll 1");
        // Two scrolls in give only one click, so one of them found the size already at its 400
        // limit, and a click sounds only when the size changes.
        Assert.Equal(400, camera.orthographicSize);
        Assert.Equal(1, Play.Heard("click"));
        Play.Do("scroll -1", "wait 3");
        Assert.Equal(700, camera.orthographicSize);
        Assert.Equal(2, Play.Heard("click"));
        // Zoomed out to 700, the camera is pulled back from 1320 to about 800, so the right-hand
        // bound narrows as the view widens.
        Assert.InRange(camera.transform.position.x, 800, 801);
    }

    [Fact]
    public void TutorialTypesItsStepsPausesForPlayAndCanBeSkippedForGood()
    {
        Play.Start();
        var panel = Play.Get<CanvasGroup>("Canvas-Blocker");
        var text = Play.Get<TextMeshProUGUI>("Text-Tutorial");
        // The first press finishes the typing of the current step and the second, a tenth of a
        // second later, moves on to the next step.
        void Next() => Play.Do("button NextButton", "wait 0.1", "button NextButton");
        Assert.Equal(1, panel.alpha);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Play.Get<CanvasGroup>("FullBlock").alpha);
        Play.Do("wait 1");
        // One second of typing shows 15 to 21 characters, about 18 a second.
        Assert.InRange(text.maxVisibleCharacters, 15, 21);
        Assert.Equal(1, Play.Heard("typewriter"));
        Play.Do("button NextButton");
        // Next pressed while the text is typing shows the whole step at once instead of moving on.
        Assert.Equal(text.text.Length, text.maxVisibleCharacters);

        Play.Do("wait 0.1", "button NextButton");
        Assert.StartsWith("Fires grow", text.text);
        Assert.Equal("https://media.example/assets/Fire.mp4", Play.Get<VideoPlayer>("Video").url);
        Assert.True(Play.Get<VideoPlayer>("Video").isPlaying);
        Next();
        Next();
        // Before step 3 the panel gives 10 s of play.
        Assert.Equal(0, panel.alpha);
        Assert.Equal(1, Time.timeScale);
        Play.Do("wait 10.1");
        Assert.Equal(1, panel.alpha);
        Assert.Equal(0, Time.timeScale);
        // After the 10 s of play, the panel and the pause come back with the text of step 3.
        Assert.StartsWith("Left-click a unit", text.text);

        // T during the play before step 5 ends the tutorial, and the steps it had scheduled never come.
        Next();
        Next();
        // T at this point still ends the tutorial, and 10.1 s later no scheduled step has paused
        // the game.
        Play.Do("press T", "wait 10.1");
        Assert.Equal(0, panel.alpha);
        Assert.Equal(1, Time.timeScale);
        SceneManager.LoadScene("GameView");
        Play.Do("wait 0.1");
        // The skip holds across a GameView rebuild: the new blocker stays hidden.
        Assert.Equal(0, Play.Get<CanvasGroup>("Canvas-Blocker").alpha);
    }

    [Fact]
    public void VoiceLinesPlayOneAfterAnother()
    {
        Play.FirstFire();
        Play.Do("wait 1.1");
        Service.Instance.audioManager.PlayGoodDrop();
        Service.Instance.audioManager.PlayBadDrop();
        Play.Do("wait 0.1");
        Assert.Equal(1, Play.Heard("gooddrop[123]"));
        // Requested at the same moment, the bad-drop line waits for the good-drop line to end,
        // about a second later.
        Assert.Equal(0, Play.Heard("baddrop[123]"));
        Play.Do("wait 1");
        Assert.Equal(1, Play.Heard("baddrop[123]"));
    }

    [Fact]
    public void BurnTextJittersAroundWhereItStarted()
    {
        Play.Start();
        var text = GameObject.Find("Text-Burn").transform;
        var seen = new HashSet<Vector3>();
        for (int i = 0; i < 10; i++)
        {
            Play.Do("wait 0.02");
            // Text-Burn starts at (0, 300, 0). In each frame it must stay within 2 of that point
            // on every axis, and over ten frames it must move at least once.
            var offset = text.position - new Vector3(0, 300, 0);
            Assert.All(new[] { offset.x, offset.y, offset.z }, d => Assert.InRange(d, -2, 2));
            seen.Add(text.position);
        }
        Assert.True(seen.Count > 1);
    }

    [Fact]
    public void ClockHandsTurnWithGameTime()
    {
        Play.Start();
        Play.Do("press T");
        var minute = GameObject.Find("MinuteHand").transform;
        var hour = GameObject.Find("HourHand").transform;
        float minuteStart = minute.eulerAngles.z, hourStart = hour.eulerAngles.z;
        Play.Do("wait 2");
        // Clockwise: 6 degrees a second for the minute hand and 0.5 for the hour hand.
        Assert.Equal(minuteStart - 12, minute.eulerAngles.z, 1);
        Assert.Equal(hourStart - 1, hour.eulerAngles.z, 1);
    }

    [Fact]
    public void WaterPutsAFireOutTheOthersSpreadOnAndATownBurns()
    {
        Play.FirstFire();
        Play.Wind(Wind.West);
        Play.Do("wait 10.1");
        // The first spread went west into the lake and was put out.
        Assert.Single(Play.Fires);

        Play.Do("wait 5");
        Play.Wind(Wind.East);
        Play.Do("wait 10.5");
        // The next spread goes east onto Ashford, though a put-out fire is still listed.
        Assert.Equal(new Vector3(589, 740, -1), Play.Fires[1].transform.position);
        var text = Play.Get<TextMeshProUGUI>("Text-Burn");
        Assert.True(text.enabled);
        Assert.Equal("ASHFORD IS BURNING. MAY GOD HELP ANYONE WHO STAYED BEHIND.", text.text);

        // Once GameView is rebuilt, as on a return from a drop, the fire touches the new town and
        // flashes on the new text.
        SceneManager.LoadScene("GameView");
        Play.Do("wait 0.1");
        text = Play.Get<TextMeshProUGUI>("Text-Burn");
        // The rebuilt scene's Text-Burn is a new object, looked up again, and it shows the line
        // too.
        Assert.True(text.enabled);
        Assert.Equal("ASHFORD IS BURNING. MAY GOD HELP ANYONE WHO STAYED BEHIND.", text.text);
    }

    [Fact]
    public void WindTurnsByAtMostTwoStepsAndReachesEveryDirection()
    {
        Play.Start();
        Play.Do("press T");
        // With the fire controller turned off, the 2100 s of play run the wind alone.
        Service.Instance.fireController.enabled = false;
        var wind = Service.Instance.windController;
        var seen = new HashSet<Wind>();
        for (int change = 0; change < 100; change++)
        {
            var last = wind.currentDirection;
            Play.Run(21, 1);
            Assert.InRange(Math.Abs(wind.currentDirection - last), 0, 2);
            seen.Add(wind.currentDirection);
        }
        Assert.Equal(8, seen.Count);
    }

    [Fact]
    public void WarningPanelFlashesIgnoresRepeatsAndStopClearsIt()
    {
        Play.FirstFire();
        var panel = Play.Get<WarningManager>("WarningPanel");
        bool Shown(string label) => panel.transform.Find(label).gameObject.activeSelf;
        string Look(string icon) => Play.Get<Image>(icon).sprite.name;

        panel.Alert(WarningType.CAUTION, Warning.FUEL);
        Assert.Equal("CautionLit", Look("Caution"));
        Assert.Equal(1, Play.Heard("caution"));
        Assert.True(Shown("Text-Fuel"));
        panel.Alert(WarningType.DANGER, Warning.WIND);
        // A second alert while one is showing is ignored, so Text-Wind stays hidden.
        Assert.False(Shown("Text-Wind"));

        // Stopped during a lit phase, the icon shows its normal look again.
        Play.Do("wait 0.5");
        panel.Stop();
        Play.Do("wait 0.1");
        Assert.False(Shown("Text-Fuel"));
        Assert.Equal("CautionStd", Look("Caution"));
        // Once stopped, the next alert flashes at once, lit and back.
        panel.Alert(WarningType.CAUTION, Warning.WIND);
        Assert.Equal("CautionLit", Look("Caution"));
        Assert.True(Shown("Text-Wind"));
        Play.Do("wait 0.25");
        Assert.Equal("CautionStd", Look("Caution"));
    }
}
