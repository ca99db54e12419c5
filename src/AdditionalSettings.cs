/*
 * Holds the inspector flags and tuning values for the wave, click-wave, finger-up, worm, bubble
 * and piano effects. Its one method can also be run from the component's context menu, and it asks
 * the MeshDeformer singleton to compute wave distances.
 */
using UnityEngine;

public class AdditionalSettings : MonoBehaviour {

    [Header("Wave")]

    public bool isWave = false;

    public Transform wavePoint;

    public float[] distanceToWavePoint;

    public float timeDurationWave = 1f;
    public float sinParameter_Time;
    public float sinParameter_Dist;

    public bool isInverse = false;
    public float waveAmplitude;

    [Header("Click Wave")]
    public bool isClickWave = false;

    [HideInInspector]
    public float timerDuration;

    [Header("Finger Up")]
    public bool isFingerUpForce = false;
    public float fingerUpForce;

    [Header("Worms")]
    public bool isWorms = false;
    public float wormsForce = 5;
    public float wormsTime = 0.5f;

    [Header("Bubbles")]
    public bool isBubbles = false;
    public float bubblesForce = default;
    public float bubblesTime = 0.5f;

    [Header("Piano")]
    public bool IsPiano = false;
    public Piano piano;

    [ContextMenu("CalculateDistanceForWave")]
    public void CalculateDistanceForWave()
    {
        // The adds field is set first so that the next call has this component assigned.
        // MeshDeformer.Instance must already exist, including when this runs from the editor menu.
        MeshDeformer.Instance.adds = this;
        MeshDeformer.Instance.CalculateDistanceForWave();
    }
}
