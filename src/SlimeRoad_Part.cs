/*
 * One road segment. It can carry a ring and decides, when the ball reaches it, whether the ring is
 * taken, missed or broken. StartPart compares the ring's x to the ball's target x against two
 * inspector distances and reports score, streak, loss or end of flight to the controller. EndPart
 * queues the part for removal and advances the controller's state by part type, while Update
 * swings a moving ring side to side and destroys the part once the ball is 2 units away.
 */
using UnityEngine;

public class SlimeRoad_Part : MonoBehaviour
{
    //==================================================

    [Header("Type")]
	public SlimeRoad_Part_Type type;

    //==================================================

    [Header("Mesh")]
	public MeshRenderer mr;
	public MeshFilter mf;
	public MeshCollider mc;
    
	//==================================================

    [Header("Ring")]
	public SlimeRoad_Ring ring;
    /// <summary>
    /// Horizontal offset below which the ring counts as taken.
    /// </summary>
    public float distanceTake;
    /// <summary>
    /// Offset at or above which a miss breaks the ring instead of costing the game while jumping.
    /// </summary>
    public float maxDistanceLose;

    //==================================================

    [Header("Ring Move")]
    public bool isMoveRing;
    public float speedMoveRing;

    /// <summary>
    /// Ring offset in -1..1, scaled by moveMaxValue to a local x position.
    /// </summary>
    private float moveValue;
    private float moveMaxValue;
    private bool moveDirRight;

	//==================================================

    [HideInInspector]
    public bool isNeedDestroy;

    private SlimeRoad_Ball _ball;

    public bool isStartJump;

    [Header("Distance And Speed")]
    public float partLength = 0.2f;
    public float partSpeedProgress = 4f;
    
	//==================================================
   
    void Start()
    {
        // Caches the ball singleton for Update and the ring checks.
        _ball = SlimeRoad_Ball.Instance;
    }
    
	//==================================================
   
    public void StartPart()
    {
        // Parts without a ring skip the check entirely.
        if (ring != null)
        {
            Vector3 ringPosition = ring.ringCenter.position;
            // Only the horizontal distance between the ring center and the ball's target is
            // compared.
            float dif = Mathf.Abs(ringPosition.x - SlimeRoad_Ball.Instance.targetPosition.position.x);

            // For example, with distanceTake 0.3 and maxDistanceLose 1, a distance of 0.2 takes
            // the ring, 0.5 loses the game while jumping, and 1.5 breaks the ring.
            if (dif < distanceTake)
            {
                RingChangeMaterial(_ball.mr.sharedMaterial);

                ring.Take();

                // During flight, taken slime rings shrink away, while crystal rings also slow time
                // for a moment.
                if (SlimeRoad_Controller.Instance.state == SlimeRoad_Controller_State.S3_Fly)
                {
                    if (ring.type == SlimeRoad_Ring_Type.Slime)
                        ring.BreakRing2();
                    else
                    {
                        SlimeRoad_TweenTimeScale.Instance.PlayTween(0.4f, 1f, 0.8f);
                        ring.BreakRing3();
                    }
                }
            }
            else
            {
                // Lose!
                if (dif < maxDistanceLose)
                {
                    // A near miss resets the streak, and it ends the game only in S1_Jumping. In
                    // flight it ends the flight instead.
                    SlimeRoad_Controller.Instance.MissRing();

                    CheckIsFly();

                    if (SlimeRoad_Controller.Instance.state == SlimeRoad_Controller_State.S1_Jumping)
                        SlimeRoad_Controller.Instance.GameOver(false);
                }
                else
                {
                    // Far misses also reset the streak and end any flight, but they blow the ring
                    // apart instead of ending the game.
                    if (dif >= maxDistanceLose)
                    {
                        SlimeRoad_Controller.Instance.MissRing();

                        CheckIsFly();

                        BreakRing();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called only on misses. During flight it makes this part end the flight, sets the ball's
    /// progress on it to 1 and clears the remaining flight parts.
    /// </summary>
    private void CheckIsFly()
    {
        if (SlimeRoad_Controller.Instance.state == SlimeRoad_Controller_State.S3_Fly)
        {
            // With this type, EndPart moves the controller to S4_EndFly, which generates basic
            // road again.
            type = SlimeRoad_Part_Type.EndFly;
            _ball.curPartProgress = 1;
            SlimeRoad_RoadGenerator.Instance.DestroyAllParts(false);
        }
    }
    
	//==================================================

    public void EndPart()
    {
        // Marks the part so Update destroys it once the ball is far enough away.
        isNeedDestroy = true;
        SlimeRoad_RoadGenerator.Instance.AddPartInDestroyList(this);

        // Other part types end without changing state.
        switch (type)
        {
            case SlimeRoad_Part_Type.JumpToFly:
            {
                SlimeRoad_Controller.Instance.ChangeState(SlimeRoad_Controller_State.S2_StartFly);
                break;
            }
            case SlimeRoad_Part_Type.JumpToTarget:
            {
                SlimeRoad_Controller.Instance.ChangeState(SlimeRoad_Controller_State.S5_JumpInTarget);
                break;
            }
            case SlimeRoad_Part_Type.EndFly:
            {
                SlimeRoad_Controller.Instance.ChangeState(SlimeRoad_Controller_State.S4_EndFly);
                break;
            }
        }
    }

	//==================================================
   
    private void RingChangeMaterial(Material _mat)
    {
        ring.ChangeMaterial(_mat);
    }
    
	//==================================================

    public void SetRing( SlimeRoad_Ring _ring, SlimeRoad_Ring_Type _typeRing, float _revealTime )
    {
        // The ring is parented to this part and reset to its origin before the random offset is
        // applied.
        ring = _ring;
        ring.transform.SetParent(transform);
        ring.transform.localPosition = Vector3.zero;
        ring.transform.localRotation = Quaternion.identity;

        // The ring's sideways range matches the ball's maximum x movement.
        moveMaxValue = SlimeRoad_Ball.Instance.maxMoveX;

        // A random start offset, then a 1 in 3 chance the ring moves and an even chance of its
        // first direction.
        moveValue = Random.Range(-1f, 1f);
        ring.transform.localPosition += Vector3.right * moveValue * moveMaxValue;
        isMoveRing = Random.Range(0, 3) == 0 ? true : false;
        moveDirRight = Random.Range(0, 2) == 0 ? true : false;

        // Init sets the ring's look for its type and schedules its reveal.
        ring.Init( _typeRing, _revealTime );
    }

	//==================================================

    public void BreakRing(float _forceMultiplier = 1f)
    {
        // Does nothing when the part has no ring.
        if(ring != null)
        {
            ring.BreakRing(_forceMultiplier);
        }
    }
    
	//==================================================

    void Update()
    {
        // Ping-pong movement: the offset changes by speedMoveRing per second and turns around once
        // it passes 1 or -1, so it can overshoot by one frame's step.
        if (isMoveRing)
        {
            if (moveDirRight)
            {
                moveValue += Time.deltaTime * speedMoveRing;

                if (moveValue >= 1f)
                    moveDirRight = !moveDirRight;
            }
            else
            {
                moveValue -= Time.deltaTime * speedMoveRing;

                if (moveValue <= -1f)
                    moveDirRight = !moveDirRight;
            }
            
            // Only x is driven by the swing. y and z keep their current local values.
            ring.transform.localPosition = new Vector3( moveValue * moveMaxValue, ring.transform.localPosition.y, ring.transform.localPosition.z );
        }
        
        // Destroy
        if (isNeedDestroy)
        {
            // Compares squared distance, so 4 means the part is removed 2 units from the ball.
            Vector3 distance = transform.position - _ball.transform.position;
            if (distance.sqrMagnitude >= 4f)
                DestroyPart();
        }
    }
    
	//==================================================

    private void DestroyPart()
    {
        // The flag is cleared first so Update does not request destruction twice.
        isNeedDestroy = false;
        SlimeRoad_RoadGenerator.Instance.DestroyPart(this);
    }
}
