/*
 * Shows an achievement's icon on a board note through two decal controllers, one on the post-it
 * object and one on the decal object.
 */
using UnityEngine;


public class AchievementBoardNote : MonoBehaviour
{
	public AchievementId id;
	public GameObject postitObject;
	public GameObject decalObject;


	public void SetupNote(Achievement achiv)
	{
		// If the icon or either object is missing, nothing changes.
		if (achiv.achievementIcon != null && postitObject != null && decalObject != null)
		{
			// A Texture that is not a Texture2D makes this cast throw.
			postitObject.GetComponent<ShaderDecalController>().setCurrentTextures((Texture2D)achiv.achievementIcon);
			decalObject.GetComponent<ShaderDecalController>().setCurrentTextures((Texture2D)achiv.achievementIcon);

			if (achiv.unlocked)
			{
				postitObject.SetActive(true);
				decalObject.SetActive(true);
			}
			else
			{
				// A locked achievement keeps the decal visible but hides the post-it.
				postitObject.SetActive(false);
				decalObject.SetActive(true);
			}
		}
	}
}
