/*
 * Turns up to maxTouches touches into mesh deformation. Each touch is raycast from the main
 * camera, and the hit point is lifted by forceOffset along world up and passed with its fingerId
 * to MeshDeformer.Instance. canDeform is false from the custom video's shown event until its close
 * event, which pauses all deformation. Start resets the time scale and keeps the screen awake.
 */
using UnityEngine;

public class MeshDeformerInput : MonoBehaviour
{
    public static MeshDeformerInput Instance;

    public UILabel debugLabel;

    void OnEnable()
    {
        CVAC.CustomVideoAdsController.OnCustomVideoShown += OnCVShow;
        CVAC.CustomVideoAdsController.OnCustomVideoClose += OnCVClose;
    }

    void OnDisable()
    {
        CVAC.CustomVideoAdsController.OnCustomVideoShown -= OnCVShow;
        CVAC.CustomVideoAdsController.OnCustomVideoClose -= OnCVClose;
    }

    void OnCVShow()
    {
        canDeform = false;
    }
    void OnCVClose()
    {
        canDeform = true;
    }

    public bool canDeform = true;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Time.timeScale = 1f;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Update()
    {
        if (canDeform)
        {
            //Touch Input
            TouchInput();
        }
    }



    public int maxTouches = 4;
    public float force = 10f;
    public float forceOffset = 0.1f;

    void HandleInput()
    {
        ApplyForceToPoint(Input.mousePosition);
    }

    void TouchInput()
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            // With the default of 4, only touches 0 to 3 deform the mesh.
            if (i == maxTouches) break;

            ApplyForceToPoint(Input.touches[i].position, Input.touches[i].fingerId);
        }
    }

    void ApplyForceToPoint(Vector3 point, int finger = 0)
    {
        Ray r = Camera.main.ScreenPointToRay(point);
        RaycastHit hit;
        // Any collider hit counts, and Physics.Raycast reports the nearest one.
        if (Physics.Raycast(r, out hit))
        {
            MeshDeformer meshDeformer = MeshDeformer.Instance;
            
            hit.point += Vector3.up * forceOffset;

            meshDeformer.AddDeformingForce(hit.point, force, finger);
        }       
    }
}
