using UnityEngine;
using Xunit;

public class ClockTests
{
    [Fact]
    public void HandsTurnWithGameTime()
    {
        Host.Reset();
        var minute = new GameObject("MinuteHand");
        var hour = new GameObject("HourHand");
        new GameObject("Clock").AddComponent<ClockController>()
            .Set("minuteHand", minute).Set("hourHand", hour).Set("timeScale", 2f);

        for (int i = 0; i < 100; i++) Host.Frame(0.02f);

        // Two seconds at timeScale 2, turning clockwise (negative z).
        Assert.Equal(360 - 6 * 2 * 2f, minute.transform.eulerAngles.z, 2);
        Assert.Equal(360 - 0.5f * 2 * 2f, hour.transform.eulerAngles.z, 2);
    }
}
