/*
 * Holds the runtime state of one placed shape: its points in texture pixels with passed flags, its
 * rectangle and its timers. Indent holds the margins that keep placed shapes off the texture
 * edges.
 */
using UnityEngine;

[System.Serializable]
public class OsuElementInGame
{
    public OsuElementState state;
    public bool isSuccess;

    [Header("Points")]
    public Vector3[] points;

    [Header("Points")]
    public bool[] pointsIsPassed;

    [Header("Rect")]
    public Rect spriteRect;

    public float [] startAlphaValues;

    [HideInInspector]
    public float curFormationTimer;
    [HideInInspector]
    public float curDestroyTimer;
    [HideInInspector]
    public float curLifeTimer;

    public bool CheckIsAllPointsPassed()
    {
        // An empty points array counts as fully passed.
        for (int i = 0; i < pointsIsPassed.Length; i++)
        {
            if (!pointsIsPassed[i])
            {
                return false;
            }
        }

        return true;
    }
}

[System.Serializable]
public class Indent
{
    public int up;
    public int down;
    public int left;
    public int right;
}
