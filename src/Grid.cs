using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the slime's mesh grid beside MeshDeformer: applies a preset's mesh, transform, box
/// collider and cloth coefficients, marks the border vertices and finds each vertex's neighbours
/// one, two and three rings away, then starts the deformer.
/// </summary>
public class Grid : MonoBehaviour
{
    public static Grid Instance;

    MeshDeformer meshDeformer;
    SkinnedMeshRenderer smr;
    BoxCollider boxCollider;
    Cloth cloth;

    void Awake()
    {
        Instance = this;
        meshDeformer = GetComponent<MeshDeformer>();
        smr = GetComponent<SkinnedMeshRenderer>();
        boxCollider = GetComponent<BoxCollider>();
        cloth = GetComponent<Cloth>();
    }

    public void Generate(MeshSettings settings)
    {
        // Another slime loads: what floated in the old one goes.
        if (SwimmingObjectsController.Instance != null)
            SwimmingObjectsController.Instance.Clear();

        smr.sharedMesh = settings.mesh;

        // The preset keeps the cloth's world position and rotation (SlimeSettings.SaveClothSettings).
        transform.position = settings.tr_position;
        transform.rotation = settings.tr_rotation;
        transform.localScale = settings.tr_scale;

        if (boxCollider != null)
        {
            boxCollider.center = settings.boxColliderCenter;
            boxCollider.size = settings.boxColliderSize;
        }

        if (cloth != null && settings.csc != null)
            cloth.coefficients = settings.csc;

        int count = settings.mesh.vertexCount;
        meshDeformer.isVertexBorder = settings.isVertexBorder != null && settings.isVertexBorder.Length == count ? settings.isVertexBorder : BordersFromCloth(settings.csc, count);

        List<int>[] ring1 = FindNeighbors(settings.mesh.triangles, count);
        List<int>[] ring2 = NextRing(ring1, ring1, null);
        List<int>[] ring3 = NextRing(ring2, ring1, ring2);
        meshDeformer.vertexNeighbors = ToNeighbors(ring1);
        meshDeformer.vertexNeighbors_2 = ToNeighbors(ring2);
        meshDeformer.vertexNeighbors_3 = ToNeighbors(ring3);

        meshDeformer.Init();
    }

    // As SaveClothSettings marks them: a vertex the cloth may not move (maxDistance 0) is a border.
    static bool[] BordersFromCloth(ClothSkinningCoefficient[] csc, int count)
    {
        var border = new bool[count];
        for (int i = 0; csc != null && i < csc.Length && i < count; i++)
            border[i] = csc[i].maxDistance == 0;
        return border;
    }

    static List<int>[] FindNeighbors(int[] triangles, int count)
    {
        var rings = new List<int>[count];
        for (int i = 0; i < count; i++)
            rings[i] = new List<int>();
        for (int t = 0; t + 2 < triangles.Length; t += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                int a = triangles[t + k], b = triangles[t + (k + 1) % 3];
                if (!rings[a].Contains(b)) rings[a].Add(b);
                if (!rings[b].Contains(a)) rings[b].Add(a);
            }
        }
        return rings;
    }

    // The vertices one step beyond the given ring, leaving out the vertex itself and the inner rings.
    static List<int>[] NextRing(List<int>[] outer, List<int>[] ring1, List<int>[] ring2)
    {
        var next = new List<int>[outer.Length];
        for (int i = 0; i < outer.Length; i++)
        {
            next[i] = new List<int>();
            foreach (int v in outer[i])
                foreach (int n in ring1[v])
                    if (n != i && !ring1[i].Contains(n) && (ring2 == null || !ring2[i].Contains(n)) && !next[i].Contains(n))
                        next[i].Add(n);
        }
        return next;
    }

    static VertexNeighbors[] ToNeighbors(List<int>[] rings)
    {
        var result = new VertexNeighbors[rings.Length];
        for (int i = 0; i < rings.Length; i++)
            result[i] = new VertexNeighbors { neighborsIndexes = rings[i].ToArray() };
        return result;
    }

    /// <summary>
    /// Turns the cloth off and back on a few frames later, once the new mesh is in place.
    /// </summary>
    public IEnumerator ClothActivate_Cor()
    {
        if (cloth == null)
            yield break;
        cloth.enabled = false;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        cloth.enabled = true;
    }
}
