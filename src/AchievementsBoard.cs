/*
 * Collects every AchievementBoardNote in its children when it wakes.
 */
using UnityEngine;

public class AchievementsBoard : MonoBehaviour
{

	public AchievementBoardNote[] achievementsBadges;

	private void Awake()
	{
		achievementsBadges = gameObject.GetComponentsInChildren<AchievementBoardNote>();
	}

}
