/*
 * Draws a spring joint as a two-point line, in edit mode too, from the joint's anchor converted to
 * world space to its connectedAnchor. Awake sets the joint's minDistance to the distance between
 * those two points at startup.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VRHeadsetSpringRenderer : MonoBehaviour
{
	public LineRenderer LineRenderer;
	public SpringJoint SpringJoint;
	
	private void Awake()
	{
		if (LineRenderer != null && SpringJoint != null)
		{
			Vector3 position1 = (SpringJoint.transform.TransformVector(SpringJoint.anchor) + SpringJoint.transform.position);
			Vector3 position2 = SpringJoint.connectedAnchor;

			SpringJoint.minDistance = Vector3.Distance(position1, position2);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (LineRenderer != null && SpringJoint != null)
		{
			LineRenderer.SetPosition(0, SpringJoint.transform.TransformVector(SpringJoint.anchor) + SpringJoint.transform.position);
			LineRenderer.SetPosition(1, SpringJoint.connectedAnchor);
		}
	}
}
