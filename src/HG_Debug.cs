/*
 * Helper for level prefabs. On Awake it publishes itself as Instance and stores LEVEL under the
 * current-level preference key. Its context-menu command walks the numbered level prefabs and
 * turns on each level's water spawn and glasses. It then restyles child sprites by the first four
 * letters of their names: hints get the hint colour, cubes and platforms become tiled sprites at a
 * fixed 0.2 scale, and circles get a dynamic or static sprite with their rotation cleared.
 */
using UnityEngine;

public class HG_Debug : MonoBehaviour
{
    public static HG_Debug Instance;

    [Header("Level")]
    public int LEVEL;

    [Header("Levels And Items")]
    public GameObject levels;
    public GameObject items;

    [Header("Circle Dinamic Fix")]
    [Header("Fix")]

    public Sprite spriteDinamicTriangle;
    public Sprite spriteStaticTriangle;
    public Sprite spriteDefault;
    public Color colorHint;
    public Sprite spriteDinamicCube;
    public Sprite spriteStaticCube;
    public Sprite spriteDinamicCircle;
    public Sprite spriteStaticCircle;
    public Sprite spriteStaticPlatform;
    public GameObject glassPrefab;

    void Awake()
    {
        Instance = this;
        // This runs on every Awake, so the value in LEVEL replaces whatever current level was
        // stored before.
        PlayerPrefs.SetInt("HG_Controller_CurrentLevel", LEVEL);
    }

    [ContextMenu("FixTriangles")]
    public void FixTriangles()
    {
        // Numbers 1 to 200 are tried and a missing prefab is skipped, so gaps in the numbering are
        // tolerated.
        for (int i = 1; i <= 200; i++)
        {
            GameObject go = ResourcesLoader.LoadGameObject("HG_Level_" + i);

            if (go == null)
                continue;

            Transform tr = go.GetComponent<HG_Level>().waterSpawn.transform;
            Transform trpot = go.GetComponent<HG_Level>().waterSpawn.transform.GetChild(0);
            // Logs the level number when the water spawn's first child is not at its parent's
            // origin; that level is still processed.
            if (trpot.localPosition != Vector3.zero)
            {
                Debug.Log(i);
            }
            go.GetComponent<HG_Level>().waterSpawn.gameObject.SetActive(true);
            go.GetComponent<HG_Level>().waterSpawn.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.2f, 0.6f, 0.7f);
            go.GetComponent<HG_Level>().glass.gameObject.SetActive(true);
            if (go.GetComponent<HG_Level>().glass2 != null)
                go.GetComponent<HG_Level>().glass2.gameObject.SetActive(true);

            SpriteRenderer[] srs = go.transform.GetComponentsInChildren<SpriteRenderer>();

            for (int j = 0; j < srs.Length; j++)
            {
                // Names under four characters are skipped, which keeps the four-character
                // Substring below from throwing.
                if (srs[j].name.Length < 4)
                    continue;

                // Every renderer with a long enough name is first reset to white, and the prefix
                // branches below then override its colour or sprite.
                srs[j].color = Color.white;

                if (srs[j].name.Substring(0, 4) == "Hint")
                {
                    srs[j].color = colorHint;
                    srs[j].size = new Vector2(1f, 1f);
                }


                if (srs[j].name.Substring(0, 4) == "Cube")
                {
                    // A piece that has a Rigidbody2D gets the dynamic sprite, and one without gets
                    // the static sprite.
                    if (srs[j].GetComponent<Rigidbody2D>() != null)
                    {
                        srs[j].sprite = spriteDinamicCube;
                    }
                    else
                    {
                        srs[j].sprite = spriteStaticCube;
                    }

                    // Pieces already at a 0.2 scale on both axes are treated as converted and left
                    // alone; the comparison is exact.
                    if (srs[j].transform.localScale.x == 0.2f && srs[j].transform.localScale.y == 0.2f)
                        continue;

                    srs[j].drawMode = SpriteDrawMode.Tiled;
                    // Scale becomes tiled size, with each axis set to scale / 0.2 * 5.12, so a
                    // scale of (0.4, 0.2) gives a size of (10.24, 5.12) before the scale is reset
                    // to 0.2.
                    srs[j].GetComponent<SpriteRenderer>().size = new Vector2(srs[j].transform.localScale.x / 0.2f * 5.12f, srs[j].transform.localScale.y / 0.2f * 5.12f);
                    // The box collider takes the same local size so that it keeps matching the
                    // tiled sprite.
                    if (srs[j].GetComponent<BoxCollider2D>() != null)
                        srs[j].GetComponent<BoxCollider2D>().size = srs[j].GetComponent<SpriteRenderer>().size;
                    srs[j].transform.localScale = Vector3.one * 0.2f;
                }
                if (srs[j].name.Substring(0, 4) == "Plat")
                {
                    srs[j].sprite = spriteStaticPlatform;

                    if (srs[j].transform.localScale.x == 0.2f && srs[j].transform.localScale.y == 0.2f)
                        continue;

                    srs[j].drawMode = SpriteDrawMode.Tiled;
                    srs[j].GetComponent<SpriteRenderer>().size = new Vector2(srs[j].transform.localScale.x / 0.2f * 5.12f, srs[j].transform.localScale.y / 0.2f * 5.12f);
                    if (srs[j].GetComponent<BoxCollider2D>() != null)
                        srs[j].GetComponent<BoxCollider2D>().size = srs[j].GetComponent<SpriteRenderer>().size;
                    srs[j].transform.localScale = Vector3.one * 0.2f;
                }

                // Both spellings of this prefix are handled as circles.
                if (
                    srs[j].name.Substring(0, 4) == "Circ" || srs[j].name.Substring(0, 4) == "Cric"
                    )
                {
                    if (srs[j].GetComponent<Rigidbody2D>() != null)
                    {

                        srs[j].sprite = spriteDinamicCircle;
                    }
                    else
                    {
                        srs[j].sprite = spriteStaticCircle;
                    }
                    // After the sprite swap, each circle's world rotation is reset to identity.
                    srs[j].transform.rotation = Quaternion.identity;
                }
            }
        }
    }
}
