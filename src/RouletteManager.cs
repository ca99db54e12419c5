/*
 * Builds the wheel at Start: one prefab per item, rotated to its slot and registered with
 * Roulette, optionally with equal chances and random quantities.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteManager : MonoBehaviour
{

    [System.Serializable]
    public class RouletteItem
    {
        public RewardManager.RewardType type;
        public Sprite sprite;
        public AudioClip sound;
        public int chance = 10;
        public int quantity = 5;

        public int randomMultiplier = 10;
        public Vector2 randomValues = new Vector2(10, 200);

        public void SetRandomQuantuty()
        {
            // The float roll is cast to int before multiplying, so (10, 200) with multiplier 10
            // gives 100 to 2000 in steps of 10.
            quantity = (int)UnityEngine.Random.Range(randomValues.x, randomValues.y) * randomMultiplier;
        }
    }

    public GameObject prefab;
    public Roulette roulette;
    public RouletteManager.RouletteItem[] items;
    public bool useHalfOffset = true;
    public bool useRandomValues = true;

    void Start()
    {
        int iterator = 0;
        foreach (RouletteItem item in items)
        {
            if (useRandomValues)
            {
                // Integer share of 100: three items get 33 each, leaving 1 percent unassigned.
                item.chance = (int)(100 / items.Length);
                item.SetRandomQuantuty();
            }
            // Slots are spread evenly; with four items and the half offset, item 1 sits at 90 + 45
            // = 135 degrees, centred in its slice.
            float angle = 360f * ((float)iterator / (float)items.Length);
            if (useHalfOffset)
            {
                angle += 360f * (1.0f / items.Length) * 0.5f;
            }
            
            // Spawned as a child rotated by -angle, the amount the wheel later adds back to bring
            // this prize to rest.
            GameObject newItem = (GameObject)Instantiate(prefab, roulette.gameObject.transform.position, Quaternion.Euler(0f, 0f, (-angle)), roulette.gameObject.transform);
            newItem.name = "Prize" + (iterator + 1);

            RoulettePrize rp = newItem.GetComponent<RoulettePrize>();
            rp.ItemInit(item.type, item.chance, angle, item.sprite, item.quantity, item.sound);
            roulette.roulettePrizes.Add(rp);
            iterator++;
        }
    }
}
