/*
 * Spins a prize wheel with a TweenRotation and pays the prize it lands on. ApplyRotation picks a
 * prize by weighted chance, spends a coin and starts the tween. Update waits for the tween to
 * stop, then pays through RewardManager, raises OnRouletteStopped and bumps spin achievements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Roulette : MonoBehaviour
{

    private float rotationForce;
    public Collider theButton;
    public UIButton btnClose;

    public bool isToGive;
    [HideInInspector]
    public List<RoulettePrize> roulettePrizes;
    private int destination;

    private TweenRotation tr;

    public AudioClip rollSound;
    public AudioClip getRewardSound;

    [Space(5)]
    public UILabel crystalsPriceLabel;
    public int crystalPrice = 7;

    public GameObject prizePopup;
    public UILabel prizeTxt;
    public UI2DSprite prizePic;

    public int coins = 4;
    public int maxCoins = 4;

    public delegate void RouletteStoppedEvent();
    public static event RouletteStoppedEvent OnRouletteStopped;

    public static Roulette Instance;

    void Awake()
    {
        Instance = this;       
    }

    // Use this for initialization
    void Start()
    {
        tr = GetComponent<TweenRotation>();
        tr.from.z = 0;
        tr.to.z = 1440;

        crystalsPriceLabel.text = crystalPrice.ToString();
    }

    public void AddCoin(int val)
    {
        coins += val;
        if (coins > 0)
        {
            theButton.enabled = true;
        }
    }
    public void ApplyRotation()
    {
        SoundPlayer.Instance.PlaySound(rollSound);
        // Weighted pick on 0–99: with chances 25, 25, 25, 25 and rand 60, the running sums 25, 50,
        // 75 stop at index 2. If the chances sum below 100 and rand lands past them, destination
        // stays 0.
        int rand = UnityEngine.Random.Range(0, 100);
        int curRand = 0;
        destination = 0;
        for (int i = 0; i < roulettePrizes.Count; ++i)
        {
            curRand += roulettePrizes[i].chance;
            if (rand < curRand)
            {
                destination = i;
                break;
            }
        }

        // Starts from the last end angle less four turns and spins four full turns plus the prize
        // angle, so a prize placed at -angle on the wheel ends at zero net rotation.
        tr.from.z = GetComponent<TweenRotation>().to.z - 1440;
        tr.to.z = 1440 + roulettePrizes[destination].angle;

        tr.ResetToBeginning();
        tr.PlayForward();

        // Marks a pending payout for Update; the button stays off until AddCoin leaves coins above
        // zero.
        isToGive = true;

        coins--;
        theButton.enabled = false;
    }

    private void GivePrize()
    {
        if(roulettePrizes[destination].sound != null)
        {
            SoundPlayer.Instance.PlaySound(roulettePrizes[destination].sound);
        }else
        {
            SoundPlayer.Instance.PlaySound(getRewardSound);
        }
        RewardManager.Instance.AddCurrency(roulettePrizes[destination].type, roulettePrizes[destination].num);
    }

    void Update()
    {
        // isToGive is cleared first so each spin pays once.
        if (!GetComponent<TweenRotation>().enabled && isToGive)
        {
            isToGive = false;
            GivePrize();

            if (OnRouletteStopped != null)
                OnRouletteStopped();

            if(AchieveManager.Instance != null)
            {
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.SpinWheel, 1);
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_SpinWheel, 1);
            }
        }
    }
}
