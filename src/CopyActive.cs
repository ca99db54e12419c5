/*
 * Mirrors this object's own active flag onto copyObject at Start, on enable and on disable. With
 * no copyObject it does nothing.
 */
using UnityEngine;

public class CopyActive : MonoBehaviour {

    public GameObject copyObject;

    void Start()
    {
        if (copyObject != null)
        {
            copyObject.SetActive(gameObject.activeSelf);
        }
    }

    void OnEnable()
    {
        if (copyObject != null)
        {
            copyObject.SetActive(gameObject.activeSelf);
        }
    }

    /// <summary>
    /// activeSelf is false here only when this object itself was switched off. If a parent was
    /// deactivated instead, activeSelf stays true and copyObject stays active.
    /// </summary>
    void OnDisable()
    {
        if (copyObject != null)
        {
            copyObject.SetActive(gameObject.activeSelf);
        }
    }
}
