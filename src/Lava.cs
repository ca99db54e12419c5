/*
 * Pulses the emission colour of this object's SkinnedMeshRenderer material between black and
 * white. It ramps value up and down by one unit per second, so one full cycle takes about two
 * seconds.
 */
using UnityEngine;

public class Lava : MonoBehaviour
{
    SkinnedMeshRenderer smr;

    float value = 0f;
    bool directionUP = false;

	void Start ()
    {
        smr = GetComponent<SkinnedMeshRenderer>();
    }

	// Update is called once per frame
	void Update () {

        if (directionUP)
        {
            value += Time.deltaTime;
            if (value >= 1.0f)
                directionUP = false;
        }
        else
        {
            value -= Time.deltaTime;
            if (value <= 0f)
                directionUP = true;
        }

        
        // Renderer.material returns this renderer's own material instance, so the pulse affects
        // only this object. value can pass 0 or 1 by up to one frame's deltaTime before it turns.
        smr.material.SetColor("_EmissionColor", new Color(value, value, value, 1.0f));

    }
}
