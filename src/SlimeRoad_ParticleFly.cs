/*
 * Draws a trail behind the ball from a fixed pool of max objects created in Start. While the trail
 * is active, each LateUpdate fills the segment between the ball's previous and current positions
 * with pool objects, reusing them in ring order. Every lit object then shrinks, drifts sideways in
 * UpdateMove and is parked once it is small enough. ParticleFlySetActive switches the trail on or
 * off and selects normal or slow speed.
 */
using UnityEngine;

public class SlimeRoad_ParticleFly : MonoBehaviour
{
    public static SlimeRoad_ParticleFly Instance;
    [Header("Settings")]
    public GameObject prefab;
    Vector3 startSize;
    public float speedResize;
    public float speedResizeSlow;

    [Header("Info")]
    bool isActive;
    bool isSlow;
    Transform[] objs;
    bool[] enabledObjs;
    Vector3[] scalesObjs;
    public int max = 500;
    public float countPerDistane = 200;
    public int current;
    Transform ballTr;
    SlimeRoad_Ball ball;
    Vector3 oldPos;
    Vector3 curPos;
    /// <summary>
    /// Parking spot for objects that are unused or have shrunk away.
    /// </summary>
    Vector3 spawnPos = new Vector3(0, 100, 0);
    Vector3 tempVec1 = Vector3.zero;
    /// <summary>
    /// Scratch fields shared by LateUpdate and UpdateMove; tempFloat is overwritten in both.
    /// </summary>
    Vector3 tempVec; int tempInt;
    float tempFloat; float tempFloat2;
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // The arrays are sized from max once here, so changing max later does not resize them.
        enabledObjs = new bool[max];
        scalesObjs = new Vector3[max];
        objs = new Transform[max];
        startSize = this.prefab.transform.localScale;
        for (int i = 0; i < max; i++)
        {
            objs[i] = Instantiate(prefab, transform).transform;
            objs[i].position = spawnPos;
            scalesObjs[i] = startSize;
        }
        ball = SlimeRoad_Ball.Instance;
        ballTr = ball.transform;
    }
    void LateUpdate()
    {
        if (isActive)
        {
            curPos = ballTr.position;
            tempFloat = (curPos - oldPos).magnitude;
            // Example: the ball moves 0.05 with countPerDistane 200, giving 10 steps of 0.005. The
            // inclusive loop then places 11 objects from oldPos to curPos, and a still frame
            // places one object at oldPos.
            tempInt = (int)(tempFloat * countPerDistane);
            if (tempInt != 0)
            {
                tempVec = (curPos - oldPos) / tempInt;
            }
            else
            {
                tempVec = Vector3.zero;
            }
            for (int i = 0; i <= tempInt; i++)
            {
                enabledObjs[current] = true;
                scalesObjs[current] = startSize;
                tempVec1.x = oldPos.x + tempVec.x * i;
                tempVec1.y = oldPos.y + tempVec.y * i;
                tempVec1.z = oldPos.z + tempVec.z * i;
                objs[current].position = tempVec1;
                current++;

                // When the pool runs out, it wraps and overwrites the oldest objects, even ones
                // still visible.
                if (current >= max)
                {
                    current = 0;
                }
            }

            oldPos = curPos;
        }

        // speedResize applies only while the trail is active and not slow. An inactive trail keeps
        // shrinking at speedResizeSlow, so leftover objects still expire.
        tempFloat = ((!isSlow && isActive) ? speedResize : speedResizeSlow) * Time.deltaTime;
        for (int i = 0; i < max; i++)
        {
            if (enabledObjs[i])
            {
                scalesObjs[i].x -= tempFloat;
                scalesObjs[i].y -= tempFloat;
                scalesObjs[i].z -= tempFloat;
                // All three axes shrink by the same amount, so only x is tested.
                if (scalesObjs[i].x <= 0.02f)
                {
                    enabledObjs[i] = false;
                    objs[i].position = spawnPos;
                    continue;
                }
                objs[i].localScale = scalesObjs[i];
            }
        }

        UpdateMove();
    }

    void UpdateMove()
    {
        if (isActive)
        {
            if (isSlow)
            {
                tempFloat = 0.2f * Time.deltaTime;
            }
            else
            {
                tempFloat = 0.4f * Time.deltaTime;
            }
        }
        else
        {
            tempFloat = 0.01f * Time.deltaTime;
        }
        for (int i = 0; i < max; i++)
        {
            if (enabledObjs[i])
            {
                // Sideways drift is a triangle wave over depth. For example, z = 3 gives 1.2,
                // which is above 1, so x moves by (1 - 0.2 - 0.5) = 0.3 times the step.
                tempFloat2 = (objs[i].position.z * 0.4f) % 2;
                tempVec = objs[i].position;
                if (tempFloat2 <= 1)
                {
                    tempVec.x += ((tempFloat2 % 1) - 0.5f) * tempFloat;
                }
                else
                {
                    tempVec.x += ((1 - (tempFloat2 % 1)) - 0.5f) * tempFloat;
                }
                objs[i].position = tempVec;
            }
        }
    }

    public void ParticleFlySetActive(bool _active, bool _isSlow)
    {
        isActive = _active;
        isSlow = _isSlow;
        if (isActive)
        {
            // Restarting from the ball's current spot keeps the first active frame from drawing a
            // streak from where the trail last stopped.
            oldPos = ballTr.transform.position;
            curPos = ballTr.transform.position;
        }
    }
}
