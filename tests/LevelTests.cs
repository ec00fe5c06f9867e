// Jobs 10 to 13: custom levels, the level editor, deleting a level and the context menu.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : SceneTest
{
    /// <summary>
    /// Read anew on each use, so after a command that replaces the round settings it returns the
    /// new object; Assert.Same below depends on that.
    /// </summary>
    static RoundSetting Round { get { return Game.CurrentRoundSettings; } }

    [Fact]
    public void CreatingACustomLevelNeedsAName()
    {
        RoundSetting before = Round;
        // Typing the field name with no text after it leaves the name empty, so Create must keep
        // the very same round object in place.
        Run("type CustomName", "click Create");
        Assert.Same(before, Round);

        // Back returns to the menu, where the name is typed again; a created round takes the typed
        // title, starts with no waves and shows the title in its pane.
        Run("click Back", "type CustomName Mine", "click Create");
        Assert.Equal("Mine", Round.roundTitle);
        Assert.Empty(Round.waves);
        Assert.Equal("Mine", TextOf("RoundPane/Title"));
    }

    [Fact]
    public void TheEditorMakesSavesLoadsAndPlaysALevel()
    {
        // Slider values are scaled in the saved file: Matter 7 is read back as 70000, and Gold 30,
        // Silver 20 and Bronze 10 as 300000, 200000 and 100000.
        Run("type CustomName Mine", "click Create", "set Minutes 2", "set RoundPane/Matter 7", "set Portals 5",
            "set RoundPane/Gold 30", "set RoundPane/Silver 20", "set RoundPane/Bronze 10");
        Assert.Equal("(2 min)", TextOf("MinutesText"));
        // Two minutes give the scrubber a range of 120, so its positions count seconds.
        Assert.Equal(120, Get<Slider>("Scrubber").maxValue);

        // With the scrubber at 12 the added wave starts at second 12; turning Hard on and Easy off
        // leaves enemy type 2 as its only type.
        Run("set Scrubber 12", "click AddWave", "toggle WavePane/Boss on", "set Iterations 3", "set Delay 7",
            "set EnemiesPerSpawn 4", "toggle WavePane/Hard on", "toggle WavePane/Easy off");
        Assert.Equal(3, Get<RectTransform>("Scrubber").childCount);
        // A second wave at 40 makes two; DeleteWave then removes that selected wave, so the saved
        // file holds only the wave at 12.
        Run("set Scrubber 40", "click AddWave");
        Assert.Equal(2, Round.waves.Length);
        Run("click DeleteWave", "click Save");

        RoundSetting saved = Read(Path.Combine(levels, "Custom", "Mine.lv"));
        Assert.Equal(new[] { "Mine", "2", "70000", "5", "300000", "200000", "100000" },
            new[] { saved.roundTitle, saved.roundLengthInMin + "", saved.roundMatter + "", saved.portalsUsed + "", saved.goldScore + "", saved.silverScore + "", saved.bronzeScore + "" });
        Wave wave = Assert.Single(saved.waves);
        // Fields in order: boss flag as 1 or 0, start second, iterations, delay seconds, enemies
        // per spawn.
        Assert.Equal(new[] { 1, 12, 3, 7, 4 }, new[] { wave.isBossWave ? 1 : 0, wave.waveStartTime, wave.spawnIterations, wave.spawnDelaySeconds, wave.enemiesPerSpawn });
        Assert.Equal(new[] { 2 }, wave.enemyTypes);

        Run("click Clear");
        Assert.Empty(Round.waves);
        // Load reads back the file saved above, and moving the scrubber to 12 selects its wave so
        // the toggles and delay text show that wave's values.
        Run("click Load", "set Scrubber 12");
        Assert.Equal(new[] { 2 }, Assert.Single(Round.waves).enemyTypes);
        Assert.True(Get<Toggle>("WavePane/Hard").isOn && Get<Toggle>("WavePane/Boss").isOn);
        Assert.Equal("(7 sec)", TextOf("DelayText"));

        // Playing the custom level from the menu shows its title in the HUD and starts it with its
        // 70000 matter.
        Run("click Back", "wait 0.1", "click Custom/Icon(Clone)/Play");
        Assert.Equal("Mine", TextOf("Hud/Level"));
        Assert.Equal(70000, Game.Matter);
    }

    [Fact]
    public void AddWaveIsRefusedWhereAWaveIsSelected()
    {
        // Moving the scrubber from 40 back to 12 lands on the existing wave's start, so the second
        // AddWave must not add another.
        Run("type CustomName Mine", "click Create", "set Scrubber 12", "click AddWave", "set Scrubber 40", "set Scrubber 12", "click AddWave");
        Assert.Single(Round.waves);
    }

    [Fact]
    public void LoadingAndReopeningDropTheSelection()
    {
        // A's second wave, at second 10, is set to enemy type 2 only; the first, at second 0,
        // keeps the defaults, which are later read back as type 0.
        Run("type CustomName A", "click Create", "click AddWave", "set Scrubber 10", "click AddWave",
            "toggle WavePane/Hard on", "toggle WavePane/Easy off", "click Save");
        Assert.Equal(new[] { 2 }, Read(Path.Combine(levels, "Custom", "A.lv")).waves[1].enemyTypes);

        // A new round opens with nothing selected, so a wave can be added to it
        Run("click Back", "type CustomName B", "click Create", "set Scrubber 10", "click AddWave", "toggle WavePane/Normal on");
        Assert.Single(Round.waves);

        // Loading A while B's wave is shown leaves A's waves as they were saved
        Run("type RoundPane/Title A", "click Load");
        Assert.Equal("A", Round.roundTitle);
        Assert.Equal(new[] { 0 }, Round.waves[0].enemyTypes);
        Assert.Equal(new[] { 2 }, Round.waves[1].enemyTypes);
        Assert.True(Get<Toggle>("WavePane/Hard").isOn);
        Assert.False(Get<Toggle>("WavePane/Normal").isOn);
    }

    [Fact]
    public void DeletingALevelRemovesItsFileAndThenItsIcon()
    {
        // The file is removed at once, while the icon row is only seen empty after the menu is
        // shown again on leaving an editor.
        Run("click Easy/Icon(Clone)/Delete");
        Assert.False(File.Exists(Path.Combine(levels, "Easy", "Easy 1.lv")));
        Run("type CustomName Mine", "click Create", "click Back", "wait 0.1");
        Assert.Equal(0, Get<RectTransform>("Rows/Easy").childCount);
    }

    [Fact]
    public void TheContextMenuSavesAndLoadsTheRoundSettings()
    {
        string title = Round.roundTitle;
        // The file is named after the current round title and saved under Custom.
        Run("menu WaveSpawner Save Round Settings");
        Assert.True(File.Exists(Path.Combine(levels, "Custom", title + ".lv")));

        int matter = Round.roundMatter;
        // Changing the value in memory and then loading shows that the load replaced it with the
        // saved one.
        Round.roundMatter = 1;
        Run("menu WaveSpawner Load Round Settings");
        Assert.Equal(matter, Round.roundMatter);
    }
}
