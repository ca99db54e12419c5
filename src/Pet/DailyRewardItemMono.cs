/*
 * Displays one day cell of the daily-reward calendar. DailyRewardsController calls InitItem to
 * fill the icon, the value text and the day caption, and ClaimItem and ActiveItem switch the
 * claimed and active backgrounds on their own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pet
{
	public class DailyRewardItemMono : MonoBehaviour
	{
		public UI2DSprite rewardIcon;
		public UILabel rewardValueLabel;
		public UILabel dayLabel;
		public GameObject claimedBg;
		public GameObject activeBg;

		public void InitItem(int dayIndex, List<Sprite> icon,
			bool isClaimed, bool isActive, string rewardValue = "-1")
		{
			// The default "-1" acts as a marker that hides the value label; any other string is
			// shown exactly as given.
			if (rewardValue == "-1")
			{
				rewardValueLabel.gameObject.SetActive(false);
			}
			else
			{
				rewardValueLabel.text = rewardValue;
			}

			// Index 0 of the icon list is used for the active state and index 1 otherwise; a null
			// list, a missing entry or a null sprite leaves the current sprite as it is.
			if (icon != null && icon.Count > 0 & isActive)
			{
				if (icon[0] != null)
				{
					rewardIcon.sprite2D = icon[0];
				}
			}
			else if (icon != null && icon.Count > 1 && icon[1] != null)
			{
				rewardIcon.sprite2D = icon[1];
			}

			dayLabel.text = "第" + dayIndex + "天";
			claimedBg.SetActive(isClaimed);
			activeBg.SetActive(isActive);
		}

		public void ClaimItem(bool value)
		{
			claimedBg.SetActive(value);
		}

		public void ActiveItem(bool value)
		{
			activeBg.SetActive(value);
		}
	}
}
