/*
 * Holds one shape's texture and point layout, filled in by the Apply context-menu action.
 */
using UnityEngine;

public class OsuElement : MonoBehaviour
{
    [SerializeField]
    public GameObject pointsParent;

    [SerializeField]
    public SpriteRenderer spriteRenderer;

    public Texture2D texture2D;

    public Vector3[] points;

    [ContextMenu("Apply")]
    public void Apply()
    {
        texture2D = spriteRenderer.sprite.texture;

        points = new Vector3[pointsParent.transform.childCount];
        for (int i = 0; i < points.Length; i++)
        {
            // Adding half the texture size moves the origin from the centre to the bottom-left: a
            // 64x64 texture with a child at (-10, 5) gives (22, 37).
            points[i] = pointsParent.transform.GetChild(i).localPosition + new Vector3(texture2D.width / 2f, texture2D.height / 2f, 0f);
        }
    }
}
