/*
 * Touch starts slimeSound as a looping sound through SoundPlayer, and DontTuch stops it. Both pass
 * an empty string as the last argument.
 */
using UnityEngine;

public class Menu_SlimeSound : MonoBehaviour {

    public AudioClip slimeSound;

    public void Touch()
    {
        SoundPlayer.Instance.PlayLoopSound(slimeSound, 0f, string.Empty);
    }

    public void DontTuch()
    {
        SoundPlayer.Instance.StopLoopSound(string.Empty);
    }



}
