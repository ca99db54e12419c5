/*
 * Fills and tints the two reward labels. EndTween removes the whole GameObject, not just this
 * component.
 */
using UnityEngine;

public class SlimeRoad_Reward : MonoBehaviour
{
    public UILabel rewardLabel_streak;
    public UILabel rewardLabel_value;
    
    public void ChangeText(string labelStreak, string labelValue)
    {
        rewardLabel_streak.text = labelStreak;
        rewardLabel_value.text = labelValue;
    }

    public void ChangeColor(Color _clr)
    {
        rewardLabel_streak.color = _clr;
        rewardLabel_value.color = _clr;
    }

    public void EndTween()
    {
        Destroy(gameObject);
    }
}
