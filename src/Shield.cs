/*
 * A shield that breaks when a collider on the enemy layer enters its trigger. It then kills the
 * pawns hit by a ray along its up direction, flashes, disables its collider and greys its sprite
 * until EnableShield restores them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shield : MonoBehaviour
{
    public Transform flashTransform;
    public LayerMask enemyLayer;
    public string shieldSound = "Boom_3";

    RaycastHit2D[] cols = new RaycastHit2D[32];
    bool isEnabled = true;

    public void DisableShield()
    {
        isEnabled = false;

        // The ray starts at the world origin, runs 500 units and fills the reused 32-slot buffer,
        // returning the number of hits.
        int contactCount = Physics2D.RaycastNonAlloc(Vector2.zero, transform.up, cols, 500.0f, enemyLayer);

        for (int i = 0; i < contactCount; i++)
            cols[i].collider.gameObject.GetComponent<Pawn>().Kill();

        StartCoroutine(Flash());
        GetComponent<Collider2D>().enabled = false;
        GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.2f, 0.2f, 0.4f);
    }

    public void EnableShield()
    {
        isEnabled = true;
        GetComponent<Collider2D>().enabled = true;
        GetComponent<SpriteRenderer>().color = Color.white;
    }

    public bool IsEnabled()
    {
        return isEnabled;
    }

    IEnumerator Flash()
    {
        AudioManager.Play(shieldSound, false);

        flashTransform.localScale = new Vector3(0.8f, 10, 1);
        while (flashTransform.localScale.x > 0)
        {
            // The width shrinks by 3 units per second from 0.8, so the flash lasts about 0.27
            // seconds.
            flashTransform.localScale = new Vector3(flashTransform.localScale.x - (3 * Time.deltaTime), 10, 1);
            yield return 0;
        }
        flashTransform.localScale = new Vector3(0.8f, 0, 1);
    }

    void OnTriggerEnter2D(Collider2D _col)
    {
        // Matches only when the mask holds exactly the colliding object's single layer bit.
        if((1 << _col.gameObject.layer) == enemyLayer.value)
        {
            DisableShield();
        }
    }

    
}
