using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Holds matter, the selection and the active pawns behind static accessors that all go through the
/// instance set in Awake.
/// </summary>
public class Game : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public Pawn sol;                                // The lonely star in the center of the screen (has a health system and everything)
    public RectTransform selectionCircle;           // The selection circle which appears on top of our defense platform when its selected
    public int matter = 50000;                     // This is the currency system. good luck.
    public RoundSetting currentRound;               // The settings for the current round
    public Text matterText;

    [SerializeField]
    public List<Pawn> activePawns = new List<Pawn>();

    private static Game instance;                   // Reference to the instance of this script
    public ConstrutionOrb selectedSpot;             // The currently selected defense platform
    public Button uiBuildTurretBtn;                 // The reference to the UI btn that builds the turret
    public Button uiWeaponUpgradeBtn;               // The reference to the UI btn that upgrades the weapon
    public Button uiShieldUpgradeBtn;               // The reference to the UI btn that upgrades the shield
    public Text uiWeaponCostTxt;                    // The reference to the UI btn that displays the weapon upgrade cost
    public Text uiShieldCostTxt;                    // The reference to the UI btn that displays the shield upgrade cost


    private bool isPlaying;                         // Determines if the round is currently playing
    private bool isPaused;                          // Determines if the game is currently paused
    private bool prevHadTurret;

    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Awake()
    {
        instance = this;
        // Refreshes the matter text with the starting value before any change to matter.
        AddCash(0);
        selectionCircle.gameObject.SetActive(false);
        SetActionsUI(false);
    }

    private void Update()
    {
        // Deselects when a selected platform's turret goes away; prevHadTurret keeps an empty
        // platform from being deselected straight after it is selected.
        if (selectedSpot != null)
        {
            if (prevHadTurret && !selectedSpot.HasTurret())
            {
                Deselect();
            }
            else
            {
                prevHadTurret = selectedSpot.HasTurret();
            }
        }
               
    }

    //============================================================================
    // Implementation
    //============================================================================
    private void SetActionsUI(bool _enable)
    {
        // Nothing happens with no selection, so calling this with false from Unselect, after the
        // selection is cleared, changes no buttons.
        if(selectedSpot == null) { return; }

        bool hasTurret = selectedSpot.HasTurret();

        if(_enable)
        {
            DefensivePawn dfPwn = selectedSpot.GetComponentInChildren<DefensivePawn>();
            if (hasTurret)
            {
                uiBuildTurretBtn.gameObject.SetActive(false);
                uiBuildTurretBtn.interactable = false;
                uiShieldUpgradeBtn.gameObject.SetActive(true);
                uiWeaponUpgradeBtn.gameObject.SetActive(true);

                // Place limits on upgradability of shield and weapon
                int cost = dfPwn.GetShieldUpgradeCost();
                // Levels stop at 3, the same limit UpgradeShields enforces.
                uiShieldUpgradeBtn.interactable = (hasTurret && matter >= cost && dfPwn.defenseLevel < 3);

                // Apply greyout
                if (!uiShieldUpgradeBtn.interactable)
                {
                    uiShieldUpgradeBtn.GetComponent<CanvasGroup>().alpha = 0.2f;
                }
                else
                {
                    uiShieldUpgradeBtn.GetComponent<CanvasGroup>().alpha = 1f;
                }

                uiShieldCostTxt.text = cost.ToString("N0") + " dm";



                cost = dfPwn.GetWeaponUpgradeCost();
                uiWeaponUpgradeBtn.interactable = (hasTurret && matter >= cost && dfPwn.weaponLevel < 3);

                // Apply greyout
                if (!uiWeaponUpgradeBtn.interactable)
                {
                    uiWeaponUpgradeBtn.GetComponent<CanvasGroup>().alpha = 0.2f;
                }
                else
                {
                    uiWeaponUpgradeBtn.GetComponent<CanvasGroup>().alpha = 1f;
                }

                uiWeaponCostTxt.text = cost.ToString("N0") + " dm";


                // No sense in keeping this open if there is nothing to do
                if (!uiShieldUpgradeBtn.interactable && !uiWeaponUpgradeBtn.interactable)
                {
                    // Hides the selection when the player can neither afford nor apply any
                    // upgrade.
                    Unselect();
                }
            }
            else
            {
                // Selecting an empty platform builds straight away instead of showing a build
                // button.
                BuildTurret();
            }
        }            
    }


    //============================================================================
    // Accessors
    //============================================================================
    public static int Matter
    {
        get { return instance.matter; }
    }
    public static string GetCustomLevelPath()
    {
        return Application.dataPath + "/Levels/Custom/";
    }
    public static string GetEasyLevelPath()
    {
        return Application.dataPath + "/Levels/Easy/";
    }
    public static string GetMediumLevelPath()
    {
        return Application.dataPath + "/Levels/Medium/";
    }
    public static string GetHardLevelPath()
    {
        return Application.dataPath + "/Levels/Hard/";
    }
    public static RoundSetting CurrentRoundSettings
    {
        get { return instance.currentRound; }
        set { instance.currentRound = value; }
    }

    public static void AddCash(int _value)
    {
        // Clamps to 0 through 99999999, so spending more than is held leaves 0 instead of a
        // negative balance.
        instance.matter = Mathf.Clamp(instance.matter + _value, 0, 99999999);
        if(instance.matterText != null)
        {
            instance.matterText.text = instance.matter.ToString("N0");
        }
    }

    public static void SetCash(int _value)
    {
        instance.matter = Mathf.Clamp(_value, 0, 99999999);
        if (instance.matterText != null)
        {
            instance.matterText.text = instance.matter.ToString("N0");
        }
    }

    public static void SetSelected(ConstrutionOrb _constructionPad)
    {
        instance.selectedSpot = _constructionPad;
        // Converts the platform's world position to screen space so the UI circle sits over it.
        Vector2 v = Camera.main.WorldToScreenPoint(instance.selectedSpot.transform.position);
        instance.selectionCircle.position = v;
        instance.selectionCircle.gameObject.SetActive(true);
        instance.SetActionsUI(true);
    }

    public static void Deselect()
    {
        instance.Unselect();
    }

    public static int GetSelectedID()
    {
        // Throws if nothing is selected.
        return instance.selectedSpot.GetInstanceID();
    }

    public static void AddActivePawn(Pawn _pawn)
    {
        instance.activePawns.Add(_pawn);
    }

    public static void RemoveActivePawn(Pawn _pawn)
    {
        instance.activePawns.Remove(_pawn);
    }

    public static int GetEnemyPawnCount()
    {
        int count = 0;
        for(int a = 0; a < instance.activePawns.Count; a++)
        {
            if (!instance.activePawns[a].isPlayerPawn) { count += 1; }
        }
        return count;
    }

    public static List<Pawn> GetPlayerPawns()
    {
        List<Pawn> pawns = new List<Pawn>();
        for (int a = 0; a < instance.activePawns.Count; a++)
        {
            if (instance.activePawns[a].isPlayerPawn) { pawns.Add(instance.activePawns[a]); }
        }
        return pawns;
    }

    public static void DestroyActivePawns()
    {
        for (int a = 0; a < instance.activePawns.Count; a++)
        {
            // Kill(true) marks this as a reset; the list is cleared afterwards, so pawns that
            // remove themselves while dying do not break the loop.
            if (instance.activePawns[a] != null) { instance.activePawns[a].Kill(true); }
        }
        instance.activePawns.Clear();
    }
    
    public static Pawn Sol()
    {
        return instance.sol;
    }

    /// <summary>
    /// This stops anything on the screen which is uses the timer from doing things (enemies, turrets, etc)
    /// </summary>
    public static void Pause()
    {
        instance.PauseGame();
    }

    
    /// <summary>
    /// This can be quired to see if the game is currently paused
    /// </summary>
    public static bool IsPaused()
    {
        return instance.isPaused;
    }

    /// <summary>
    /// Accessor which returns true if the game is currently going
    /// </summary>
    public static bool IsPlaying()
    {
        // A paused round counts as not playing, which blocks platform clicks.
        return instance.isPlaying && !instance.isPaused;
    }


    //============================================================================
    // Implementation
    //============================================================================
    public void PlayGame()
    {
        WaveSpawner.Play();
        isPlaying = true;
    }

    public void StopGame()
    {
        AudioManager.SoftPlay("Rob_SK", true);
        WaveSpawner.Stop();
        isPlaying = false;
    }

    /// <summary>
    /// This stops anything on the screen which is uses the timer from doing things (enemies, turrets, etc)
    /// </summary>
    public void PauseGame()
    {
        // Toggles pause, so each call flips between paused and running.
        isPaused = !isPaused;
        if (isPaused)
        {
            Unselect();
            // A time scale of zero freezes the Time.deltaTime movement, and clearing the selection
            // keeps the upgrade UI from staying open while paused.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;            
        }
    }

    public void BuildTurret()
    {
        if (selectedSpot == null || selectedSpot.HasTurret()) { return; }
        selectedSpot.BuildTurret();
        Unselect();
    }

    public void UpgradeShield()
    {
        if (selectedSpot == null || !selectedSpot.HasTurret()) { return; }
        selectedSpot.GetComponentInChildren<DefensivePawn>().UpgradeShields();
        Unselect();
    }

    public void UpgradeWeapons()
    {
        if (selectedSpot == null || !selectedSpot.HasTurret()) { return; }
        selectedSpot.GetComponentInChildren<DefensivePawn>().UpgradeWeapons();
        Unselect();
    }

    public void Unselect()
    {
        selectedSpot = null;
        selectionCircle.gameObject.SetActive(false);
        SetActionsUI(false);
        prevHadTurret = false;
    }

    public void QuitApplication()
    {
        Application.Quit();
    }
    

}
