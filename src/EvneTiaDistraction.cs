using UnityEngine;

/// <summary>
/// Registers itself with the manager for its whole lifetime, so EvneTiaManager.CURRENT must
/// already be set by the manager's Awake before this Start runs.
/// </summary>
public class EvneTiaDistraction : MonoBehaviour {
	public float distractionChance = 1f;
	public float distractionDistance = 5f;

    private void Start() {
		EvneTiaManager.CURRENT.RegisterDistraction(this);
	}

	private void OnDestroy() {
		EvneTiaManager.CURRENT.UnregisterDistraction(this);
	}

	void Update() {
	}
}
