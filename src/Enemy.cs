/*
 * An enemy that walks toward the player's position as captured at Start. Each bullet hit pushes it
 * back for half a second, and it dies when its health reaches zero. The first killing hit triggers
 * the death animation, adds score and reports achievement progress, and dead keeps this from
 * repeating. Die removes the enemy from GameController's spawned list, counts it toward daily
 * tasks by its type, and destroys the object.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

public class Enemy : MonoBehaviour {
	public int health;
	public float speed;
	public int score;
	private bool dead = false;
	private GameObject player;
	public Vector3 playerPosition;
	public Animator animatorComponent;
	public GameObject scorePrefab;
	private Vector3 direction;
	public float throwback = 0;
	private int type;

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.gameObject.tag == "Bullet") {
			GetHit();
		}
	}

	public void GetHit() {
		health--;
		// Recording the hit time opens the 0.5 s knockback window that Update checks.
		throwback = Time.time;
		if (health <= 0) {
			if (!dead) {
				animatorComponent.SetTrigger("Destroy");
				dead = true;
				GameController.instance.AddScore(score, transform.position);
				PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_1", 1, (bool success) => {
				});
				PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_2", 1, (bool success) => {
				});
				PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_3", 1, (bool success) => {
				});
				PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_4", 1, (bool success) => {
				});
				Social.ReportProgress("ACHIEVEMENT_ID_5", 100f, (bool success) => {
				});
			}
		}
		else {
			animatorComponent.SetTrigger("Damage");
		}
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		if (coll.gameObject.tag == "Player") {
			animatorComponent.SetTrigger("Attack");
		}
	}

	/// <summary>
	/// Passes the damage to the player object's ApplyDamage handler by message.
	/// </summary>
	private void ApplyDamage(int damage) {
		player.SendMessage("ApplyDamage", damage);
	}

	public void Die() {
		GameController.instance.spawnedEnemies.Remove(this);
		TaskNotification.instance.IncrementTask(this.type);
		Destroy(this.gameObject);
	}

	public void Explode() {
		Audio.instance.Explosion();
	}

	private void Start() {
		player = GameObject.Find("Player");
		playerPosition = player.transform.position;
		playerPosition.z = 0;
		animatorComponent = GetComponent<Animator>();
		direction = playerPosition - gameObject.transform.position;
		direction.z = 0;
		// type is the starting health, so a three-health enemy increments task counter 3 when it
		// dies.
		this.type = health;
	}

	private void Update() {
		// A throwback of 0 means no recent hit, so the enemy steps toward the player. Within 0.5 s
		// of a hit, the negative step moves it away instead. After the window, throwback is reset
		// and walking resumes on the next frame. Dead enemies always fall to the reset branch and
		// stay still.
		if (!dead && throwback == 0) {
			gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, playerPosition, speed * Time.deltaTime);
		}
		else if (throwback + 0.5f > Time.time && !dead) {
			gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, playerPosition, -speed * Time.deltaTime);
		}
		else {
			throwback = 0;
		}
	}
}
