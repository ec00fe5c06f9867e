using UnityEngine;

/// <summary>
/// Moves by a fixed velocity each frame and damages one Pawn on contact; it lives at most life
/// seconds.
/// </summary>
public class Bullet : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public float                life = 5f;          // The amount of time the bullet is active in seconds
    private LayerMask           targetLayer;        // The layer which the bullet will damage

    private float               damageValue = 1f;   // The amount of damage this bullet does
    private Vector2             velocity = Vector2.zero;  // The speed and direction to move the bullet


    //============================================================================
    // Accessors
    //============================================================================
    public void SetProperties(Vector2 _velocity, float _damageValue, LayerMask _targetLayer)
    {
        // Must be called right after instantiation, since velocity starts at zero and the bullet
        // would sit still until its timed destroy.
        velocity = _velocity;
        damageValue = _damageValue;
        targetLayer = _targetLayer;
    }

    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Start()
    {
        // Destroys the bullet after life seconds even if it never hits anything.
        Destroy(gameObject, life);
    }

    private void Update()
    {
        // Move the bullet in the direction it was fired
        this.transform.Translate(velocity * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D _col)
    {
        // Damage the thing it is colliding with if its on the right layer
        if ((1 << _col.gameObject.layer) == targetLayer.value)
        {
            // Assumes every collider on the target layer carries a Pawn component.
            _col.gameObject.GetComponent<Pawn>().Damage(damageValue);
            Destroy(gameObject);    // Make the bullet go BOOM
        }
    }
}
