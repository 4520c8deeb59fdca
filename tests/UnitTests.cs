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
        Play.FirstFire();
        Play.Do("click -40 -300", "rclick 300 300", "wait 12");
        return Play.Get<UnitSelectManager>("AW139");
    }

    [Fact]
    public void OutOfFuelCrashesPausesAndLeavesAWreck()
    {
        var unit = FlyingHelicopter();
        unit.fuel = 0.01f;
        Play.Do("wait 3.5");
        Assert.Equal(1, Play.Heard("explosion"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Play.Get<CanvasGroup>("AW139-Crash").alpha);

        Play.Do("wait 1", "button AW139-Return");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Play.Get<CanvasGroup>("AW139-Crash").alpha);
        Assert.Equal("AW139Destroyed", unit.spriteRenderer.sprite.name);
        Assert.False(unit.GetComponent<BoxCollider2D>().enabled);
    }
}
