/*
 * Checks that OptionsButton, while the pointer rests on it, switches back and forth between its
 * normal look and a hover look with its own sprite, an offset, a larger scale and a sound, and
 * that taking the pointer away restores the saved sprite, position and scale.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void AButtonAlternatesItsHoverLookWhileThePointerIsOverIt()
    {
        Play.Start("MainMenu");
        var image = Play.Get<Image>("OptionsButton");
        var button = image.transform;
        Vector3 scale = button.localScale, position = button.localPosition;
        Play.Do("hover OptionsButton", "wait 0.1");
        Assert.Equal("OptionsButtonHover", image.sprite.name);
        Assert.Equal(new Vector3(0.87f, -74.6f, 0), button.localPosition);
        Assert.Equal(new Vector3(1.6f, 1.4f, 1), button.localScale);
        Play.Do("wait 0.25");
        Assert.Equal("OptionsButton", image.sprite.name);
        Assert.Equal(scale, button.localScale);
        Play.Do("wait 0.25");
        Assert.Equal("OptionsButtonHover", image.sprite.name);
        Assert.Equal(2, Play.Heard("hover"));

        // A bare hover command points at nothing.
        Play.Do("hover");
        Assert.Equal("OptionsButton", image.sprite.name);
        Assert.Equal(position, button.localPosition);
        Assert.Equal(scale, button.localScale);
    }
}
