/*
 * Runs a timed defence round. Begin loads a saved RoundSetting from levelPath into
 * Game.CurrentRoundSettings, resets the shields, pawns, matter and Sol's health, and then starts
 * the StartRound coroutine. StartRound ticks once a second and starts each wave whose start time
 * matches the elapsed seconds as its own StartWave coroutine. When time is up it waits for the
 * remaining enemies and then tallies the score. TallyScore fills the victory menu, lights the
 * medals and saves the round back to levelPath on a new high score, while the static instance lets
 * Play, Stop and GetCosts reach the spawner set in Awake.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.Formats.Nrbf;
using System.Reflection;

[System.Serializable]
public enum PrizeLevel
{
    Bronze,
    Silver,
    Gold
}

[System.Serializable]
public enum Difficulty
{
    Easy,
    Normal,
    Expert
}

public class WaveSpawner : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the static Play and Stop only work after this component has awoken, and a
    /// second WaveSpawner would replace it.
    /// </summary>
    public static WaveSpawner instance;

    /// <summary>
    /// Both SaveLevel and LoadLevel overwrite this, so after an editor save or load it points at
    /// that file, and a later high score is saved there.
    /// </summary>
    public string levelPath = string.Empty;
    /// <summary>
    /// ResetGame indexes children 0 to 7 of this object directly, one per portal, so it needs at
    /// least eight children.
    /// </summary>
    public GameObject shields;

    /// <summary>
    /// StartWave indexes this by portal number, so it needs at least portalsUsed entries.
    /// </summary>
    public Transform[] spawnPoints = new Transform[0];
    public GameObject[] enemyPrefabs;

    public Slider uiProgressBar;
    public Text uiLevelLabelTxt;
    public RoundProgressBar uiPinPlacer;

    public GameObject victoryMenu;
    public Text uiVictoryMenuTitle;

    public Text uiVictorySolHealth;
    public Text uiVictoryMatter;
    public Text uiRemainingShields;
    public Text uiRemainingDefenseUpgrades;
    public Text uiRemainingWeaponsUpgrades;
    public Text uiFinalTally;

    public Toggle uiGold;
    public Toggle uiSilver;
    public Toggle uiBronze;

    public int shieldScoreValue = 1000;
    public int pawnScoreValue = 1000;
    public int matterScoreValue = 1;

    /// <summary>
    /// Fraction of the round that has elapsed, secondsSinceRoundStart / secondsInRound; StartRound
    /// keeps ticking while it is below 1.
    /// </summary>
    float progress = 0.0f;
    bool isPlaying = false;
    int secondsInRound = 0;
    int secondsSinceRoundStart = 0;
    int finalScore = 0;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        for (int i = 0; i < spawnPoints.Length; i++)
            Gizmos.DrawWireCube(spawnPoints[i].position, new Vector3(0.3f, 0.3f, 0));
    }

    private void Awake()
    {
        instance = this;
    }

    public void Begin()
    {
        LoadLevel(levelPath);
        AudioManager.SoftPlay("Rob_WS", true);
        ResetGame();
        uiLevelLabelTxt.text = Game.CurrentRoundSettings.roundTitle;
        StartCoroutine("StartRound", Game.CurrentRoundSettings);
    }

    /// <summary>
    /// Adds 2500 per enabled shield, 1000 per defense level and 2000 per weapon level across all
    /// player pawns, plus the matter one for one and Sol's health ratio times 10000. For example, 3
    /// shields, 4 defense levels, 2 weapon levels, 1500 matter and a health ratio of 0.5 give 7500
    /// + 4000 + 4000 + 1500 + 5000 = 22000.
    /// </summary>
    int TallyScore()
    {
        int score = 0;

        int remainingShields = 0;
        // Without includeInactive, GetComponentsInChildren skips the shields that ResetGame hid
        // for unused portals, so only shields of portals in use are counted.
        var allShields = shields.GetComponentsInChildren<Shield>();
        foreach (var shield in allShields)
        {
            if (shield.IsEnabled())
                remainingShields += 1;
        }
        score += remainingShields * 2500;
        uiRemainingShields.text = remainingShields.ToString();

        var allPawns = Game.GetPlayerPawns();
        int remainingDefenseUpgrades = 0;
        foreach (DefensivePawn pawn in allPawns)
        {
            remainingDefenseUpgrades += pawn.defenseLevel;
        }
        uiRemainingDefenseUpgrades.text = remainingDefenseUpgrades.ToString();
        score += remainingDefenseUpgrades * 1000;

        int remainingWeaponsUpgrades = 0;
        foreach (DefensivePawn pawn in allPawns)
        {
            remainingWeaponsUpgrades += pawn.weaponLevel;
        }
        uiRemainingWeaponsUpgrades.text = remainingWeaponsUpgrades.ToString();
        score += remainingWeaponsUpgrades * 2000;

        uiVictoryMatter.text = Game.Matter.ToString("N0");
        score += Game.Matter;

        // The label shows the ratio as a percentage, and the score uses the same ratio scaled to
        // 10000.
        uiVictorySolHealth.text = (Game.Sol().GetHealth() / Game.Sol().maxHealth * 100).ToString();
        score += (int)(Game.Sol().GetHealth() / Game.Sol().maxHealth * 10000);

        Debug.Log("Final Score: " + score.ToString("N0"));

        uiFinalTally.text = score.ToString("N0");
        // Each medal is set both ways, so one lit by an earlier round goes out.
        uiGold.isOn = score >= Game.CurrentRoundSettings.goldScore;
        uiSilver.isOn = score >= Game.CurrentRoundSettings.silverScore;
        uiBronze.isOn = score >= Game.CurrentRoundSettings.bronzeScore;

        // Marked as played on every tally, win or lose, but the file is written only when the
        // score beats the stored best.
        Game.CurrentRoundSettings.playerData.hasPlayedThrough = true;

        // The comparison is strict, so equalling the best score neither changes the star rating
        // nor saves.
        if (score > Game.CurrentRoundSettings.playerData.highestScore)
        {
            Game.CurrentRoundSettings.playerData.highestScore = score;
            Game.CurrentRoundSettings.playerData.starRating = GetStarRating(Game.CurrentRoundSettings, score);
            SaveLevel(levelPath, Game.CurrentRoundSettings);
        }

        return score;
    }

    /// <summary>
    /// Thresholds are tested from gold down and the first one met wins. With bronze 5000, silver
    /// 10000 and gold 20000, a score of 12000 gets 2 stars and 4000 gets 0.
    /// </summary>
    int GetStarRating(RoundSetting _round, int _score)
    {
        if (_score >= _round.goldScore)
        {
            return 3;
        }
        else if (_score >= _round.silverScore)
        {
            return 2;
        }
        else if (_score >= _round.bronzeScore)
        {
            return 1;
        }

        return 0;
    }

    void ShowVictory()
    {
        victoryMenu.SetActive(true);
        uiVictoryMenuTitle.text = "Victory!";
    }

    void ShowDefeat()
    {
        victoryMenu.SetActive(true);
        uiVictoryMenuTitle.text = "Defeat...";
    }

    /// <summary>
    /// Stops every coroutine on this component, StartRound and each running StartWave included,
    /// before restoring the board, so old waves don't keep spawning after a restart. Everything
    /// below reads Game.CurrentRoundSettings, so a round must be loaded first.
    /// </summary>
    public void ResetGame()
    {
        StopAllCoroutines();
        Game.DestroyActivePawns();

        Shield[] allShields = shields.GetComponentsInChildren<Shield>();
        foreach (Shield s in allShields)
        {
            s.EnableShield();
        }

        uiPinPlacer.PlacePins(Game.CurrentRoundSettings);

        Game.SetCash(Game.CurrentRoundSettings.roundMatter);

        Game.Sol().Heal(Game.Sol().maxHealth);

        uiLevelLabelTxt.text = Game.CurrentRoundSettings.roundTitle;

        secondsSinceRoundStart = 0;
        secondsInRound = Game.CurrentRoundSettings.roundLengthInMin * 60;

        // Shows the shields of the first portalsUsed portals and hides the rest; with portalsUsed
        // 3, children 0 to 2 are shown and 3 to 7 hidden.
        for (int i = 0; i < 8; i++)
        {
            if (Game.CurrentRoundSettings.portalsUsed > i)
            {
                shields.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                shields.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Recomputes progress from the zeroed counter, putting it back to 0 so StartRound's loop
        // runs again. With a round length of 0 the float division gives NaN, and StartRound's
        // progress < 1 test then fails at once.
        UpdateProgress();
    }

    /// <summary>
    /// Progress is tested before it is updated, so the loop handles elapsed seconds 0 up to the
    /// round length inclusive. A wave timed later than that never starts, and waves sharing a start
    /// time start together.
    /// </summary>
    IEnumerator StartRound(RoundSetting _setting)
    {
        uiLevelLabelTxt.text = _setting.roundTitle;

        while (progress < 1)
        {
            // StopAllCoroutines also halts this coroutine at its next yield, so it does not resume
            // after the yield below; it stops the running waves too.
            if(Game.Sol().GetHealth() <= 0)
            {
                StopAllCoroutines();
                TallyScore();
                ShowDefeat();
                yield return 0;
            }

            UpdateProgress();

            for (int i = 0; i < _setting.waves.Length; i++)
            {
                if (_setting.waves[i].waveStartTime == secondsSinceRoundStart)
                {
                    StartCoroutine("StartWave", _setting.waves[i]);
                }
            }

            yield return new WaitForSeconds(1);
            secondsSinceRoundStart++;
        }

        // Polls once a frame, since yield return 0 waits one frame, until no enemy pawns remain.
        while(Game.GetEnemyPawnCount() > 0)
        { 
            // Sol can still fall to the enemies left once time is up
            if(Game.Sol().GetHealth() <= 0)
            {
                StopAllCoroutines();
                TallyScore();
                ShowDefeat();
            }
            yield return 0;
        }

        yield return new WaitForSeconds(0.5f);

        isPlaying = false;
        TallyScore();
        ShowVictory();
    }

    /// <summary>
    /// Each wave has spawnIterations bursts, and each enemy in a burst takes a random type index
    /// from enemyTypes into enemyPrefabs.
    /// </summary>
    IEnumerator StartWave(Wave _wave)
    {
        // Spawn a set number of enemies per spawn
        for(int itt = 0; itt < _wave.spawnIterations; itt++)
        {
            // Prevents enemies from spawning in the same location, so no more spawn at once than
            // there are portals in use
            List<int> prevSpawnSpots = new List<int>();

            for (int i = 0; i < _wave.enemiesPerSpawn && i < Game.CurrentRoundSettings.portalsUsed; i++)
            {
                // Random.Range excludes its upper bound, so portals 0 to portalsUsed - 1 are
                // drawn. The loop bound keeps prevSpawnSpots shorter than portalsUsed, so a free
                // portal always exists and this redraw ends.
                int spawnPoint = -1;
                do
                {
                    spawnPoint = Random.Range(0, Game.CurrentRoundSettings.portalsUsed);
                }
                while (prevSpawnSpots.Contains(spawnPoint));
                prevSpawnSpots.Add(spawnPoint);

                Instantiate(enemyPrefabs[_wave.enemyTypes[Random.Range(0, _wave.enemyTypes.Length)]], spawnPoints[spawnPoint].position, spawnPoints[spawnPoint].rotation);
            }

            // The delay also follows the last burst, so the coroutine ends one delay after it.
            yield return new WaitForSeconds(_wave.spawnDelaySeconds);
        }
    }

    void UpdateProgress()
    {
        progress = (float)secondsSinceRoundStart / secondsInRound;

        // The bar is optional; progress is tracked without it.
        if(uiProgressBar != null)
        {
            uiProgressBar.value = progress;
        }

    }

    public static CostSetting GetCosts()
    {
        return Game.CurrentRoundSettings.costSettings;
    }

    public static void Play()
    {
        instance.Begin();
    }
    public static void Stop()
    {
        instance.ResetGame();
    }

    [ContextMenu("Save Round Settings")]
    public void EditorSaveLevel()
    {
        // Writes under Levels/Custom in the data path, named after the round title, and SaveLevel
        // points levelPath there.
        SaveLevel(Application.dataPath + "/Levels/Custom/" + Game.CurrentRoundSettings.roundTitle + ".lv", Game.CurrentRoundSettings);
    }

    [ContextMenu("Load Round Settings")]
    public void EditorLoadLevel()
    {
        LoadLevel(Game.GetCustomLevelPath() + Game.CurrentRoundSettings.roundTitle + ".lv");
    }

    /// <summary>
    /// Writes the whole RoundSetting, playerData included, in the NRBF format that LoadLevel
    /// decodes, and replaces any existing file.
    /// </summary>
    public void SaveLevel(string _path, RoundSetting _settings)
    {
        levelPath = _path;
        FileStream file = File.Create(_path);

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(file, _settings);

        file.Close();
    }

    /// <summary>
    /// Replaces Game.CurrentRoundSettings and calls ResetGame so the board matches the new round;
    /// Begin resets once more afterwards.
    /// </summary>
    public RoundSetting LoadLevel(string _path)
    {
        levelPath = _path;
        FileStream file = File.Open(_path, FileMode.Open);
        // The file is read as plain records, so no type that it names is ever created.
        Game.CurrentRoundSettings = (RoundSetting)ReadRecord(NrbfDecoder.DecodeClassRecord(file), typeof(RoundSetting));

        file.Close();

        ResetGame();

        return Game.CurrentRoundSettings;
    }

    /// <summary>
    /// Fills a new _type field by field from a record that SaveLevel wrote; a field holding a class
    /// or an array of one is filled the same way as the type the field declares.
    /// </summary>
    static object ReadRecord(ClassRecord _record, System.Type _type)
    {
        // _type needs a public parameterless constructor. Only public fields are filled, each
        // looked up in the record by its name.
        object value = System.Activator.CreateInstance(_type);
        foreach (FieldInfo field in _type.GetFields())
        {
            object raw = _record.GetRawValue(field.Name);
            // An enum arrives as a class record holding its underlying number in value__, and is
            // rebuilt here as the field's enum type.
            if (field.FieldType.IsEnum)
                raw = System.Enum.ToObject(field.FieldType, ((ClassRecord)raw).GetInt32("value__"));
            else if (raw is ClassRecord)
                raw = ReadRecord((ClassRecord)raw, field.FieldType);
            else if (raw is SZArrayRecord<SerializationRecord>)
            {
                // Each element of an object array is read as a class record of the field's element
                // type.
                SerializationRecord[] records = ((SZArrayRecord<SerializationRecord>)raw).GetArray();
                System.Array array = System.Array.CreateInstance(field.FieldType.GetElementType(), records.Length);
                for (int i = 0; i < records.Length; i++)
                    array.SetValue(ReadRecord((ClassRecord)records[i], field.FieldType.GetElementType()), i);
                raw = array;
            }
            else if (raw is ArrayRecord)
                raw = ((ArrayRecord)raw).GetArray(field.FieldType);
            field.SetValue(value, raw);
        }
        return value;
    }
}
