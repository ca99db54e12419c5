/*
 * Dims the parent sprite to alpha 0.45 while SlimeMaker says no new slime can be made, and
 * restores it otherwise. It rechecks every timeCheck seconds, and a click opens the maker only
 * when making is allowed.
 */
using UnityEngine;

public class BtnMakeNewSlime : MonoBehaviour {

    [Header("CheckIsCanMakeSlime")]

    public float timeCheck = 1;
    private float timerCheck;
    public UI2DSprite parentSprite;

    void Start()
    {
        CheckIsCanMakeNewSlime();
    }

	void CheckIsCanMakeNewSlime () {
        if (!SlimeMaker.Instance.IsCanMakeNewSlimes())
        {
            parentSprite.alpha = 0.45f;
        }
        else
        {
            parentSprite.alpha = 1;
        }
    }

    void Update()
    {
        // timerCheck starts at 0, so the first Update rechecks at once; with timeCheck 1 it then
        // rechecks about once per second.
        timerCheck -= Time.deltaTime;

        if (timerCheck <= 0)
        {
            CheckIsCanMakeNewSlime();

            timerCheck = timeCheck; 
        }
    }

    void OnClick()
    {
        if (SlimeMaker.Instance.IsCanMakeNewSlimes())
        {
            BroSelect.Instance.OpenMaker(); 
        }
    }
}
