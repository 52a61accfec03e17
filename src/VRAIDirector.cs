/*
 * Lets at most one enemy controller at a time take the attacking role when the scene has no
 * controller with the Offensive archetype, and frees that role once its holder dies.
 */
using UnityEngine;

public class VRAIDirector : MonoBehaviourSingleton<VRAIDirector> {
	// Fields
	private EvneTiaManager _aiManager;
	[Tooltip("Time needed to turn camper into offensive after there are no more offensives in the scene"), SerializeField]
	private float _timeBeforeTurningCamperIntoOffensive;
	private EvneTiaController _currentlyAttacking;
	
	// Methods
	private void Start() {
		this._aiManager = base.GetComponent<EvneTiaManager>();
	}

	private void Update() {
		if (this._currentlyAttacking != null && this._currentlyAttacking.IsDead) {
			this._currentlyAttacking = null;
		}
	}

	/// <summary>
	/// Offensives are counted only while the role is free. The caller gets true, and claims the
	/// role, when none exist and the role is free or already its own; in every other case the
	/// result is false.
	/// </summary>
	public bool OnlyCamperInScene(EvneTiaController controller) {
		int num = 0;
		if (this._currentlyAttacking == null) {
			for (int i = 0; i < this._aiManager.controllers.Count; i++) {
				EvneTiaController controller2 = this._aiManager.controllers[i];
				if (controller2.CurrentArchetype == AIArchetypeSelector.Offensive) {
					num++;
				}
			}
		}
		if (num == 0 && (this._currentlyAttacking == controller || this._currentlyAttacking == null)) {
			this._currentlyAttacking = controller;
			return true;
		}
		return (num > 0 || !(this._currentlyAttacking == controller)) && false;
	}
}
