/*
 * Shows one prefab marker per mesh vertex, placed either at the deformer's displaced vertices
 * (parented under the mesh) or at SwimmingObjectsController's cloth vertices (parented beside the
 * mesh with its pose). Markers are tinted red while their vertex is held by a finger. Init sizes
 * its arrays from displacedVertices, so it needs MeshDeformer.Init to have run. LateLateUpdate
 * then repositions every marker and re-parents the container when isMeshVertices changes. Awake
 * destroys the debug camera's object and this component.
 */
using UnityEngine;

public class MeshDeformerDebug : MonoBehaviour
{
    public static MeshDeformerDebug Instance;

    public bool IsEnableDebug;

    [Header("Basic Settings")]
    public MeshDeformer meshDeformer;
    public GameObject pref;
    public Camera debugCamera;

    [Header("RunTime Settings")]
    public bool isMeshVertices;
    bool oldIsMeshVetices;

    private void Awake()
    {
        Destroy(debugCamera.gameObject);
        Destroy(this);
    }


    GameObject[] verticesObj;

    MeshRenderer[] verticesMR;

    Transform parentForObjects;

    public void Init()
    {
        int verticesCount = meshDeformer.displacedVertices.Length;
        verticesObj = new GameObject[verticesCount];
        verticesMR = new MeshRenderer[verticesCount];

        parentForObjects = new GameObject().transform;

        for (int i = 0; i < verticesCount; i++)
        {
            // Each marker's renderer is cached so that LateLateUpdate can recolor it without a
            // lookup.
            verticesObj[i] = Instantiate(pref, parentForObjects);
            verticesMR[i] = verticesObj[i].GetComponent<MeshRenderer>();
        }

        FixObjectsParent();
    }

    public void LateLateUpdate()
    {
        if (isMeshVertices != oldIsMeshVetices)
        {
            FixObjectsParent();
        }

        for (int i = 0; i < verticesObj.Length; i++)
        {
            if (isMeshVertices)
            {
                verticesObj[i].transform.localPosition = meshDeformer.displacedVertices[i];
            }
            else
            {
                // clothVertices needs at least as many entries as the mesh has vertices.
                verticesObj[i].transform.localPosition = SwimmingObjectsController.Instance.clothVertices[i];
            }

            if (meshDeformer.isVertexUnderFinger[i])
            {
                // Renderer.material gives each marker its own material instance, so markers are
                // tinted independently.
                verticesMR[i].material.color = Color.red;
            }
            else
            {
                verticesMR[i].material.color = Color.white;
            }
        }
    }

    void FixObjectsParent()
    {
        if (isMeshVertices)
        {
            // An identity local pose lets the mesh-local displaced positions land exactly on the
            // mesh.
            parentForObjects.SetParent(meshDeformer.transform);
            parentForObjects.transform.localPosition = Vector3.zero;
            parentForObjects.transform.localRotation = Quaternion.identity;
            parentForObjects.transform.localScale = Vector3.one;
        }
        else
        {
            // Copies the mesh's world pose without its scale, with the container sitting under the
            // mesh's parent.
            parentForObjects.SetParent(meshDeformer.transform.parent);
            parentForObjects.transform.position = meshDeformer.transform.position;
            parentForObjects.transform.rotation = meshDeformer.transform.rotation;
            parentForObjects.transform.localScale = Vector3.one;
        }

        oldIsMeshVetices = isMeshVertices;
    }
}
