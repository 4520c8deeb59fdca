/*
 * Enters the drop minigame through Play.MiniGame, which comes from GameView with a full payload,
 * one flagged fire and a chosen fire size, then plays the run with keys and waits. Time stands
 * still while the intro panels slide. Play.Resume lets the panels close and presses Resume, after
 * which W and S change speed, A and D pitch, and Space drops the payload on the terrain patches.
 * About eleven seconds after Resume the run is judged by how much of the patches is still lit,
 * unless a crash has already ended it, and the result panels' buttons lead on from there.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests
{
    [Fact]
    public void IntroPanelsSlideInWhileTimeStandsStillAndResumeStartsTheRun()
    {
        var aircraft = Play.MiniGame("P3");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Play.Heard("panelsSlide"));
        Assert.Equal(1, Play.Heard("miniGameMusic"));
        var left = GameObject.Find("LeftPanel").transform;
        // With the timescale at 0 nothing moves, so the x read here must still hold once the
        // panels have closed.
        float x = left.localPosition.x, start = aircraft.transform.position.x;
        Play.Do("wait 1");
        Assert.True(left.localPosition.x > x);
        Assert.Null(GameObject.Find("ResumeButton"));
        Play.Do("wait 1.5");
        Assert.Equal(1, Play.Heard("panelsClose"));
        Assert.Equal(start, aircraft.transform.position.x);

        Play.Do("button ResumeButton", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("Canvas-Start"));
        // Heard matches a regular expression, so [123] accepts any of three numbered recordings of
        // the line.
        Assert.Equal(1, Play.Heard("dropstart[123]"));
        Assert.True(aircraft.transform.position.x > start);
    }

    [Fact]
    public void KeysSetSpeedAndPitchTheHudShowsThemAndTheCameraFollows()
    {
        var aircraft = Play.MiniGame("AW139");
        Play.Resume();
        var speed = Play.Get<TextMeshProUGUI>("SpeedText");
        var altitude = Play.Get<TextMeshProUGUI>("AltText");
        Assert.Equal("60", speed.text);
        Assert.Equal("250", altitude.text);
        // Half a second of W lifts the speed from 60 to 90, but the same half second of S brings
        // it down only to about 75.
        Play.Do("key W", "wait 0.5", "up W");
        Assert.Equal("90", speed.text);
        Play.Do("key S", "wait 0.5", "up S");
        Assert.InRange(int.Parse(speed.text), 74, 76);
        // Pitch is read from eulerAngles.z: A raises the nose 1 to 5 degrees and the climb lifts
        // the altitude, while D held for 0.4 s wraps the angle below 0 to 355–359, a nose-down of
        // 1 to 5 degrees.
        Play.Do("key A", "wait 0.2", "up A", "wait 0.5");
        Assert.InRange(aircraft.transform.eulerAngles.z, 1, 5);
        Assert.True(int.Parse(altitude.text) > 250);
        Play.Do("key D", "wait 0.4", "up D");
        Assert.InRange(aircraft.transform.eulerAngles.z, 355, 359);

        var camera = Camera.main;
        Assert.Equal(539, camera.orthographicSize);
        Assert.InRange(camera.transform.position.x - aircraft.transform.position.x, -10, 10);
        Assert.Equal(1, Play.Heard("AW139MAmbient"));
        Assert.Equal(1, Play.Heard("turb"));
    }

    [Fact]
    public void AircraftStallWhenTooSlowForTheirTypeOrWithTheNoseTooHighForTheirSpeed()
    {
        foreach (var (type, stallSpeed) in new[] { ("AW139", 10), ("P3", 100), ("DC10", 120) })
        {
            var body = Play.MiniGame(type).GetComponent<Rigidbody2D>();
            Play.Resume();
            // S is held until the rigidbody's gravity scale leaves 0, which is how a stall shows,
            // and the speed read at that moment must be the type's stall speed or one below it.
            Play.Do("key S");
            while (body.gravityScale == 0) Play.Do("wait 0.02");
            Assert.InRange(int.Parse(Play.Get<TextMeshProUGUI>("SpeedText").text), stallSpeed - 1, stallSpeed);
            // Gravity rises toward 1000 across the stall.
            Play.Do("wait 1.5");
            Assert.InRange(body.gravityScale, 490, 510);
            Play.Do("up S");
        }

        // At speed 60, pitch over 0.12 per unit of speed is 7.2 degrees.
        var aircraft = Play.MiniGame("AW139");
        // Only A is held, so the speed stays at 60 and the stall comes from the nose angle alone.
        Play.Resume();
        Play.Do("key A");
        while (aircraft.GetComponent<Rigidbody2D>().gravityScale == 0) Play.Do("wait 0.02");
        Assert.InRange(aircraft.transform.eulerAngles.z, 7, 7.6f);
    }

    [Fact]
    public void SpaceReleasesThePayloadAndPutsOutThePatchesItHits()
    {
        // SMALL gives a single row of 8 patches, so one held pass can reach every patch.
        Play.MiniGame("AW139", TerrainManager.Size.SMALL);
        Assert.Contains(Play.Patches, p => p.alpha == 1);
        Play.Resume();
        Play.Do("key Space", "wait 1.1");
        // The release line waits its turn behind the drop-start line.
        Assert.Equal(1, Play.Heard("droprelease[123]"));
        // Held, the one-second drop sound starts again only once it has ended.
        Assert.Equal(2, Play.Heard("dropstart"));
        Play.Do("wait 10", "up Space", "wait 0.1");
        Assert.Equal(1, Play.Heard("droprelease[123]"));
        Assert.Equal(1, Play.Heard("dropstop"));
        Assert.All(Play.Patches, p => Assert.Equal(0, p.alpha));
        // One payload unit a second for the 11.1 s held.
        Assert.Equal(0.889f, GameObject.Find("AW139M").transform.Find("Payload").GetComponent<Image>().fillAmount, 2);
        // Held past the last of the payload, the drop stops at zero.
        Play.Game.activePayload = 0.5f;
        Play.Do("key Space", "wait 1");
        Assert.Equal(0, Play.Game.activePayload);
        Assert.Equal(2, Play.Heard("dropstop"));
        // Running out of payload already played the stop sound, so letting go of Space plays no
        // second one.
        Play.Do("up Space", "wait 0.1");
        Assert.Equal(2, Play.Heard("dropstop"));
    }

    [Fact]
    public void PatchesAreLaidInOneTwoOrFourRowsByFireSize()
    {
        foreach (var (size, rows) in new[] { (TerrainManager.Size.SMALL, 1), (TerrainManager.Size.MEDIUM, 2), (TerrainManager.Size.LARGE, 4) })
        {
            Play.MiniGame("DC10", size);
            var xs = Play.Patches.Select(p => ((RectTransform)p.transform).anchoredPosition.x).ToArray();
            // For LARGE that is 32 patches, the last at -1288 + 34 × 31 = -234.
            Assert.Equal(rows * 8, xs.Length);
            // Each row begins where the one before ended, 34 apart.
            Assert.Equal(Enumerable.Range(0, rows * 8).Select(i => -1288f + 34 * i), xs);
        }
    }

    [Fact]
    public void FinishJudgesTheRunCrashingEndsItAndRetryReloadsIt()
    {
        var aircraft = Play.MiniGame("DC10");
        Play.Resume();
        // Without input every patch stays lit, so the run fails, and the verdict lands between
        // 10.5 and 11.5 s after Resume.
        Play.Do("wait 10.5");
        Assert.Equal(0, Play.Get<CanvasGroup>("Canvas-Fail").alpha);
        Play.Do("wait 1");
        Assert.Equal(1, Play.Get<CanvasGroup>("Canvas-Fail").alpha);
        Assert.Equal(1, Play.Heard("baddrop[123]"));

        Play.Do("button Fail-Retry", "wait 0.1");
        Assert.Equal("MiniGameDC10", SceneManager.GetActiveScene().name);
        // UnityEngine.Object's == treats a destroyed object as null, so this shows the reload
        // destroyed the old aircraft.
        Assert.True(aircraft == null);
        Assert.NotNull(GameObject.Find("Canvas-Start"));
        Play.Resume();
        Play.Do("key D", "wait 4");
        Assert.Equal(1, Play.Get<CanvasGroup>("Canvas-Crash").alpha);
        Assert.Equal(1, Play.Heard("crash[123]"));
        // A wreck that still flies on through the finish is not judged as well.
        Play.Do("up D", "key A", "wait 2", "up A", "wait 12");
        Assert.Equal(0, Play.Get<CanvasGroup>("Canvas-Fail").alpha + Play.Get<CanvasGroup>("Canvas-Success").alpha);
    }

    [Fact]
    public void ARunSucceedsWhenThePatchesLeftLitSumUnderThree()
    {
        // The lit alphas must sum to under three: the third patch takes lit − 2, so 1 + 1 + 0.9 =
        // 2.9 succeeds and 1 + 1 + 1 = 3 fails.
        foreach (var (lit, panel, line) in new[] { (2.9f, "Canvas-Success", "gooddrop[123]"), (3f, "Canvas-Fail", "baddrop[123]") })
        {
            Play.MiniGame("DC10");
            var patches = Play.Patches;
            foreach (var patch in patches) patch.alpha = 0;
            patches[0].alpha = patches[1].alpha = 1;
            patches[2].alpha = lit - 2;
            Play.Resume();
            Play.Do("wait 11.5");
            Assert.Equal(1, Play.Get<CanvasGroup>(panel).alpha);
            Assert.Equal(1, Play.Heard(line));
        }
    }
}
