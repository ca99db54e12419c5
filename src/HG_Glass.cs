/*
 * Drives a glass that must be filled with water. ResetGlass places it at a given transform, or
 * disables it and parks it far above when there is none, and leaves it static until
 * SetEnablePhysics(true) is called. While the glass is enabled, Update asks the water controller
 * every timeCheck seconds whether each check point has a drop nearby, and it reports success to
 * the game controller once. Leaving the border box ends the game as lost.
 */
using UnityEngine;

public class HG_Glass : MonoBehaviour
{
    public Rigidbody2D rb;
    public CompositeCollider2D coll;

    public float timeCheck = 0.5f;

    [Header("Glass Enabled")]
    public bool isGlassEnabled;

    [Header("Glass Filled")]
    public bool isGlassFilled;

    [Header("Check")]
    public bool isCheck;
    float timerCheck;
    public Transform[] checkPoints;
    Vector3[] tempVecs;

    [Header("Sprite")]
    public SpriteRenderer spriteRendererSkin;
    public Sprite[] skins;

    public void SetSkin(int _index)
    {
        // An out-of-range index falls back to 0, and that fallback is the value that gets saved.
        if (_index >= skins.Length)
        {
            _index = 0;
            Debug.LogError("_index >= spritesGlass.Length");
        }

        spriteRendererSkin.sprite = skins[_index];
        PlayerPrefs.SetInt("HG_Glass_Skin", _index);
    }

    [Header("Border")]
    public Vector2 border;

    void Start()
    {
        // The buffer is allocated only here, so GetCheckVectors needs Start to have run first.
        tempVecs = new Vector3[checkPoints.Length];

        SetSkin(PlayerPrefs.GetInt("HG_Glass_Skin", 0));
    }

    public void ResetGlass(Transform _tr)
    {
        isCheck = true;
        timerCheck = timeCheck;

        isGlassFilled = false;

        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;

        SetEnablePhysics(false);

        isGlassEnabled = _tr != null;

        if (isGlassEnabled)
        {
            transform.position = _tr.position;
            transform.rotation = _tr.rotation;
        }
        else
        {
            // A disabled glass is moved 100 units up, and Update ignores it while isGlassEnabled
            // is false.
            transform.position = Vector3.up * 100;
        }
    }


    public Vector3[] GetCheckVectors()
    {
        for (int i = 0; i < checkPoints.Length; i++)
        {
            tempVecs[i] = checkPoints[i].position;
        }

        // The same array is reused, so its contents are overwritten on the next call.
        return tempVecs;
    }

    void Update()
    {
        if (isGlassEnabled)
        {
            if (isCheck)
            {
                timerCheck -= Time.deltaTime;
                if (timerCheck <= 0)
                {
                    CheckFill();
                    timerCheck = timeCheck;
                }
            }

            // Border holds half-extents around the origin. With border (5, 8), x at ±5 or beyond,
            // or y at ±8 or beyond, loses the game, and this repeats every frame the glass stays
            // outside.
            if (Mathf.Abs(transform.position.x) >= border.x || Mathf.Abs(transform.position.y) >= border.y)
            {
                HG_Controller.Instance.GameOver(false);
            }
        }
    }

    void CheckFill()
    {
        if (HG_WaterController.Instance.CheckGlassFill(GetCheckVectors()))
        {
            isGlassFilled = true;
            // Checking stops after the first success, so GlassFilled is reported once per reset.
            isCheck = false;

            HG_Controller.Instance.GlassFilled();
        }
    }

    public void SetEnablePhysics(bool _enable)
    {
        if (_enable)
        {
            // Physics can be turned on only for an enabled glass, so a parked glass stays static.
            if (isGlassEnabled)
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
        else
        {
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
    }
}
