/*
 * Checks the options page: the key names shown, interactive rebinding, the sensitivity slider, and
 * what Save, Reset and Cancel each do to the saved and shown values. A separate PlayerControls
 * instance loaded from the saved Rebinds string shows that saved overrides take effect on real
 * input.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class OptionsTests
{
    // Bindings shown, rebound interactively, saved with the sensitivity, reset and cancelled.
    [Fact]
    public void OptionsRebindSaveResetAndCancel()
    {
        Play.ToLanding();
        Play.Do("click OptionsButton");
        // keys and defaults are parallel arrays: entry i of one is the label expected for entry i
        // of the other.
        string[] keys = { "MoveUpKey", "MoveDownKey", "MoveLeftKey", "MoveRightKey", "InteractKey", "FireKey", "DropKey", "PauseKey", "PlayerListKey" };
        string[] defaults = { "W", "S", "A", "D", "E", "LMB", "Q", "Escape", "Tab" };
        for (int i = 0; i < keys.Length; i++) Assert.Equal(defaults[i], Play.Text(keys[i]));
        Assert.Equal("Sensitivity: 3", Play.Text("SensitivityText"));

        // Rebind4 is the fifth row, Interact; its label clears while it waits, and the next key
        // pressed becomes the binding.
        Play.Do("click Rebind4");
        Assert.Equal("", Play.Text("InteractKey"));
        Play.Do("press <Keyboard>/f", "release <Keyboard>/f", "click Rebind0", "press <Keyboard>/i", "release <Keyboard>/i");
        Assert.Equal("F", Play.Text("InteractKey"));
        Assert.Equal("I", Play.Text("MoveUpKey"));
        // A slider value of 4.567 is shown and saved rounded to two places, as 4.57.
        Play.Do("slide SensitivitySlider 4.567", "slide SensitivitySlider");
        Assert.Equal("Sensitivity: 4.57", Play.Text("SensitivityText"));
        Play.Do("click SaveButton");
        Assert.Equal(4.57f, PlayerPrefs.GetFloat("Sensitivity"));

        var controls = new PlayerControls();
        controls.LoadBindingOverridesFromJson(PlayerPrefs.GetString("Rebinds"));
        controls.Player.Enable();
        int interacts = 0;
        controls.Player.Interact.performed += context => interacts++;
        Play.Do("press <Keyboard>/e", "release <Keyboard>/e");
        Assert.Equal(0, interacts);
        Play.Do("press <Keyboard>/f", "release <Keyboard>/f", "press <Keyboard>/i");
        Assert.Equal(1, interacts);
        Assert.Equal(1f, controls.Player.Move.ReadValue<Vector2>().y);
        Play.Do("release <Keyboard>/i");
        controls.Player.Disable();

        Play.Do("click ResetButton");
        for (int i = 0; i < keys.Length; i++) Assert.Equal(defaults[i], Play.Text(keys[i]));
        Assert.Equal("Sensitivity: 3", Play.Text("SensitivityText"));
        Play.Do("click CancelButton");
        Assert.Equal("F", Play.Text("InteractKey"));
        Assert.Equal("I", Play.Text("MoveUpKey"));
        Assert.Equal("Sensitivity: 4.57", Play.Text("SensitivityText"));
    }
}
