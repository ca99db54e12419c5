/*
 * Holds one wheel slot's reward type, amount, chance, angle, sound and picture, and shows the
 * amount and picture on its label and sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePrize : MonoBehaviour
{
    public RewardManager.RewardType type;
    public float angle;
    public AudioClip sound;
    public Sprite sprite;
    public UI2DSprite portrait;

    public int num;
    public UILabel text;

    public int chance = 10;

    /// <summary>
    /// Shows the serialized values; ItemInit later overwrites both with the manager's data.
    /// </summary>
    void Awake()
    {
        text.text = num.ToString("0");
        portrait.sprite2D = sprite;
    }

    public void ItemInit(RewardManager.RewardType _type, int _chance, float _angle, Sprite _sprite, int _num, AudioClip _sound)
    {
        // The "0" format prints the amount as a whole number with no decimals.
        text.text = _num.ToString("0");
        portrait.sprite2D = _sprite;

        type = _type;
        chance = _chance;
        angle = _angle;
        sprite = _sprite;
        num = _num;
        sound = _sound;
    }
}
