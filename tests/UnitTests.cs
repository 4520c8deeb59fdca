/*
 * Plays GameView's units with clicks, right-clicks, keys and pointer moves through Play and checks
 * selection, orders, take-off, flight, landing, fuel, drop markers and the trip into the drop
 * minigame and back. The three units stand in a row at y -300: the AW139 at x -40, the P3 at 0 and
 * the DC10 at 40. A click there selects a unit and a right-click sends it. FlyingHelicopter
 * returns an AW139 already in the air after its 11.6 s take-off, and the drop tests use
 * Play.MiniGame to reach the minigame and its Return buttons to come back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UnitTests
{
    /// <summary>The AW139 selected and sent north-east; its take-off takes 11.6 s.</summary>
    static UnitSelectManager FlyingHelicopter()
    {
        // Twelve seconds cover the 11.6 s take-off, so the helicopter is flying north-east toward
        // (300, 300) when it is returned.
        Play.FirstFire();
        Play.Do("click -40 -300", "rclick 300 300", "wait 12");
        return Play.Get<UnitSelectManager>("AW139");
    }

    /// <summary>
    /// Counts the active children of one bar group in a panel: 10 is a full gauge, and 0 means the
    /// panel has been cleared.
    /// </summary>
    static int ActiveBars(string panel, string bars) =>
        GameObject.Find(panel).transform.Find(bars).Cast<Transform>().Count(bar => bar.gameObject.activeSelf);

    [Fact]
    public void ClickSelectsAUnitAndAClickElsewhereDeselectsIt()
    {
        Play.FirstFire();
        Play.Do("click 0 -300");
        var unit = Play.Get<UnitSelectManager>("P3");
        Assert.True(unit.unitSelected);
        Assert.False(Play.Get<UnitSelectManager>("AW139").unitSelected);
        Assert.Equal("P3Selected", unit.spriteRenderer.sprite.name);
        Assert.Equal(1, Play.Get<CanvasGroup>("P3-Panel").alpha);
        Assert.Equal(10, ActiveBars("P3-Panel", "Fuel"));
        Assert.Equal(10, ActiveBars("P3-Panel", "Payload"));
        Assert.True(unit.circleRenderer.enabled);

        Play.Do("click 300 300");
        Assert.False(unit.unitSelected);
        Assert.Equal("P3", unit.spriteRenderer.sprite.name);
        Assert.Equal(0, Play.Get<CanvasGroup>("P3-Panel").alpha);
        Assert.Equal(0, ActiveBars("P3-Panel", "Fuel"));
        Assert.False(unit.circleRenderer.enabled);
    }

    [Fact]
    public void RightClickSendsTheUnitAndShiftRightClickQueuesAWaypoint()
    {
        Play.FirstFire();
        // Shift turns a right-click into a waypoint queued behind the target instead of a new
        // target.
        Play.Do("click -40 -300", "rclick 300 300", "key LeftShift", "rclick 500 500", "up LeftShift");
        var unit = Play.Get<UnitSelectManager>("AW139");
        Assert.True(Vector2.Distance(new Vector2(300, 300), unit.targetPosition) < 0.01f);
        Assert.True(Vector2.Distance(new Vector2(500, 500), Assert.Single(unit.movementQueue)) < 0.01f);
        // The line has one point more than the two route points.
        Assert.Equal(3, unit.lineRenderer.positionCount);
        Assert.True(unit.isDeparting);

        Play.Do("wait 12");
        Assert.True(unit.isMoving);
        var start = unit.transform.position;
        Play.Do("wait 1");
        // In cruise the AW139 covers 20 units in 1 s and gets closer to its target.
        Assert.Equal(20, Vector3.Distance(start, unit.transform.position), 0);
        Assert.True(Vector2.Distance(unit.transform.position, unit.targetPosition) < Vector2.Distance(start, unit.targetPosition));

        Play.Do("rclick -500 0");
        Assert.True(Vector2.Distance(new Vector2(-500, 0), unit.targetPosition) < 0.01f);
        // A plain right-click replaces the target and drops the queued waypoint.
        Assert.Empty(unit.movementQueue);
    }

    [Fact]
    public void EachTypeTakesOffWithItsOwnSequence()
    {
        foreach (var (type, x, sound, seconds) in new[] { ("AW139", -40, "helicopterTakeOff", 11.6f), ("P3", 0, "turbopropTakeOff", 9.6f), ("DC10", 40, "jetTakeOff", 17.6f) })
        {
            Play.FirstFire();
            // The unit is still landed 0.3 s before the take-off time and flying 0.5 s later, so
            // each take-off ends in that window: for the AW139, landed at 11.3 s and airborne at
            // 11.8 s.
            Play.Do($"click {x} -300", "rclick 300 300", $"wait {seconds - 0.3f}");
            var unit = Play.Get<UnitSelectManager>(type);
            Assert.Equal(1, Play.Heard(sound));
            Assert.True(unit.isLanded);
            Play.Do("wait 0.5");
            Assert.False(unit.isLanded);
            Assert.True(unit.isMoving);
            Assert.Equal(1, Play.Heard("departure[123]"));
        }
    }

    [Fact]
    public void AtTheEndOfItsRouteAUnitFliesHomeLandsAndRefuels()
    {
        Play.FirstFire();
        // The target is 100 north of the AW139's pad, 5 s at 20 a second after the take-off, so by
        // 23 s the unit has flown home and landed.
        Play.Do("click -40 -300", "rclick -40 -200", "wait 12");
        var unit = Play.Get<UnitSelectManager>("AW139");
        Assert.True(unit.fuel < 100);
        Play.Do("wait 11");
        Assert.True(unit.isLanded);
        Assert.Same(GameObject.Find("Grid").transform, unit.transform.parent);
        Assert.Equal(1, Play.Heard("helicopterLanding"));
        Assert.Equal(1, Play.Heard("arrival[123]"));

        unit.fuel = 50;
        unit.payload = 50;
        Play.Do("wait 10");
        // Landed for 10 s, the unit gains 1 fuel and 0.5 payload a second: fuel goes from 50 to 60
        // and payload from 50 to 55.
        Assert.Equal(60, unit.fuel, 0);
        Assert.Equal(55, unit.payload, 0);
    }

    [Fact]
    public void FuelWarnsWithCautionUnderFiftyAndDangerUnderThirty()
    {
        var unit = FlyingHelicopter();
        unit.fuel = 60;
        Play.Do("wait 0.1");
        Assert.Equal(0, Play.Heard("caution|danger"));
        unit.fuel = 49;
        Play.Do("wait 0.1");
        Assert.Equal(1, Play.Heard("caution"));
        Assert.True(GameObject.Find("Text-Fuel") != null);
        unit.fuel = 29;
        Play.Do("wait 4.5");
        // Once fuel drops under 30, danger sounds and caution does not sound a second time.
        Assert.Equal(1, Play.Heard("caution"));
        Assert.Equal(1, Play.Heard("danger"));
    }

    [Fact]
    public void LeftControlPlacesSlidesAndLocksADropMarker()
    {
        var unit = FlyingHelicopter();
        Play.Do("move 100 0", "press LeftControl");
        var marker = GameObject.Find("DropMarker(Clone)");
        void AssertOnRouteNear(float x, float y)
        {
            Vector2 along = (Vector2)marker.transform.position - (Vector2)unit.transform.position, route = unit.targetPosition - (Vector2)unit.transform.position;
            // The 2D cross product of the marker offset and the route, divided by the route's
            // length, is the marker's distance from the route line and must be within 0.5; the
            // marker must also lie within 40 of the pointer.
            Assert.InRange((along.x * route.y - along.y * route.x) / Vector2.Distance(Vector2.zero, route), -0.5f, 0.5f);
            Assert.InRange(Vector2.Distance(marker.transform.position, new Vector2(x, y)), 0, 40);
        }
        // On the route, at the point nearest the pointer.
        AssertOnRouteNear(100, 0);
        Play.Do("move 200 200", "wait 0.1");
        AssertOnRouteNear(200, 200);
        Play.Do("press Escape");
        // Escape removes an unlocked marker, and the destroyed object then compares equal to null.
        Assert.True(marker == null);

        Play.Do("press LeftControl", "press LeftControl");
        marker = GameObject.Find("DropMarker(Clone)");
        Assert.True(unit.dropLocked);
        Assert.Equal("DropLock", marker.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Play.Heard("dropLock"));
        var locked = marker.transform.position;
        Play.Do("move 0 0", "wait 0.1");
        Assert.Equal(locked, marker.transform.position);

        // A new order cancels a locked drop.
        Play.Do("rclick 0 300");
        Assert.True(marker == null);
        Assert.False(unit.isDropping);
    }

    [Fact]
    public void DropMarkerStaysBetweenEightyAndTheLongestReachAhead()
    {
        var unit = FlyingHelicopter();
        Play.Do("rclick 1000 1500");
        Vector3 p = unit.transform.position;
        // This is the route length from the unit to the target, used to place the pointer a given
        // distance along the route or behind the unit.
        float length = Vector2.Distance(p, new Vector2(1000, 1500));
        // The pointer 20 along the route puts the marker 80 along it, the far end 999 along.
        Play.Do($"move {p.x + (1000 - p.x) * 20 / length} {p.y + (1500 - p.y) * 20 / length}", "press LeftControl", "wait 0.1");
        var marker = GameObject.Find("DropMarker(Clone)").transform;
        Assert.Equal(80, Vector2.Distance(unit.transform.position, marker.position), 0);
        Play.Do("move 1000 1500", "wait 0.1");
        // The route is over 2000 long, so the pointer at its far end puts the marker only 999
        // along it.
        Assert.Equal(999, Vector2.Distance(unit.transform.position, marker.position), 0);
        // The pointer behind the unit keeps the marker 80 ahead on the route.
        Play.Do($"move {p.x - (1000 - p.x) * 100 / length} {p.y - (1500 - p.y) * 100 / length}", "wait 0.1");
        Assert.Equal(80, Vector2.Distance(unit.transform.position, marker.position), 0);
        Assert.True(marker.position.y > unit.transform.position.y);
    }

    [Fact]
    public void ADropOnFiresFlagsThemAndStartsThatAircraftsMinigame()
    {
        Play.FirstFire();
        // The DC10 flies for 30 s toward the fire at (577, 740). The marker is then placed, moved
        // onto the fire and locked, and 15 s later the minigame has begun.
        Play.Do("click 40 -300", "rclick 577 740", "wait 30", "press LeftControl", "move 577 740", "wait 0.1", "press LeftControl", "wait 15");
        Assert.Equal("MiniGameDC10", SceneManager.GetActiveScene().name);
        Assert.Equal("DC10", Play.Game.activeUnit);
        Assert.Equal(100, Play.Game.activePayload);
        int flagged = Play.Fires.Count(f => f.GetComponent<FireObject>().flaggedInDrop);
        Assert.InRange(flagged, 1, 5);
        // The number of flagged fires sets the size: one gives SMALL, two or three MEDIUM, four or
        // more LARGE.
        Assert.Equal(flagged >= 4 ? TerrainManager.Size.LARGE : flagged >= 2 ? TerrainManager.Size.MEDIUM : TerrainManager.Size.SMALL, Play.Game.activeFireSize);
    }

    [Fact]
    public void FireSizeFollowsTheFlaggedFiresAndOnlyTheFirstCallOfADropCounts()
    {
        foreach (var (count, size) in new[] { (1, TerrainManager.Size.SMALL), (2, TerrainManager.Size.MEDIUM), (4, TerrainManager.Size.LARGE) })
        {
            Play.FirstFire();
            var controller = Service.Instance.fireController;
            for (int i = 1; i < count; i++)
                controller._fireObjects.Add(Object.Instantiate(controller.fireYellow, new Vector3(577 + 12 * i, 600, -1), Quaternion.identity));
            foreach (var fire in Play.Fires) fire.GetComponent<FireObject>().flaggedInDrop = true;
            Play.Game.activeUnit = "P3";
            Play.Game.EnterDrop("DropMarker(Clone)");
            Assert.Equal(size, Play.Game.activeFireSize);

            Play.Fires[0].GetComponent<FireObject>().flaggedInDrop = false;
            // A second EnterDrop, with one fewer fire flagged, leaves the size set by the first
            // call.
            Play.Game.EnterDrop("DropMarker(Clone)");
            Assert.Equal(size, Play.Game.activeFireSize);
            Play.Do("wait 0.1");
            Assert.Equal("MiniGameP3", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void BackFromTheDropItsResultReachesTheFiresAndTheUnit()
    {
        // Success: the flagged fire is put out and the unit flies on with the payload it has left.
        Play.MiniGame("DC10");
        var fire = Play.Fires[0];
        foreach (var patch in Play.Patches) patch.alpha = 0;
        Play.Resume();
        Play.Do("wait 12");
        // The payload left in the minigame is set just before Return, and the unit comes back with
        // exactly that amount.
        Play.Game.activePayload = 40;
        Play.Do("button Success-Return", "wait 0.1");
        Assert.Equal("GameView", SceneManager.GetActiveScene().name);
        // Success destroys the flagged fire, and the unit flies on instead of landing.
        Assert.True(fire == null);
        var unit = Play.Get<UnitSelectManager>("DC10");
        Assert.Equal(40, unit.payload);
        Assert.True(unit.isMoving);
        Assert.False(unit.isLanded);

        // Fail: the fire burns on, no longer flagged.
        Play.MiniGame("DC10");
        fire = Play.Fires[0];
        Play.Resume();
        Play.Do("wait 12", "button Fail-Return", "wait 0.1");
        Assert.False(fire == null);
        Assert.False(fire.GetComponent<FireObject>().flaggedInDrop);
        Assert.False(Play.Get<UnitSelectManager>("DC10").isDestroyed);

        // Crash: the unit is a wreck.
        Play.MiniGame("DC10");
        Play.Resume();
        // Holding D for 4 s crashes the DC10 before the verdict, and Crash-Return brings back a
        // wreck.
        Play.Do("key D", "wait 4", "up D", "button Crash-Return", "wait 0.1");
        unit = Play.Get<UnitSelectManager>("DC10");
        Assert.True(unit.isDestroyed);
        Assert.Equal("DC10Destroyed", unit.spriteRenderer.sprite.name);
        Assert.False(Play.Fires[0].GetComponent<FireObject>().flaggedInDrop);
    }

    [Fact]
    public void OutOfFuelCrashesPausesAndLeavesAWreck()
    {
        var unit = FlyingHelicopter();
        unit.fuel = 0.01f;
        // At 0.01 fuel the AW139 soon runs dry; within 3.5 s it has crashed and the game is paused
        // behind its crash panel.
        Play.Do("wait 3.5");
        Assert.Equal(1, Play.Heard("explosion"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Play.Get<CanvasGroup>("AW139-Crash").alpha);

        // Return resumes time, hides the panel and leaves a wreck with its collider turned off.
        Play.Do("wait 1", "button AW139-Return");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Play.Get<CanvasGroup>("AW139-Crash").alpha);
        Assert.Equal("AW139Destroyed", unit.spriteRenderer.sprite.name);
        Assert.False(unit.GetComponent<BoxCollider2D>().enabled);
    }
}
