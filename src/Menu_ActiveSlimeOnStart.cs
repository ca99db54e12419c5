/*
 * Turns on the slime's MeshDeformer and its Cloth component three frame ends after Start. Until
 * then, both keep whatever state the scene gave them.
 */
using UnityEngine;
using System.Collections;

public class Menu_ActiveSlimeOnStart : MonoBehaviour {

    public MeshDeformer slime;

    void Start()
    {
        StartCoroutine(SetActiveSlime_Cor());
    }

    IEnumerator SetActiveSlime_Cor()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        slime.enabled = true;
        slime.GetComponent<Cloth>().enabled = true;
    }

}
