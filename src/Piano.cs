/*
 * Plays piano notes from the slime. Each LateUpdate it refreshes VertexValueHelper, then starts a
 * sound when its key becomes pressed, so each press plays the sound once.
 */
using UnityEngine;

[System.Serializable]
public class PianoSound
{
    public AudioSource audioSource;

    public bool isPlay;
}

public class Piano : MonoBehaviour {

    public static Piano Instance;

    private VertexValueHelper vvHelper;

    public PianoSound[] sounds;

    private int tempValue = 0;

    void Awake()
    {
        Instance = this;
    }


    void Start () {

        vvHelper = GetComponent<VertexValueHelper>();

        for (int i = 0; i < sounds.Length; i++)
        {
            // Pitch rises one semitone per index as 2^(i/12). Sound 0 plays at 1.0, sound 7 at
            // about 1.498, and sound 12 at 2.0, one octave up.
            sounds[i].audioSource.pitch = Mathf.Pow(2f, i / 12f);
        }

    }
	
	void LateUpdate ()
    {
        vvHelper.VVH_LateUpdate();
        
        for (int i = 0; i < sounds.Length; i++)
        {
            // arrayIsPressed needs at least sounds.Length entries. isPlay only tracks the press,
            // so a release does not stop the audio, and the next press restarts it.
            if (vvHelper.arrayIsPressed[i] && !sounds[i].isPlay)
            {
                sounds[i].isPlay = true;
                sounds[i].audioSource.Play();
                
            }
            if (!vvHelper.arrayIsPressed[i] && sounds[i].isPlay)
            {
                sounds[i].isPlay = false;
            }

        }


    }

}
