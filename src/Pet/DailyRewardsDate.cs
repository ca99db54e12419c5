/*
 * Serializable data used by DailyRewardsController. DailyRewardItem holds one day's reward and
 * state and grants it when claimed. DailyRewardSprite links a reward type to its icon list and
 * claim sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pet
{
	[Serializable]
	public class DailyRewardItem
	{
		public string name;
		public bool rewardClaimed;
		public bool rewardActive;
		public DailyRewardType rewardType;
		public string rewardValue;
		public List<Sprite> rewardIcon = new List<Sprite>();

		public void ClaimReward()
		{
			rewardActive = false;
			rewardClaimed = true;
			// Money and Crystals turn rewardValue into an integer with Convert.ToInt32, which
			// throws on non-numeric text. GameItem and Custom pass the string on unchanged, and
			// any other type only updates the flags.
			switch (rewardType)
			{
				case DailyRewardType.Money:
					DailyRewardClaimController.ClaimMoney(Convert.ToInt32(rewardValue));
					break;
				case DailyRewardType.Crystals:
					DailyRewardClaimController.ClaimCrystals(Convert.ToInt32(rewardValue));
					break;
				case DailyRewardType.GameItem:
					DailyRewardClaimController.ClaimGameItem(rewardValue);
					break;
				case DailyRewardType.Custom:
					DailyRewardClaimController.ClaimCustom(rewardValue);
					break;
				default:
					break;
			}
		}
	}

	[Serializable]
	public class DailyRewardSprite
	{
		public DailyRewardType type;
		public List<Sprite> activeIcons = new List<Sprite>();
		public AudioClip getRewardSound;
	}
}
