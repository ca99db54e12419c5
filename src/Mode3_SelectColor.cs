/*
 * A colour swatch for the mixing game. A click sends color to PainterGame as the upper or lower
 * mixing colour and shows this swatch's selected marker. An Additional swatch instead adds color
 * as a third colour and shows no marker.
 */
using UnityEngine;

public enum Mode3_SelectColor_Type { Up, Down, Additional};

public class Mode3_SelectColor : MonoBehaviour {

    public Color color;

    public Mode3_SelectColor_Type type;

    [Header("UI")]
    public UI2DSprite sprite;
    public GameObject activeColorSprite;

    void OnClick()
    {
        SetThisColor();

    }

    public void SetThisColor()
    {
        switch (type)
        {
            case Mode3_SelectColor_Type.Up:
                PainterGame.Instance.MixingGame_SetColor(color, true);
                activeColorSprite.SetActive(true);
                break;
            case Mode3_SelectColor_Type.Down:
                PainterGame.Instance.MixingGame_SetColor(color, false);
                activeColorSprite.SetActive(true);
                break;

            case Mode3_SelectColor_Type.Additional:
                PainterGame.Instance.AddThirdColor(color);
                break;

        }
    }

    /// <summary>
    /// Only hides the marker; PainterGame is not told anything.
    /// </summary>
    public void Deselect()
    {
        activeColorSprite.SetActive(false);
    }

    /// <summary>
    /// Copies color onto the UI sprite; call this after changing color so the swatch shows the
    /// colour it sends.
    /// </summary>
    public void UpdateColor()
    {
        sprite.color = color;
    }
}
