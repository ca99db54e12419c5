/*
 * Draws hint paths with the mouse. Pressing H toggles it, switching the game's own drawing off
 * while it is active. While the left button is held, mouse positions are mapped to a space centred
 * on the screen. A segment prefab is placed between successive points that are at least distance
 * apart, parented under a new "_hint" object for each stroke, and releasing the button ends the
 * stroke.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hotkey for open HintsDrawer => "h"
/// (Вставить в сцену, прописать префаб, нажать 'H', нарисовать линию. Закончиь рисовать завершит линию)
/// Hotkey для открытия HintsDrawer => "h"
/// (Вставить в сцену, прописать префаб, нажать 'H', нарисовать линию. Закончиь рисование завершит линию) 
/// </summary>
public class HG_HintsDrawer : MonoBehaviour
{
    /// <summary>
    /// Show or hide draw menu
    /// </summary>
    public bool isDrawEnabled;

    [Header("Settings")]
    public float distance;

    [Header("Input")]
    Vector2 mouse;
    Vector2 oldMouse;

    [Header("Prefab")]
    public GameObject prefab;

    float tempFloat;
    int tempInt;
    Vector3 tempVec;
    float screenWidth;
    float screenHeight;

    [Header("Info")]
    public GameObject curCurve;
    public List<Vector2> curPoints = new List<Vector2>();

    public void DrawSetEnable(bool _isEnable)
    {
        isDrawEnabled = _isEnable;

        if (isDrawEnabled)
        {
            HG_Draw.Instance.DrawSetEnable(false);
            Debug.Log("Hints Drawer Active =" + isDrawEnabled);
        }
        else
        {
            HG_Draw.Instance.DrawSetEnable(true);
            // Clearing oldMouse means there is no previous sample, so the first sample of the next
            // stroke skips the change test.
            oldMouse = Vector2.zero;
        }
    }

    void Start()
    {
        Destroy(this.gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            DrawSetEnable(!isDrawEnabled);
        }

        if (isDrawEnabled)
        {
            UpdateDraw();
        }
    }

    void UpdateDraw()
    {
        if (Input.GetMouseButtonDown(0))
        {
            NewCurve();
        }

        if (Input.GetMouseButtonUp(0))
        {
            EndCurve();
            return;
        }

        // Frames without the button held clear the previous sample and add nothing.
        if (!Input.GetMouseButton(0))
        {
            oldMouse = Vector2.zero;
            return;
        }

        // Points are collected only after a press has created a curve, so a drag that began while
        // the drawer was off adds nothing.
        if (curCurve == null)
        {
            return;
        }

        // worldPos
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // Maps the screen to a space centred on its middle, with y from -5 to 5 and x scaled by
        // the aspect ratio; on a 1920x1080 screen the top-right corner maps to (8.89, 5).
        mouse = Input.mousePosition;
        mouse.x -= screenWidth * 0.5f;
        mouse.y -= screenHeight * 0.5f;
        mouse.x /= screenWidth;
        mouse.y /= screenHeight;
        mouse.x *= screenWidth / screenHeight * 10;
        mouse.y *= 10;

        // Vector2.zero stands for no previous sample, so the first sample, or one exactly at the
        // screen centre, is added without comparing it to the last one.
        if (oldMouse != Vector2.zero)
        {
            if (mouse != oldMouse)
            {
                TryAddNewPoint(mouse);
            }
        }
        else
        {
            TryAddNewPoint(mouse);
        }
        oldMouse = mouse;
    }

    void NewCurve()
    {
        curPoints.Clear();
        curCurve = new GameObject();
        curCurve.name = "_hint";
    }
    void EndCurve()
    {
        if (curCurve != null)
        {
            curCurve = null;
        }
    }

    void TryAddNewPoint(Vector2 _vec)
    {
        if (curPoints.Count == 0)
        {
            curPoints.Add(_vec);
            return;
        }

        // Samples closer than distance to the last accepted point are dropped, which sets the
        // minimum segment length along the stroke.
        Vector2 vec = curPoints[curPoints.Count - 1] - _vec;
        if (vec.magnitude < distance)
        {
            return;
        }

        // Each segment is created between the last accepted point and the new one before the new
        // point is stored.
        Add2DCollider(curPoints[curPoints.Count - 1], _vec);

        curPoints.Add(_vec);

        tempFloat = (curPoints[curPoints.Count - 1] - curPoints[curPoints.Count - 2]).magnitude;
    }

    public void Add2DCollider(Vector2 v1, Vector2 v2)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(curCurve.transform);
        go.transform.position = (v1 + (v2 - v1) * 0.5f);
        go.transform.localScale = new Vector3(0.2f, 0.08f, 1);
        tempFloat = Vector2.Angle(v1 - v2, Vector2.right);
        // Vector2.Angle is unsigned (0 to 180), so the sign comes from which end is higher. From
        // (0,1) to (1,0) the angle is 135, and because v1 is above v2 the rotation is +135.
        go.transform.Rotate(Vector3.forward, v1.y > v2.y ? tempFloat : -tempFloat);
    }
}
