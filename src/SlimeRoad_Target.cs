/*
 * Scores the ball's landing on a moving target by the x distance from its centre. Awake destroys
 * any previous target so only one stays live. The first trigger hit stops the tween, stamps a blot
 * in the ball's colour and passes the chosen reward to SlimeRoad_Controller.GameOver_Target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlimeRoad_Target : MonoBehaviour
{
    public static SlimeRoad_Target Instance;

    public Transform centerPoint;
    public TweenPosition tweenPos;
    public Transform blot;

    float tempFloat;

    public Material colorMaterial;

    public SlimeRoad_Target_Reward[] rewardInfos;

    void Awake()
    {
        if(Instance != null)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
    }

    void Start()
    {
        // Scales the duration by up to ±20%, so 5 s becomes anything from 4 s to 6 s.
        tweenPos.duration += Random.Range(-1f, 1f) * (tweenPos.duration * 0.2f);
        tweenPos.ResetToBeginning();
        tweenPos.PlayForward();
        StartCoroutine(InitColor_Cor());

        // Requires at least three reward entries.
        rewardInfos[0].textScore = "命中靶心";
        rewardInfos[1].textScore = "真棒";
        rewardInfos[2].textScore = "很好";
    }

    IEnumerator InitColor_Cor()
    {
        yield return new WaitForEndOfFrame();
        colorMaterial.color = SlimeRoad_ColorSettings.Instance.currentColorSettings.road[1];
    }

    void OnTriggerEnter(Collider coll)
    {
        // Only the first hit counts; a disabled script still gets trigger callbacks.
        if (!enabled)
            return;
        tweenPos.enabled = false;

        blot.gameObject.SetActive(true);
        blot.GetComponent<Blot>().ChangeColor(SlimeRoad_Ball.Instance.mr.sharedMaterial.color);
        tempFloat = blot.transform.localPosition.z;
        blot.transform.position = coll.transform.position;
        // Moves the blot to the hit's x and y while keeping its own local depth.
        blot.transform.localPosition = new Vector3(blot.transform.localPosition.x, blot.transform.localPosition.y, tempFloat);

        float distance = Mathf.Abs(coll.transform.position.x - centerPoint.position.x);
        // Distance is scaled by 1000 to compare with the integer thresholds, which must ascend.
        // For example, 0.012 gives 12, which picks entry 1 if the thresholds are 10, 30 and 60.
        // Beyond the last threshold, the last entry is used.
        int tempIntForReward = CalculateResult(distance * 1000);
        SlimeRoad_Controller.Instance.GameOver_Target(rewardInfos[tempIntForReward].textScore, rewardInfos[tempIntForReward].money, rewardInfos[tempIntForReward].color);
        // Disabling the script marks the hit as taken, and the tween stays off after it.
        this.enabled = false;
    }

    int CalculateResult(float _distance)
    {
        for (int i = 0; i < rewardInfos.Length; i++)
        {
            if(_distance < rewardInfos[i].distanceToResult)
            {
                return i;
            }
        }

        return rewardInfos.Length - 1;
    }
}

[System.Serializable]
public class SlimeRoad_Target_Reward
{
    public int distanceToResult;
    public string textScore;
    public int money;
    public Color color;
}
