using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OverworldTests
{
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
        var wind = Service.Instance.windController;
        wind.currentDirection = Wind.West;
        wind.currentSpeed = 30;
        Play.Do("wait 10.1");
        // The first spread went west into the lake and was put out.
        Assert.Single(Play.Fires);

        Play.Do("wait 5");
        wind.currentDirection = Wind.East;
        Play.Do("wait 10.5");
        // The next spread goes east onto Ashford, though a put-out fire is still listed.
        Assert.Equal(new Vector3(589, 740, -1), Play.Fires[1].transform.position);
        var text = Play.Get<TextMeshProUGUI>("Text-Burn");
        Assert.True(text.enabled);
        Assert.Equal("ASHFORD IS BURNING. MAY GOD HELP ANYONE WHO STAYED BEHIND.", text.text);
    }

    [Fact]
    public void WindTurnsByAtMostTwoStepsAndReachesEveryDirection()
    {
        Play.Start();
        Play.Do("press T");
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

        panel.Alert(WarningType.CAUTION, Warning.FUEL);
        Assert.Equal("CautionLit", Play.Get<Image>("Caution").sprite.name);
        Assert.Equal(1, Play.Heard("caution"));
        Assert.True(Shown("Text-Fuel"));
        panel.Alert(WarningType.DANGER, Warning.WIND);
        Assert.False(Shown("Text-Wind"));

        Play.Do("wait 0.5");
        panel.Stop();
        Play.Do("wait 0.1");
        Assert.False(Shown("Text-Fuel"));
        // Once stopped, the next alert flashes at once.
        panel.Alert(WarningType.DANGER, Warning.WIND);
        Assert.Equal("DangerLit", Play.Get<Image>("Danger").sprite.name);
        Assert.True(Shown("Text-Wind"));
    }
}
