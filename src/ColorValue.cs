/*
 * Sends its color to PainterGame's SetBrushColor handler when clicked.
 */
using UnityEngine;

public class ColorValue : MonoBehaviour {

    public Color color;

    void OnClick()
    {
        PainterGame.Instance.SendMessage("SetBrushColor", color);
    }
}
