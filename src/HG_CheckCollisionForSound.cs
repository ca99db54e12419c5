/*
 * Plays the collision sound when this body hits anything whose name doesn't start with "Drop"
 * while moving downward at least as fast as minVelocity.
 */
using UnityEngine;

public class HG_CheckCollisionForSound : MonoBehaviour
{
    Rigidbody2D rb;
    public float minVelocity = -1;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        if (rb == null)
            rb = GetComponentInParent<Rigidbody2D>();

        // If neither this object nor a parent has a Rigidbody2D, the component removes itself, so
        // the collision handler never reads a null rb.
        if (rb == null)
        {
            Debug.LogError("rb == null");
            Destroy(this);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!coll.gameObject.name.StartsWith("Drop"))
        {
            // With the default of -1, a fall at 1 unit per second or faster plays the sound, while
            // rising or slower contacts stay silent.
            if (rb.velocity.y <= minVelocity)
            {
                HG_Controller.Instance.PlaySoundCollision();
            }
        }
    }
}
