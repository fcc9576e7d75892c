/*
 * Checks the startup splash, the main menu's music, mute and page switching, and the name entry
 * rules, each from a fresh Host.Boot. The splash fact drives time with waits and reads the
 * DevCard's alpha at points along its fade. The name fact boots twice with its own preferences
 * file to show that a typed name outlives a quit.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    // The DevCard fades in, stays, fades out, then the main menu loads.
    [Fact]
    public void SplashFadesThenLoadsTheMainMenu()
    {
        Host.Boot();
        Image card = Play.Find<Image>("DevCard");
        Assert.Equal(0f, card.color.a);
        // About half a second into the fade-in the card is roughly half visible.
        Play.Do("wait 0.5", "wait");
        Assert.InRange(card.color.a, 0.4f, 0.6f);
        Play.Do("wait 2");
        Assert.True(card.color.a >= 1f);
        // By about 4.9 s in total the card is partway through fading out and the splash scene is
        // still active; one more second reaches the main menu, which is why Play.ToMainMenu waits
        // 6.
        Play.Do("wait 2.4");
        Assert.InRange(card.color.a, 0.1f, 0.9f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Play.Do("wait 1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Play.Shown("NamePage"));
    }

    // Version text, mute icon and music from the saved setting, mute toggle, options and back, quit.
    [Fact]
    public void MainMenuPlaysMusicMutesAndQuits()
    {
        Host.Boot();
        // The setting is saved right after boot, before the menu loads, so the menu opens muted.
        PlayerPrefs.SetInt("Menu Muted", 1);
        Play.Do("wait 6", "type NameInput Ann", "click ContinueButton");
        // The label must match the VersionText of a freshly made NetworkManagerMK.
        Assert.Equal(new NetworkManagerMK().VersionText, Play.Text("VersionText"));
        Image muteIcon = Play.Find<Image>("MuteButton");
        Assert.Equal("mute", muteIcon.sprite.name);
        AudioSource music = Play.Find<AudioSource>("MenuMusic");
        Assert.True(music.mute);
        Assert.Equal("MenuIntro", music.clip.name);
        Assert.False(music.loop);
        // After ten seconds the intro has given way to the looping clip, which plays with mute
        // still on.
        Play.Do("wait 10");
        Assert.Equal("MenuLoop", music.clip.name);
        Assert.True(music.loop && music.isPlaying);

        // Each click flips the mute, the icon sprite and the saved Menu Muted value together: 1 to
        // 0, then back to 1.
        Play.Do("click MuteButton");
        Assert.False(music.mute);
        Assert.Equal("unmute", muteIcon.sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt("Menu Muted"));
        Play.Do("click MuteButton");
        Assert.Equal(1, PlayerPrefs.GetInt("Menu Muted"));

        Play.Do("click OptionsButton");
        Assert.True(Play.Shown("OptionsPage"));
        Assert.False(Play.Shown("LandingPage"));
        Play.Do("click OptionsBackButton");
        Assert.True(Play.Shown("LandingPage"));
        Assert.False(Play.Shown("OptionsPage"));

        Play.Do("click QuitButton");
        // The quit button's effect is observed through Engine.QuitRequested.
        Assert.True(Engine.QuitRequested);
    }

    // The saved name is filled in; continue takes 1 to 15 characters; a typed name is saved, past a quit.
    [Fact]
    public void NameEntryTakesOneToFifteenCharacters()
    {
        // A unique file in the temp folder keeps this fact's saved preferences apart from other
        // runs; it is deleted at the end.
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".json");
        Host.Boot(prefs);
        PlayerPrefs.SetString("PlayerName", "Ann");
        Play.Do("wait 6");
        Assert.Equal("Ann", Play.Find<TMP_InputField>("NameInput").text);
        Button next = Play.Find<Button>("ContinueButton");
        Assert.True(next.interactable);
        // Typing nothing clears the field; an empty name disables Continue, as do 16 characters,
        // while exactly 15 enable it.
        Play.Do("type NameInput");
        Assert.False(next.interactable);
        Play.Do("type NameInput Sixteen_letters_");
        Assert.False(next.interactable);
        Play.Do("type NameInput Fifteen_letters");
        Assert.True(next.interactable);
        // Typing alone saves the name and sets PlayerNameInput.displayName, before Continue is
        // clicked.
        Play.Do("type NameInput Bob");
        Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Bob", PlayerNameInput.displayName);
        Play.Do("click ContinueButton");
        Assert.True(Play.Shown("LandingPage"));
        Assert.False(Play.Shown("NamePage"));

        Play.Do("click QuitButton");
        // Booting again with the same file reloads the preferences written before the quit, so Bob
        // is filled in and Continue is enabled.
        Host.Boot(prefs);
        Play.Do("wait 6");
        Assert.Equal("Bob", Play.Find<TMP_InputField>("NameInput").text);
        Assert.True(Play.Find<Button>("ContinueButton").interactable);
        System.IO.File.Delete(prefs);
    }
}
