/*
 * Drives a secondary camera that renders into a render texture created in Start.
 * StartTrackingObject records the tracked object's pose and this camera's current pose as the
 * starting reference. After that, RenderFromCamera moves this camera by how far the given camera
 * is offset from PlayerHeadTransform, copies its field of view and projection, renders, and
 * returns the texture. Before tracking starts, it returns the texture without rendering.
 */
using UnityEngine;

public class VRProxyCam : MonoBehaviour
{
	public bool IsTrackingObject { get; protected set; }

	public Camera Camera;
	public RenderTexture Texture;
	public Transform PlayerHeadTransform;

	protected Transform trackedObject;
	protected Vector3 trackedObjectStartPosition = Vector3.zero;
	protected Vector3 trackedObjectStartRotation = Vector3.zero;
	protected Vector3 cameraStartPosition = Vector3.zero;
	protected Vector3 cameraStartRotation = Vector3.zero;

	public Vector3 GetCameraRigOrientation()
	{
		return cameraStartRotation;
	}


	void Start()
	{
		Texture = new RenderTexture(2160, 1200, 0);
		Camera.targetTexture = Texture;
	}
	public RenderTexture RenderFromCamera(Camera camera)
	{
		if (IsTrackingObject)
		{
			transform.position = cameraStartPosition + (camera.transform.position - PlayerHeadTransform.position);
			// The rotation offset is a plain difference of Euler angles added to the start: a
			// start yaw of 90, a camera yaw of 30 and a head yaw of 10 give 110.
			transform.rotation = Quaternion.Euler(cameraStartRotation + (camera.transform.rotation.eulerAngles - PlayerHeadTransform.rotation.eulerAngles));

			Camera.fieldOfView = camera.fieldOfView;
			// Both matrices are reset before the copied projection is assigned.
			Camera.ResetWorldToCameraMatrix();
			Camera.ResetProjectionMatrix();
			Camera.projectionMatrix = camera.projectionMatrix;
			Camera.Render();
		}

		return Texture;
	}

	public void StartTrackingObject(Transform trackedObject)
	{
		this.trackedObject = trackedObject;
		trackedObjectStartPosition = trackedObject.position;
		trackedObjectStartRotation = trackedObject.rotation.eulerAngles;

		cameraStartPosition = transform.position;
		cameraStartRotation = transform.rotation.eulerAngles;

		IsTrackingObject = true;
	}

	protected void UpdateOrientation()
	{
		if (IsTrackingObject)
		{
			transform.position = cameraStartPosition + (trackedObject.transform.position - trackedObjectStartPosition);
			Vector3 trackedObjectDeltaRotation = trackedObject.transform.rotation.eulerAngles - trackedObjectStartRotation;

			// Pitch and roll changes of the tracked object are mirrored while yaw follows
			// directly, so a +10 pitch change becomes -10.
			trackedObjectDeltaRotation.x = -trackedObjectDeltaRotation.x;
			trackedObjectDeltaRotation.z = -trackedObjectDeltaRotation.z;

			transform.rotation = Quaternion.Euler(cameraStartRotation + trackedObjectDeltaRotation);
		}
	}
}
