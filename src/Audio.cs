/*
 * A persistent singleton that plays every game sound. Awake keeps the first instance across scene
 * loads, destroys later duplicates, and attaches seven AudioSource components to its own object,
 * one for each sound channel. Other scripts reach it through the static instance and call the
 * per-event methods, which play one-shot clips on their channel only while playSounds is set.
 * MusicTheme picks a random theme track, fades to it through the ChangeTrack coroutine, and
 * schedules itself to run again after that track's length, so the music keeps cycling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour {
	public static Audio instance = null;
	public bool playMusic;
	public bool playSounds;
	public AudioClip[] explosions;
	public AudioClip[] musicTheme;
	public AudioClip win;
	public AudioClip lose;
	public AudioClip heal;
	public AudioClip damage;
	public AudioClip[] laser;
	public AudioClip bonusBoom;
	public AudioClip boomReady;
	public AudioClip tap;
	public float volumeTheme;
	public float volumeSounds;
	public float volumeLaser;
	private AudioSource theme;
	private AudioSource explosion;
	private AudioSource winLose;
	private AudioSource healDamage;
	private AudioSource shoot1;
	private AudioSource shoot2;
	private AudioSource boom;

	public static Audio Instance {
		get {
			return instance;
		}
	}

	private void Awake() {
		// A second copy, for example one placed in a later scene, removes its whole object so only
		// one set of sources exists.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		}
		else {
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		// Only the surviving instance creates sources, because the duplicate branch returns first.
		// The volume set here is the base level that PlayOneShot's volume argument scales.
		theme = AddAudio(false, true, volumeTheme);
		explosion = AddAudio(false, true, volumeSounds);
		winLose = AddAudio(false, true, volumeSounds);
		healDamage = AddAudio(false, true, volumeSounds);
		shoot1 = AddAudio(false, true, volumeLaser);
		shoot2 = AddAudio(false, true, volumeLaser);
		boom = AddAudio(false, true, volumeLaser);
	}

	private AudioSource AddAudio(bool loop, bool playAwake, float vol) {
		AudioSource newAudio = gameObject.AddComponent<AudioSource>();
		newAudio.loop = loop;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;
		return newAudio;
	}

	// music
	public void MusicTheme() {
		// Cancelling the pending Invoke and the running coroutines first means a manual call
		// replaces the scheduled next track and any fade in progress, instead of overlapping with
		// them.
		CancelInvoke();
		if (musicTheme != null) {
			StopAllCoroutines();
			int rand = UnityEngine.Random.Range(0, musicTheme.Length);
			StartCoroutine(ChangeTrack(theme, musicTheme[rand]));
			// The delay is measured from this call, not from when playback starts after the
			// fade-out.
			Invoke("MusicTheme", musicTheme[rand].length);
		}
	}

	public void StopMusicTheme() {
		if(theme != null) {
			theme.Stop();
		}
	}

	// sounds
	public void Tap() {
		if (playSounds) {
			winLose.PlayOneShot(tap, volumeSounds);
		}
	}

	public void Explosion() {
		if (playSounds) {
			// The index is 0, 1 or 2, so explosions needs at least three clips.
			int rand = UnityEngine.Random.Range(0, 3);
			explosion.PlayOneShot(explosions[rand], volumeSounds);
		}
	}

	public void Win() {
		if (playSounds) {
			winLose.PlayOneShot(win, volumeSounds);
		}
	}

	public void Lose() {
		if (playSounds) {
			winLose.PlayOneShot(lose, volumeSounds);
		}
	}

	public void Heal() {
		if (playSounds) {
			healDamage.PlayOneShot(heal, volumeSounds);
		}
	}

	public void Damage() {
		if (playSounds) {
			healDamage.PlayOneShot(damage, volumeSounds);
		}
	}

	public void Boom() {
		if (playSounds) {
			boom.PlayOneShot(bonusBoom, volumeSounds);
		}
	}

	public void BoomReady() {
		if (playSounds) {
			boom.PlayOneShot(boomReady, volumeSounds);
		}
	}

	public void Shoot() {
		if (playSounds) {
			int rand = UnityEngine.Random.Range(0, laser.Length);
			// With two laser channels, at most two shots can overlap. When both channels are busy,
			// the shot is dropped.
			if (!shoot1.isPlaying) {
				shoot1.PlayOneShot(laser[rand], volumeLaser);
			}
			else if (!shoot2.isPlaying) {
				shoot2.PlayOneShot(laser[rand], volumeLaser);
			}
		}
	}

	// fade out-in music
	IEnumerator ChangeTrack (AudioSource audio, AudioClip track) {
		// Volume falls by 0.05 every 0.1 s. Starting from 0.5, that is about 10 steps, or 1 s,
		// before the clip is swapped. AudioSource clamps volume at 0, so the loop ends.
		while (audio.volume > 0f) {
			audio.volume -= 0.05f;
			yield return new WaitForSeconds(0.1f);
		}

		audio.clip = track;
		audio.Play();

		// The same step rate raises the volume back to volumeTheme. For example, reaching 0.3
		// takes about six steps.
		while (audio.volume < volumeTheme) {
			audio.volume += 0.05f;
			yield return new WaitForSeconds(0.1f);
		}
	}
}
