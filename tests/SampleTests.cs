/*
 * Checks the sample scene's UI and effect scripts: the dropdown message, the digit and phone
 * validators, the sprinkler and the fire, and the decal's lifetime. Every test begins with
 * Game.Start or Game.Reset, so each sees fresh state.
 */
using UnityEngine;
using Xunit;

public class SampleTests
{
    [Fact]
    public void DropdownAsksForASelectionUntilThePlaceholderOneIsChosen()
    {
        Game.Start("Samples");
        Game.Run("call DropdownSample OnButtonClick");
        Assert.Equal("Error: Please make a selection", Game.Text("DropdownSample/Text"));
        // set_value calls the dropdown's value property setter. After it, the button reports the
        // selection instead of the error.
        Game.Run("call DropdownWithPlaceholder set_value 2", "call DropdownSample OnButtonClick");
        Assert.Equal("Selected values:\n0 - 2", Game.Text("DropdownSample/Text"));
    }

    [Fact]
    public void ValidatorsKeepDigitsAndFormatAPhoneNumber()
    {
        Game.Reset();
        // The printed result is trimmed because Console output ends with a line break.
        Assert.Equal("123", Game.Run("type digit 1a2b3").Trim());
        Assert.Equal("(555) 123-4567", Game.Run("type phone 5551234567").Trim());
    }

    [Fact]
    public void SprinklerPutsOutTheFire()
    {
        Game.Start("Samples");
        Assert.True(Game.Named("Fire").GetComponent<ParticleSystem>().isPlaying);
        // Within 0.1 s, show lists the fire at (0, 0, 5) as off.
        Assert.Contains("Fire (0.0, 0.0, 5.0) off", Game.Run("wait 0.1", "show"));
        Assert.True(Game.Named("Sprinkler").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void DecalGoesAfterItsLifeTime()
    {
        Game.Start("Samples");
        // The decal still exists at 4.9 s and is gone by 5.1 s, bracketing a five-second lifetime.
        Game.Run("wait 4.9");
        Assert.NotNull(GameObject.Find("Decal"));
        Game.Run("wait 0.2");
        Assert.Null(GameObject.Find("Decal"));
    }
}
