/*
 * Plays game audio through one shared instance and shows a fading text label. SoundPlayer loads
 * the clips under Resources/Sounds into a table keyed by name on Awake, and plays only clips found
 * in that table. Each one-shot gets a short-lived child object. Loops run either on the shared
 * loopSoundSource or on a child object keyed by a postfix, and Update counts down a delayed loop.
 * Toast fades its label from opaque to clear over fadeTime and then removes itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
	public static SoundPlayer Instance;

	public AudioSource oneShotSoundsSource;
	public AudioSource loopSoundSource;
	public AudioSource[] sources;

	/// <summary>
	/// Seconds left before delayedLoopClip starts on the shared loop source; Update counts it down
	/// only while canStop is set.
	/// </summary>
	private float delayedLoopPlay = 0f;
	private AudioClip delayedLoopClip;

	private AudioClip delayedClip;

	private Dictionary<string,AudioClip> sounds = new Dictionary<string,AudioClip>();

	/// <summary>
	/// Child loop objects keyed by postfix; a postfix must be stopped before it is used again,
	/// because Add throws on a repeated key.
	/// </summary>
	private SortedList<string,GameObject> loopObjectsList = new SortedList<string,GameObject>();
	private bool canStop;

	void Awake()
	{
		Instance = this;
		GetAllSounds();
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	void Update () 
	{
		if (delayedLoopPlay > 0f && canStop)
		{
			delayedLoopPlay -= Time.deltaTime;
			if(delayedLoopPlay <= 0f)
			{
				delayedLoopPlay = 0f;

				PlayLoopSound(delayedLoopClip);
			}
		}
	}

	private void GetAllSounds()
	{
		object[] tempList =  Resources.LoadAll("Sounds");

		if(tempList.Length > 0)
		{
			// Clip names must be unique in the folder, since Dictionary.Add throws on a repeated
			// name.
			foreach(AudioClip tempClip in tempList)
				sounds.Add(tempClip.name,tempClip);
		}
		else
		{
			Debug.LogWarning("Can't find sounds in dir _assets/Resources/Sounds_!");
		}

	}

	public void PlaySound(AudioClip clip, float volume = 1f)
	{
		if(clip)
		{
			if(sounds.ContainsKey(clip.name))
				CreateOneShotObject(clip, clip.name, volume);
			else
				Debug.LogWarning("Can't find audioclip with name : " + clip.name);
		}
		else
			Debug.LogWarning("Audioclip not attached to script");
	}

	private void CreateOneShotObject(AudioClip clip, string postfix, float volume = 1f)
	{
		GameObject tempObject = new GameObject();
		tempObject.transform.parent = this.transform;
		AudioSource tempSource = tempObject.AddComponent<AudioSource>();
		tempObject.name = "OneShotObject_" + postfix;

		tempSource.volume = volume;
		tempSource.PlayOneShot(clip);
		// Removes the child one second after the clip ends, e.g. a 3 s clip is cleaned up after 4
		// s.
		Destroy(tempObject,clip.length + 1f);
	}

	public void PlayLoopSound(AudioClip clip, float delay = 0f, string postfix = "")
	{
		if(clip)
		{
			if(sounds.ContainsKey(clip.name))
			{
				if(delay == 0f)
				{
					if(postfix == string.Empty)
					{
						// A loop already playing on the shared source is left as it is, so a
						// second call neither restarts nor replaces it.
						if(!loopSoundSource.isPlaying)
						{
												loopSoundSource.clip = sounds[clip.name];
												loopSoundSource.loop = true;
												loopSoundSource.Play();
										}
					}
					else
					{
						CreateLoopObject(clip, postfix);
					}

				}
				else
				{
					// A non-zero delay ignores postfix: Update later calls PlayLoopSound with no
					// delay and no postfix, so delay 2 plays the clip on the shared source about 2
					// s later.
					delayedLoopPlay = delay;
					delayedLoopClip = clip;

					canStop = true;
				}
			}
			else
				Debug.LogWarning("Can't find audioclip with name : " + clip.name);
		}
		else
			Debug.LogWarning("Audioclip not attached to script");
	}

	private void CreateLoopObject(AudioClip clip, string postfix)
	{
		GameObject tempObject = new GameObject();
		tempObject.transform.parent = this.transform;
		AudioSource tempSource = tempObject.AddComponent<AudioSource>();
		tempObject.name = "LoopSoundObject_" + postfix;

		tempSource.clip = sounds[clip.name];
		tempSource.loop = true;
		tempSource.Play();

		loopObjectsList.Add(postfix,tempObject);
	}

	public void StopLoopSound(string postfix = "")
	{
		if(postfix == string.Empty)
		{
			loopSoundSource.Stop();
			loopSoundSource.loop = false;
			loopSoundSource.clip = null;

			// Stopping the shared loop also cancels a pending delayed loop.
			StopDelayedSound();
		}
		else
		{
			if(loopObjectsList.ContainsKey(postfix))
			{
				Destroy(loopObjectsList[postfix].gameObject);
				loopObjectsList.Remove(postfix);
			}
		}
	}

	private void StopDelayedSound()
	{
		if(canStop)
		{
			canStop = false;
			delayedLoopPlay = 0f;
			delayedLoopClip = null;
		}
	}

	public void MuteSounds(bool flag)
	{
		// Mutes only the sources listed in the inspector, not the one-shot or loop children made
		// at run time.
		foreach(AudioSource tempSource in sources)
			tempSource.mute = flag;
	}

	public void SetLoopPitch(float value)
	{
		loopSoundSource.pitch = value;
	}

	public void SetLoopVolume(float value)
	{
		loopSoundSource.volume = value;

		if(loopObjectsList.Count > 0)
		{
			foreach(GameObject tempObj in loopObjectsList.Values)
				tempObj.GetComponent<AudioSource>().volume = value;
		}
	}

}
public class Toast : MonoBehaviour {
	/// <summary>
	/// Duration in seconds we'd like to show the toast for.
	/// </summary>
	public float fadeTime = 1f;
	/// <summary>
	/// The time the toast was shown.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Our label instance with the message.
	/// </summary>
	private UILabel label;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
		
	}
	
	// Update is called once per frame
	void Update () {
		float currentTime = Time.time;
		float elapsedTime = currentTime - startTime;

		// Convert elapsedTime to a 0 - 1 value based on what fadeTime is
		float fadeOutValue = 1f - (elapsedTime / fadeTime);

		// With fadeTime 1, alpha is 0.75 after 0.25 s and reaches 0 at 1 s, when the object is
		// destroyed; SetText must have set label before the first Update.
		label.alpha = fadeOutValue;
		if (fadeOutValue <= 0) {
			Destroy(gameObject);
		}
	}

	public void SetText (string text) {
		label = GetComponent<UILabel>();
		label.text = text;
	}
	public void DestroyToast () {
		Destroy(this.gameObject);
	}
}
