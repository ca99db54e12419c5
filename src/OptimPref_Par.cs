/*
 * Base for list-item prefabs, holding the shared "new" icon object.
 */
using UnityEngine;

public abstract class OptimPref_Par : MonoBehaviour
{
    public GameObject iconNew;
}
