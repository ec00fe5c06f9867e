using UnityEngine;

public class Enemy : Pawn {

    //============================================================================
    // Member Variables
    //============================================================================
    [Range(0f, 1f)]
    public float                        speed           = 0.5f;
    public LayerMask                    pawnLayer;
    public float                        damageTime      = 1f;               // The amount of time between interdicting on the defensive pawn
    public float                        damageDealt     = 0.3f;             // The amount of damage the enemy will do to the defense pawn every damage time

    private float                       dist2Center;                        // The current distance from the enemy to Sol
    
    public float                        spawnedYieldTime = 3f;              // The amount of time the enemy waits when it spawns before deciding what to do
    private float                       advanceTime;                        // The time the unit will wait until it advances
    private float                       kNextDamage;                        // The time of the next available damage
    private RaycastHit2D[]              defensePawns = new RaycastHit2D[1]; // The first defense pawn I find


    #if UNITY_EDITOR
    //============================================================================
    // Editor
    //============================================================================
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(this.transform.position, 0.25f);
    }
    #endif


    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Start()
    {
        this.transform.rotation = Quaternion.FromToRotation(this.transform.up, Vector3.zero - transform.position);

        // Wait before going in to combat (entrance effect)
        advanceTime = Time.time + spawnedYieldTime;
    }

    public override void Kill(bool _isReset = false)
    {
        Game.AddCash(WaveSpawner.GetCosts().enemyDestroyValue);
        base.Kill(_isReset);
    }

    private void FixedUpdate()
    {
        // Wait until the pawn is ready to attack
        if (Time.time < advanceTime) { return; }
        
        // If a defense pawn is detected, attack it
        if (DetectDefensePawn()) { return; }

        // Otherwise attack sol (center of the screen)
        dist2Center = Vector2.Distance(transform.position, Vector2.zero);
        if (dist2Center > 1f)
        {
            // Make Sol smile
            transform.position = Vector2.MoveTowards(transform.position, Vector2.zero, speed * Time.deltaTime);
        } 
        else
        {
            // Make Sol angry
            Game.Sol().Damage(damageDealt * Time.deltaTime);
            transform.position = Vector2.MoveTowards(transform.position, Vector2.zero, 0.1f * Time.deltaTime);

            // Blow yourslef up
            if (dist2Center < 0.01f) { Damage(5000f); }
        }
    }


    //============================================================================
    // Implementation
    //============================================================================
    private bool DetectDefensePawn()
    {
        // Validate collision with a tower
        if (Physics2D.RaycastNonAlloc(transform.position, transform.up, defensePawns, 0.25f, pawnLayer) > 0)
        {
            // Damage the thing it is colliding with
            if (Time.time > kNextDamage)
            {
                defensePawns[0].collider.gameObject.GetComponent<Pawn>().Damage(damageDealt);
                kNextDamage = Time.time + damageTime;
            }
            return true;
        }
        return false;
    }
}
