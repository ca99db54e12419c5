using UnityEngine;

/// <summary>
/// The items floating in the slime, and the coins and crystals that appear in it. Item codes:
/// -1 none, 0..99 a 2D item, 100 and up a 3D item (code-100), other negatives the new mini items
/// in random colours. Each object follows one of the slime's cloth vertices.
/// </summary>
public class SwimmingObjectsController : MonoBehaviour
{
    public static SwimmingObjectsController Instance;

    [Header("Items")]
    public GameObject prefab2d;
    public Sprite[] sprites2d;
    public Sprite[] miniItemSprites;
    public GameObject[] prefabs3d;
    public Sprite[] sprites3d;
    public Color[] randomColors;
    public Transform parent2dItems;
    public Transform parent3dItems;

    [Header("Coins and crystals")]
    public GameObject coinPrefab;
    public GameObject crystalPrefab;
    public AudioSource coinSound;

    [Header("Slime")]
    public Cloth cloth;

    [HideInInspector]
    public Vector3[] clothVertices = new Vector3[0];
    [HideInInspector]
    public bool selectedIs2d = true;
    int selectedItem = -1;

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        if (cloth == null && MeshDeformer.Instance != null)
            cloth = MeshDeformer.Instance.cloth;
        if (cloth != null)
            clothVertices = cloth.vertices;
    }

    public bool IsNewMiniItems(int item, bool is2d)
    {
        return is2d && item < -1;
    }

    public int GetCountItems()
    {
        return (selectedIs2d ? parent2dItems : parent3dItems).childCount;
    }

    /// <summary>
    /// Chooses the item to float and clears the ones floating now.
    /// </summary>
    public void SetItem(int num, bool is2d)
    {
        NGUITools.DestroyChildren(parent2dItems);
        NGUITools.DestroyChildren(parent3dItems);
        selectedItem = num;
        selectedIs2d = is2d;
    }

    /// <summary>
    /// Everything floating now goes at once: the items, coins and crystals.
    /// </summary>
    public void Clear()
    {
        NGUITools.DestroyChildren(parent2dItems);
        NGUITools.DestroyChildren(parent3dItems);
        foreach (Coin coin in GetComponentsInChildren<Coin>())
            DestroyImmediate(coin.gameObject);
    }

    public void CreateObjects(int count)
    {
        if (selectedIs2d && selectedItem == -1)
            return;
        for (int i = 0; i < count; i++)
        {
            GameObject item = Instantiate(selectedIs2d ? Get2DPrefab() : Get3DPrefab(selectedItem), selectedIs2d ? parent2dItems : parent3dItems);
            if (selectedIs2d)
            {
                SpriteRenderer sr = item.GetComponent<SpriteRenderer>();
                sr.sprite = Get2dSprite(selectedItem);
                if (IsNewMiniItems(selectedItem, true))
                    sr.color = randomColors[Random.Range(0, randomColors.Length)];
            }
            PlaceOnVertex(item);
        }
    }

    public Sprite Get2dSprite(int num)
    {
        return num < -1 ? miniItemSprites[(-num - 2) % miniItemSprites.Length] : sprites2d[num];
    }

    public Sprite Get3dSprite(int num)
    {
        return sprites3d[num];
    }

    public GameObject Get2DPrefab()
    {
        return prefab2d;
    }

    public GameObject Get3DPrefab(int num)
    {
        return prefabs3d[num];
    }

    /// <summary>
    /// A coin floats in the slime for BroGame's timeDestroyCoin seconds unless it is touched first.
    /// </summary>
    public void GenerateCoin()
    {
        GameObject coin = Instantiate(coinPrefab, transform);
        PlaceOnVertex(coin);
        Destroy(coin, BroGame.Instance.timeDestroyCoin);
    }

    public void GenerateCrystal()
    {
        GameObject crystal = Instantiate(crystalPrefab, transform);
        PlaceOnVertex(crystal);
        Destroy(crystal, BroGame.Instance.timeDestroyCrystal);
    }

    void PlaceOnVertex(GameObject item)
    {
        int count = clothVertices.Length > 0 ? clothVertices.Length : MeshDeformer.Instance.displacedVertices.Length;
        SwimmingObject swimmingObject = item.GetComponent<SwimmingObject>();
        swimmingObject.numberOfVertex = Random.Range(0, count);
        swimmingObject.Follow();
    }
}
