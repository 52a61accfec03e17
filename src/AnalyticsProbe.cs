using UnityEngine;

/// <summary>
/// Has no behaviour; every method is empty.
/// </summary>
public class AnalyticsProbe : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}

	void ReportSystemSpecs()
	{
	}
}
