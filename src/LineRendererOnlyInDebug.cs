/*
 * At start, keeps the LineRenderer enabled only when debug mode is on and otherwise destroys it,
 * then removes itself.
 */
using UnityEngine;

public class LineRendererOnlyInDebug : MonoBehaviour
{ 
	void Start()
	{
		LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
		if (MainDebug.isDebugActive	&& lineRenderer!=null)
		{
			lineRenderer.enabled = true;
		}
		else
		{
			Destroy (lineRenderer);
		}
		Destroy (this);
	}
}
