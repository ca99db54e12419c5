using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[RequireComponent(typeof(AudioSource))]

public class AudioPlayer : MonoBehaviour {
	static public AudioPlayer Instance;

	//Pool of simple sounds, which can can lay simultaneously 
	public AudioSource oneShotSoundsSource;
    
	//Loop sound, has to be seccessfully ones (because it`s background music)
	public AudioSource loopSoundSource;
		//AudioSource
		public AudioSource[] sources;
	//Audioclips
	private Dictionary<string,AudioClip> sounds = new Dictionary<string,AudioClip>();
	
	private float delayedLoopPlay;
	private AudioClip delayedLoopClip;
	
	private AudioClip delayedClip;
	private bool canStop;
	
	private SortedList<string,GameObject> loopObjectsList = new SortedList<string, GameObject>();
	

    void Awake () 
	{
		Instance = this;
		//Collecting all sounds
		GetAllSounds();
	}
	
	void Start () 
	{
		
	}

	
	void Update () 
	{
		// canStop marks a pending delayed clip. The countdown runs only while it is set, and
		// StopDelayedSound clears it.
		if(delayedLoopPlay > 0 && canStop)
		{
			delayedLoopPlay -= Time.deltaTime;
			if(delayedLoopPlay <= 0)
			{
				delayedLoopPlay = 0;
				PlayLoopSound(delayedLoopClip);
			}
		}
	}

	//Load all sounds in resources _Sounds_ folder 
	void GetAllSounds()
	{	
		// Every asset under Resources/Sounds must be an AudioClip with a unique name. The cast
		// throws on other types, and Dictionary.Add throws on a repeated name.
		Object[] soundsObj = Resources.LoadAll("Sounds");
		if(soundsObj.Length > 0)
		{
			foreach(Object obj in soundsObj)
			{
				AudioClip snd = (AudioClip)obj;
				sounds.Add(snd.name,snd);
			}
		}
		else
			Debug.LogWarning("Can't find sounds in dir _assets/Resources/Sounds_!");
	}
	
	//Play sound by name
	public void PlaySound(string clipName)
	{
		if(!string.IsNullOrEmpty(clipName))
		{
			if(sounds.ContainsKey(clipName))
				oneShotSoundsSource.PlayOneShot(sounds[clipName]);
			else
				Debug.LogWarning("Can't find audioclip with name : " + clipName);
		}
		else
			Debug.LogWarning("Audioclip not attached to script");
	}
	
	//Play sound by attached clip
	public void PlaySound(AudioClip clip)
	{
		if(clip)
		{
			// The passed clip only supplies a name; the clip loaded from Resources is the one that
			// plays.
			if(sounds.ContainsKey(clip.name))
			{
				// Skips the clip while the one-shot source is still playing; the string overload
				// does not.
				if(!oneShotSoundsSource.isPlaying)
					oneShotSoundsSource.PlayOneShot(sounds[clip.name]);
			}
			else
				Debug.LogWarning("Can't find audioclip with name : " + clip.name);
		}
		else
			Debug.LogWarning("Audioclip not attached to script");
	}
	
	//Play loop sound and stops all other looped sounds
	public void PlayLoopSound(AudioClip clip, float delay = 0, string postfix = "")
	{
		if(clip)
		{
			if(sounds.ContainsKey(clip.name))
			{
				if(delay == 0)
				{
					if(postfix == string.Empty)
					{
						// Ignored while background music plays, so changing tracks needs
						// StopLoopSound first.
						if(!loopSoundSource.isPlaying)
						{
							loopSoundSource.clip = sounds[clip.name];
							loopSoundSource.loop = true;
							loopSoundSource.Play();
						}
					}
					else if(!loopObjectsList.ContainsKey(postfix))
						CreateLoopObject(clip,postfix);
				}
				else
				{
					// Only one delayed clip is held, and a later delayed call replaces it. The
					// postfix is not kept, so a delayed clip always plays as background music.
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
	
	//Create loop sound object that can sound simultaneously with background music
	void CreateLoopObject(AudioClip clip,string postfix)
	{
		GameObject loopObj = new GameObject();
		loopObj.transform.parent = transform;
		loopObj.AddComponent<AudioSource>();
		loopObj.name = "LoopSoundObject_" + postfix;
		loopObj.GetComponent<AudioSource>().clip = sounds[clip.name];
		loopObj.GetComponent<AudioSource>().loop = true;
		loopObj.GetComponent<AudioSource>().Play();
		// SortedList.Add throws on a postfix already in use, so PlayLoopSound ignores a postfix
		// that still plays, as it does background music; StopLoopSound(postfix) frees it.
		loopObjectsList.Add(postfix,loopObj);
	}

	//Stops background music
	public void StopLoopSound(string postfix = "")
	{
		if(postfix == string.Empty)
		{
			loopSoundSource.Stop();
			loopSoundSource.loop = false;
			loopSoundSource.clip = null;
			
			// Stopping background music also cancels a pending delayed clip.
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

	void StopDelayedSound()
	{
		if(canStop)
		{
			canStop = false;
			delayedLoopPlay = 0;
			delayedLoopClip = null;
		}
	}
	
	public void MuteSounds(bool flag)
	{
		// Only the sources array is muted; objects made by CreateLoopObject are not in it.
		foreach(AudioSource source in sources)
			source.mute = flag;
	}

	public void SetLoopPitch(float value)
	{
		loopSoundSource.pitch = value;
	}
	
	public void SetLoopVolume(float value)
	{
		loopSoundSource.volume = value;
		// Volume is applied to the background source and to every postfix loop object.
		if(loopObjectsList.Count > 0)
		{
			foreach(GameObject loopObj in loopObjectsList.Values)
				loopObj.GetComponent<AudioSource>().volume = value;
		}
	}

}
