// The example's part of Unity's work: it builds the one scene that the scripts in src/ imply, every field
// a script reads set as the scene would, with blank objects in place of the art, and loads it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameScene
{
    public const int EnemyLayer = 8;
    public const int TurretLayer = 9;
    public const int BulletLayer = 10;

    // Distances from Sol along each of the eight lanes
    const float PortalDistance = 4.5f;
    /// <summary>
    /// Along each lane the portal is outermost at 4.5, the shield next at 3.5 and the orb nearest
    /// Sol at 2.2.
    /// </summary>
    const float ShieldDistance = 3.5f;
    const float OrbDistance = 2.2f;

    //============================================================================
    // The scene
    //============================================================================
    /// <summary>
    /// Builds and loads the scene, then runs its first frame.
    /// </summary>
    public static void Build()
    {
        // Every object below is made after this call and before the Load at the end of Build.
        SceneManager.NewScene();
        // The only camera, so Camera.main finds it; with orthographicSize 5 and a 1920 by 1080
        // screen, WorldToScreenPoint maps world (0,0) to screen (960,540) because the -10 in z
        // drops out of x and y.
        new GameObject("MainCamera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem", typeof(EventSystem));

        // The sources get no clip here; each AudioSource records the clip names it is asked to
        // play, and Show prints the last five.
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.punchSource = Child("PunchSource", audio.transform).AddComponent<AudioSource>();
        audio.loopedSource = Child("LoopedSource", audio.transform).AddComponent<AudioSource>();
        foreach (string sound in new[] { "Rob_SK", "Rob_WS", "Boom_3", "Boom_1", "Hit_1" })
        {
            // Clips are empty objects that carry only a name; Effect below names its sound by
            // these same strings.
            audio.audioSets.Add(new AudioSet { name = sound, clip = new AudioClip { name = sound } });
        }

        // The canvas matches the camera's default pixel size.
        RectTransform canvas = Ui("Canvas", null, 1920, 1080);
        // Menu and Editor are made early so that the buttons built later can capture them in their
        // listeners.
        GameObject menu = Ui("Menu", canvas).gameObject;
        GameObject editorObject = Ui("Editor", canvas).gameObject;

        // Game, Sol and the selection circle
        Game game = new GameObject("Game").AddComponent<Game>();
        // Gives Game a round object from the start, so the field is not null before any level is
        // loaded.
        game.currentRound = new RoundSetting();
        Sol sol = Child("Sol", game.transform).AddComponent<Sol>();
        sol.addToPawnList = false;
        sol.destroyOnNoHealth = false;
        // Show prints the x scale of this child for Sol.
        sol.healthOverlay = Child("HealthOverlay", sol.transform).transform;
        game.sol = sol;

        RectTransform hud = Ui("Hud", canvas);
        game.matterText = Label("Matter", hud);
        Press("Pause", hud, game.PauseGame);
        // Listeners run in the order given, so StopGame runs before the menu is shown again.
        Press("Stop", hud, game.StopGame, () => menu.SetActive(true));
        Press("Quit", hud, game.QuitApplication);

        // Show prints this object's scale on every frame, so its pulsing can be watched there.
        game.selectionCircle = Ui("Selection", canvas, 120, 120);
        Pulsate pulsate = game.selectionCircle.gameObject.AddComponent<Pulsate>();
        pulsate.frequency = 4;
        pulsate.magnitude = 0.1f;
        game.uiBuildTurretBtn = Press("BuildTurret", game.selectionCircle, game.BuildTurret);
        game.uiShieldUpgradeBtn = Press("UpgradeShield", game.selectionCircle, game.UpgradeShield);
        game.uiWeaponUpgradeBtn = Press("UpgradeWeapon", game.selectionCircle, game.UpgradeWeapons);
        foreach (Button b in new[] { game.uiBuildTurretBtn, game.uiShieldUpgradeBtn, game.uiWeaponUpgradeBtn })
        {
            // Show adds an alpha to a button's line only when the button has a CanvasGroup, and
            // these three are the only buttons given one.
            b.gameObject.AddComponent<CanvasGroup>();
        }
        game.uiShieldCostTxt = Label("ShieldCost", game.selectionCircle);
        game.uiWeaponCostTxt = Label("WeaponCost", game.selectionCircle);

        // Prefabs
        EffectObject hit = Effect("HitEffect", 0.5f, "Hit_1");
        // Hit and explosion effects last 0.5 and 1 second and name the Hit_1 and Boom_1 sets added
        // to the AudioManager above.
        EffectObject explosion = Effect("Explosion", 1f, "Boom_1");
        // Bullets sit on their own layer, which no mask built here includes.
        GameObject bullet = Prefab(new GameObject("Bullet", typeof(CircleCollider2D), typeof(Bullet)), BulletLayer, 0.05f);
        GameObject turret = TurretPrefab(bullet, hit, explosion);
        GameObject buildEffect = SceneManager.MakePrefab(new GameObject("BuildEffect"));

        // The wave spawner, its shields and portals, and the platforms on the same lanes
        WaveSpawner spawner = new GameObject("WaveSpawner").AddComponent<WaveSpawner>();
        // Shields get their own parent under the spawner, and the portals hang off the spawner
        // directly.
        spawner.shields = Child("Shields", spawner.transform);
        spawner.spawnPoints = new Transform[8];
        // Health doubles from 3 to 6 to 12 as damage doubles from 0.5 to 1 to 2; the hard enemy is
        // the slowest, at 0.4.
        spawner.enemyPrefabs = new[] {
            EnemyPrefab("EasyEnemy", 3, 0.5f, 0.5f, hit, explosion),
            EnemyPrefab("NormalEnemy", 6, 0.5f, 1f, hit, explosion),
            EnemyPrefab("HardEnemy", 12, 0.4f, 2f, hit, explosion) };
        GameObject orbs = new GameObject("Orbs");
        for (int i = 0; i < 8; i++)
        {
            // Lane i turns clockwise by 45 degrees each step: i = 2 gives -90 degrees, so outward
            // is (1,0), which puts the shield at (3.5,0), the portal at (4.5,0) and the orb at
            // (2.2,0).
            Quaternion lane = Quaternion.Euler(0, 0, -45 * i);
            Vector3 outward = lane * Vector3.up;

            // Child sets world position and rotation after parenting, and the parents sit at the
            // origin, so these are the lane positions as given.
            GameObject shieldObject = Child("Shield" + i, spawner.shields.transform, outward * ShieldDistance, lane);
            shieldObject.AddComponent<CircleCollider2D>().radius = 0.3f;
            shieldObject.AddComponent<SpriteRenderer>();
            Shield shield = shieldObject.AddComponent<Shield>();
            shield.enemyLayer = 1 << EnemyLayer;
            shield.flashTransform = Child("Flash", shieldObject.transform).transform;
            // The flash starts at zero height; Show reports flashing only when its y scale is
            // above zero.
            shield.flashTransform.localScale = new Vector3(0.8f, 0, 1);

            spawner.spawnPoints[i] = Child("Portal" + i, spawner.transform, outward * PortalDistance).transform;

            GameObject orbObject = Child("Orb" + i, orbs.transform, outward * OrbDistance, lane);
            orbObject.AddComponent<CircleCollider2D>().radius = 0.4f;
            ConstrutionOrb orb = orbObject.AddComponent<ConstrutionOrb>();
            // All eight orbs share one turret prefab and one build effect.
            orb.prefab = turret;
            orb.buildParticle = buildEffect;
        }

        spawner.uiLevelLabelTxt = Label("Level", hud);
        spawner.uiProgressBar = Bar("Progress", hud, 0, 1);
        // The progress bar runs from 0 to 1, and its pins are read by PinsOf in Commands as a
        // fraction of the bar's 400 height.
        spawner.uiPinPlacer = Pins(spawner.uiProgressBar, canvas);

        GameObject victory = Ui("Victory", canvas).gameObject;
        spawner.victoryMenu = victory;
        spawner.uiVictoryMenuTitle = Label("Title", victory.transform);
        spawner.uiVictorySolHealth = Label("SolHealth", victory.transform);
        spawner.uiVictoryMatter = Label("Matter", victory.transform);
        spawner.uiRemainingShields = Label("Shields", victory.transform);
        spawner.uiRemainingDefenseUpgrades = Label("DefenseUpgrades", victory.transform);
        spawner.uiRemainingWeaponsUpgrades = Label("WeaponUpgrades", victory.transform);
        spawner.uiFinalTally = Label("FinalScore", victory.transform);
        spawner.uiGold = Check("Gold", victory.transform);
        spawner.uiSilver = Check("Silver", victory.transform);
        spawner.uiBronze = Check("Bronze", victory.transform);
        // Continue hides the victory panel, stops the game and then shows the menu, in that order.
        Press("Continue", victory.transform, () => victory.SetActive(false), game.StopGame, () => menu.SetActive(true));
        // Hidden only after its labels and toggles are made; Commands.Find sees only active
        // objects, so they can't be addressed until the panel shows.
        victory.SetActive(false);

        // The menu stays active and the editor is hidden at the end of BuildEditor, so the first
        // frame opens on the menu.
        BuildMenu(menu, editorObject, game);
        BuildEditor(editorObject, menu, canvas);

        SceneManager.Load();
        // The first frame has the same 0.02 seconds length as the frames that commands run.
        SceneManager.Step(Commands.FrameSeconds);
    }

    static void BuildMenu(GameObject menu, GameObject editorObject, Game game)
    {
        LevelSelection selection = menu.AddComponent<LevelSelection>();
        selection.rowRectTransform = Ui("Rows", menu.transform);
        selection.easyRectTransform = Ui("Easy", selection.rowRectTransform);
        selection.mediumRectTransform = Ui("Medium", selection.rowRectTransform);
        selection.hardRectTransform = Ui("Hard", selection.rowRectTransform);
        selection.customRectTransform = Ui("Custom", selection.rowRectTransform);
        selection.uiCreateCustom_Txt = Label("CustomName", menu.transform);
        // Create builds the custom level first, then swaps the menu for the editor.
        Press("Create", menu.transform, selection.CreateCustomLevel, () => menu.SetActive(false), () => editorObject.SetActive(true));

        // The icon prefab is a root object, with no parent, so its copies are placed wherever
        // LevelSelection puts them.
        GameObject icon = SceneManager.MakePrefab(Ui("Icon", null, 200, 150).gameObject);
        LevelSelectIcon levelIcon = icon.AddComponent<LevelSelectIcon>();
        levelIcon.uiLevelTitle_Txt = Label("Title", icon.transform);
        levelIcon.uiHighScore = Label("HighScore", icon.transform);
        // Play loads the icon's level, then hides the menu, then starts the game.
        levelIcon.uiThis_Btn = Press("Play", icon.transform, levelIcon.LoadIconLevel, () => menu.SetActive(false), game.PlayGame);
        levelIcon.uiDelete_Btn = Press("Delete", icon.transform, levelIcon.DeleteFile);
        levelIcon.uiGold = Check("Gold", icon.transform);
        levelIcon.uiSilver = Check("Silver", icon.transform);
        levelIcon.uiBronze = Check("Bronze", icon.transform);
        selection.selectionPrefab = icon;
    }

    static void BuildEditor(GameObject editorObject, GameObject menu, RectTransform canvas)
    {
        Transform e = editorObject.transform;
        LevelEditor editor = editorObject.AddComponent<LevelEditor>();
        editor.uiLevelTitle = Label("LevelTitle", e);
        // The scrubber's 0 to 300 range matches the wave Start and Delay bars below.
        editor.uiProgressSlider = Bar("Scrubber", e, 0, 300);
        editor.uiBar = Pins(editor.uiProgressSlider, canvas);
        editor.uiProgressText = Label("ScrubberTime", e);

        editor.uiEditorPane = Ui("RoundPane", e);
        Transform round = editor.uiEditorPane;
        editor.uiRoundTitle_Txt = Label("Title", round);
        editor.uiRoundTime_Sld = Bar("Minutes", round, 1, 10);
        editor.uiRoundTime_Txt = Label("MinutesText", round);
        editor.uiRoundMatter_Sld = Bar("Matter", round, 0, 20);
        editor.uiRoundMatter_Txt = Label("MatterText", round);
        // The 1 to 8 range on Portals and on EnemiesPerSpawn matches the eight spawn points made
        // in Build.
        editor.uiRoundPortals_Sld = Bar("Portals", round, 1, 8);
        editor.uiRoundPortals_Txt = Label("PortalsText", round);
        editor.uiRoundGold_Sld = Bar("Gold", round, 0, 100);
        editor.uiRoundGold_Txt = Label("GoldText", round);
        editor.uiRoundSilver_Sld = Bar("Silver", round, 0, 100);
        editor.uiRoundSilver_Txt = Label("SilverText", round);
        editor.uiRoundBronze_Sld = Bar("Bronze", round, 0, 100);
        editor.uiRoundBronze_Txt = Label("BronzeText", round);

        editor.uiWaveEditor = Ui("WavePane", e);
        Transform wave = editor.uiWaveEditor;
        editor.uiWaveIsBoss_Tgl = Check("Boss", wave);
        editor.uiWaveStartTime_Sld = Bar("Start", wave, 0, 300);
        editor.uiWaveStartTime_Txt = Label("StartText", wave);
        editor.uiWaveIterations_Sld = Bar("Iterations", wave, 1, 20);
        editor.uiWaveIterations_Txt = Label("IterationsText", wave);
        editor.uiWaveIterationDelay_Sld = Bar("Delay", wave, 0, 300);
        editor.uiWaveIterationDelay_Txt = Label("DelayText", wave);
        editor.uiWaveSpawnCount_Sld = Bar("EnemiesPerSpawn", wave, 1, 8);
        editor.uiWaveSpawnCount_Txt = Label("EnemiesPerSpawnText", wave);
        editor.uiWaveEasyEnemy_Tgl = Check("Easy", wave);
        // Easy enemies start selected, so a new wave has at least one enemy type chosen.
        editor.uiWaveEasyEnemy_Tgl.isOn = true;
        editor.uiWaveNormalEnemy_Tgl = Check("Normal", wave);
        editor.uiWaveHardEnemy_Tgl = Check("Hard", wave);
        // The wave pane starts hidden, and the editor itself is hidden below until Create shows
        // it.
        wave.gameObject.SetActive(false);

        Press("Load", e, editor.TryLoad);
        Press("Save", e, editor.SaveLevel);
        Press("Clear", e, editor.ClearScrubber);
        Press("AddWave", e, editor.AddWave);
        Press("DeleteWave", e, editor.DeleteWave);
        Press("Back", e, () => editorObject.SetActive(false), () => menu.SetActive(true));
        editorObject.SetActive(false);
    }

    //============================================================================
    // Prefabs
    //============================================================================
    static GameObject Prefab(GameObject gameObject, int layer, float radius)
    {
        // The object must already carry a CircleCollider2D, and layer and radius are set before
        // MakePrefab so the prefab holds them.
        gameObject.layer = layer;
        gameObject.GetComponent<CircleCollider2D>().radius = radius;
        return SceneManager.MakePrefab(gameObject);
    }

    static EffectObject Effect(string name, float killTimer, string sound)
    {
        return new EffectObject { gameObject = SceneManager.MakePrefab(new GameObject(name)), killTimer = killTimer, audioName = sound };
    }

    static GameObject EnemyPrefab(string name, float health, float speed, float damage, EffectObject hit, EffectObject explosion)
    {
        GameObject gameObject = Prefab(new GameObject(name, typeof(CircleCollider2D), typeof(Enemy)), EnemyLayer, 0.2f);
        Enemy enemy = gameObject.GetComponent<Enemy>();
        enemy.maxHealth = health;
        enemy.speed = speed;
        enemy.damageDealt = damage;
        // Enemies look for turrets: the mask is 1 << 9, which is 512.
        enemy.pawnLayer = 1 << TurretLayer;
        enemy.damageEffect = hit;
        enemy.explosionEffect = explosion;
        return gameObject;
    }

    /// <summary>
    /// A turret with three defence rings, a weapon for each upgrade level and a weaker one it starts with,
    /// all aimed out along its lane.
    /// </summary>
    static GameObject TurretPrefab(GameObject bullet, EffectObject hit, EffectObject explosion)
    {
        GameObject gameObject = Prefab(new GameObject("Turret", typeof(CircleCollider2D), typeof(DefensivePawn)), TurretLayer, 0.3f);
        DefensivePawn pawn = gameObject.GetComponent<DefensivePawn>();
        pawn.isPlayerPawn = true;
        pawn.maxHealth = 10;
        pawn.damageEffect = hit;
        pawn.explosionEffect = explosion;
        // All three rings start active, so Show counts three rings on a new turret.
        pawn.defenseRings = new[] { Child("Ring1", gameObject.transform), Child("Ring2", gameObject.transform), Child("Ring3", gameObject.transform) };
        // Weapon0, the weakest, with fire rate 0.8 and damage 1, is last at index 3, so the loop
        // below switches off only the three upgrade weapons and leaves it on.
        pawn.weapons = new[] {
            TurretWeapon("Weapon1", gameObject.transform, bullet, 0.6f, 1.5f),
            TurretWeapon("Weapon2", gameObject.transform, bullet, 0.45f, 2f),
            TurretWeapon("Weapon3", gameObject.transform, bullet, 0.3f, 3f),
            TurretWeapon("Weapon0", gameObject.transform, bullet, 0.8f, 1f) };
        for (int i = 0; i < 3; i++) { pawn.weapons[i].SetActive(false); }
        return gameObject;
    }

    static GameObject TurretWeapon(string name, Transform turret, GameObject bullet, float fireRate, float damage)
    {
        GameObject gameObject = Child(name, turret);
        Weapon weapon = gameObject.AddComponent<Weapon>();
        weapon.targetLayer = 1 << EnemyLayer;
        weapon.bulletPrefab = bullet;
        weapon.fireRate = fireRate;
        // Every weapon shares the 2.2 detection radius and bullet speed 4; only fire rate and
        // damage differ between levels.
        weapon.detectionRadius = 2.2f;
        weapon.bulletSpeed = 4;
        weapon.bulletDamage = damage;
        weapon.detectionRadiusVisual = Child("Range", gameObject.transform).transform;
        return gameObject;
    }

    //============================================================================
    // Pieces
    //============================================================================
    static GameObject Child(string name, Transform parent, Vector3 position = default(Vector3), Quaternion? rotation = null)
    {
        GameObject gameObject = new GameObject(name);
        // With false the local values are left as they are and then overwritten by the world
        // position and rotation below, which default to the origin and no turn.
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.position = position;
        gameObject.transform.rotation = rotation ?? Quaternion.identity;
        return gameObject;
    }

    static RectTransform Ui(string name, Transform parent, float width = 160, float height = 30)
    {
        RectTransform rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        // With the default size, every UI piece is 160 by 30 unless a caller asks otherwise.
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Text Label(string name, Transform parent)
    {
        return Ui(name, parent).gameObject.AddComponent<Text>();
    }

    static Toggle Check(string name, Transform parent)
    {
        return Ui(name, parent).gameObject.AddComponent<Toggle>();
    }

    static Button Press(string name, Transform parent, params UnityAction[] calls)
    {
        Button button = Ui(name, parent).gameObject.AddComponent<Button>();
        // The calls can be empty; otherwise each becomes a listener in the order given, which sets
        // the order of what one click does.
        foreach (UnityAction call in calls) { button.onClick.AddListener(call); }
        return button;
    }

    /// <summary>
    /// An upright slider, 400 high, so that the pins go up along it.
    /// </summary>
    static Slider Bar(string name, Transform parent, float min, float max)
    {
        // At 20 wide and 400 high the bar is upright; PinsOf turns a pin at local y 100 into 100 /
        // 400 + 0.5 = 0.75.
        Slider slider = Ui(name, parent, 20, 400).gameObject.AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    static RoundProgressBar Pins(Slider slider, RectTransform canvas)
    {
        RoundProgressBar bar = slider.gameObject.AddComponent<RoundProgressBar>();
        bar.progressBar = (RectTransform)slider.transform;
        bar.canvasTransform = canvas;
        // Each pin kind is a prefab with its own size: 10 for waves, 6 for iterations and 14 for
        // bosses.
        bar.wavePin = SceneManager.MakePrefab(Ui("WavePin", null, 10, 10).gameObject);
        bar.waveItterationPin = SceneManager.MakePrefab(Ui("IterationPin", null, 6, 6).gameObject);
        bar.bossPin = SceneManager.MakePrefab(Ui("BossPin", null, 14, 14).gameObject);
        return bar;
    }
}
