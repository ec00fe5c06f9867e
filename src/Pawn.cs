using UnityEngine;

/// <summary>
/// Base unit with health, damage and explosion effects, and an optional entry in Game's active pawn
/// list.
/// </summary>
public class Pawn : MonoBehaviour
{
    public bool isPlayerPawn;

    public EffectObject damageEffect;
    public EffectObject explosionEffect;

    /// <summary>
    /// Recorded so OnDestroy removes only pawns that were added, even if addToPawnList is changed
    /// later.
    /// </summary>
    bool wasAddedToPawnList;

    public bool addToPawnList = true;
    public bool destroyOnNoHealth = true;

    public float maxHealth = 100;
    protected float health = 100;

    protected virtual void Awake()
    {
        // Set the initial health value
        health = maxHealth;

        // If this pawn should be added to the pawn list
        if(addToPawnList)
        {
            Game.AddActivePawn(this);

            wasAddedToPawnList = true;
        }
    }

    protected virtual void OnDestroy()
    {
        // If was added to the pawn list, remove it
        if (wasAddedToPawnList)
            Game.RemoveActivePawn(this);
    }

    public virtual void Damage(float _value)
    {
        // Spawn some kinda dude sploshes
        if(damageEffect != null)
            damageEffect.Spawn(transform.position, transform.rotation);

        // Subtract the value from the pawn's health
        health = Mathf.Clamp(health - _value, 0, maxHealth);

        // If I don't have any health, kill this guy
        if (destroyOnNoHealth && health <= 0)
            Kill();
    }

    public virtual void Heal(float _value)
    {
        // Add this value to the current health
        health = Mathf.Clamp(health + _value, 0, maxHealth);
    }

    public float GetHealth()
    {
        return health;
    }

    /// <summary>
    /// _isReset is not used here; the explosion always plays.
    /// </summary>
    public virtual void Kill(bool _isReset = false)
    {
        // Instantiate the explode effects
        if (explosionEffect != null)
            explosionEffect.Spawn(transform.position, transform.rotation);

        // Destroy the gameobject
        Destroy(gameObject);
    }
}
