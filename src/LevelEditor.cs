/*
 * Edits the shared Game.CurrentRoundSettings in place from UI controls. One pane holds round
 * values (length, matter, portals and medal scores). A second pane holds wave values and is shown
 * only while the progress slider rests on a second where a wave starts. Each control handler
 * writes its value into the settings and then redraws its pane from them, so the labels show what
 * is stored. selectedWave ties the wave pane to one index of the waves array and is reset whenever
 * that array is replaced or shrunk. Levels load and save as .lv files in the custom level folder
 * through WaveSpawner.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class LevelEditor : MonoBehaviour
{

    public Text uiLevelTitle;
    public RoundProgressBar uiBar;
    public Slider uiProgressSlider;
    public Text uiProgressText;

    public RectTransform uiEditorPane;
    public Text uiRoundTitle_Txt;
    public Slider uiRoundTime_Sld;
    public Text uiRoundTime_Txt;
    public Slider uiRoundMatter_Sld;
    public Text uiRoundMatter_Txt;
    public Slider uiRoundPortals_Sld;
    public Text uiRoundPortals_Txt;
    public Slider uiRoundGold_Sld;
    public Text uiRoundGold_Txt;
    public Slider uiRoundSilver_Sld;
    public Text uiRoundSilver_Txt;
    public Slider uiRoundBronze_Sld;
    public Text uiRoundBronze_Txt;

    public RectTransform uiWaveEditor;
    public Toggle uiWaveIsBoss_Tgl;
    public Slider uiWaveStartTime_Sld;
    public Text uiWaveStartTime_Txt;
    public Slider uiWaveIterations_Sld;
    public Text uiWaveIterations_Txt;
    public Slider uiWaveIterationDelay_Sld;
    public Text uiWaveIterationDelay_Txt;
    public Slider uiWaveSpawnCount_Sld;
    public Text uiWaveSpawnCount_Txt;
    public Toggle uiWaveEasyEnemy_Tgl;
    public Toggle uiWaveNormalEnemy_Tgl;
    public Toggle uiWaveHardEnemy_Tgl;

    /// <summary>
    /// Round length in seconds, cached by UpdateScrubber and used by UpdateWavePane as a slider
    /// maximum, so UpdateScrubber has to run before it; 5 minutes gives 300.
    /// </summary>
    int roundLengthInSeconds;
    /// <summary>
    /// Index into Game.CurrentRoundSettings.waves of the wave shown in the wave pane, or -1 when
    /// none is shown.
    /// </summary>
    int selectedWave = -1;

    private void OnEnable()
    {
        // A selection from an earlier opening points into another round.
        selectedWave = -1;

        // Setup the round pane first
        uiRoundTitle_Txt.text = Game.CurrentRoundSettings.roundTitle;
        UpdateRoundPane(Game.CurrentRoundSettings);

        // Get the current length of the round
        UpdateScrubber();

        // Add listeners
        uiProgressSlider.onValueChanged.AddListener(OnScrub);
        uiRoundTime_Sld.onValueChanged.AddListener(OnRoundTimeChanged);
        uiRoundMatter_Sld.onValueChanged.AddListener(OnRoundMatterChanged);
        uiRoundPortals_Sld.onValueChanged.AddListener(OnRoundPortalsChanged);
        uiRoundGold_Sld.onValueChanged.AddListener(OnRoundGoldChanged);
        uiRoundSilver_Sld.onValueChanged.AddListener(OnRoundSilverChanged);
        uiRoundBronze_Sld.onValueChanged.AddListener(OnRoundBronzeChanged);

        uiWaveIterations_Sld.onValueChanged.AddListener(OnWaveIterationChanged);
        uiWaveIterationDelay_Sld.onValueChanged.AddListener(OnWaveIterationDelayChanged);
        uiWaveStartTime_Sld.onValueChanged.AddListener(OnWaveStartTimeChanged);
        uiWaveIsBoss_Tgl.onValueChanged.AddListener(OnWaveBossToggleChanged);
        uiWaveSpawnCount_Sld.onValueChanged.AddListener(OnWaveSpawnCountChanged);
        uiWaveEasyEnemy_Tgl.onValueChanged.AddListener(OnWaveEnemyToggleChange);
        uiWaveNormalEnemy_Tgl.onValueChanged.AddListener(OnWaveEnemyToggleChange);
        uiWaveHardEnemy_Tgl.onValueChanged.AddListener(OnWaveEnemyToggleChange);

        // Selects whichever wave starts at second 0 and sizes the editor pane; it runs after
        // UpdateScrubber so the slider range and cached length are already set.
        OnScrub(0f);
    }

    public void TryLoad()
    {
        // The path is the custom level folder plus the typed title plus .lv; SaveLevel builds the
        // same name, so a saved level can be reloaded by typing its title.
        string fileName = Game.GetCustomLevelPath() + uiRoundTitle_Txt.text + ".lv";

        Debug.Log(fileName);

        // A missing file leaves the current settings and selection untouched.
        if (!File.Exists(fileName))
        {
            return;
        }

        Debug.Log("Exists...");
        // The selection points into the round that is replaced.
        selectedWave = -1;
        // The loaded settings replace the shared ones, and the round pane, pins and slider range
        // are then rebuilt from them.
        Game.CurrentRoundSettings = WaveSpawner.instance.LoadLevel(fileName);
        UpdateRoundPane(Game.CurrentRoundSettings);

        UpdateScrubber();
        // Re-selects the wave at the slider's current second in the newly loaded level.
        OnScrub(uiProgressSlider.value);
    }

    public void SaveLevel()
    {
        // The title is stored first so the saved data and its file name agree.
        Game.CurrentRoundSettings.roundTitle = uiRoundTitle_Txt.text;
        WaveSpawner.instance.SaveLevel(Game.GetCustomLevelPath() + Game.CurrentRoundSettings.roundTitle + ".lv", Game.CurrentRoundSettings);
    }

    void UpdateRoundPane(RoundSetting _roundInfo)
    {
        uiRoundTime_Sld.value = _roundInfo.roundLengthInMin;
        uiRoundTime_Txt.text = "(" + _roundInfo.roundLengthInMin + " min)";

        // Matter and medal scores use sliders in units of 10,000, and integer division truncates:
        // 50,000 shows as 5 and 155,000 as 15, while the label keeps the exact number.
        uiRoundMatter_Sld.value = _roundInfo.roundMatter / 10000;
        uiRoundMatter_Txt.text = "(" + _roundInfo.roundMatter.ToString("N0") + " dm)";

        uiRoundPortals_Sld.value = _roundInfo.portalsUsed;
        uiRoundPortals_Txt.text = "(" + _roundInfo.portalsUsed + ")";

        uiRoundGold_Sld.value = _roundInfo.goldScore / 10000;
        uiRoundGold_Txt.text = "(" + _roundInfo.goldScore.ToString("N0") + " pnts)";

        uiRoundSilver_Sld.value = _roundInfo.silverScore / 10000;
        uiRoundSilver_Txt.text = "(" + _roundInfo.silverScore.ToString("N0") + " pnts)";

        uiRoundBronze_Sld.value = _roundInfo.bronzeScore / 10000;
        uiRoundBronze_Txt.text = "(" + _roundInfo.bronzeScore.ToString("N0") + " pnts)";
    }

    void OnRoundTimeChanged(float _v)
    {
        // The slider float is truncated to whole minutes, and the scrubber range is then
        // recomputed from it.
        Game.CurrentRoundSettings.roundLengthInMin = (int)uiRoundTime_Sld.value;
        UpdateRoundPane(Game.CurrentRoundSettings);
        UpdateScrubber();
    }

    void OnRoundMatterChanged(float _v)
    {
        // Scales the slider back up, so a slider value of 5 stores 50,000 matter.
        Game.CurrentRoundSettings.roundMatter = (int)(uiRoundMatter_Sld.value * 10000);
        UpdateRoundPane(Game.CurrentRoundSettings);
    }

    void OnRoundPortalsChanged(float _v)
    {
        Game.CurrentRoundSettings.portalsUsed = (int)uiRoundPortals_Sld.value;
        UpdateRoundPane(Game.CurrentRoundSettings);
    }

    void OnRoundGoldChanged(float _v)
    {
        // Uses the same 10,000 scale, so a slider value of 15 stores 150,000 points.
        Game.CurrentRoundSettings.goldScore = (int)(uiRoundGold_Sld.value * 10000);
        UpdateRoundPane(Game.CurrentRoundSettings);
    }

    void OnRoundSilverChanged(float _v)
    {
        Game.CurrentRoundSettings.silverScore = (int)(uiRoundSilver_Sld.value * 10000);
        UpdateRoundPane(Game.CurrentRoundSettings);
    }

    void OnRoundBronzeChanged(float _v)
    {
        Game.CurrentRoundSettings.bronzeScore = (int)(uiRoundBronze_Sld.value * 10000);
        UpdateRoundPane(Game.CurrentRoundSettings);
    }

    // Clear all waves
    public void ClearScrubber()
    {
        selectedWave = -1;
        // An empty array rather than null, so later Length reads and copies still work.
        Game.CurrentRoundSettings.waves = new Wave[0];

        UpdateRoundPane(Game.CurrentRoundSettings);
        UpdateScrubber();

        // No wave can be selected now, so the wave pane is hidden.
        uiWaveEditor.gameObject.SetActive(false);
    }

    // Add a new wave, but only if no wave is currently selected. Doesn't pick a spot to put a wave if a wave is already selected
    public void AddWave()
    {
        if (selectedWave >= 0)
            return;

        // The array grows by one through a copy, so earlier waves keep their indices and the new
        // wave goes last.
        Wave[] temp = Game.CurrentRoundSettings.waves;
        Game.CurrentRoundSettings.waves = new Wave[temp.Length + 1];
        temp.CopyTo(Game.CurrentRoundSettings.waves, 0);

        Wave newWave = new Wave();
        newWave.waveStartTime = (int)uiProgressSlider.value;
        Game.CurrentRoundSettings.waves[Game.CurrentRoundSettings.waves.Length - 1] = newWave;
        // Because the selection is set before OnScrub, OnScrub first writes the current enemy
        // toggles into the new wave. Being last in the array, the new wave is then re-selected
        // even if another wave starts on the same second.
        selectedWave = Game.CurrentRoundSettings.waves.Length - 1;

        UpdateScrubber();
        OnScrub(uiProgressSlider.value);
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
    }

    // Delete a new wave, but only if a wave is currently selected. Will delete this wave and also deselect it
    public void DeleteWave()
    {
        if (selectedWave < 0)
            return;

        // Filters by reference against the selected Wave object, so only entries that are that
        // same object are dropped, even when other waves hold equal values.
        Game.CurrentRoundSettings.waves = Game.CurrentRoundSettings.waves.Where(w => w != Game.CurrentRoundSettings.waves[selectedWave]).ToArray();
        selectedWave = -1;

        UpdateScrubber();
        // Recomputes the selection for the current second, which can pick another wave that starts
        // there.
        OnScrub(uiProgressSlider.value);
    }

    // Setup the scrubber value based on the current round length
    void UpdateScrubber()
    {
        // Pins are placed from the whole settings, so wave edits that call this show up on the
        // bar.
        uiBar.PlacePins(Game.CurrentRoundSettings);

        roundLengthInSeconds = Game.CurrentRoundSettings.roundLengthInMin * 60;
        // The scrubber runs in seconds; a 5-minute round gives a range up to 300.
        uiProgressSlider.maxValue = roundLengthInSeconds;
    }

    // This gets called after the scrubber is moved
    void OnScrub(float _v)
    {
        uiProgressText.text = uiProgressSlider.value + " (sec)";

        // The enemy toggles are written into the previously selected wave before the selection
        // moves.
        if (selectedWave != -1)
            OnWaveEnemyToggleChange(true);

        selectedWave = -1;
        // A linear search on the truncated second, in which the last matching index wins; for
        // example, waves at 30 s with indices 1 and 3 select 3.
        for (int i = 0; i < Game.CurrentRoundSettings.waves.Length; i++)
        {
            if (Game.CurrentRoundSettings.waves[i].waveStartTime == (int)_v)
                selectedWave = i;
        }

        if (selectedWave >= 0)
        {
            uiWaveEditor.gameObject.SetActive(true);
            // The pane is 720 high with the wave editor shown and 420 without it.
            uiEditorPane.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720);

            UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
        } else
        {
            uiWaveEditor.gameObject.SetActive(false);
            uiEditorPane.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 420);
        }
    }

    void UpdateWavePane(Wave _waveInfo)
    {
        uiWaveIsBoss_Tgl.isOn = _waveInfo.isBossWave;

        // Start time and repeat delay may each range up to the full round length.
        uiWaveStartTime_Sld.maxValue = roundLengthInSeconds;
        uiWaveStartTime_Sld.value = _waveInfo.waveStartTime;
        uiWaveStartTime_Txt.text = "(" + _waveInfo.waveStartTime + " sec)";

        uiWaveIterations_Sld.value = _waveInfo.spawnIterations;
        uiWaveIterations_Txt.text = "(" + _waveInfo.spawnIterations + ")";

        uiWaveIterationDelay_Sld.maxValue = roundLengthInSeconds;
        uiWaveIterationDelay_Sld.value = _waveInfo.spawnDelaySeconds;
        uiWaveIterationDelay_Txt.text = "(" + _waveInfo.spawnDelaySeconds + " sec)";

        // Enemies per spawn is capped at the round's portal count, which is 8 by default.
        uiWaveSpawnCount_Sld.maxValue = Game.CurrentRoundSettings.portalsUsed;
        uiWaveSpawnCount_Sld.value = _waveInfo.enemiesPerSpawn;
        uiWaveSpawnCount_Txt.text = "(" + _waveInfo.enemiesPerSpawn + ")";

        // All three toggles are cleared first so types from the previous wave don't remain
        // switched on. The wave's types are read before, since each toggle change stores the
        // toggles into the wave.
        int[] enemyTypes = _waveInfo.enemyTypes;
        uiWaveEasyEnemy_Tgl.isOn = false;
        uiWaveNormalEnemy_Tgl.isOn = false;
        uiWaveHardEnemy_Tgl.isOn = false;
        // Types 0, 1 and 2 turn on the easy, normal and hard toggles; any other value turns none
        // on.
        for (int i = 0; i < enemyTypes.Length; i++)
        {
            if (enemyTypes[i] == 0) uiWaveEasyEnemy_Tgl.isOn = true;
            if (enemyTypes[i] == 1) uiWaveNormalEnemy_Tgl.isOn = true;
            if (enemyTypes[i] == 2) uiWaveHardEnemy_Tgl.isOn = true;
        }
    }

    /// <summary>
    /// Each wave handler writes the truncated value into the selected wave and redraws the wave
    /// pane from it. All of them except the spawn count handler also redraw the pins.
    /// </summary>
    void OnWaveBossToggleChanged(bool _v)
    {
        Game.CurrentRoundSettings.waves[selectedWave].isBossWave = _v;
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
        UpdateScrubber();
    }
    void OnWaveStartTimeChanged(float _v)
    {
        // The new start second moves the wave off the scrubber's second, but the selection stays
        // until the next scrub.
        Game.CurrentRoundSettings.waves[selectedWave].waveStartTime = (int)_v;
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
        UpdateScrubber();
    }
    void OnWaveIterationChanged(float _v)
    {
        Game.CurrentRoundSettings.waves[selectedWave].spawnIterations = (int)_v;
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
        UpdateScrubber();
    }
    void OnWaveIterationDelayChanged(float _v)
    {
        Game.CurrentRoundSettings.waves[selectedWave].spawnDelaySeconds = (int)_v;
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
        UpdateScrubber();
    }
    void OnWaveSpawnCountChanged(float _v)
    {
        Game.CurrentRoundSettings.waves[selectedWave].enemiesPerSpawn = (int)_v;
        UpdateWavePane(Game.CurrentRoundSettings.waves[selectedWave]);
    }
    /// <summary>
    /// Stores the three enemy type toggles into the selected wave.
    /// </summary>
    void OnWaveEnemyToggleChange(bool _v)
    {
        // Built in the fixed order 0, 1, 2, so easy plus hard gives {0, 2}, and all toggles off
        // gives an empty array. The bool argument is not read, which lets OnScrub call this
        // directly.
        List<int> enemyTypes = new List<int>();

        if (uiWaveEasyEnemy_Tgl.isOn)
            enemyTypes.Add(0);

        if (uiWaveNormalEnemy_Tgl.isOn)
            enemyTypes.Add(1);

        if (uiWaveHardEnemy_Tgl.isOn)
            enemyTypes.Add(2);

        Game.CurrentRoundSettings.waves[selectedWave].enemyTypes = enemyTypes.ToArray();
    }
}
