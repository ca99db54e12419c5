using UnityEngine;

public class SlimeRoad_RandomRotation : MonoBehaviour
{
    Rigidbody rb;
    SlimeRoad_Controller slimeRoad_Controller;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        slimeRoad_Controller = SlimeRoad_Controller.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        if (slimeRoad_Controller.state != SlimeRoad_Controller_State.None)
        {
            // Objects spin at random only while the controller is in a state other than None.
            rb.AddRelativeTorque(Random.insideUnitSphere * 5);
        }
        else
        {
            rb.angularVelocity = Vector3.zero;
        }
    }
}
