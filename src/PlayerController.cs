using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Aims and shoots on tap, and tracks hearts and ammo from the saved upgrade levels.
/// </summary>
public class PlayerController : MonoBehaviour {
	public GameObject[] hearts;
	public GameObject prefab;
	bool dead = false;

	private static PlayerController s_Instance = null;

	bool lookRight = true;//Used to know on which side player is looking

	Animator animatorComponent;

	public int health; //health
	int maxHealth;

	float currentAmmo = 3;//Ammo available
	public float rechargeSpeed;//How many percent per 0.1s to recharge

	Quaternion q; //Quaternion for target
	Vector3 direction; //Direction of player shooting

	public Image ammoBar; //Reference to Ammo bar to change its width


	/// <summary>
	/// Gets or sets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static PlayerController instance{
		get{
			if (s_Instance == null) {
				s_Instance = GameObject.Find ("Player").GetComponent<PlayerController> ();
			}
			return s_Instance;
		}
		set {
			s_Instance = value;
		}
	}


	public void GameOver(){
		GameController.instance.GameOver ();
	}

	/// <summary>
	/// Heal
	/// </summary>
	void Heal(){
		if (health > 0 && health < maxHealth) {
			// hearts is zero-based, so hearts[health] is the first empty slot before the
			// increment. A dead player cannot heal.
			hearts[health].GetComponent<Animator>().SetTrigger("Create");
			health += 1;
		}
	}

	/// <summary>
	/// Apply damage
	/// </summary>
	/// <param name="damage">Damage</param>
	void ApplyDamage(int damage){
		if (health > 0) {
			Audio.instance.Damage ();
			// Only the last full heart is animated, even when damage is above 1.
			hearts [health-1].GetComponent<Animator> ().SetTrigger ("Destroy");
			health -= damage;
		}

		if (health <= 0) {
			// The dead flag makes the Destroy animation fire only once.
			if (!dead) {
				animatorComponent.SetTrigger ("Destroy");
				dead = true;
			}
		} else {
			animatorComponent.SetTrigger ("Damage");
		}
	}
	
	/// <summary>
	/// Changes ammo bar width
	/// </summary>
	/// <param name="currentAmmo">Current ammo.</param>
	void ChangeAmmoBar(float currentAmmo){
		ammoBar.fillAmount = currentAmmo / 3.0f;
	}

	//Recharge ammo
	IEnumerator RechargeLazer(){
		while (!dead) {
			if (currentAmmo < 3) {
				// At ammo level 1 this adds 0.07 per tick, about 3.6 s from 0.5 to full. The value
				// can end slightly above 3; fillAmount clamps the bar to 1.
				currentAmmo += rechargeSpeed;
				ChangeAmmoBar (currentAmmo);
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	void Start(){
		//Get references to components
		animatorComponent = GetComponent<Animator>();

		//Set health
		maxHealth = ZPlayerPrefs.GetInt ("health", 1) + 1;
		health = maxHealth;
		for (int i = 0; i < maxHealth; i++) {
			hearts [i].SetActive (true);
		}

		rechargeSpeed = ZPlayerPrefs.GetInt ("ammo", 1) * 0.01f + 0.06f;
		//Start charging ammo
		StartCoroutine (RechargeLazer ());
	}

	/// <summary>
	/// Update each frame
	/// </summary> 
	void Update()
	{
		//If dead - do nothing
		if (!dead) {
			//Check if player clicked somewhere
			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Began){
					// Only the first touch's Began phase shoots, and not when it lands on a UI
					// element.
					if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
						Vector3 target = Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
						Shoot (target);
					}
				}
			}
		}
	}


	/// <summary>
	/// Do sound and fire the bullet when the Attack animation shoots
	/// </summary>
	void ShootSound(){
		Audio.instance.Shoot ();
		GameObject bullet = (GameObject)Instantiate (prefab, transform.position, q);
		bullet.SendMessage ("Shoot", direction);
	}

	/// <summary>
	/// Shoot to target
	/// </summary>
	/// <param name="target">Target</param>
	void Shoot(Vector3 target)
	{
		Vector3 position = transform.position;

		int flip = 1;

		// Ammo runs from 0 to 3 and a shot needs more than 0.5 left, so a full bar gives five
		// shots. Aiming and turning still happen when no shot fires.
		if (currentAmmo - 0.5f > 0) { //Can shoot - recharge bar and do an Shoot animation trigger
			currentAmmo -= 0.5f;
			ChangeAmmoBar (currentAmmo);

			animatorComponent.SetTrigger ("Attack");
		}

		//Get vector of direction, convert to angle, apply to Quaternion.AngleAxis
		direction = target - position;
		direction.z = 0;
		float angle = Mathf.Atan2 (direction.y, direction.x) * 180 / Mathf.PI;
		q = Quaternion.AngleAxis(angle, Vector3.forward);

		//Use direction to side-flip, if needed
		if( (direction.x < 0 && lookRight) || (direction.x > 0 && !lookRight) ){
			flip = -1;
			lookRight = !lookRight;
		}

		Vector3 locScale = gameObject.transform.localScale;
		locScale.y *= flip;
		gameObject.transform.localScale = locScale;


		//Apply rotation
		gameObject.transform.rotation = q;
	}
}
