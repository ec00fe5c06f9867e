using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A build platform; any child object counts as its turret.
/// </summary>
public class ConstrutionOrb : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public GameObject               prefab;
    public GameObject               buildParticle;

    public int                      matterCost = 1000;
    
    
    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Awake()
    {
        //We want to ensure that the defensive spot appears on top of the sol/premiers
        transform.Translate(new Vector3(0, 0, 5));
    }

    /// <summary>
    /// Clicks pass through only while a round is playing and the pointer is not over UI.
    /// </summary>
    private void OnMouseDown()
    {
        // Toggle on/off the active state of the selection circle, deselecting everything else
        if (!Game.IsPlaying()) { return; }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        Game.SetSelected(this);
    }

    //============================================================================
    // Public Methods
    //============================================================================
    public void BuildTurret()
    {
        // Refuses when the platform is occupied or matter is short, and nothing is charged.
        if (transform.childCount > 0 || Game.Matter < matterCost) { return; }
        Game.AddCash(-matterCost);

        // The build effect is destroyed after one second.
        Destroy(Instantiate(buildParticle, this.transform.position, this.transform.rotation), 1);

        // Parenting the turret makes childCount nonzero, which is what HasTurret reads.
        GameObject go = Instantiate(prefab, transform.position + new Vector3(0, 0, 25), transform.rotation);
        go.transform.parent = this.transform;
    }

    public bool HasTurret()
    {
        return (transform.childCount != 0);
    }
}
