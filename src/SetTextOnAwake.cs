/*
 * Copies the Text field into the sibling UI Text at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextOnAwake : MonoBehaviour
{
	private void Awake()
	{
		base.GetComponent<Text>().text = this.Text;
	}

	public string Text = string.Empty;
}
