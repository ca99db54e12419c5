/*
 * Pours water from a fixed pool of drop objects. Awake creates maxDrop drops under dropsParent.
 * StartPour then releases one every timePour seconds from the water spawn until maxDrop have been
 * fired, and ResetWater stops their simulation and returns them to the parent's origin.
 * CheckGlassFill answers the glass's fill test by distance to the drops, and SetColor recolours
 * every drop and the tube from a preset.
 */
using UnityEngine;

public class HG_WaterController : MonoBehaviour
{
    public static HG_WaterController Instance;

    [Header("Settings")]
    public float pourForce;
    public float timePour = 0.1f;
    public float checkFillSqrMagn;

    [Header("Water")]
    public GameObject dropPrefrab;
    public Transform dropsParent;
    public HG_WaterSpawn waterSpawn;
    [Header("Info")]
    public bool isPour;
    float timerPour;

    [Header("Drops")]
    public Transform[] drops;

    [Header("Counts")]
    public int maxDrop;
    public int indexDrop;

    [Header("Colors")]
    public HG_Colors[] colorsPresets;
    Color[] curColors;

    [Header("Sound")]
    public AudioSource soundWater;

    private void Awake()
    {
        Instance = this;

        // The pool size comes from the maxDrop value present at Awake.
        InstantiateWater();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (isPour)
        {
            timerPour -= Time.deltaTime;

            if (timerPour <= 0)
            {
                NextDrop();

                timerPour = timePour;
            }
        }
    }

    private void NextDrop()
    {
        drops[indexDrop].GetComponent<Rigidbody2D>().simulated = true;
        // Each drop starts 0.8 units along the spawn's up direction. It is pushed along up plus a
        // random sideways offset of length 0.03, all scaled by pourForce.
        drops[indexDrop].transform.position = waterSpawn.transform.position + waterSpawn.transform.up * 0.8f;
        drops[indexDrop].GetComponent<Rigidbody2D>().AddForce(((Vector2)waterSpawn.transform.up + Random.insideUnitCircle.normalized * 0.03f) * pourForce);
        indexDrop++;

        // Pouring stops once indexDrop reaches maxDrop, and StartPour resets the index for the
        // next pour.
        if (indexDrop == maxDrop)
        {
            isPour = false;
        }
    }

    public void SetWaterSpawn(HG_WaterSpawn _waterSpawn)
    {
        waterSpawn = _waterSpawn;
    }
    public void SetWaterCountDrops(int count)
    {
        // A count of zero is ignored, so the previous maxDrop stays in effect.
        if (count != 0)
            maxDrop = count;
    }
    public void StartPour()
    {
        // A call while pouring is already under way does nothing, so the index and the sound are
        // not restarted.
        if (!isPour)
        {
            isPour = true;
            indexDrop = 0;

            soundWater.Play();
        }
    }

    [ContextMenu("ResetWater")]
    public void ResetWater()
    {
        for (int i = 0; i < maxDrop; i++)
        {
            drops[i].GetComponent<Rigidbody2D>().simulated = false;
            drops[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            drops[i].GetComponent<Rigidbody2D>().angularVelocity = 0;
            drops[i].localPosition = Vector3.zero;
        }

        soundWater.Stop();
    }

    void InstantiateWater()
    {
        drops = new Transform[maxDrop];

        for (int i = 0; i < maxDrop; i++)
        {
            GameObject go = Instantiate(dropPrefrab, dropsParent);
            go.transform.localPosition = Vector3.zero;

            drops[i] = go.transform;
        }
    }

    bool tempBool;
    public bool CheckGlassFill(Vector3[] vecs)
    {
        for (int j = 0; j < vecs.Length; j++)
        {
            tempBool = false;

            // Each check point needs at least one drop within the square root of checkFillSqrMagn,
            // so 0.04 means 0.2 units. The scan covers the whole pool, including unpoured drops
            // resting at dropsParent's origin.
            for (int i = 0; i < drops.Length; i++)
            {
                if ((vecs[j] - drops[i].position).sqrMagnitude <= checkFillSqrMagn)
                {
                    tempBool = true;
                    break;
                }
            }

            // One uncovered point fails the whole test, and an empty point list passes.
            if (!tempBool)
            {
                return false;
            }
        }

        return true;
    }

    public void SetColor(int index)
    {
        curColors = colorsPresets[index].colors;
        ApplyColors();

        HG_Controller.Instance.tube.SetColors(colorsPresets[index].colors);
    }
    public void ApplyColors()
    {
        for (int i = 0; i < drops.Length; i++)
        {
            // Each drop gets its own random colour from the preset; the integer Random.Range
            // excludes its upper bound, so every colour index can be chosen.
            drops[i].GetComponentInChildren<SpriteRenderer>().color = curColors[Random.Range(0, curColors.Length)];
        }
    }
}
