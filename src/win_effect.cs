/*
 * Drops randomly rotated sprites from y 6.5 at a random x between -8.5 and 8.5, as a falling
 * shower.
 */
using UnityEngine;

public class win_effect : MonoBehaviour
{
	public Sprite[] effect;
	public Rigidbody2D obj;
	void Start()
	{
		// Three schedules run side by side, so after 0.5 s three pieces fall every 0.2 s, and each
		// is destroyed 5 s after it appears.
		InvokeRepeating("LaunchProjectile", 0.5f, 0.2f);
		InvokeRepeating("LaunchProjectile", 0.5f, 0.2f);
		InvokeRepeating("LaunchProjectile", 0.5f, 0.2f);
	}

	void LaunchProjectile()
	{
		Rigidbody2D instance = Instantiate(obj, new Vector2(UnityEngine.Random.Range(-8.5f, 8.5f), 6.5f), Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0, 360))));
		instance.GetComponent<SpriteRenderer>().sprite = effect[UnityEngine.Random.Range(0, effect.Length)];
		instance.gravityScale = 0.2f;
		Destroy(instance.gameObject, 5f);
	}
}
