/*
 * Ramps Time.timeScale linearly toward a target at speed per second of Time.deltaTime, then stops.
 * A new PlayTween call restarts the ramp from its start value.
 */
using UnityEngine;

public class SlimeRoad_TweenTimeScale : MonoBehaviour
{
    public static SlimeRoad_TweenTimeScale Instance;

    float curTimeScale;

    float valueFrom;
    float valueTo;

    float speed;

    bool isActive;
    bool isUp;

    void Awake()
    {
        Instance = this;
    }

    public void PlayTween(float _valueFrom, float _valueTo, float _speed)
    {
        isActive = true;
        valueFrom = _valueFrom;
        valueTo = _valueTo;
        speed = _speed;

        isUp = _valueFrom < _valueTo;
        curTimeScale = valueFrom;
        Time.timeScale = curTimeScale;
    }

    void Update()
    {
        if (isActive)
        {
            // An overshoot is clamped to valueTo. Going from 1 to 0.3 at speed 2, a frame with
            // deltaTime 0.4 would reach 0.2 and is set to 0.3.
            curTimeScale += speed * Time.deltaTime * (!isUp ? -1 : 1);
            if (isUp)
            {
                if(curTimeScale >= valueTo)
                {
                    curTimeScale = valueTo;
                    isActive = false;
                }
            }
            else
            {
                if (curTimeScale <= valueTo)
                {
                    curTimeScale = valueTo;
                    isActive = false;
                }
            }
            Time.timeScale = curTimeScale;
        }
    }
}
