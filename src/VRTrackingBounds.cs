/*
 * Feeds a bounds shader its time, distortion, fade and radius values every frame, in edit mode as
 * well. Init creates one material from the shader and assigns it as the mesh's shared material,
 * and Update writes the parameters into it. The head position is sent only in edit mode with
 * _editorDebug on; it is taken from a child named DebugHead, which GetHeadTransform creates or
 * destroys to match that flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VRTrackingBounds : MonoBehaviour
{
	private const string DebugHeadTransformName = "DebugHead";

	[SerializeField]
	private Shader _vrBoundsShader;
	[SerializeField]
	private MeshRenderer _vrBoundsMesh;

	[SerializeField]
	private float _boundsInfluenceRadius = 0.3f;
	[SerializeField]
	private float _fadeIntensity = 3;
	[SerializeField]
	private float _distortionIntensity = 0.05f;
	[SerializeField]
	private float _distortionSpeed = 1;
	private float _lastUnscaledTime;
	[SerializeField]
	private bool _editorDebug;

	private Transform _debugTransform
	{
		get
		{
			// The child is looked up by name on every access, so it reflects children added or
			// removed by GetHeadTransform straight away.
			return transform.FindChild(DebugHeadTransformName);
		}
	}
	
	void Awake()
	{
		Init();
	}	

	private void Init()
	{
		_lastUnscaledTime = Time.realtimeSinceStartup;
		// Without a shader no material is created, but Update still writes into whatever shared
		// material the mesh already has.
		if (_vrBoundsShader == null)
		{
			Debug.LogWarning("VR bounds has no shader.");
			return;
		}

		if (_vrBoundsMesh != null)
		{
			var mat = new Material(_vrBoundsShader);

			mat.SetFloat("_InfluenceRadius", _boundsInfluenceRadius);

			_vrBoundsMesh.sharedMaterial = mat;
		}
		else
		{
			Debug.LogWarning("VR bounds has no mesh.");
		}
	}

	void Update()
	{
		if (_vrBoundsMesh == null)
		{
			return;
		}

		UpdateBoundsEffect();
	}

	private void UpdateBoundsEffect()
	{
		// time wraps to 0..1 each second; at 12.4 s the vector sent is (0.02, 0.4, 0.8, 1.2).
		float time = Mathf.Repeat(Time.realtimeSinceStartup, 1f);

		var headTransform = GetHeadTransform();
		
		if (headTransform != null)
			_vrBoundsMesh.sharedMaterial.SetVector("_HeadPos", headTransform.position);
		_vrBoundsMesh.sharedMaterial.SetVector("_UnscaledTime", new Vector4(time / 20f, time, time * 2, time * 3));
		_vrBoundsMesh.sharedMaterial.SetFloat("_DistortionStrength", _distortionIntensity);
		_vrBoundsMesh.sharedMaterial.SetFloat("_DistortionSpeed", _distortionSpeed);
		float influenceRadius = _boundsInfluenceRadius;
		// A negative radius is clamped to zero before it reaches the shader.
		if (influenceRadius < 0) influenceRadius = 0;
		_vrBoundsMesh.sharedMaterial.SetFloat("_InfluenceRadius", influenceRadius);
		_vrBoundsMesh.sharedMaterial.SetFloat("_FadeIntensity", _fadeIntensity);
	}

	private Transform GetHeadTransform()
	{
		// Outside edit mode this returns null, so _HeadPos is not updated in play mode.
		bool isEditMode = Application.isEditor && !Application.isPlaying;
		if (_editorDebug && _debugTransform == null)
		{
			GameObject tempGO = new GameObject();
			tempGO.transform.SetParent(this.gameObject.transform);
			tempGO.transform.localPosition = Vector3.zero;
			tempGO.transform.name = DebugHeadTransformName;
		}
		else if(_editorDebug == false && _debugTransform != null)
		{
			// DestroyImmediate is used because Destroy is not allowed in edit mode.
			DestroyImmediate(_debugTransform.gameObject);
		}
		
		if (_editorDebug)
		{
			if (isEditMode)
			{
				return _debugTransform;
			}
		}
		
		return null;
	}

	private void OnDrawGizmos()
	{
		if (_debugTransform != null)
		{
			var head = GetHeadTransform();
			Gizmos.DrawWireSphere(head.position, _boundsInfluenceRadius);

            DrawFrustum();
        }		
	}

    void DrawFrustum()
    {
    }
}
