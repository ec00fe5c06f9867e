/*
 * A turret that absorbs hits with shield levels before its own health is touched, and spends
 * matter on shield and weapon upgrades up to level 3. Each shield level holds level times
 * shieldEffectiveness hits; when they run out a level is stripped and the rings are refreshed.
 * Upgrade prices come from the wave spawner's cost table, picked by the current level.
 */
using UnityEngine;

public class DefensivePawn : Pawn {

    //============================================================================
    // Public Member Variables
    //============================================================================
    public int                      defenseLevel = 0;
    public int                      weaponLevel = 0;
    public int                      shieldEffectiveness = 3;

    public GameObject[]             defenseRings;
    public GameObject[]             weapons;

    /// <summary>
    /// Hits left before the current shield level is lost; it starts at 0, so a pawn placed with
    /// defenseLevel above 0 drops a level on its first hit.
    /// </summary>
    private int                     shieldHits = 0;


    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Start()
    {
        UpdateRings();
    }


    //============================================================================
    // Interface Functions
    //============================================================================
    public override void Damage(float _value)
    {
        // Damage the shield before anything else
        if (defenseLevel == 0)
        {
            base.Damage(_value);
        }
        else
        { 
            // While shielded each hit counts as one whatever _value is. With shieldEffectiveness 3
            // at level 2 (6 hits): hits 1-6 drain it, hit 7 drops to level 1 with 2 left, hit 10
            // drops to level 0, and hit 11 reaches health.
            if (shieldHits <= 0)
            {
                // Strip away a shield
                defenseLevel--;
                shieldHits = defenseLevel * shieldEffectiveness;
                
                // This forces it to update the visuals
                base.Damage(0f);
                UpdateRings();
            }

            // Apply the damage to the shield
            shieldHits--;
        }
    }


    //============================================================================
    // Public Methods
    //============================================================================
    public void UpgradeShields()
    {
        int cost = GetShieldUpgradeCost();
        if(Game.Matter < cost || defenseLevel == 3) { return; }
        Game.AddCash(-cost);

        defenseLevel++;
        // Refills the shield for the new level, for example 6 hits at level 2.
        shieldHits = defenseLevel * shieldEffectiveness;
        UpdateRings();
    }

    public void UpgradeWeapons()
    {
        int cost = GetWeaponUpgradeCost();
        if (Game.Matter < cost || weaponLevel == 3) { return; }
        Game.AddCash(-cost);
        weaponLevel++;
        UpdateWeapons();
    }


    //============================================================================
    // Implementation
    //============================================================================
    private void UpdateWeapons()
    {
        for(int a = 0; a < weapons.Length; a++)
        {
            weapons[a].SetActive(false);
        }

        // weapons[0] is the level 1 weapon; weaponLevel is at least 1 here.
        weapons[weaponLevel-1].SetActive(true);
    }

    private void UpdateRings()
    {
        for (int a = 0; a < defenseRings.Length; a++)
        {
            // Ring a shows once defenseLevel reaches a + 1, so level 2 lights rings 0 and 1.
            defenseRings[a].SetActive(defenseLevel >= a + 1);
        }
    }

    public int GetShieldUpgradeCost()
    {
        switch(defenseLevel)
        {
            case 0: return WaveSpawner.GetCosts().shieldCost_1;
            case 1: return WaveSpawner.GetCosts().shieldCost_2;
            // Level 2 and above all return the third cost.
            case 2: 
            default: return WaveSpawner.GetCosts().shieldCost_3;
        }
    }

    public int GetWeaponUpgradeCost()
    {
        switch (weaponLevel)
        {
            case 0: return WaveSpawner.GetCosts().weaponCost_1;
            case 1: return WaveSpawner.GetCosts().weaponCost_2;
            case 2:
            default: return WaveSpawner.GetCosts().weaponCost_3;
        }
    }

}
