/*
 * Builds the track as a chain of parts laid along a list of 0.2-long direction steps. BasicRoad
 * creates 50 bent mesh segments that end in a jumper, and FlyParts lays 11 straight parts that
 * carry rings. Position, roll, part count and ring reveal are kept in fields across the per-part
 * calls, and the roll is never reset, so it carries over into the next road. Init clears a run,
 * and DestroyAllParts clears both the current list and the hand-over list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlimeRoad_RoadGenerator : MonoBehaviour
{
    public static SlimeRoad_RoadGenerator Instance;
    SlimeRoad_RoadGenerator_Type type;


    [Header("Part Size")]
    public Vector3 partSize;

    [Header("Part Prefab")]
    public GameObject partPrefab;
    public Transform partsParent;

    [Header("Fly Part Prefab")]
    public GameObject flyPartPrefab;

    [Header("Mesh")]
    public Mesh mesh;
    /// <summary>
    /// Back-edge vertices from CalculateVertexInfo; their indices are applied to the mesh of each
    /// spawned part.
    /// </summary>
    public List<SlimeRoad_RoadGenerator_VertexInfo> verticesInfo;

    [Header("Ring")]
    public GameObject ringPrefab;
    float curRingReveal = 0;
    /// <summary>
    /// Each ring placed on a road gets a reveal value one delta above the previous ring, starting
    /// from 0 for every road.
    /// </summary>
    public float ringRevealDelta = 0.25f;

    [Header("Jumper")]
    public GameObject partJumperPrefab;

    [Header("Target")]
    public GameObject targetPrefab;


    float endRotationZ = 0;
    Vector3 endPosition = Vector3.zero;

    Vector3[] roadPathVectors;
    public Material[] mats;

    int countGeneratedParts = 0;
    int countNeedGenerateParts = 0;

    [HideInInspector]
    public List<SlimeRoad_Part> parts = new List<SlimeRoad_Part>();
    public List<SlimeRoad_Part> forDelete = new List<SlimeRoad_Part>();

    /// <summary>
    /// A nonzero count makes the first part of the next road a StartJump.
    /// </summary>
    [HideInInspector]
    public int howManyRoadsWasGenerated = 0;

    Vector3[] vertices;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        parts = new List<SlimeRoad_Part>();

    }
    public void Init()
    {
        howManyRoadsWasGenerated = 0;
        DestroyAllParts(true);
        if (SlimeRoad_Target.Instance != null)
        {
            Destroy(SlimeRoad_Target.Instance.gameObject);
        }
    }

    public void Generate(SlimeRoad_RoadGenerator_Type _type, Vector3 startPosition)
    {
        endPosition = startPosition;
        countGeneratedParts = 0;
        // Earlier parts leave the list here but are not destroyed, so the list only tracks the
        // road being built.
        parts.Clear();
        curRingReveal = 0;

        // At level 3 or below, every road counts as the last one and ends in a target. After that,
        // only a road built once currentScore reaches scoreToEndLevel does.
        if (SlimeRoad_Controller.Instance.currentLevel <= 3)
        {
            SlimeRoad_Controller.Instance.isLastBasicRoad = true;
        }
        else
        {
            SlimeRoad_Controller.Instance.isLastBasicRoad = SlimeRoad_Controller.Instance.currentScore >= SlimeRoad_Controller.Instance.scoreToEndLevel;
        }

        type = _type;
        if (type == SlimeRoad_RoadGenerator_Type.BasicRoad)
        {
            countNeedGenerateParts = 50;
        }
        else
        {
            countNeedGenerateParts = 11;
        }

        roadPathVectors = new Vector3[countNeedGenerateParts];
        for (int i = 0; i < roadPathVectors.Length; i++)
        {
            if (i == 0)
            {
                roadPathVectors[i] = Vector3.forward;
            }
            else if (i < roadPathVectors.Length - 7)
            {
                // Body steps random-walk in x and y, clamped before normalising, so the road bends
                // only slightly away from straight ahead.
                roadPathVectors[i] = roadPathVectors[i - 1] + new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.009f, 0.009f), 0);
                roadPathVectors[i].x = Mathf.Clamp(roadPathVectors[i].x, -0.03f, 0.03f);
                roadPathVectors[i].y = Mathf.Clamp(roadPathVectors[i].y, -0.027f, 0.027f);
            }
            else
            {
                // Each of the last seven steps turns 30% of the way toward (0, 0.5, 5), tilting
                // the end upward. For 11 parts, only steps 1 to 3 random-walk.
                roadPathVectors[i] = Vector3.Lerp(roadPathVectors[i - 1].normalized, new Vector3(0, 0.5f, 5f).normalized, 0.3f);
            }
            roadPathVectors[i].Normalize();
            roadPathVectors[i] *= 0.2f;
        }

        if(type == SlimeRoad_RoadGenerator_Type.FlyParts)
        {
            // The integer Random.Range excludes its top value, so this gives 3, 4 or 5. That puts
            // a crystal on part 8, 7 or 6 of 0 to 10, in addition to the last part.
            tempIntForCrystal = Random.Range(3, 6);
        }

        for (int i = 0; i < roadPathVectors.Length; i++)
        {
            if (type == SlimeRoad_RoadGenerator_Type.BasicRoad)
            {
                GenerateMesh(roadPathVectors[i]);
            }
            if (type == SlimeRoad_RoadGenerator_Type.FlyParts)
            {
                GenerateFlyPart(roadPathVectors[i]);
            }
        }
        howManyRoadsWasGenerated++;
    }
    GameObject go;
    private void GenerateMesh(Vector3 vec)
    {
        if (countGeneratedParts + 1 != countNeedGenerateParts)
        {
            go = Instantiate(partPrefab, partsParent);
        }
        else
        {
            go = Instantiate(partJumperPrefab, partsParent);
        }

        go.transform.localPosition = endPosition;
        go.transform.LookAt(go.transform.position + vec);
        go.transform.Rotate(go.transform.forward, endRotationZ, Space.Self);


        // Reading MeshFilter.mesh gives the part its own mesh copy, so editing vertices leaves the
        // prefab untouched.
        vertices = go.GetComponent<SlimeRoad_Part>().mf.mesh.vertices;
        for (int i = 0; i < verticesInfo.Count; i++)
        {
            if (parts.Count != 0)
            {
                // Moves each back-edge vertex to the previous part's rotated edge at endPosition,
                // in this part's local space, so the seam follows that part's roll. The first part
                // keeps its mesh as it is.
                vertices[verticesInfo[i].vertexIndex] = go.transform.InverseTransformPoint(endPosition + parts[parts.Count - 1].transform.rotation * verticesInfo[i].delta);
            }
        }
        if (parts.Count != 0)
        {
            // The default SetParent keeps world rotation, so the part lands exactly 0.2 along the
            // previous part's forward axis.
            go.transform.SetParent(parts[parts.Count - 1].transform);
            go.transform.localPosition = Vector3.forward * 0.2f;
            go.transform.SetParent(partsParent);
        }
        go.GetComponent<SlimeRoad_Part>().mf.mesh.vertices = vertices;
        go.GetComponent<SlimeRoad_Part>().mc.sharedMesh = go.GetComponent<SlimeRoad_Part>().mf.mesh;


        // Roll drifts up to ±2 degrees per part until five parts remain. From then on it shrinks
        // by 40% per part, for example 10, then 6, then 3.6, and it is clamped to ±15 throughout.
        if (countGeneratedParts + 5 < countNeedGenerateParts)
        {
            endRotationZ += Random.Range(-2f, 2f);
        }
        else
        {
            endRotationZ -= endRotationZ * 0.4f;
        }
        endRotationZ = Mathf.Clamp(endRotationZ, -15, 15);

        endPosition += vec;

        if (countGeneratedParts + 1 != countNeedGenerateParts)
        {
            go.GetComponent<SlimeRoad_Part>().mr.material = mats[countGeneratedParts % mats.Length];
        }

        if (countGeneratedParts == 0 && howManyRoadsWasGenerated > 0)
        {
            go.GetComponent<SlimeRoad_Part>().type = SlimeRoad_Part_Type.StartJump;
            go.GetComponent<SlimeRoad_Part>().partSpeedProgress = 1.5f;
            go.GetComponent<SlimeRoad_Part>().partLength = 2.2f;
        }

        // From part 5 up to the one before last, even parts get a slime ring 42% of the time if
        // the part two back has none. Odd parts are flagged isStartJump instead.
        if (countGeneratedParts >= 5 && countGeneratedParts + 1 != countNeedGenerateParts)
        {
            if (countGeneratedParts % 2 == 0)
            {
                if (Random.Range(0f, 100f) <= 42f && parts[parts.Count - 2].ring == null)
                {
                    var goRing = Instantiate(ringPrefab);
                    go.GetComponent<SlimeRoad_Part>().SetRing(goRing.GetComponent<SlimeRoad_Ring>(), SlimeRoad_Ring_Type.Slime, curRingReveal);
                    curRingReveal += ringRevealDelta;
                }
            }
            else
            {
                go.GetComponent<SlimeRoad_Part>().isStartJump = true;
            }
        }
        parts.Add(go.GetComponent<SlimeRoad_Part>());
        countGeneratedParts++;

        // The last part of the final road jumps to a target placed 1.75 units ahead along its
        // forward axis.
        if(SlimeRoad_Controller.Instance.isLastBasicRoad && countGeneratedParts == countNeedGenerateParts)
        {
            go.GetComponent<SlimeRoad_Part>().type = SlimeRoad_Part_Type.JumpToTarget;
            SpawnTarget();
        }
    }
    private void SpawnTarget()
    {
        var tgt = Instantiate(targetPrefab);
        tgt.transform.position = parts[parts.Count - 1].transform.position + parts[parts.Count - 1].transform.forward * 1.75f;
    }
    int tempIntForCrystal;
    private void GenerateFlyPart(Vector3 vec)
    {
        go = Instantiate(flyPartPrefab, partsParent);
        go.transform.localPosition = endPosition;
        // Fly parts ignore the step vector and sit one unit apart, straight ahead.
        endPosition += Vector3.forward * 1f;

        // Every part after index 3 gets a ring: crystal on the last part and on the part picked by
        // tempIntForCrystal, slime on the rest.
        if (countGeneratedParts > 3)
        {
            var goRing = Instantiate(ringPrefab);
            if(countGeneratedParts + 1 == countNeedGenerateParts || countGeneratedParts + tempIntForCrystal == countNeedGenerateParts)
            {
                go.GetComponent<SlimeRoad_Part>().SetRing(goRing.GetComponent<SlimeRoad_Ring>(), SlimeRoad_Ring_Type.Crystal, curRingReveal);
            }
            else
            {
                go.GetComponent<SlimeRoad_Part>().SetRing(goRing.GetComponent<SlimeRoad_Ring>(), SlimeRoad_Ring_Type.Slime, curRingReveal);
            }
            curRingReveal += ringRevealDelta;
        }
        if (countGeneratedParts + 1 == countNeedGenerateParts)
        {
            go.GetComponent<SlimeRoad_Part>().type = SlimeRoad_Part_Type.EndFly;
        }
        parts.Add(go.GetComponent<SlimeRoad_Part>());
        countGeneratedParts++;
    }

    public void DestroyPart(SlimeRoad_Part _part)
    {
        if (parts.Contains(_part))
        {
            parts.Remove(_part);
        }
        Destroy(_part.gameObject, 0.01f);
    }

    public void DestroyAllParts(bool isImmediately = false)
    {
        for (int i = 0; i < parts.Count; i++)
        {
            // Rings are broken before the parts are scheduled for removal. Without isImmediately,
            // removal is staggered between 1.7 and 2.3 seconds.
            parts[i].BreakRing(1);
            if (parts[i] != null)
            {
                if (isImmediately)
                {
                    Destroy(parts[i].gameObject, 0.01f);
                }
                else
                {
                    Destroy(parts[i].gameObject, 2 + Random.Range(-0.3f, 0.3f));
                }
            }
        }
        parts.Clear();

        // Parts handed over through AddPartInDestroyList use the same delays, but their rings are
        // not broken here.
        for (int i = 0; i < forDelete.Count; i++)
        {
            if (forDelete[i] != null && forDelete[i] != null)
            {
                if (isImmediately)
                {
                    Destroy(forDelete[i].gameObject, 0.01f);
                }
                else
                {
                    Destroy(forDelete[i].gameObject, 2 + Random.Range(-0.3f, 0.3f));
                }
            }
        }
        forDelete.Clear();
    }

    public void AddPartInDestroyList(SlimeRoad_Part _part)
    {
        forDelete.Add(_part);
    }

    [ContextMenu("CalculateVertexInfo")]
    public void CalculateVertexInfo()
    {
        var vertices = mesh.vertices;
        verticesInfo = new List<SlimeRoad_RoadGenerator_VertexInfo>();
        for (int i = 0; i < vertices.Length; i++)
        {
            if (vertices[i].z != 0) continue;
            SlimeRoad_RoadGenerator_VertexInfo vertexInfoTemp = new SlimeRoad_RoadGenerator_VertexInfo();
            vertexInfoTemp.vertexIndex = i;
            vertexInfoTemp.delta = vertices[i];

            verticesInfo.Add(vertexInfoTemp);
        }
    }
}

[System.Serializable]
public class SlimeRoad_RoadGenerator_VertexInfo
{
    public int vertexIndex;
    public Vector3 delta;
}
