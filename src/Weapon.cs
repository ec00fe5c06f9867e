/*
 * Fires bullets at targets. Each physics step casts one ray along the weapon's up direction,
 * detectionRadius long, against targetLayer. When the ray hits and the cooldown has passed, it
 * spawns a bullet moving that way.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	[SerializeField]
	public LayerMask targetLayer;
	public Transform detectionRadiusVisual;

	[SerializeField]
	public GameObject bulletPrefab;
	private float nextFireTime = 0f;


	[SerializeField]
	public float fireRate = 1f;
	[SerializeField]
	public float detectionRadius = 1f;
	[SerializeField]
	public float bulletSpeed = 1f;
	[SerializeField]
	public float bulletDamage = 1f;

	/// <summary>
	/// Holds one hit, so the count returned is 0 or 1, and only the count is used.
	/// </summary>
	private RaycastHit2D[] detectedPawns = new RaycastHit2D[1];

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, detectionRadius);
	}

	void Start()
	{
		detectionRadiusVisual.localScale = Vector2.one * detectionRadius * 0.86f;
	}

	void FixedUpdate()
	{
		Debug.DrawRay(transform.position, transform.up);

		int numberClosePawns = Physics2D.RaycastNonAlloc(transform.position, transform.up, detectedPawns, detectionRadius, targetLayer);
		if (numberClosePawns > 0 && Time.time > nextFireTime)
		{
			// fireRate acts as seconds between shots: with 1.5, a shot at time 10 blocks the next
			// one until after 11.5.
			nextFireTime = Time.time + fireRate;

			GameObject newBullet = Instantiate(bulletPrefab, transform.position, Quaternion.identity);
			newBullet.GetComponent<Bullet>().SetProperties(transform.up * bulletSpeed, bulletDamage, targetLayer);
		}
	}
}
