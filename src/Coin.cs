/*
 * A floating pickup that is collected once the active game item's MeshDeformer flags its vertex as
 * under the finger. A crystal adds one custom currency; a coin plays a sound and adds 10, or 20
 * during a bonus. The pickup then destroys itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

    MeshDeformer deformer;
    int indexVertex = -1;
    public bool isCrystal;

    void Start () {

        indexVertex = GetComponent<SwimmingObject>().numberOfVertex;
        deformer = BroGame.Instance.activeGameItem.GetComponent<MeshDeformer>();
    }
    
    void Update () {

        if (deformer.isVertexUnderFinger[indexVertex])
        {
            Take();
        }

    }

    void Take()
    {
        if (isCrystal)
        {
            // The crystal is still destroyed when no currency data instance exists; only the award
            // is skipped.
            if (Pet.CustomCurrencyData.Instance)
            {
                Pet.CustomCurrencyData.Instance.AddCustomCurrency(1, true); 
            }

            Destroy(gameObject);
        }
        else
        {
            SwimmingObjectsController.Instance.coinSound.Play();

            if (!BroGame.Instance.isBonusActivate)
                RewardedVideoController.Instance.AddCurrency(10, true);
            else
                RewardedVideoController.Instance.AddCurrency(20, true);

            Destroy(gameObject);
        }
        


    }
}
