/*
 * A ring on a road part, in a slime or crystal variant. Init chooses the visible variant and
 * optionally delays a reveal tween. Take hides the collectible objects, adds one to the
 * controller's score and reports the take, where only slime rings earn a coin reward and crystal
 * rings add custom currency. The three break methods show outcomes: physics scatter in red, a
 * shrink, or replayed position and scale tweens.
 */
using UnityEngine;

public class SlimeRoad_Ring : MonoBehaviour
{
    [Header("Type")]
    public SlimeRoad_Ring_Type type;

    //==================================================
    
    [Header("Center")]
    public Transform ringCenter;
    
	//==================================================

    [Header("Parts")]
    public Rigidbody[] parts;
    
	//==================================================

    [Header("Type Objects")]
    public GameObject takeObjects;
    /// <summary>
    /// Child objects toggled by Init to show the slime or crystal variant.
    /// </summary>
    public GameObject to_slime;
    public GameObject to_crystal;

	//==================================================

    public TweenScale tweenScale_BreakRing2;

	//==================================================
   
    // BreakRing3 - After Take Crystal

    [Header("BreakRing3 - After Take Crystal")]
    public TweenPosition[] tweensPos_breakRing3;
    public TweenScale[] tweensScale_breakRing3;

    [Header("Sounds")]
    public AudioClip crystalSound;

    /// <summary>
    /// Scale tween that brings the ring into view after a delay.
    /// </summary>
    public TweenScale reveal;

    /// <summary>
    /// The type is stored here, and Take and the controller's RingTake later branch on it.
    /// </summary>
    public void Init( SlimeRoad_Ring_Type _type, float _revealTime )
    {
        type = _type;

        switch (_type)
        {
            case SlimeRoad_Ring_Type.Slime:
            {
                to_slime.SetActive(true);
                to_crystal.SetActive(false);
                break;
            }
            case SlimeRoad_Ring_Type.Crystal:
            {
                to_slime.SetActive(false);
                to_crystal.SetActive(true);
                break;
            }
        }

        // A reveal time of 0 skips the tween, so the ring stays as it currently is.
        if(_revealTime != 0)
        {
            reveal.ResetToBeginning();
            reveal.delay = _revealTime;
            reveal.PlayForward();
        }
    }

	//==================================================
   
    public void ChangeMaterial( Material _mat )
    {
        // The material is set on each piece's renderer so the ring takes on the ball's color.
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].GetComponent<MeshRenderer>().material = _mat;
        }
    }
    
	//==================================================

    public void Take()
    {
        // The collectible objects are hidden first, so the ring shows only its pieces.
        takeObjects.SetActive(false);
        // Goes through the score setter, which clamps the score and moves the progress bar.
        SlimeRoad_Controller.Instance.currentScore += 1;

        // Slime rings generate a coin reward through RingTake, while crystal rings add one custom
        // currency with their own sound.
        switch (type)
        {
            case SlimeRoad_Ring_Type.Slime:
            {
                SlimeRoad_Controller.Instance.RingTake(this, true);
                break;
            }
            case SlimeRoad_Ring_Type.Crystal:
            {
                SlimeRoad_Controller.Instance.RingTake(this, false);

                if(Pet.CustomCurrencyData.Instance != null)
                    Pet.CustomCurrencyData.Instance.AddCustomCurrency_ButAnotherSound( crystalSound, 1, true );

                break;
            }
        }
    }
    
	//==================================================

    public void BreakRing(float _forceMultiplier = 1.0f)
    {
        // Turns each piece into a free rigid body without gravity and pushes it outward from just
        // above the center. The force is 15 times the multiplier, with a radius of 1.
        for(int i = 0; i < parts.Length; i++)
        {
            parts[i].useGravity = false;
            parts[i].isKinematic = false;
            parts[i].AddExplosionForce(15f * _forceMultiplier, ringCenter.position + (Vector3.up * 0.2f), 1f);
            // The pieces are tinted red so a broken ring stands out from a taken one.
            parts[i].GetComponent<MeshRenderer>().material.color = Color.red;
        }
    }
    
	//==================================================

    public void BreakRing2( float _duration = 0.5f )
    {
        // The duration is set before the restart, so each call uses its own length.
        tweenScale_BreakRing2.duration = _duration;
        tweenScale_BreakRing2.ResetToBeginning();
        tweenScale_BreakRing2.PlayForward();
    }
    
	//==================================================
   
    public void BreakRing3()
    {
        // Replays every position and scale tween from the start.
        for(int i = 0; i < tweensPos_breakRing3.Length; i++)
        {
            tweensPos_breakRing3[i].ResetToBeginning();
            tweensPos_breakRing3[i].PlayForward();
        }

        for (int i = 0; i < tweensScale_breakRing3.Length; i++)
        {
            tweensScale_breakRing3[i].ResetToBeginning();
            tweensScale_breakRing3[i].PlayForward();
        }
    }

    /// <summary>
    /// Editor command that sets each position tween's end to 6 times its start. Running it again
    /// gives the same result, because the end is computed from the start.
    /// </summary>
    [ContextMenu("BreakRing3 _ Change Tweens")]
    public void BreakRing3_ChangeTweens()
    {
        for (int i = 0; i < tweensPos_breakRing3.Length; i++)
        {
            tweensPos_breakRing3[i].to = tweensPos_breakRing3[i].from * 6;
        }
    }
}
