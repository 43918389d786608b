/*
 * A friendly unit that flies from its spawn point to the player's Start position in timeToTravel
 * seconds, along a curved path. Shooting it costs the player one health and removes score.
 * Touching the living player heals them, counts task type 0 and reports achievements. dead makes
 * each outcome happen at most once and freezes movement.
 */
using System;
using GooglePlayGames;
using UnityEngine;

public class Friend : MonoBehaviour {
	public float timeToTravel;
	private bool dead = false;
	private GameObject player;
	public Vector3 playerPosition;
	public Animator animatorComponent;
	public int score;
	private Vector3 direction;
	private Vector3 bending;
	private Vector3 startPosition;
	private float startTime;

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.gameObject.tag == "Bullet" && !dead) {
			PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_6", 1, (bool success) => {
			});
			dead = true;
			animatorComponent.SetTrigger("Destroy");
			player.SendMessage("ApplyDamage", 1);
			GameController.instance.RemoveScore(score, transform.position);
		}
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		// The health check keeps a friend from healing a player who is already dead.
		if (coll.gameObject.tag == "Player" && PlayerController.instance.health > 0 && !dead) {
			Audio.instance.Heal();
			dead = true;
			animatorComponent.SetTrigger("Attack");
			player.SendMessage("Heal");
			TaskNotification.instance.IncrementTask(0);
			Social.ReportProgress("ACHIEVEMENT_ID_7", 100f, (bool success) => {
			});
			PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_8", 1, (bool success) => {
			});
			PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_9", 1, (bool success) => {
			});
			// SendMessage runs Heal synchronously, so this reads the player's health after
			// healing. The score bonus is given only when that health equals 3.
			if (PlayerController.instance.health == 3) {
				GameController.instance.AddScore(score, transform.position);
			}
		}
	}

	public void Die() {
		Destroy(this.gameObject);
	}

	private void Start() {
		player = GameObject.Find("Player");
		playerPosition = player.transform.position;
		playerPosition.z = 0;
		animatorComponent = GetComponent<Animator>();
		direction = playerPosition - gameObject.transform.position;
		direction.z = 0;
		startTime = Time.time;
		startPosition = transform.position;
		// The integer overload of Random.Range gives 0, 1 or 2 on each axis.
		bending = new Vector3(UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 3), 0);
	}

	private void Update() {
		if (!dead) {
			// Lerp clamps its factor, so after timeToTravel seconds the friend rests on the
			// player's position. The sine term is 0 at both ends and peaks halfway, so a bending
			// of (2,1) shifts the midpoint of the path by (2,1).
			Vector3 mid = Vector3.Lerp(startPosition, playerPosition, (Time.time - startTime) / timeToTravel);
			mid.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / timeToTravel) * Mathf.PI);
			mid.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / timeToTravel) * Mathf.PI);
			gameObject.transform.position = mid;
		}
	}
}
