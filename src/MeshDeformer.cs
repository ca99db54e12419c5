/*
 * Simulates a soft, spring-damped mesh surface that touches can grab and drag. Init copies the
 * skinned mesh's vertices into displacedVertices and sizes every per-vertex array. Per touch,
 * input code calls AddDeformingForce, which claims vertices within the finger radius for that
 * finger id and pins them to the finger. Update releases vertices whose finger has left the
 * screen, clears the under-finger flags and runs the optional wave, worms and bubbles effects from
 * adds. LateUpdate adds neighbor smoothing and repulsion, springs every free vertex back toward
 * its rest position and writes the result into the mesh. Init must run before any of these,
 * because the per-vertex arrays start out null.
 */
using UnityEngine;
using System;

public class MeshDeformer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last MeshDeformer to wake is the one that static callers such as the
    /// input script reach.
    /// </summary>
    public static MeshDeformer Instance;

    /// <summary>
    /// Spring pull toward the rest position, in velocity per unit of offset per second. damping is
    /// the fraction of velocity removed per second.
    /// </summary>
    public float springForce = 20f;
    public float damping = 5f;
    /// <summary>
    /// Scales the spring push up and the resulting movement down by the same factor (see
    /// LateUpdate's precomputed factors).
    /// </summary>
    public float uniformScale = 1f;
    public float __uniformScale = 1f;
    [Header("Finger Settings")]
    public float sqrMagn_FingerRadius = 2f;
    /// <summary>
    /// Copy of the inspector radius, taken in Awake, so that SetSettings can restore it after water
    /// or piano settings have overridden sqrMagn_FingerRadius.
    /// </summary>
    float scene_FingerRadius;
    /// <summary>
    /// Squared drift from the rest position beyond which a held vertex lets go. The default of 4
    /// releases it after 2 units.
    /// </summary>
    public float sqrMagn_stopFollowToFingerLength = 4f;

    Mesh deformingMesh;
    /// <summary>
    /// originalVertices are rest positions in this transform's local space. local_originalVertices
    /// are the same points re-expressed in tr's space for the 3D path. vertexVelocities are
    /// integrated in UpdateVertex.
    /// </summary>
    Vector3[] originalVertices, local_originalVertices, vertexVelocities;
    public Vector3[] displacedVertices;


    [Header("Finger Info")]
    public bool[] isVertexUnderFinger;
    public Vector3[] fingerDelta;
    public int[] fingerId;
    /// <summary>
    /// Some loops treat indexes past this array's length as non-border, but WaveUpdate, Worms and
    /// the neighbor loops index it directly and need it full length.
    /// </summary>
    public bool[] isVertexBorder;
    /// <summary>
    /// When true, held vertices follow the finger in x and y. Otherwise only their z is driven.
    /// </summary>
    public bool isActiveMove;

    [Header("Neighbors")]
    public VertexNeighbors[] vertexNeighbors;
    public VertexNeighbors[] vertexNeighbors_2;
    public VertexNeighbors[] vertexNeighbors_3;

    [Header("Water")]
    public bool isWater;
    public float waterFactor;
    public bool isWater2;
    public float waterFactor2;

    [HideInInspector]
    public SkinnedMeshRenderer smr;

    [HideInInspector]
    public Cloth cloth;

    [HideInInspector]
    public Grid grid;


    /// <summary>
    /// Caches components. The radius copy must be taken here, before any SetSettings call can
    /// change sqrMagn_FingerRadius.
    /// </summary>
    void Awake()
    {
        Instance = this;

        smr = GetComponent<SkinnedMeshRenderer>();
        cloth = GetComponent<Cloth>();
        grid = GetComponent<Grid>();
        scene_FingerRadius = sqrMagn_FingerRadius;
    }



    /// <summary>
    /// Needs smr.sharedMesh and tr to be set.
    /// </summary>
    public void Init()
    {
        deformingMesh = smr.sharedMesh;
        originalVertices = deformingMesh.vertices;
        displacedVertices = new Vector3[originalVertices.Length];

        for (var i = 0; i < originalVertices.Length; i++)
        {
            displacedVertices[i] = originalVertices[i];
        }
        vertexVelocities = new Vector3[originalVertices.Length];



        local_originalVertices = new Vector3[originalVertices.Length];
        for (int i = 0; i < originalVertices.Length; i++)
        {
            // Maps each rest point from this transform's space through world space into tr's
            // space, where the 3D path measures drift.
            local_originalVertices[i] = tr.InverseTransformPoint(transform.TransformPoint(originalVertices[i]));
        }

        fingerDelta = new Vector3[originalVertices.Length];
        isVertexUnderFinger = new bool[originalVertices.Length];
        fingerId = new int[originalVertices.Length];
        // Free vertices are marked -1 because 0 is a real id: touch ids start at 0, and the mouse
        // path defaults to 0.
        for(int i = 0; i < fingerId.Length; i++)
        {
            fingerId[i] = -1;
        }
        repulsionValues = new int[originalVertices.Length];
    }

    /// <summary>
    /// Checks only vertices that still hold a finger id but were not flagged since the last clear.
    /// If that finger is no longer in Input.touches, the vertex is freed. With click waves enabled
    /// and no wave running, a wave is also started at that vertex. Because isWave is set at once,
    /// only the first vertex freed in a pass places the wave point.
    /// </summary>
    void FixFingerId()
    {
        touches = Input.touches;
        for (int i = 0; i < fingerId.Length; i++)
        {
            if (isVertexUnderFinger[i]) continue;

            if (fingerId[i] == -1) continue;

            tempBool = false;
            for (int j = 0; j < touches.Length; j++)
            {
                if (touches[j].fingerId == fingerId[i])
                {
                    tempBool = true;
                    break;
                }
            }
            if (!tempBool)
            {
                fingerId[i] = -1;
                fingerDelta[i] = Vector3.zero;

                if (adds != null && adds.isClickWave && !adds.isWave)
                {
                    adds.isWave = true;
                    adds.timerDuration = adds.timeDurationWave;
                    adds.wavePoint.transform.position = transform.TransformPoint(displacedVertices[i]);
                    CalculateDistanceForWave();
                }
            }
        }
    }

    /// <summary>
    /// Order matters. FingerUpUpdate must run while the flags set by the previous AddDeformingForce
    /// calls are still there. FixFingerId skips flagged vertices, so a lifted finger's vertex gets
    /// the finger-up kick in one frame and is released in the next, after the flags are cleared.
    /// </summary>
    void Update()
    {
        if (adds != null && adds.isFingerUpForce)
        {
            FingerUpUpdate();
        }

        FixFingerId();

        for (var i = 0; i < isVertexUnderFinger.Length; i++)
            isVertexUnderFinger[i] = false;

                
        if (adds != null)
        {
            if (adds.isClickWave)
            {
                // The wave lasts timerDuration seconds from the release that started it. When the
                // timer reaches zero, isWave goes off until the next release.
                adds.timerDuration -= Time.deltaTime;

                if(adds.timerDuration <= 0) adds.isWave = false;
            }

            if (adds.isWave)
            {
                WaveUpdate();
            }

            if (adds.isWorms)
            {
                WormsUpdate();
            }

            if (adds.isBubbles)
            {
                BubblesUpdate();
            }
        }
    }

    /// <summary>
    /// True once any vertex has been flagged by AddDeformingForce since Update's last clear.
    /// </summary>
    public bool MeshTouched()
    {
        for (int i = 0; i < isVertexUnderFinger.Length; i++)
        {
            if (isVertexUnderFinger[i])
                return true;
        }

        return false;
    }

    public void ResetMeshTouches()
    {
        for (int i = 0; i < isVertexUnderFinger.Length; i++)
        {
            isVertexUnderFinger[i] = false;
        }
    }

    float tempFloat_01, tempFloat_02, tempFloat_03, tempFloat_04, tempFloat_05;
    Vector3 pointToVertex;
    Vector3 __vec;
    float tempSqr;

    /// <summary>
    /// Precomputes per-frame factors. For example, damping 5 at deltaTime 0.02 keeps 90% of each
    /// velocity. The factor stays within 0..1 only while damping*deltaTime is at most 1.
    /// </summary>
    void LateUpdate()
    {
        tempFloat_01 = 1f - damping * Time.deltaTime;
        tempFloat_02 = Time.deltaTime / uniformScale;
        tempFloat_03 = uniformScale * springForce * Time.deltaTime;
        tempFloat_04 = waterFactor * Time.deltaTime;
        tempFloat_05 = waterFactor2 * Time.deltaTime;

        // Pulls each free interior vertex toward each neighbor by their offset times
        // waterFactor*deltaTime. Only velocities change here and only positions are read, so
        // visiting order does not affect the result.
        if(isWater)
        {
            for (int i = 0; i < displacedVertices.Length; i++)
            {
                if (isVertexBorder[i]) continue;

                if (isVertexUnderFinger[i]) continue;

                for (int j = 0; j < vertexNeighbors[i].neighborsIndexes.Length; j++)
                {
                    // Повышение сглаживания
                    vertexVelocities[i].x += (displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].x - displacedVertices[i].x) * tempFloat_04;
                    vertexVelocities[i].y += (displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].y - displacedVertices[i].y) * tempFloat_04;
                    vertexVelocities[i].z += (displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].z - displacedVertices[i].z) * tempFloat_04;
                }
            }
        }

        // Adds neighbors' x/y velocities scaled by waterFactor2*deltaTime. It reads velocities
        // already changed earlier in this loop, so the result depends on index order.
        if (isWater2)
        {
            for (int i = 0; i < displacedVertices.Length; i++)
            {
                if (isVertexBorder[i])
                    continue;
                if (isVertexUnderFinger[i]) continue;

                for (int j = 0; j < vertexNeighbors[i].neighborsIndexes.Length; j++)
                {
                    if (isVertexBorder[vertexNeighbors[i].neighborsIndexes[j]])
                        continue;

                    if (isVertexUnderFinger[vertexNeighbors[i].neighborsIndexes[j]])
                        continue;

                    vertexVelocities[i].x += (vertexVelocities[vertexNeighbors[i].neighborsIndexes[j]].x) * tempFloat_05;
                    vertexVelocities[i].y += (vertexVelocities[vertexNeighbors[i].neighborsIndexes[j]].y) * tempFloat_05;
                }
            }
        }



        // repulsionValues spread outward from held vertices. A held vertex is 1, and a free vertex
        // at 0 or below next to an active one takes that value plus one, so the first ring gets 2,
        // the next 3. Every 20th frame each active neighbor lowers the value by one until it
        // decays.
        if (isWater)
        {
            for (int i = 0; i < displacedVertices.Length; i++)
            {
                if (isVertexBorder[i]) continue;

                if (isVertexUnderFinger[i])
                {
                    repulsionValues[i] = 1;
                }
                else
                {
                    for (int j = 0; j < vertexNeighbors[i].neighborsIndexes.Length; j++)
                    {
                        // tempVec3.z is never assigned, so it stays zero and the distance test
                        // below is planar.
                        tempVec3.x = displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].x - displacedVertices[i].x;
                        tempVec3.y = displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].y - displacedVertices[i].y;
                        if (repulsionValues[i] <= 0 && repulsionValues[vertexNeighbors[i].neighborsIndexes[j]] >= 1)
                        {
                            repulsionValues[i] = repulsionValues[vertexNeighbors[i].neighborsIndexes[j]] + 1;
                        }

                        if (isVertexUnderFinger[vertexNeighbors[i].neighborsIndexes[j]] || repulsionValues[i] >= 1)
                        {
                            tempVec3.x *= 4;
                            tempVec3.y *= 4;
                        }
                        else
                        {
                            continue;
                        }

                        if (Time.frameCount % 20 == 0)
                        {
                            repulsionValues[i]--;
                        }

                        // Because the offset was scaled by 4, the test is 16*d² ≤ limit. With
                        // repulsionSqrDist 1, neighbors closer than 0.25 repel, and a held
                        // neighbor repels out to about 1.77 (the limit ×50).
                        if (tempVec3.sqrMagnitude <= (isVertexUnderFinger[vertexNeighbors[i].neighborsIndexes[j]] ? repulsionSqrDist * 50f : repulsionSqrDist))
                        {
                            vertexVelocities[i].x -= tempVec3.x * repulsionFactor * 21f;
                            vertexVelocities[i].y -= tempVec3.y * repulsionFactor * 21f;
                            // The z push points away from the neighbor's side.
                            if (displacedVertices[vertexNeighbors[i].neighborsIndexes[j]].z > displacedVertices[i].z)
                                vertexVelocities[i].z -= repulsionFactor;
                            else
                                vertexVelocities[i].z += repulsionFactor;
                        }
                    }
                }

            }
        }       




        // Held vertices stay pinned to the finger, and border vertices within isVertexBorder's
        // range never spring. All others, including indexes past that array, integrate.
        for (var i = 0; i < displacedVertices.Length; i++)
        {
            if (!isVertexUnderFinger[i])
            {
                if (isVertexBorder.Length <= i)
                {
                    UpdateVertex(i);
                    continue;
                }
                if (!isVertexBorder[i])
                {
                    UpdateVertex(i);
                    continue;
                }
            }
        }
        deformingMesh.vertices = displacedVertices;


        // Sums squared displacement over all vertices. At 3 or more, _Glossiness drops 0.02 per
        // second while above 0.99. Otherwise it climbs back toward 1. Each bound can be passed by
        // at most one frame's step.
        if(isSmoothnessFix)
        {
            if(mat == null)
                mat = GetComponent<SkinnedMeshRenderer>().material;

            tempfloat = 0;
            for (int i = 0; i < displacedVertices.Length; i++)
                tempfloat += (displacedVertices[i] - originalVertices[i]).sqrMagnitude;

            if (tempfloat >= 3f)
            {
                if (mat.GetFloat("_Glossiness") > 0.99f)
                {
                    mat.SetFloat("_Glossiness", mat.GetFloat("_Glossiness") - 0.02f * Time.deltaTime);
                }
            }
            else
            {
                if (mat.GetFloat("_Glossiness") < 1f)
                {
                    mat.SetFloat("_Glossiness", mat.GetFloat("_Glossiness") + 0.02f * Time.deltaTime);
                }
            }

        }
    }

    /// <summary>
    /// Semi-implicit Euler step. With offset 0.5, springForce 20, uniformScale 1 and deltaTime
    /// 0.02, the velocity drops by 0.2, is then scaled by the damping factor, and the position
    /// moves by velocity times 0.02.
    /// </summary>
    void UpdateVertex(int i)
    {
        vertexVelocities[i].x -= ((displacedVertices[i].x - originalVertices[i].x)) * tempFloat_03;
        vertexVelocities[i].y -= ((displacedVertices[i].y - originalVertices[i].y)) * tempFloat_03;
        vertexVelocities[i].z -= (displacedVertices[i].z - (originalVertices[i].z)) * tempFloat_03;
        vertexVelocities[i] *= tempFloat_01;
        displacedVertices[i] += vertexVelocities[i] * tempFloat_02;
    }

    /// <summary>
    /// Converts the world hit point into this transform's local space, then offers it to every
    /// vertex that is not a border vertex.
    /// </summary>
    public void AddDeformingForce(Vector3 point, float force, int finger)
    {
        point = transform.InverseTransformPoint(point);

        if (is3d)
        {
            for (int i = 0; i < displacedVertices.Length; i++)
            {
                if (isVertexBorder.Length <= i) 
                {
                    AddForceToVertex_3d(i, point, force, finger);
                    // AddForceToVertex_3d leaves the vertex in tr's space on every one of its
                    // early returns, so the caller converts it back. This keeps displacedVertices
                    // in mesh space between calls.
                    displacedVertices[i] = transform.InverseTransformPoint(tr.TransformPoint(displacedVertices[i]));
                    continue;
                }
                if (isVertexBorder[i])
                    continue;

                AddForceToVertex_3d(i, point, force, finger);
                displacedVertices[i] = transform.InverseTransformPoint(tr.TransformPoint(displacedVertices[i]));
            }
        }
        else
        {

            for (int i = 0; i < displacedVertices.Length; i++)
            {
                if (isVertexBorder.Length <= i) 
                {
                    AddForceToVertex(i, point, force, finger);
                    continue;
                }
                if (isVertexBorder[i])
                    continue;

                AddForceToVertex(i, point, force, finger);
            }
        }
    }

    /// <summary>
    /// Moves both the vertex and the point into tr's space and measures only their x/y distance
    /// there. Drift is checked against local_originalVertices in that same space.
    /// </summary>
    void AddForceToVertex_3d(int i, Vector3 point, float force, int finger)
    {
        displacedVertices[i] = tr.InverseTransformPoint(transform.TransformPoint(displacedVertices[i]));
        point = tr.InverseTransformPoint(transform.TransformPoint(point));
        pointToVertex.x = displacedVertices[i].x - point.x;
        pointToVertex.y = displacedVertices[i].y - point.y;
        pointToVertex.z = 0;

        tempSqr = pointToVertex.sqrMagnitude;

        // Claim rules: a free vertex goes to the first finger whose point lands inside the radius,
        // and a claimed vertex ignores other fingers. Leaving the radius or drifting past the
        // limit frees it. Example: radius 2 and distance 1.2 gives 1.44, which is less than 2, so
        // the vertex is claimed.
        if (fingerId[i] == -1)
        {
            if (tempSqr >= sqrMagn_FingerRadius)
            {
                return;
            }

            fingerId[i] = finger;
        }
        else
        {
            if (fingerId[i] != finger)
            {
                return;
            }
            if (tempSqr >= sqrMagn_FingerRadius)
            {
                fingerDelta[i] = Vector3.zero;
                fingerId[i] = -1;
                return;
            }
        }

        // A fixed 2-unit cap on top of the radius check; it only matters when sqrMagn_FingerRadius
        // exceeds 4.
        if (tempSqr >= 4)
        {
            return;
        }


        __vec.x = displacedVertices[i].x - local_originalVertices[i].x;
        __vec.y = displacedVertices[i].y - local_originalVertices[i].y;
        if (__vec.sqrMagnitude > sqrMagn_stopFollowToFingerLength)
        {
            fingerDelta[i] = Vector3.zero;
            fingerId[i] = -1;
            return;
        }


        // The first touching frame records the vertex's offset from the finger and its current z.
        // Later frames reapply that offset.
        if (fingerDelta[i] == Vector3.zero)
        {
            if (tempSqr <= sqrMagn_FingerRadius)
            {
                isVertexUnderFinger[i] = true;
                fingerDelta[i].x = displacedVertices[i].x - point.x;
                fingerDelta[i].y = displacedVertices[i].y - point.y;
                fingerDelta[i].z = displacedVertices[i].z;
            }
        }
        else
        {
            if (tempSqr <= sqrMagn_FingerRadius)
            {
                isVertexUnderFinger[i] = true;
                // Raises the held vertex's z by 6 units per second while it is at or below the
                // finger point's z.
                if (fingerDelta[i].z <= point.z)
                {
                    fingerDelta[i].z += Time.deltaTime * 6f;
                }
                if (isActiveMove)
                {
                    displacedVertices[i].x = point.x + fingerDelta[i].x;
                    displacedVertices[i].y = point.y + fingerDelta[i].y;
                    displacedVertices[i].z = fingerDelta[i].z;
                }
                else
                {
                    displacedVertices[i].z = fingerDelta[i].z;
                }
            }
            else
            {
                fingerDelta[i] = Vector3.zero;
                fingerId[i] = -1;
            }
        }
    }

    /// <summary>
    /// Mesh-space version of the 3D path. Distance to the finger is planar, but drift from the rest
    /// position includes z.
    /// </summary>
    void AddForceToVertex(int i, Vector3 point, float force, int finger)
    {
        pointToVertex.x = displacedVertices[i].x - point.x;
        pointToVertex.y = displacedVertices[i].y - point.y;
        pointToVertex.z = 0;
        tempSqr = pointToVertex.sqrMagnitude;



        if (fingerId[i] == -1)
        {
            if (tempSqr >= sqrMagn_FingerRadius)
            {
                return;
            }

            fingerId[i] = finger;
        }
        else
        {
            if (fingerId[i] != finger)
            {
                return;
            }
            if (tempSqr >= sqrMagn_FingerRadius)
            {
                fingerDelta[i] = Vector3.zero;
                fingerId[i] = -1;
                return;
            }
        }


        __vec.x = displacedVertices[i].x - originalVertices[i].x;
        __vec.y = displacedVertices[i].y - originalVertices[i].y;
        __vec.z = displacedVertices[i].z - originalVertices[i].z;
        if (__vec.sqrMagnitude > sqrMagn_stopFollowToFingerLength)
        {
            fingerDelta[i] = Vector3.zero;
            fingerId[i] = -1;
            return;
        }



        if (fingerDelta[i] == Vector3.zero)
        {
            if (tempSqr <= sqrMagn_FingerRadius)
            {
                isVertexUnderFinger[i] = true;
                fingerDelta[i].x = displacedVertices[i].x - point.x;
                fingerDelta[i].y = displacedVertices[i].y - point.y;
                fingerDelta[i].z = displacedVertices[i].z;
            }
            else
            {
                
                fingerId[i] = -1;
            }
        }
        else
        {
            if (tempSqr <= sqrMagn_FingerRadius)
            {
                isVertexUnderFinger[i] = true;
                if (fingerDelta[i].z <= point.z)
                {
                    fingerDelta[i].z += Time.deltaTime * 6f;
                }
                if (isActiveMove)
                {
                    displacedVertices[i].x = point.x + fingerDelta[i].x;
                    displacedVertices[i].y = point.y + fingerDelta[i].y;
                    displacedVertices[i].z = fingerDelta[i].z;
                }
                else
                {
                    displacedVertices[i].z = fingerDelta[i].z;
                }


            }
            else
            {
                fingerDelta[i] = Vector3.zero;
                fingerId[i] = -1;
            }
        }
    }

    /// <summary>
    /// Resets the radius to the scene value on every call, then lets water (4) and, later, piano
    /// (0.3) override it, so piano wins. A zero waterFactor or waterFactor2 in the settings keeps
    /// the current value.
    /// </summary>
    public void SetSettings(SlimeSetting _settings)
    {
        springForce = _settings.springForce;
        sqrMagn_stopFollowToFingerLength = _settings.followFinger;
        isActiveMove = _settings.isActiveTouchMove;
        damping = _settings.damping;
        isWater = _settings.isWater;
        sqrMagn_FingerRadius = scene_FingerRadius;
        if (_settings.waterFactor != 0)
        {
            waterFactor = _settings.waterFactor;
        }
        if (isWater)
        {
            sqrMagn_FingerRadius = 4f;
        }
        isWater2 = _settings.isWater2;
        if (_settings.waterFactor2 != 0)
        {
            waterFactor2 = _settings.waterFactor2;
        }

        is3d = _settings.is3d;

        adds = _settings.additionalSettings;

        if (adds != null && adds.IsPiano)
        {
            if (adds.IsPiano)
            {
                if (Piano.Instance != null)
                {
                    Piano.Instance.enabled = adds.IsPiano;

                    sqrMagn_FingerRadius = 0.3f;
                }
            }
        }
        else
        {
            if (Piano.Instance != null)
            {
                Piano.Instance.enabled = false;
            }
        }
    }


    [Header("Is3d")]
    public bool is3d;

    public Transform tr;

    [Header("Additional Settings")]
    public AdditionalSettings adds;

    float tempSin, tempTime;
    Vector3 tempVec3;

    [Header("Repulsion")]
    public int[] repulsionValues;
    public float repulsionSqrDist, repulsionFactor;


    [Header("SmoothnessFix")]
    public bool isSmoothnessFix;
    public Material mat;
    public int[] smoothnessFixArray;

    float tempfloat;

    /// <summary>
    /// For flagged vertices whose finger id is no longer among the touches, adds a one-time
    /// downward z kick of fingerUpForce.
    /// </summary>
    public void FingerUpUpdate()
    {
        touches = Input.touches;
        for (int i = 0; i < isVertexUnderFinger.Length; i++)
        {
            if (!isVertexUnderFinger[i]) continue;

            if (fingerId[i] == -1) continue;

            tempBool = false;
            for (int j = 0; j < touches.Length; j++)
            {
                if (touches[j].fingerId == fingerId[i])
                {
                    tempBool = true;
                    break;
                }
            }

            if (!tempBool)
            {
                vertexVelocities[i].z -= adds.fingerUpForce;
            }
        }
    }

    /// <summary>
    /// Gives each free, non-border vertex a random unit-sphere velocity kick scaled by wormsForce.
    /// </summary>
    public void Worms()
    {
        for(int i = 0; i < vertexVelocities.Length; i++)
        {
            if (!isVertexUnderFinger[i] && !isVertexBorder[i])
            {
                rndVec = UnityEngine.Random.onUnitSphere;
                vertexVelocities[i].x += rndVec.x * adds.wormsForce;
                vertexVelocities[i].y += rndVec.y * adds.wormsForce;
                vertexVelocities[i].z += rndVec.z * adds.wormsForce;
            }
        }
    }

    [Header("Worms")]
    float worms_Timer;
    Vector3 rndVec;
    /// <summary>
    /// The timer starts at zero, so the first call kicks at once, then every wormsTime seconds.
    /// </summary>
    public void WormsUpdate()
    {
        worms_Timer -= Time.deltaTime;
        if (worms_Timer <= 0)
        {
            Worms();
            worms_Timer = adds.wormsTime;
        }
    }
    [Header("Bubbles")]
    float bubbles_Timer;
    public void BubblesUpdate()
    {
        bubbles_Timer -= Time.deltaTime;
        if (bubbles_Timer <= 0)
        {
            Bubbles();
            bubbles_Timer = adds.bubblesTime;
        }
    }

    /// <summary>
    /// Picks a random vertex, since Random.Range's integer max is exclusive. It pushes that vertex
    /// and its first ring up by 2×bubblesForce and the second ring down by bubblesForce, forming a
    /// bump with a dip around it. The center vertex is pushed even if it is held or on the border.
    /// </summary>
    public void Bubbles()
    {
        int _index = UnityEngine.Random.Range(0, vertexVelocities.Length);
        var _fl = Vector3.forward * adds.bubblesForce;
        vertexVelocities[_index] += _fl * 2f;
        AddVelocityForNeighbors(_index, _fl * 2f);
        AddVelocityForNeighbors_2(_index, -_fl);
    }
    int tempIndex;
    void AddVelocityForNeighbors(int vertexIndex, Vector3 vector)
    {
        for (int i = 0; i < vertexNeighbors[vertexIndex].neighborsIndexes.Length; i++)
        {
            tempIndex = vertexNeighbors[vertexIndex].neighborsIndexes[i];
            if (!isVertexUnderFinger[tempIndex] && !isVertexBorder[tempIndex])
            {
                vertexVelocities[tempIndex] += vector;
            }
        }
    }

    void AddVelocityForNeighbors_2(int vertexIndex, Vector3 vector)
    {
        for (int i = 0; i < vertexNeighbors_2[vertexIndex].neighborsIndexes.Length; i++)
        {
            tempIndex = vertexNeighbors_2[vertexIndex].neighborsIndexes[i];
            if (!isVertexUnderFinger[tempIndex] && !isVertexBorder[tempIndex])
            {
                vertexVelocities[tempIndex] += vector;
            }
        }
    }

    [ContextMenu("Calculate Distance For Wave")]
    public void CalculateDistanceForWave()
    {
        adds.distanceToWavePoint = new float[displacedVertices.Length];
        for (int i = 0; i < displacedVertices.Length; i++)
        {
            adds.distanceToWavePoint[i] = (transform.TransformPoint(displacedVertices[i]) - adds.wavePoint.position).magnitude;
            adds.distanceToWavePoint[i] = (float)Math.Round(adds.distanceToWavePoint[i], 1);
        }
    }

    [Header("Finger Up")]
    bool tempBool;
    Touch[] touches;

    public void WaveUpdate()
    {
        // Rounding Time.time to one decimal makes the wave phase step every 0.1 seconds.
        tempTime = (float)Math.Round(Time.time, 1) * adds.sinParameter_Time;

        for (int i = 0; i < adds.distanceToWavePoint.Length; i++)
        {
            if (isVertexUnderFinger[i])
                continue;

            if (isVertexBorder[i])
                continue;

                // Sawtooth in [-1,1), or [1,3) when isInverse is set, for non-negative inputs.
                // Example: tempTime 3.0, distance 1.2 and sinParameter_Dist 1 give 4.2 % 2 + (-1),
                // which is -0.8. The offset is added straight to position each frame, and the
                // spring pulls it back in LateUpdate.
                tempSin = (tempTime + adds.distanceToWavePoint[i] * adds.sinParameter_Dist) % 2 + (adds.isInverse ? 1 : -1);

                displacedVertices[i].z += tempSin * adds.waveAmplitude;
        }
    }
}

[Serializable]
public class VertexNeighbors
{
    /// <summary>
    /// Indexes into MeshDeformer's per-vertex arrays.
    /// </summary>
    public int[] neighborsIndexes;
}
