/*
 * Moves a projectile along direction at speed every frame. It destroys itself 0.1 s after any 2D
 * collision, or as soon as it leaves the ±10 unit square around the origin.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public Vector3 target;
	public float speed;
	public Vector3 direction;
	private bool dead = false;

	private void Shoot(Vector3 direction) {
		this.direction = direction;
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		// The string Invoke calls the parameterless Destroy method below, not Object.Destroy.
		Invoke("Destroy", 0.1f);
	}

	private void Destroy() {
		Destroy(this.gameObject);
	}

	private void Update() {
		if (!dead) {
			gameObject.transform.position += direction * speed * Time.deltaTime;
		}
		if (Mathf.Abs(transform.position.x) > 10 || Mathf.Abs(transform.position.y) > 10) {
			Destroy();
		}
	}
}
