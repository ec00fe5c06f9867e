// Jobs 1 to 9 and 14: the menu, a round of the shipped easy level and what the player does in it.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests : SceneTest
{
    /// <summary>
    /// LoopedSource carries the looping music; PunchSource records the one-shot sounds in played.
    /// </summary>
    static AudioSource Looped() { return Get<AudioSource>("LoopedSource"); }
    static AudioSource Punch() { return Get<AudioSource>("PunchSource"); }

    static void PlayEasy()
    {
        Run("click Easy/Icon(Clone)/Play");
    }

    /// <summary>
    /// Runs tenths of a second until the condition holds, at most that many seconds.
    /// </summary>
    static void WaitFor(System.Func<bool> condition, float seconds)
    {
        // The loop ends early once the condition holds; seconds * 10 steps of 0.1 set the limit,
        // so 12 seconds allow at most 120 steps, and the final assert fails the test if the
        // condition still doesn't hold.
        for (int i = 0; i < seconds * 10 && !condition(); i++) { Run("wait 0.1"); }
        Assert.True(condition());
    }

    [Fact]
    public void StartShowsTheShippedLevelsAndFadesInTheMenuMusic()
    {
        // Each shipped difficulty row holds one icon, and the Custom row is empty because a fresh
        // copy has no custom level.
        Assert.Equal("Easy 1", TextOf("Rows/Easy/Icon(Clone)/Title"));
        Assert.Equal("Medium 1", TextOf("Rows/Medium/Icon(Clone)/Title"));
        Assert.Equal("Hard 1", TextOf("Rows/Hard/Icon(Clone)/Title"));
        Assert.Equal(0, Get<RectTransform>("Rows/Custom").childCount);

        Assert.Equal("Rob_SK", Looped().clip.name);
        float volume = Looped().volume;
        // The volume rises during the first seconds, and after eight seconds in all it must lie
        // between 0.2 and 0.6.
        Run("wait 2");
        Assert.True(Looped().isPlaying && Looped().volume > volume);
        Run("wait 6");
        Assert.InRange(Looped().volume, 0.2f, 0.6f);
    }

    [Fact]
    public void PlayingALevelSpawnsItsWavesAtDistinctPortals()
    {
        // Sol is hurt before play, so the health check below shows that starting a level restores
        // it to 100.
        Game.Sol().Damage(50);
        PlayEasy();
        Assert.Equal(50000, Game.Matter);
        Assert.Equal(100, Game.Sol().GetHealth());
        Assert.Equal(3, Get<RectTransform>("Hud/Progress").childCount);
        Assert.Equal(4, Object.FindObjectsOfType<Shield>().Length);

        // For the first 4.5 seconds no enemy has spawned, yet the progress bar has moved and the
        // round music has replaced the menu's.
        Run("wait 4.5");
        Assert.Empty(Enemies());
        Assert.True(Get<Slider>("Hud/Progress").value > 0.06f);
        Assert.Equal("Rob_WS", Looped().clip.name);

        // The first four spawn points are the portals compared against; an enemy standing exactly
        // on one of them has just spawned.
        Vector3[] portals = WaveSpawner.instance.spawnPoints.Take(4).Select(p => p.position).ToArray();
        Run("wait 1");
        // Each enemy on a portal is mapped to that portal's index, and two distinct indices show
        // the first spawns came out at different portals.
        Assert.Equal(2, Enemies().Select(e => System.Array.IndexOf(portals, e.transform.position)).Where(i => i >= 0).Distinct().Count());
        Run("wait 10");
        Assert.Equal(2, Enemies().Count(e => portals.Contains(e.transform.position)));

        // A wave of more enemies at once than portals in use spawns one at each
        Run("click Stop", "type CustomName Few", "click Create", "set Scrubber 1", "click AddWave", "set EnemiesPerSpawn 6",
            "set Portals 2", "click Save", "click Back", "wait 0.1", "click Custom/Icon(Clone)/Play");
        // The wait runs on a worker with a ten second limit, so the test fails instead of hanging
        // if spawning never finishes.
        Assert.True(Task.Run(() => Run("wait 2")).Wait(10000));
        Assert.Equal(2, Enemies().Length);
    }

    [Fact]
    public void EnemiesWaitFaceSolMoveInAndPayWhenKilled()
    {
        PlayEasy();
        // At 5.5 seconds the first enemy exists, and it holds its spawn position for two more
        // seconds.
        Run("wait 5.5");
        Enemy enemy = Enemies()[0];
        Vector2 spawn = enemy.transform.position;
        Run("wait 2");
        Assert.Equal(spawn, (Vector2)enemy.transform.position);
        Run("wait 1");
        Vector2 now = enemy.transform.position;
        // After moving it is more than 0.1 closer to the centre, and its up vector points at the
        // origin within a dot product of 0.99.
        Assert.True(now.magnitude < spawn.magnitude - 0.1f);
        Assert.True(Vector2.Dot(enemy.transform.up, now.normalized * -1) > 0.99f);

        // The shield on its lane kills it: it pays, and its explosion sounds and goes
        WaitFor(() => enemy == null, 3);
        // Matter of at least 55000 means the kill paid 5000 or more on top of the starting 50000.
        Assert.True(Game.Matter >= 55000 && Exists("Explosion(Clone)"));
        Assert.Contains("Boom_1", Punch().played);
        Run("wait 1.1");
        Assert.False(Exists("Explosion(Clone)"));

        // One that reaches Sol hurts it, shrinks its overlay and blows up at the centre
        Enemy close = Object.Instantiate(WaveSpawner.instance.enemyPrefabs[0], new Vector3(0.9f, 0, 0), Quaternion.identity).GetComponent<Enemy>();
        Run("wait 8");
        Sol sol = (Sol)Game.Sol();
        Assert.True(sol.GetHealth() < 100 && sol.healthOverlay.localScale.x < 1);
        WaitFor(() => close == null, 8);
        // Once this enemy is gone, Sol's health stays unchanged for a second, so nothing is still
        // hurting it.
        float health = sol.GetHealth();
        Run("wait 1");
        Assert.Equal(health, sol.GetHealth());
    }

    [Fact]
    public void EnemyStopsAtATurretAndHurtsIt()
    {
        PlayEasy();
        Run("click Orb0");
        DefensivePawn turret = Get<DefensivePawn>("Orb0/Turret(Clone)");
        // Enemy prefab 2 is placed straight above at 2.7; 4.5 seconds later it still hasn't moved,
        // and the Orb0 turret has lost health.
        Enemy enemy = Object.Instantiate(WaveSpawner.instance.enemyPrefabs[2], new Vector3(0, 2.7f, 0), Quaternion.identity).GetComponent<Enemy>();
        Run("wait 4.5");
        Assert.Equal(new Vector2(0, 2.7f), (Vector2)enemy.transform.position);
        Assert.True(turret.GetHealth() < turret.maxHealth);
    }

    [Fact]
    public void ClickingAnEmptyOrbBuildsATurretOnlyWhenMatterCoversIt()
    {
        PlayEasy();
        Run("click Orb0");
        Assert.NotNull(Get<DefensivePawn>("Orb0/Turret(Clone)"));
        // A turret costs 1000, taking matter from 50000 to 49000.
        Assert.Equal(49000, Game.Matter);
        Assert.True(Exists("BuildEffect(Clone)"));
        Run("wait 1.1");
        Assert.False(Exists("BuildEffect(Clone)"));

        // 999 is one short of the turret's cost, so the orb stays empty and the matter is
        // unchanged.
        Game.SetCash(999);
        Run("click Orb1");
        Assert.False(Get<ConstrutionOrb>("Orb1").HasTurret());
        Assert.Equal(999, Game.Matter);
    }

    [Fact]
    public void UpgradesChargeTheirCostByLevelAndStopAtThree()
    {
        PlayEasy();
        Run("click Orb0");
        DefensivePawn turret = Get<DefensivePawn>("Orb0/Turret(Clone)");
        Game.SetCash(200000);
        // Costs by level: the first pass takes 1000 + 5000 = 6000, and the three passes take 16000
        // + 65000 = 81000 of the 200000.
        int[] shieldCosts = { 1000, 5000, 10000 }, weaponCosts = { 5000, 10000, 50000 };
        for (int level = 0; level < 3; level++)
        {
            Run("click Orb0");
            Assert.Equal(Dm(shieldCosts[level]), TextOf("ShieldCost"));
            Assert.Equal(Dm(weaponCosts[level]), TextOf("WeaponCost"));
            int matter = Game.Matter;
            Run("click UpgradeShield", "click Orb0", "click UpgradeWeapon");
            Assert.Equal(matter - shieldCosts[level] - weaponCosts[level], Game.Matter);
            // After the first pass one ring is active and only weapons[0]; after the third, three
            // rings and only weapons[2].
            Assert.Equal(level + 1, turret.defenseRings.Count(r => r.activeSelf));
            Assert.Equal(new[] { turret.weapons[level] }, turret.weapons.Where(w => w.activeSelf));
        }

        // At level 3 nothing is left to do: the selection closes, and a further upgrade charges nothing
        Run("click Orb0");
        Assert.False(Get<Game>("Game").selectionCircle.gameObject.activeSelf);
        int left = Game.Matter;
        // Calling the upgrades directly at level 3 goes past the buttons; both levels stay 3 and
        // the matter is untouched.
        turret.UpgradeShields();
        turret.UpgradeWeapons();
        Assert.Equal(3, turret.defenseLevel);
        Assert.Equal(3, turret.weaponLevel);
        Assert.Equal(left, Game.Matter);

        // Only the shield is affordable: the weapon button is greyed
        Run("click Orb1");
        Game.SetCash(1000);
        Run("click Orb1");
        Assert.True(Get<Button>("UpgradeShield").interactable);
        Assert.Equal(1f, Get<CanvasGroup>("UpgradeShield").alpha);
        Assert.False(Get<Button>("UpgradeWeapon").interactable);
        Assert.Equal(0.2f, Get<CanvasGroup>("UpgradeWeapon").alpha);
    }

    [Fact]
    public void TurretFiresBulletsThatHurtTheFirstEnemyOrDieOfAge()
    {
        PlayEasy();
        Run("click Orb0");
        // Placed at 4.2 above the centre; within 0.2 seconds a bullet exists, and by 0.6 the hit
        // has left the enemy at 11 health and the bullet is gone.
        Enemy enemy = Object.Instantiate(WaveSpawner.instance.enemyPrefabs[2], new Vector3(0, 4.2f, 0), Quaternion.identity).GetComponent<Enemy>();
        Run("wait 0.2");
        Assert.True(Exists("Bullet(Clone)"));
        Run("wait 0.4");
        Assert.Equal(11, enemy.GetHealth());
        Assert.False(Exists("Bullet(Clone)"));

        Object.Destroy(enemy.gameObject);
        Run("wait 1");
        // weapons[3] supplies the bullet prefab and target layer; fired along (-1, 0) with nothing
        // to hit, the bullet lasts 4.9 seconds and is gone by 5.1.
        Weapon weapon = Get<DefensivePawn>("Orb0/Turret(Clone)").weapons[3].GetComponent<Weapon>();
        GameObject bullet = Object.Instantiate(weapon.bulletPrefab, Vector3.zero, Quaternion.identity);
        bullet.GetComponent<Bullet>().SetProperties(new Vector2(-1, 0), 1, weapon.targetLayer);
        Run("wait 4.9");
        Assert.False(bullet == null);
        Run("wait 0.2");
        Assert.True(bullet == null);
    }

    [Fact]
    public void TurretShieldLevelsSoakHitsBeforeItsHealth()
    {
        PlayEasy();
        Run("click Orb0");
        Game.SetCash(100000);
        // Two shield upgrades bring the turret to defense level 2.
        Run("click Orb0", "click UpgradeShield", "click Orb0", "click UpgradeShield");
        DefensivePawn turret = Get<DefensivePawn>("Orb0/Turret(Clone)");

        // Hits of 1 wear the defence down first: level 2 through hit 6, level 1 for hits 7 to 9,
        // level 0 at hit 10, with health still 10; only the eleventh hit lowers it, to 9.
        for (int hit = 1; hit <= 10; hit++)
        {
            turret.Damage(1);
            Assert.Equal(hit <= 6 ? 2 : hit <= 9 ? 1 : 0, turret.defenseLevel);
        }
        Assert.Equal(10, turret.GetHealth());
        turret.Damage(1);
        Assert.Equal(9, turret.GetHealth());
    }

    [Fact]
    public void AShieldDischargesOnceAlongItsLaneUntilTheRoundIsReset()
    {
        PlayEasy();
        Shield[] shields = Object.FindObjectsOfType<Shield>();
        Assert.Equal(4, shields.Length);

        // Any shield on the easy level is given up to 12 seconds to go off.
        WaitFor(() => shields.Any(s => !s.IsEnabled()), 12);
        Shield shield = shields.First(s => !s.IsEnabled());
        Assert.Contains("Boom_3", Punch().played);
        // At discharge the flash is stretched to 10 along y, and ten seconds later it is back at
        // 0.
        Assert.Equal(10, shield.flashTransform.localScale.y);
        Assert.False(shield.GetComponent<Collider2D>().enabled);
        Assert.Equal(0.4f, shield.GetComponent<SpriteRenderer>().color.a);
        Run("wait 0.1");
        // A tenth of a second after discharge, no enemy lies along the shield's up direction
        // within a dot product of 0.99, so its lane is clear.
        Assert.DoesNotContain(Enemies(), e => Vector2.Dot(((Vector2)e.transform.position).normalized, shield.transform.up) > 0.99f);

        Run("wait 10");
        Assert.False(shield.IsEnabled());
        Assert.Equal(0, shield.flashTransform.localScale.y);
        // Stop brings the shield back: enabled, its collider on and its sprite at full alpha.
        Run("click Stop");
        Assert.True(shield.IsEnabled() && shield.GetComponent<Collider2D>().enabled);
        Assert.Equal(1f, shield.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void VictoryTalliesTheScoreLightsItsMedalsAndSavesTheBest()
    {
        PlayEasy();
        // The whole easy level is given up to 80 seconds to reach the victory menu.
        WaitFor(() => WaveSpawner.instance.victoryMenu.activeSelf, 80);
        Assert.Equal("Victory!", TextOf("Victory/Title"));
        // The score is shown with thousands separators, so parsing needs AllowThousands.
        int score = int.Parse(TextOf("FinalScore"), NumberStyles.AllowThousands);
        Assert.Equal(Game.Matter.ToString("N0"), TextOf("Victory/Matter"));
        Assert.Equal(Object.FindObjectsOfType<Shield>().Count(s => s.IsEnabled()).ToString(), TextOf("Victory/Shields"));
        // Medal thresholds on this level: 100000 for gold, 80000 for silver, 60000 for bronze.
        Assert.Equal(score >= 100000, Get<Toggle>("Victory/Gold").isOn);
        Assert.Equal(score >= 80000, Get<Toggle>("Victory/Silver").isOn);
        Assert.Equal(score >= 60000, Get<Toggle>("Victory/Bronze").isOn);

        PlayerData saved = Read(Path.Combine(levels, "Easy", "Easy 1.lv")).playerData;
        Assert.True(saved.hasPlayedThrough);
        Assert.Equal(score, saved.highestScore);

        // After Continue, the menu icon shows the saved best score and lights Silver when more
        // than one star was earned.
        Run("click Continue", "wait 0.1");
        Assert.Equal(score.ToString("N0"), TextOf("Easy/Icon(Clone)/HighScore"));
        Assert.Equal(saved.starRating > 1, Get<Toggle>("Easy/Icon(Clone)/Silver").isOn);
    }

    /// <summary>
    /// Plays the easy level and lets Sol die in its second second, with that much matter.
    /// </summary>
    static void LoseEasyWith(int matter)
    {
        // One second into play, matter is set and Sol takes 100 damage; 1.1 seconds later the
        // defeat screen shows with Sol at 0.
        Run("click Easy/Icon(Clone)/Play", "wait 1");
        Game.SetCash(matter);
        Game.Sol().Damage(100);
        Run("wait 1.1");
        Assert.Equal("Defeat...", TextOf("Victory/Title"));
        Assert.Equal("0", TextOf("SolHealth"));
    }

    [Fact]
    public void DefeatLightsTheMedalsItsScoreReachesAndSavesOnlyABest()
    {
        // 4 shields and the matter: 60,000 is the bronze score, one star
        string file = Path.Combine(levels, "Easy", "Easy 1.lv");
        LoseEasyWith(50000);
        Assert.Equal(60000.ToString("N0"), TextOf("FinalScore"));
        Assert.Equal(new[] { false, false, true }, new[] { "Gold", "Silver", "Bronze" }.Select(m => Get<Toggle>("Victory/" + m).isOn));
        Assert.Equal(1, Read(file).playerData.starRating);

        Run("click Continue");
        // This loss scores 200000 plus the same 10000 for the four shields, 210000, which reaches
        // every medal and three stars.
        LoseEasyWith(200000);
        Assert.Equal(new[] { true, true, true }, new[] { "Gold", "Silver", "Bronze" }.Select(m => Get<Toggle>("Victory/" + m).isOn));
        Assert.Equal(3, Read(file).playerData.starRating);

        Run("click Continue");
        LoseEasyWith(50000);
        Assert.Equal(new[] { false, false, true }, new[] { "Gold", "Silver", "Bronze" }.Select(m => Get<Toggle>("Victory/" + m).isOn));
        // The third loss scores 60000 again, below 210000, so the saved best stays 210000.
        Assert.Equal(210000, Read(file).playerData.highestScore);

        // Sol can fall once time is up, to the enemies left
        Run("click Continue", "type CustomName Late", "click Create", "set Minutes 1", "set Scrubber 58", "click AddWave",
            "click Save", "click Back", "wait 0.1", "click Custom/Icon(Clone)/Play", "wait 62");
        Assert.True(Get<Slider>("Hud/Progress").value >= 1 && Enemies().Length > 0);
        Game.Sol().Damage(100);
        Run("wait 1.1");
        Assert.True(WaveSpawner.instance.victoryMenu.activeSelf);
        Assert.Equal("Defeat...", TextOf("Victory/Title"));
    }

    [Fact]
    public void PauseFreezesTheRoundAndStopGoesBackToTheMenu()
    {
        PlayEasy();
        // The first click on Orb0 builds a turret and the second opens its selection, which
        // pausing then closes.
        Run("click Orb0", "click Orb0", "wait 4");
        Run("click Pause");
        Assert.False(Get<Game>("Game").selectionCircle.gameObject.activeSelf);
        float progress = Get<Slider>("Hud/Progress").value;
        // While paused, three seconds pass with no progress and no spawns, and a click on Orb1
        // builds nothing.
        Run("wait 3", "click Orb1");
        Assert.Equal(progress, Get<Slider>("Hud/Progress").value);
        Assert.Empty(Enemies());
        Assert.False(Get<ConstrutionOrb>("Orb1").HasTurret());

        // After unpausing, 1.5 seconds are enough for enemies to appear.
        Run("click Pause", "wait 1.5");
        Assert.NotEmpty(Enemies());
        Run("click Stop", "wait 3");
        // Stop leaves Sol as the only pawn, brings back the menu music and puts the level icons
        // back.
        Assert.DoesNotContain(Object.FindObjectsOfType<Pawn>(), p => p != Game.Sol());
        Assert.Equal("Rob_SK", Looped().clip.name);
        Assert.NotNull(Get<Button>("Easy/Icon(Clone)/Play"));

        Run("click Quit");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void TheSelectionCirclePulsatesAroundItsScale()
    {
        PlayEasy();
        Run("click Orb0", "click Orb0");
        Transform circle = Get<Game>("Game").selectionCircle;
        // Twenty samples a tenth of a second apart cover two seconds; the scale must dip below
        // 0.95 and rise above 1.05 while staying within 0.9 to 1.1, with a margin of 0.001 for
        // rounding.
        float[] scales = Enumerable.Range(0, 20).Select(i => { Run("wait 0.1"); return circle.localScale.x; }).ToArray();
        Assert.True(scales.Min() < 0.95f && scales.Max() > 1.05f);
        Assert.All(scales, s => Assert.InRange(s, 0.899f, 1.101f));
    }
}
