/*
 * Drives one AI enemy. Each Update evaluates a hand-built behaviour tree (on some frames only,
 * when many enemies exist), then ramps speed, turns the body, feeds the animator and updates
 * weapon alertness and guard. Tree leaves call the *Action wrappers, which go through
 * Behaviour.InvokeImplementedAction to one shared instance per Behaviour type. Those instances
 * hold no fields, so all per-enemy state lives on this controller. Movement steers a NavMeshAgent
 * toward the NavigationTarget transform and reserves environment probes through IsTaken. Brick
 * mode swaps the agent for a Rigidbody while the enemy is stunned. Sight results are cached per
 * target, and weapon pickup, drop, aim and stun write shared fields that the behaviours read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using SHNodeCanvas;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Awake, Update and the behaviours use _agent, NavigationTarget, _animator, aimTarget, weapon and
/// (with useDebugText) DebugTextMesh without null checks, so these inspector references must be
/// assigned on every non-mockup enemy.
/// </summary>
public class EvneTiaController : MonoBehaviour
{
	/// <summary>
	/// Type key of the Behaviour that is running now, or null when none is. Only
	/// InvokeImplementedAction changes it, so a fresh OnEnter happens whenever this is null or
	/// differs from the requested type.
	/// </summary>
	public Type CurrentBehavior { get; private set; }
	/// <summary>
	/// Shared by every controller: one instance per concrete Behaviour type. Any state a behaviour
	/// needs must therefore be kept on the controller it is given, not in fields of the behaviour.
	/// </summary>
	private static Dictionary<Type, Behaviour> _behaviours = new Dictionary<Type, Behaviour>();
	/// <summary>
	/// Static, so the reflection scan in SetupBehaviours runs once for the first Awake and is
	/// skipped for every later enemy.
	/// </summary>
	private static bool _staticSetup;

	/// <summary>
	/// Places all the instatiating of behaviours outside of the
	/// performance margin. Only one instance of each behaviour
	/// is ever initialized.
	/// </summary>
	private static void SetupBehaviours()
	{
		if (!_staticSetup)
		{
			// Reflection finds every concrete subclass of Behaviour in the assembly that declares
			// it, including the nested classes below. Activator.CreateInstance needs a public
			// parameterless constructor on each.
			var behaviourTypes = Assembly.GetAssembly(typeof(Behaviour)).GetTypes()
				.Where(
					myType =>
						myType.IsClass && !myType.IsAbstract &&
						myType.IsSubclassOf(typeof(Behaviour)));
			foreach (var behaviourType in behaviourTypes)
			{
				// Add would throw on a second insertion of the same type, which the _staticSetup
				// guard prevents.
				_behaviours.Add(behaviourType, (Behaviour)Activator.CreateInstance(behaviourType));
			}

			_staticSetup = true;
		}
	}

	/// <summary>
	/// Every *Action wrapper has this shape: it hands its Behaviour type and this controller to
	/// InvokeImplementedAction and returns Running, Success or Failure to the ImplementedAction
	/// leaf that called it.
	/// </summary>
	public NodeCanvas.Status PanicRunAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(PanicRunBehaviour), this);
	}

	public NodeCanvas.Status HideAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(HideBehaviour), this);
	}

	public NodeCanvas.Status StunnedAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(StunnedBehaviour), this);
	}

	public NodeCanvas.Status WanderAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(WanderBehaviour), this);
	}

	public NodeCanvas.Status WeaponPickupAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(WeaponPickupBehaviour), this);
	}

	public NodeCanvas.Status MeleeChaseAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(MeleeChaseBehaviour), this);
	}

	public NodeCanvas.Status MeleeAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(MeleeAttackBehaviour), this);
	}

	public NodeCanvas.Status MeleeGunAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(MeleeGunAttackBehaviour), this);
	}

	public NodeCanvas.Status MeleeWeaponChaseAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(MeleeWeaponChaseBehaviour), this);
	}

	public NodeCanvas.Status MeleeWeaponAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(MeleeWeaponAttackBehaviour), this);
	}

	public NodeCanvas.Status SeekAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(SeekBehaviour), this);
	}

	public NodeCanvas.Status KeepDistanceToPlayerAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(KeepDistanceToPlayerBehaviour), this);
	}

	public NodeCanvas.Status GunAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(GunAttackBehaviour), this);
	}

	public NodeCanvas.Status GunChargeAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(GunChargeBehaviour), this);
	}

	public NodeCanvas.Status DefensiveGunAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(DefensiveGunAttackBehaviour), this);
	}

	public NodeCanvas.Status WalkToCampingPointAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(WalkToCampingPointBehaviour), this);
	}

	public NodeCanvas.Status GoToCampingPointAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(GoToCampingPointBehaviour), this);
	}

	public NodeCanvas.Status StandStillAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(StandStillBehaviour), this);
	}

	public NodeCanvas.Status StandStillGunAttackAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(StandStillGunAttackBehaviour), this);
	}

	public NodeCanvas.Status StandStillGunAttackAction2()
	{
		return Behaviour.InvokeImplementedAction(typeof(StandStillGunAttackBehaviour2), this);
	}

	public NodeCanvas.Status AimAtPlayerAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(AimAtPlayerBehaviour), this);
	}

	public NodeCanvas.Status AimBelowPlayerAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(AimBelowPlayerBehaviour), this);
	}

	/// <summary>
	/// aimTransform is stored before the invoke so that AimBehaviour's OnEnter and OnRun can read
	/// it. Because it is written on every tick, the aim point can move while the behaviour keeps
	/// running.
	/// </summary>
	public NodeCanvas.Status AimAction(Transform transform)
	{
		aimTransform = transform;
		return Behaviour.InvokeImplementedAction(typeof (AimBehaviour), this);
	}

	public NodeCanvas.Status AimAndWaitAction(Transform transform)
	{
		aimTransform = transform;
		return Behaviour.InvokeImplementedAction(typeof (AimAndWaitBehaviour), this);
	}

	public NodeCanvas.Status SingleShotAction(Transform transform)
	{
		aimTransform = transform;
		return Behaviour.InvokeImplementedAction(typeof (SingleShotBehaviour), this);
	}

	public NodeCanvas.Status HackerAction(Transform lookAt)
	{
		HackerLookAt = lookAt;
		return Behaviour.InvokeImplementedAction(typeof(HackerBehaviour), this);
	}

	/// <summary>
	/// customNavTargetTransform is read only by GoToPointBehaviour.OnEnter. Changing the target
	/// while that behaviour is already running has no effect until it is entered again.
	/// </summary>
	public NodeCanvas.Status GoToPointAction(Transform target)
	{
		customNavTargetTransform = target;
		return Behaviour.InvokeImplementedAction(typeof(GoToPointBehaviour), this);
	}

	public NodeCanvas.Status TurnRightAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(TurnRightBehaviour), this);
	}

	public NodeCanvas.Status TurnLeftAction()
	{
		return Behaviour.InvokeImplementedAction(typeof(TurnLeftBehaviour), this);
	}
    
    
	[Header("General")]
	public bool MOCKUP = false;
	public EvneTiaBody enemyBody;
	/// <summary>
	/// Static and shared by all enemies. SetPlayer fills it once from the object tagged "Player".
	/// </summary>
	public static Transform Player;

	/// <summary>
	/// Seeded randomly in Awake and then cycled 0,1,2 in Update, so enemies evaluate their trees on
	/// different frames. Example: a seed of 7 becomes 8 % 3 = 2 on the first Update, so evaluation
	/// falls on that enemy's second frame after it, not on the shared frame.
	/// </summary>
	private int frameCounter;

	private bool stopCheck = false;

	[Header("Animator")]
	public EvneTiaAnimator _animator;

	
	public delegate void PickupDelegate(EvneTiaWeapon wpn);
	/// <summary>
	/// The events wrap private delegate fields so that the nested Behaviour classes can invoke them
	/// directly. Stun, EndStun, StunnedBehaviour.OnExit, HideBehaviour.OnEnter and
	/// WeaponPickupBehaviour.OnExit invoke onStun, onStunEnd or onGrabEnd without a null check, so
	/// those need at least one subscriber.
	/// </summary>
	PickupDelegate onPickupWeapon;
	public event PickupDelegate OnPickupWeapon
	{
		add { onPickupWeapon += value; }
		remove { onPickupWeapon -= value; }
	}
	
	public delegate void AnimationEventDelegate();
	AnimationEventDelegate onStun;
	public event AnimationEventDelegate OnStun
	{
		add { onStun += value; }
		remove { onStun -= value; }
	}
	AnimationEventDelegate onKill;
	public event AnimationEventDelegate OnKill
	{
		add { onKill += value; }
		remove { onKill -= value; }
	}
	AnimationEventDelegate onStunEnd;
	public event AnimationEventDelegate OnStunEnd
	{
		add { onStunEnd += value; }
		remove { onStunEnd -= value; }
	}
	
	public delegate void DropWeaponEventDelegate(Pickup droppedweapon);
	DropWeaponEventDelegate onDropWeapon;
	public event DropWeaponEventDelegate OnDropWeapon
	{
		add { onDropWeapon += value; }
		remove { onDropWeapon -= value; }
	}
	
	public delegate void GrabDelegate(Transform target);
	GrabDelegate onGrab;
	public event GrabDelegate OnGrab
	{
		add { onGrab += value; }
		remove { onGrab -= value; }
	}
	GrabDelegate onGrabEnd;
	public event GrabDelegate OnGrabEnd
	{
		add { onGrabEnd += value; }
		remove { onGrabEnd -= value; }
	}
	
	public void Knee()
	{
		_animator.animator.SetTrigger("Knee");
	}
    
    /// <summary>
    /// The melee behaviours read these flags. They keep the attack going, and suppress
    /// re-triggering it, while a punch or hit animation is playing.
    /// </summary>
    public bool IsInHitAnim { get; set; }
	public bool IsInPunchAnim { get; set; }

	[Header("Navigation")]
	public NavMeshAgent _agent;
	public Transform NavigationTarget;
	public EnvironmentProbe CurrentProbe;
	public LayerMask groundLayers;
	/// <summary>
	/// When true, the next OptimalPointNavigation that finds a location moves there even if its
	/// utility is not higher. The flag is cleared after any call that finds a location.
	/// </summary>
	public bool RefreshNavigationTarget { get; set; }
	private NavMeshPath testPath;
	/// <summary>
	/// Set by GoToPlayer and DefensiveGunAttackBehaviour.OnEnter. It is consumed, and reset, by
	/// DefensiveGunAttackBehaviour.UpdateLocation.
	/// </summary>
	private bool forceNavPointReroll;
	/// <summary>
	/// Starts at 2 so the first call to the minimum-distance overload (threshold 0.5) forces a
	/// change. The default overload (threshold 2) does not, because 2 &gt; 2 is false.
	/// </summary>
	private float timeSinceLastNavTargetChange = 2.0f;
	private Transform customNavTargetTransform;

	private KeepDistanceToPlayerOption KDTPO = KeepDistanceToPlayerOption.None;
    
	/// <summary>
	/// One picker per enemy. Awake calls Init, and the Seek and gun behaviours call Reset before
	/// relying on it.
	/// </summary>
	public LocationPicker LocationPicker = new LocationPicker();
	
	[Header("Behaviours")]
	public Blackboard _blackboard;
	public BehaviourTreeOwner _treeowner;
	/// <summary>
	/// Root of the tree, built in Awake. SetAIArchetype, InjectSubTree and ResetScriptSubTree all
	/// search it by tag, so they need Awake to have run.
	/// </summary>
	private EvneTiaControllerNode BehaviourTree;
	private bool reevaluateNextFrame = false;
	
	[Header("Debug")]
	public TextMesh DebugTextMesh;
	public Transform DebugAgentVelocity;
	public Transform DebugAgentDesiredVelocity;
	public bool useDebugText = true;
	
    /// <summary>
    /// Drops any held probe and makes a fresh probe at the target with utility 1. A later
    /// OptimalPointNavigation only moves away if it finds a probe rated above 1, or is refreshed.
    /// The new probe is not marked taken.
    /// </summary>
    public void GoToPoint(Transform target)
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		CurrentProbe = new EnvironmentProbe(target.position);
		CurrentProbe.TacticalUtility = 1.0f;
		NavigationTarget.position = target.position;
		_agent.SetDestination(target.position);
	}
	
	/// <summary>
	/// Unless forced, the call becomes forced once the enemy has stood at its spot longer than
	/// stayInPlaceTime. The timer grows only while Standing and a location was found. It resets on
	/// every retarget and whenever nothing is found. A new point is accepted when there was no
	/// previous probe, its utility is higher, or a refresh was requested. The reservation then
	/// moves from the old probe to the new one and the enemy starts running.
	/// </summary>
	public void OptimalPointNavigation(bool forceChange = false, float stayInPlaceTime = 2.0f)
	{
		if (!forceChange)
		{
			forceChange = timeSinceLastNavTargetChange > stayInPlaceTime;
		}
		
		Vector3 optimalPoint = Vector3.zero;
		// PickGoodLocation may replace CurrentProbe through ref, so the old probe is kept here to
		// compare utilities and to release its reservation. Example: old utility 0.4 and new 0.6
		// means a retarget. Old 0.6 and new 0.4 means it stays unless RefreshNavigationTarget is
		// set.
		EnvironmentProbe prevProbe = CurrentProbe;
		
		bool foundOptimalLocation = LocationPicker.PickGoodLocation(transform.position, ref CurrentProbe, out optimalPoint, forceChange);
		if (foundOptimalLocation)
		{
			if (MovementType == Movement.Standing) timeSinceLastNavTargetChange += Time.deltaTime;
			
			if (prevProbe == null || prevProbe.TacticalUtility < CurrentProbe.TacticalUtility || RefreshNavigationTarget)
			{
				NavigationTarget.position = optimalPoint;
				_agent.SetDestination(NavigationTarget.position);
				
				if (prevProbe != null)
				{
					prevProbe.IsTaken = false;
				}
				CurrentProbe.IsTaken = true;
				
				SetMovement(Movement.Running);
				
				timeSinceLastNavTargetChange = 0.0f;
			}
			// Cleared after every found location, whether or not the target changed, so a refresh
			// request covers only one pick.
			RefreshNavigationTarget = false;
		}
		else
		{
			timeSinceLastNavTargetChange = 0.0f;
		}
	}
	
	public void ReleaseProbe()
	{
		if (CurrentProbe != null){
			CurrentProbe.IsTaken = false;
		}
	}
	
	/// <summary>
	/// Variant that keeps at least minimumDistance from the player's ground point and forces a
	/// change after 0.5 s. Its timer grows on every found location, regardless of movement. Unlike
	/// the other overload it leaves IsTaken flags and the movement type alone.
	/// </summary>
	public void OptimalPointNavigation(float minimumDistance, bool forceChange = false)
	{
		if (!forceChange)
		{
			forceChange = timeSinceLastNavTargetChange > 0.5f;
		}
		
		Vector3 optimalPoint = Vector3.zero;
		EnvironmentProbe prevProbe = CurrentProbe;
		
		bool foundOptimalLocation = LocationPicker.PickNearestGoodLocation(transform.position, ref CurrentProbe, minimumDistance, GetGroundPosition(EvneTiaController.Player.position), out optimalPoint, forceChange);
		if (foundOptimalLocation)
		{
			timeSinceLastNavTargetChange += Time.deltaTime;
			if (prevProbe == null || prevProbe.TacticalUtility < CurrentProbe.TacticalUtility)
			{
				NavigationTarget.position = optimalPoint;
				_agent.SetDestination(NavigationTarget.position);
			}
		}
		else
		{
			timeSinceLastNavTargetChange = 0.0f;
		}
	}
	
	/// <summary>
	/// The held probe is released first, so CurrentProbe stays null while walking. A new random
	/// point is drawn only once the current target is reached within the 2-unit default. Otherwise
	/// the existing destination is issued again.
	/// </summary>
	public void RandomNavPointNavigation()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		if (ReachedTransform(NavigationTarget))
		{
			NavigationTarget.position = AIEnvironment.Instance.PickRandomLocation(transform.position, out CurrentProbe);
		}
		_agent.SetDestination(NavigationTarget.position);
	}

	/// <summary>
	/// Also zeroes the old probe's TacticalUtility before letting it go. A new random point is
	/// always picked, whether or not the old one was reached.
	/// </summary>
	public void RandomNavPointNavigationForcedReroll()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe.TacticalUtility = 0.0f;
			CurrentProbe = null;
		}
		NavigationTarget.position = AIEnvironment.Instance.PickRandomLocation(transform.position, out CurrentProbe);
		_agent.SetDestination(NavigationTarget.position);
	}
	
	public void RandomWorstNavPointNavigation()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		NavigationTarget.position = AIEnvironment.Instance.PickWorstLocation(transform.position, out CurrentProbe, 0.1f, 3.0f);
		_agent.SetDestination(NavigationTarget.position);
	}
	
	/// <summary>
	/// Direction is the unit vector away from the player plus a random offset from the unit circle
	/// on x/z, scaled by 3. Example: player due west gives away=(1,0,0); a random (0,0.5) gives a
	/// target 3 units east and 1.5 north. The point is not sampled onto the NavMesh.
	/// </summary>
	public void GetAwayFromPlayer()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		Vector3 randomVectorAway = (transform.position - Player.transform.position).normalized * 1.0f;
		
		Vector2 random1 = UnityEngine.Random.insideUnitCircle;
		randomVectorAway = new Vector3(randomVectorAway.x + random1.x, randomVectorAway.y, randomVectorAway.z + random1.y);
		
		NavigationTarget.position = transform.position + (randomVectorAway) * 3.0f;
		_agent.SetDestination(NavigationTarget.position);
	}
	
	public bool ReachedGameObject(GameObject destination)
	{
		return Vector3.Distance(transform.position, destination.transform.position) < 3.0f;
	}
	
	/// <summary>
	/// Reached means a horizontal distance under `distance` and a height gap under 1. Example: 1.5
	/// apart horizontally but 1.2 apart vertically returns false with the default 2, which keeps a
	/// target on another floor from counting.
	/// </summary>
	public bool ReachedTransform(Transform destination, float distance = 2.0f)
	{
		Vector3 pos1 = transform.position;
		Vector3 pos2 = destination.position;
		
		float dy = Mathf.Abs(pos1.y - pos2.y);
		
		pos1.y = 0;
		pos2.y = 0;
		
		return Vector3.Distance(pos1, pos2) < distance && dy < 1.0f;
	}
	
	public bool ReachedPoint(Vector3 destination, float distance = 0.2f)
	{
		return Vector3.Distance(transform.position, destination) < distance;
	}
	
	public bool ReachedCurrentNavigationTarget()
	{
		return ReachedTransform(NavigationTarget);
	}
	
	public bool ReachedCurrentNavigationTarget(float distance)
	{
		return ReachedTransform(NavigationTarget, distance);
	}
	
	public void SetNavigationTarget(Vector3 target)
	{
		NavigationTarget.position = target;
		_agent.SetDestination(target);
	}
	
	public void DrawAgentPath()
	{
	}
	
	/// <summary>
	/// Draws editor debug lines between consecutive corners. Paths with fewer than two corners draw
	/// nothing.
	/// </summary>
	public void DrawPath(NavMeshPath path, Color col)
	{
		for (int i = 0; i < path.corners.Length - 1; i++)
		{
			Debug.DrawLine(path.corners[i], path.corners[i+1], col);
		}
	}
	
	protected const float crossVecTimeMin = 2.0f;
	protected const float crossVecTimeMax = 5.0f;
	
	/// <summary>
	/// Either up or down. Crossing the flat away-from-player vector with it gives a sideways
	/// direction, and flipping y reverses which way the enemy circles. crossVecSwitchTime starts at
	/// 0, so the first UpdateCrossVec call flips it at once and picks a 2–5 s interval.
	/// </summary>
	protected Vector3 crossVec = Vector3.up;
	protected float crossVecElapsedTime;
	protected float crossVecSwitchTime;
	/// <summary>
	/// Steps one unit sideways around the player. Example: away vector (1,0,0) crossed with up
	/// gives (0,0,1). The step must land on the NavMesh within 0.25. If not, the circling direction
	/// flips and one retry is made. If both fail, the destination becomes the enemy's own position
	/// and the movement type is left unchanged.
	/// </summary>
	public void GoAroundPlayer()
	{
		Vector3 vec = transform.position - Player.position;
		vec.y = 0;
		vec.Normalize();
	 	Vector3 goTo = Vector3.Cross(vec, crossVec);
	 	NavMeshHit hit = new NavMeshHit();
		bool success = NavMesh.SamplePosition(transform.position + goTo, out hit, 0.25f, NavMesh.AllAreas);
		
		if (!success)
		{
			crossVec.y = -crossVec.y;
			crossVecElapsedTime = 0.0f;
			goTo = Vector3.Cross(vec, crossVec);
			success = NavMesh.SamplePosition(transform.position + goTo, out hit, 0.25f, NavMesh.AllAreas);
			if (!success)
			{
				hit.position = transform.position;
			}
		}
		
		if (success)
		{
			SetMovement(Movement.Running);
		}

		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		NavigationTarget.position = hit.position;
		
		_agent.SetDestination(NavigationTarget.position);
	}
	
	private float elapsedStandingTime = 0f;
	private float standingTime = 0f;
	
	/// <summary>
	/// Player transform lowered by 1.6 on y. GoToPlayer and GoAwayFromPlayer use this, while most
	/// other checks use the raw Player position.
	/// </summary>
	public Vector3 PlayerPosition
	{
		get { return Player.position - new Vector3(0, 1.6f, 0); }
	}
	
	/// <summary>
	/// With a path of two or more corners, returns the point `distance` back from the last corner
	/// toward the one before it. Example: corners …(0,0,4),(0,0,10) with distance 0.5 give
	/// (0,0,9.5). With no usable path it instead extends pos away from the agent by `distance`.
	/// </summary>
	Vector3 GetDesiredPosition(Vector3 pos, float distance = 0.5f)
	{
		NavMeshPath p = new NavMeshPath();
		NavMesh.CalculatePath(_agent.transform.position, pos, NavMesh.AllAreas, p);
		
		if (p.corners.Length >= 2) {
			Vector3 a = p.corners[p.corners.Length - 1];
			Vector3 a2 = p.corners[p.corners.Length - 2];
			Vector3 final = a + (a2-a).normalized * distance;
			
			return final;
		}
		return pos + (pos - _agent.transform.position).normalized * distance;
	}
	
	/// <summary>
	/// Approach point: PlayerPosition moved ApproachDistance toward the agent, pulled 0.5 back
	/// along the path, then snapped to the NavMesh within 0.5. Example: agent at the origin and
	/// player at (10,1.6,0) give (9.7,0,0), then about (9.2,0,0) on a straight path.
	/// </summary>
	public void GoToPlayer()
	{
		if (OmniVRSubScene.Pause)
		{
			return;
		}
	
		NavMeshHit hit = new NavMeshHit();
		
		Vector3 vectorToPlayer = PlayerPosition - _agent.transform.position ;
		Vector3 posCorrected = _agent.transform.position + vectorToPlayer.normalized * (vectorToPlayer.magnitude - this.ApproachDistance);
		
		bool hasPlayerPosition = NavMesh.SamplePosition(GetDesiredPosition(posCorrected), out hit, 0.5f, NavMesh.AllAreas);
		
		Vector3 destination = hit.position;
		
		// Under 0.1 units of horizontal travel left means the enemy has arrived, so the agent
		// stops and the enemy stands.
		if (Vector3.Distance(new Vector3(destination.x,0,destination.z),
			new Vector3(_agent.transform.position.x,0,_agent.transform.position.z)) > 0.1f)
		{
			if (hasPlayerPosition)
			{
				// The destination is re-issued only when the sampled point changes, so calling
				// this every tick does not re-path the agent each frame.
				if (NavigationTarget.position != hit.position)
				{
					NavigationTarget.position = hit.position;
					_agent.SetDestination(NavigationTarget.position);
					forceNavPointReroll = true;
					SetMovement(Movement.Running);
					if (CurrentProbe != null)
					{
						CurrentProbe.IsTaken = false;
						CurrentProbe = null;
					}
				}
			}
			else
			{
				// No NavMesh point near the player, so the enemy falls back to a forced
				// tactical-point pick.
				OptimalPointNavigation(true, 2.0f);
			}
		}
		else
		{
			_agent.Stop();
			SetMovement(Movement.Standing);
		}
	}
	
	/// <summary>
	/// vec is not normalized, so its cross product has the same length and the sum points 45°
	/// between away and sideways. Example: vec (4,0,0) with up gives cross (0,0,4), sum (4,0,4),
	/// normalized (0.707,0,0.707): a one-unit diagonal step.
	/// </summary>
	public void GoAwayFromPlayer()
	{
		Vector3 vec = transform.position - PlayerPosition;
		vec.y = 0;
	 	Vector3 goTo = Vector3.Cross(vec, crossVec);
	 	goTo += vec;
	 	goTo.Normalize();
	 	NavigationTarget.position = transform.position + goTo;
		_agent.SetDestination(NavigationTarget.position);

		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
	}
	
	/// <summary>
	/// Sum of corner-to-corner segment lengths. It is 0 for a path with fewer than two corners, and
	/// it also measures partial paths.
	/// </summary>
	public static float GetPathLenght(NavMeshPath path)
	{
		float length = 0.0f;
		for (int i = 0; i < path.corners.Length - 1; i++)
		{
			length += (path.corners[i] - path.corners[i+1]).magnitude;
		}
		return length;
	}
	
	
	public AIArchetypeSelector CurrentArchetype { get; private set; }
	
	/// <summary>
	/// Resets the whole root tree. CoreBT also ends in an InvokeMethod leaf bound to this, so a
	/// tick where nothing earlier succeeds resets the tree.
	/// </summary>
	public void ReevaluateBehaviourTree()
	{
		BehaviourTree.Reset();
	}
	
	public void ReevaluateBehaviourTreeNextFrame()
	{
		this.reevaluateNextFrame = true;
	}
	
	public EvneTiaControllerNode GetBehaviourTree()
	{
		return null;
	}
	
	/// <summary>
	/// The default EnemyOffensiveBT stays in place for any archetype the switch does not list. The
	/// chosen tree replaces the leaf tagged "Archetype" in the root. If that tag is not found, only
	/// CurrentArchetype changes.
	/// </summary>
	public void SetAIArchetype(AIArchetypeSelector aiArchetype)
	{

		EvneTiaControllerNode newAiTree = new EnemyOffensiveBT(this);
		
		this.CurrentArchetype = aiArchetype;
		
		switch(aiArchetype)
		{
			case AIArchetypeSelector.Offensive:
				newAiTree = new EnemyOffensiveBT(this);
				break;
			case AIArchetypeSelector.OffensiveBrawler:
				newAiTree = new EnemyBrawlerBT(this);
				break;
			case AIArchetypeSelector.Defensive:
				newAiTree = new EnemyDefensiveBT(this);
				break;
			case AIArchetypeSelector.Kamper:
				newAiTree = new EnemyCamperBT(this);
				break;
			case AIArchetypeSelector.KamperBrawler:
				newAiTree = new EnemyCamperBrawlerBT(this);
				break;
			case AIArchetypeSelector.KamperOffensive:
				newAiTree = new EnemyCamperOffensiveBT(this);
				break;
		}
		
		var archetypeNode = BehaviourTree.GetNodeWithTag("Archetype");
		if (archetypeNode != null)
		{
			archetypeNode.Replace(newAiTree);
		}
	}
	
	/// <summary>
	/// Parents the prefab under this enemy, adds a new BehaviourTreeOwner and Blackboard on every
	/// call (overwriting the fields), and wires them with the prefab's behaviour into the tree's
	/// NodeCanvasBehaviourTree slot. The prefab must carry a BehaviourTreeOwner.
	/// </summary>
	public void InjectSubTree(String tag, GameObject BTprefab)
	{
		BTprefab.transform.SetParent(this.gameObject.transform);
		BTprefab.transform.ResetLocalTransform();
		
		this._treeowner = this.gameObject.AddComponent<BehaviourTreeOwner>();
		this._blackboard = this.gameObject.AddComponent<Blackboard>();

		BehaviourTreeOwner newTreeOwner = BTprefab.GetComponent<BehaviourTreeOwner>();
		
		NodeCanvasBehaviourTree injectNode = BehaviourTree.GetNodeWithTag("NodeCanvasBehaviourTree") as NodeCanvasBehaviourTree;
		if (injectNode != null)
		{
			injectNode.BehaviourTreeOwner = this._treeowner;
			injectNode.Blackboard = this._blackboard;
			injectNode.BehaviourTree = newTreeOwner.behaviour;
		}
	}
	
	/// <summary>
	/// Removes the injected NodeCanvas node and resets the root. Stun calls this so a scripted
	/// subtree cannot override the stun reaction.
	/// </summary>
	public void ResetScriptSubTree()
	{
		NodeCanvasBehaviourTree injectNode = BehaviourTree.GetNodeWithTag("NodeCanvasBehaviourTree") as NodeCanvasBehaviourTree;
		if (injectNode != null)
		{
			injectNode.Remove();
		}
		BehaviourTree.Reset();
	}
	
	/// <summary>
	/// Running until CanSeePlayer (cone plus afterglow) succeeds. From then on IsAware is set and
	/// it returns Success.
	/// </summary>
	public NodeCanvas.Status WaitUntilSeePlayerBehaviour()
	{
		if (!CanSeePlayer())
		{
			return NodeCanvas.Status.Running;
		}
		else
		{
			IsAware = true;
		}
		return NodeCanvas.Status.Success;
	}
	
	public NodeCanvas.Status WaitUntilPlayerPicksWeapon()
	{
		// Awareness comes as soon as the player has no TakedownWeapon in its children. Once
		// IsAware is set, this keeps returning Success.
		if (EvneTiaController.Player.GetComponentInChildren<TakedownWeapon>() == null)
		{
			IsAware = true;
		}
		
		if (!IsAware)
		{
			return NodeCanvas.Status.Running;
		}
		return NodeCanvas.Status.Success;
	}
	
	public NodeCanvas.Status WaitUntilAwareBehaviour()
	{
		if (CanSeePlayer())
		{
			IsAware = true;
		}
		
		if (!IsAware)
		{
			return NodeCanvas.Status.Running;
		}
		return NodeCanvas.Status.Success;
	}
	
	public void ClearDebugText()
	{
		if (useDebugText)
		{
			DebugTextMesh.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Appends the upper-cased message, with a newline only when text is already present, so lines
	/// build up between ClearDebugText calls.
	/// </summary>
	public void AddDebugTextLine(string msg)
	{
		if (useDebugText)
		{
			if (DebugTextMesh.text.Length > 0)
			{
				DebugTextMesh.text += "\n";
			}
			DebugTextMesh.text += msg.ToUpper();
		}
	}
	
	public void ShowDebugText(string msg)
	{
		if (useDebugText)
		{
			DebugTextMesh.text = msg.ToUpper();
			DebugTextMesh.color = Color.red;
		}
	}
	
	public void ShowDebugText(string msg, Color col)
	{
		if (useDebugText)
		{
			DebugTextMesh.text = msg.ToUpper();
			DebugTextMesh.color = col;
		}
	}
	
	private void UpdateDebugTextRotation()
	{
		if (useDebugText)
		{
			// Looks at the point mirrored through the text from the player, so the mesh's forward
			// points away from the player. It searches by tag on every call.
			DebugTextMesh.transform.LookAt(2f * DebugTextMesh.transform.position - GameObject.FindWithTag("Player").transform.position);
		}
	}
	
	private void UpdateDebugTextContent()
	{
		ClearDebugText();
	}
	
	/// <summary>
	/// Runs only if something subscribed to OnPickupWeapon before Start. It announces the starting
	/// weapon, then zeroes both the weapon's pose and the animator's base pose in one chained
	/// assignment. A subscriber here requires weapon to be set.
	/// </summary>
	void Start()
	{
		if (onPickupWeapon != null)
		{
			onPickupWeapon.Invoke(weapon);
			
			weapon.transform.position = _animator.weaponBasePosition = Vector3.zero;
			weapon.transform.rotation = _animator.weaponBaseRotation = Quaternion.identity;
		}
	}
	
	private void Awake()
	{
		// Integer Range excludes 14, so the seed is 0–13. Update reduces it mod 3 to stagger tree
		// evaluation.
		frameCounter = UnityEngine.Random.Range(0, 14);
	
		// Must run before any *Action call, because InvokeImplementedAction looks behaviours up in
		// the static dictionary.
		SetupBehaviours();
		
		BehaviourTree = new CoreBT(this);
		
		// A tree owner assigned in the inspector is plugged into the same slot that InjectSubTree
		// fills at runtime.
		if (_treeowner != null)
		{
			NodeCanvasBehaviourTree injectNode = BehaviourTree.GetNodeWithTag("NodeCanvasBehaviourTree") as NodeCanvasBehaviourTree;
			if (injectNode != null)
			{
				injectNode.BehaviourTreeOwner = _treeowner;
				injectNode.Blackboard = _blackboard;
				injectNode.BehaviourTree = _treeowner.behaviour;
			}
		}
		
		if (MOCKUP)
		{
			Destroy(this);
			return;
		}

		SetPlayer();
		
		EvneTiaManager.CURRENT.RegisterController(this);
		
		// Taken out of the enemy's hierarchy so the target stays fixed in the world instead of
		// moving with the enemy. Remove and Kill therefore destroy it separately.
		NavigationTarget.parent = Folders.AI;
		
		// Agent rotation is off because UpdateBodyFocus sets the yaw every frame from
		// bodyRotation.
		_agent.updateRotation = false;
		SetBodyFocusToForward();
		
		// Seeded from the spawn yaw. UpdateBodyFocus writes Euler(0, bodyRotation, 0) every frame,
		// so a zero seed would snap every enemy to face +z.
		bodyRotation = transform.eulerAngles.y;
		
		if (isActiveAndEnabled)
		{
			DisableBrickMode();
		}
		
		IsInHitAnim = false;
		IsAiming = false;
		
		// Assignment, not +=, so this replaces any handler already there. The animation callback
		// finishes a grab by calling OnWeaponPicked.
		_animator.OnWeaponPickedEvent = OnWeaponPicked;
		
		LocationPicker.Init();
		
		if (!useDebugText && DebugTextMesh != null)
		{
			DebugTextMesh.gameObject.SetActive(false);
		}
		
		// The aim target and the enemy itself are reparented to the AI folder. OnDestroy must
		// therefore clean up aimTarget, because it no longer dies with the enemy.
		aimTarget.SetParent(Folders.AI);
		transform.SetParent(Folders.AI);
	}
	
	public void SetArmorPreset(string armorPreset)
	{
		gameObject.GetComponentInChildren<BodyMeshCutter>().SetArmorPreset(EvneTiaManager.CURRENT.GetArmorPreset(armorPreset));
	}
	
	/// <summary>
	/// These helpers can live outside the enemy's hierarchy, so they are destroyed explicitly or
	/// they would be left behind.
	/// </summary>
	void OnDestroy()
	{
		if (animationAimTarget != null)
		{
			Destroy(animationAimTarget.gameObject);
		}
		if (aimTarget != null)
		{		
			Destroy(aimTarget.gameObject);
		}
		if (LookAtTargetFollower != null)
		{
			Destroy(LookAtTargetFollower);
		}
	}
	
	/// <summary>
	/// Only non-brick enemies touch the agent. Brick mode already disabled it and expects to
	/// re-enable it itself.
	/// </summary>
	public void OnScenePaused()
	{
		if (!IsBrick){
			if (_agent != null){
				_agent.enabled = false;
			}
		}
	}
	
	public void OnSceneResumed()
	{
		if (!IsBrick){
			if (_agent != null){
				_agent.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Per-frame order: movement state from agent or rigidbody, optional tree evaluation, then
	/// alertness, speed, body turn, animator blend, guard and a sight refresh. Tree decisions made
	/// this frame are therefore applied in the same frame.
	/// </summary>
	private void Update()
	{
		if (OmniVRSubScene.Pause)
		{
			return;
		}
		
		frameCounter++;
		frameCounter %= 3;
		
		if (!IsBrick)
		{
			if (!_agent.pathPending)
			{
				// Arrived with no path left means the enemy stops instantly: speed is zeroed here
				// instead of ramping down through SetSpeed.
				if (_agent.isOnNavMesh && _agent.remainingDistance <= _agent.stoppingDistance)
				{
					if (!_agent.hasPath)
					{
						SetMovement(Movement.Standing);
						DesiredSpeed = 0.0f;
						Speed = 0.0f;
						AccelerationSign = 0.0f;
						UpdateSpeed();
					}
				}
			}
		}
		else
		{
			// In brick mode the movement type follows the clamped planar rigidbody velocity, so
			// the animator shows walking while sliding.
			if (GetCurrentVelocity().magnitude < 0.01f)
			{
				SetMovement(Movement.Standing);
			}
			else
			{
				SetMovement(Movement.Walking);
			}
		}
		
		// The tree runs every third frame, on the first Update, when the enemy count is at or
		// below MaxNumberOfHighQualityAI, or when this is the enemy closest to the player.
		// Example: 10 enemies with a limit of 4 means a distant enemy thinks on one frame in
		// three.
		if (frameCounter == 0 || firstUpdate || EvneTiaManager.CURRENT.controllers.Count <= EvneTiaManager.CURRENT.MaxNumberOfHighQualityAI || EvneTiaManager.CURRENT.GetClosestEnemy(EvneTiaController.Player.position) == this)
		{
			BehaviourTree.Evaluate();
		}

		UpdateAlertness();
		UpdateSpeed();
		UpdateBodyFocus();
		UpdateMovement();
		UpdateGuard();
		// Called for its side effect: it refreshes or decays the sight afterglow every frame, even
		// when no behaviour asks.
		CanSeePlayer();
		DynamicCollisionWithPlayer();

		// Cleared at the end of each Update, so GetLastDroppedWeapon reports only drops made by
		// tree code during this frame.
		LastDroppedWeapon = null;
		
		// Keeps the aim point 10 units ahead as the body turns, until SetAimTarget is called with
		// a real target.
		if (keepAimTargetForward)
		{
			SetAimTargetForward();
		}
		
		firstUpdate = false;
	}
	
	private bool firstUpdate = true;
	
	[Header("Dead")]
	public bool IsDead = false;
	public bool DeathInevitable;
	public float NotDeadlyTimer = 0;
	public GameObject ghostPrefab;

	/// <summary>
	/// Releases the probe and unregisters before destroying. NavigationTarget lives elsewhere in
	/// the hierarchy and is destroyed on its own. Destroy(enemyBody) removes only that component.
	/// </summary>
	public void Remove()
	{
		ReleaseProbe();
		EvneTiaManager.CURRENT.UnregisterController(this);
		Destroy(gameObject);
		Destroy(NavigationTarget.gameObject);
		Destroy(enemyBody);
	}
	
	[Header("Movement")]
	public float WalkingSpeed = 2.0f;
	public float RunningSpeed = 5.0f;
	public float Acceleration = 1.0f;
	public float ApproachDistance = 0.3f;
	
	public float BodyRotationSpeed = 90.0f;
	
	private Vector3 lastVelocity = Vector3.forward;
	private Vector3 frozenDirection = Vector3.forward;
	
	/// <summary>
	/// AccelerationSign is +1, -1 or 0, the direction UpdateSpeed ramps Speed toward DesiredSpeed,
	/// at Acceleration units per second.
	/// </summary>
	protected float AccelerationSign = 1.0f;
	protected float DesiredSpeed = 0.0f;
	protected float Speed = 0.0f;

	public bool standStillWhileShooting = false;
	public bool StandStillWhileShooting()
	{
		return standStillWhileShooting;
	}
	
	/// <summary>
	/// Standing, and any type not listed, gives 0. UpdateMovement uses that to send a zero blend
	/// speed.
	/// </summary>
	public float GetMovementMaxSpeed()
	{
		float maxSpeed = 0.0f;
		switch (MovementType)
		{
			case Movement.Walking:
				maxSpeed = WalkingSpeed;
				break;
			case Movement.Running:
				maxSpeed = RunningSpeed;
				break;
		}
		return maxSpeed;
	}
	
	public void InstantAttack()
	{
		weapon.SetAttackReady();
		weapon.Attack(aimTarget.position);
	}
	
	public enum Movement
	{
		Standing,
		Walking,
		Running,
	}
	
	public Movement MovementType;
	
	/// <summary>
	/// Only sets a goal. Speed ramps there through UpdateSpeed. Example: from 0 to RunningSpeed 5
	/// with Acceleration 1 takes about 5 s.
	/// </summary>
	public void SetMovement(Movement movement)
	{
		MovementType = movement;
		SetSpeed(GetMovementMaxSpeed(), 0.2f);
	}
	
	protected void SetSpeed(float speed, float duration = 0.2f)
	{
		DesiredSpeed = speed;
		// Sign is 0 when already at the target, so UpdateSpeed leaves Speed alone.
		AccelerationSign = (DesiredSpeed == Speed) ? 0.0f : ((Speed < DesiredSpeed) ? 1.0f : -1.0f);
	}
	
	/// <summary>
	/// Casts 15 units down from 0.2 above the point, on groundLayers only. A miss returns a point
	/// 1999 below, so any distance check against the result fails. Example: IsGrounded on a point
	/// 0.05 above the floor gets a hit 0.05 away and passes with the 0.1 margin.
	/// </summary>
	public Vector3 GetGroundPosition (Vector3 position)
	{
		RaycastHit hit;
		if(UnityEngine.Physics.Raycast((position + Vector3.up * 0.2f), -Vector3.up, out hit, 15f, groundLayers)) {
			return hit.point;
		}
		return position - Vector3.up * 1999f;
	}
	
	public bool IsGrounded(Vector3 position, float margin = 0.1f)
	{
		return Vector3.Distance(GetGroundPosition(position), position) < margin;
	}
	
	/// <summary>
	/// Releases the probe and sends the agent to its own position, which brings it to a halt.
	/// </summary>
	public void Stop()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		NavigationTarget.position = transform.position;
		_agent.SetDestination(NavigationTarget.position);
	}
	
	public void UpdateCrossVec ()
	{
		crossVecElapsedTime += Time.deltaTime;
		if (crossVecElapsedTime > crossVecSwitchTime)
		{
			crossVecSwitchTime = UnityEngine.Random.Range(crossVecTimeMin, crossVecTimeMax);
			crossVecElapsedTime = 0.0f;
			crossVec.y = -crossVec.y;
		}
	}
	
	private float GetSpeedModified(float speed)
	{
		float modifiedSpeed = speed;
		
		return modifiedSpeed;
	}
	
	public Vector3 GetVelocity()
	{
		return lastVelocity;
	}
	
	/// <summary>
	/// Ramps Speed by Acceleration·deltaTime and clamps it at DesiredSpeed, so it never overshoots.
	/// Example: Speed 4.99, DesiredSpeed 5, step 0.02 gives exactly 5 and the sign drops to 0.
	/// </summary>
	void UpdateSpeed ()
	{
		if (!IsBrick)
		{
			if (AccelerationSign > 0.0f)
			{
				Speed += Acceleration * Time.deltaTime;
				if (Speed >= DesiredSpeed)
				{
					Speed = DesiredSpeed;
					AccelerationSign = 0.0f;
				}
			}
			else if (AccelerationSign < 0.0f)
			{
				Speed -= Acceleration * Time.deltaTime;
				if (Speed <= DesiredSpeed)
				{
					Speed = DesiredSpeed;
					AccelerationSign = 0.0f;
				}
			}
			
			// agent.speed caps how fast the NavMeshAgent moves, so the ramp here limits its
			// motion.
			_agent.speed = Speed;
			
			// lastVelocity keeps the last non-zero velocity. When stopped, facing still has a direction to
			// use.
			if (_agent.velocity != Vector3.zero)
			{
				lastVelocity = _agent.velocity;
			}
		}
		else
		{
			if (_rigidbody.velocity != Vector3.zero)
			{
				lastVelocity = _rigidbody.velocity;
			}
		}
	}
	
	/// <summary>
	/// Planar x/z velocity. In brick mode each axis is clamped to ±WalkingSpeed. Example: rigidbody
	/// (3,0,-1) with WalkingSpeed 2 gives (2,-1).
	/// </summary>
	public Vector2 GetCurrentVelocity(bool brickModeClamp = false)
	{
		Vector2 velocityFlat = Vector2.zero;
		if (IsBrick)
		{
			velocityFlat.x = Mathf.Clamp(_rigidbody.velocity.x, -WalkingSpeed, WalkingSpeed);
			velocityFlat.y = Mathf.Clamp(_rigidbody.velocity.z, -WalkingSpeed, WalkingSpeed);
		}
		else
		{
			velocityFlat.x = _agent.velocity.x;
			velocityFlat.y = _agent.velocity.z;
		}
		
		return velocityFlat;
	}
	
	
	[Header("Brick Mode")]
    public GameObject _brick;
	public Rigidbody _rigidbody;
	public CapsuleCollider _obstruction;
	public bool IsBrick = false;
	
	/// <summary>
	/// Order matters: the rigidbody takes the agent's desired velocity before the agent is
	/// disabled, so motion carries over. NavigationTarget is pinned to the current spot.
	/// </summary>
	public void EnableBrickMode()
	{
		IsBrick = true;
		_rigidbody.isKinematic = false;
		_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		_rigidbody.velocity = _agent.desiredVelocity;
		_agent.velocity = _rigidbody.velocity;
		_agent.enabled = false;
		_brick.SetActive(true);
		NavigationTarget.position = transform.position;
	}
	
	/// <summary>
	/// Re-enables the agent with a third of the rigidbody velocity and makes the rigidbody
	/// kinematic again. When _agent is set, _rigidbody must be set too. The final turn of
	/// _direction toward aimTarget is limited to 1999·deltaTime per axis vector.
	/// </summary>
	public void DisableBrickMode()
	{
		IsBrick = false;
		if (_agent != null)
		{
			_agent.enabled = true;
			_agent.velocity = _rigidbody.velocity / 3.0f;
		}
		if (_brick != null)
		{
			_brick.SetActive(false);
			_rigidbody.isKinematic = true;
			_rigidbody.interpolation = RigidbodyInterpolation.None;
		}
		RotateTransformTowards(_direction, aimTarget.position, 1999f, true);
	}
	
	/// <summary>
	/// Within 0.3 of the ground the enemy is snapped onto it. Anything farther, including no ground
	/// within the cast, counts as a fall. The velocity is captured before DisableBrickMode changes
	/// the rigidbody, then used for a directional death before the body is killed.
	/// </summary>
	public void UpdateBrickGrounding()
	{
		Vector3 grounded = GetGroundPosition(transform.position);
		
		if ((grounded - transform.position).magnitude < 0.3f)
		{
			transform.position = grounded;
		}
		else
		{
			Vector3 vel;
			if (IsBrick)
			{
				vel = _rigidbody.velocity;	
			}
			else
			{
				vel = Vector3.forward;
			}
            
			DisableBrickMode();
            
			// The slip-and-fall
			if (_animator != null)
			{
				CommentaryManager.RegisterAction(CommentedAction.tripped);
				_animator.KillDirectional(vel);
			}
			enemyBody.Kill();
		}
	}
	
	[Header("Body Focus")]
	public Transform _body;
	public Transform _direction;
	public Transform _bodyFocus;
    	
	public Transform DebugFocusPoint;
	
	/// <summary>
	/// Yaw in degrees that UpdateBodyFocus turns step by step and writes to transform.rotation
	/// every frame.
	/// </summary>
	private float bodyRotation = 0.0f;
	
	public float BodyRotation
	{
		get { return bodyRotation; }
		set { bodyRotation = value; }
	}
	
	public Transform Body
	{
		get { return _body; }
		set { _body = value; }
	}
	
	public void SetBodyFocus(Transform t)
	{
		_bodyFocus = t;
	}
	
	public void SetBodyFocusToPlayer()
	{
		SetBodyFocus(EvneTiaController.Player.transform);
	}
	
	/// <summary>
	/// Clears the focus and aims 10 ahead. SetAimTargetForward also sets keepAimTargetForward, so
	/// Update keeps the aim ahead as the body turns.
	/// </summary>
	public void SetBodyFocusToForward()
	{
		SetBodyFocus(null);
		SetAimTargetForward();
	}
	
	/// <summary>
	/// The per-axis shortest Euler difference from Magic is clamped as a vector to
	/// RotationSpeed·deltaTime, optionally has x zeroed, and is applied with Transform.Rotate in
	/// local space. Repeated calls converge toward the target.
	/// </summary>
	private void RotateTransformTowards(Transform T, Vector3 target, float RotationSpeed, bool ignoreVerticalRotation = false, bool lockXRotation = false)
	{
		Vector3 targetDir = target - T.transform.position;
		targetDir = targetDir.normalized;
		
		Vector3 targetEuler = Quaternion.LookRotation(targetDir, Vector3.up).eulerAngles;
    
		var maxRotationSpeed = RotationSpeed*Time.deltaTime;

		var targetRotation = Magic(T.rotation.eulerAngles, targetEuler);
		
		if (targetRotation.magnitude > maxRotationSpeed)
		{
			targetRotation = targetRotation.normalized * maxRotationSpeed;
		}
		
		if (lockXRotation)
		{
			targetRotation.x = 0;
		}
		
		T.Rotate(targetRotation);
	}
	
	/// <summary>
	/// Signed shortest difference per axis, in degrees. Example: from y 350 to y 10 gives -340,
	/// which wraps to +20. From 10 to 350 gives +340, which wraps to -20. Target angles above 360
	/// are reduced first.
	/// </summary>
	public Vector3 Magic(Vector3 from, Vector3 to)
	{
		if (to.x > 360)
		{
			to.x = to.x % 360;
		}
		if (to.y > 360)
		{
			to.y = to.y % 360;
		}
		if (to.z > 360)
		{
			to.z = to.z % 360;
		}
		
		Vector3 dif = to - from;
		if (Mathf.Abs(dif.x) > 180)
		{
			dif.x = (dif.x > 0 ? -(360 - Mathf.Abs(dif.x)) : (360 - Mathf.Abs(dif.x)));
		}
		if (Mathf.Abs(dif.y) > 180)
		{
			dif.y = (dif.y > 0 ? -(360 - Mathf.Abs(dif.y)) : (360 - Mathf.Abs(dif.y)));
		}
		if (Mathf.Abs(dif.z) > 180)
		{
			dif.z = (dif.z > 0 ? -(360 - Mathf.Abs(dif.z)) : (360 - Mathf.Abs(dif.z)));
		}
		
		return dif;
	}
	
	public Quaternion GetBodyRotation()
	{
		return Body.rotation;
	}
	
	public Vector3 GetBodyPosition()
	{
		return transform.position;
	}
	
	public Quaternion GetHeadRotation()
	{
		return _eyes.rotation;
	}
	
	/// <summary>
	/// Point the body should turn toward. With no explicit focus this is 5 m ahead along the
	/// current velocity, or along transform.forward when still. This also updates lastVelocity and moves the
	/// debug marker.
	/// </summary>
	public Vector3 GetBodyFocusPoint()
	{
		Vector3 t;
		if (_bodyFocus == null)
		{
			if (!IsBrick)
			{
				// While under NavMesh control a still agent resets lastVelocity to its forward. In brick mode
				// lastVelocity keeps its last non-zero value.
				lastVelocity = !(_agent.velocity != Vector3.zero) ? transform.forward : _agent.velocity;
			}
			else
			{
				if (_rigidbody.velocity != Vector3.zero)
				{
					lastVelocity = _rigidbody.velocity;
				}
			}
			
			if (lastVelocity.magnitude != 0.0f)
			{
				t = transform.position + lastVelocity.normalized * 5;
			}
			else
			{
				t = transform.position + transform.forward * 5;
			}
		}
		else
		{
			t = _bodyFocus.transform.position;
		}
		
		// DebugFocusPoint must be assigned, since it is moved on every call.
		DebugFocusPoint.transform.position = t;
		return t;
	}
	
	public void UpdateBodyFocus()
	{
		// The body turns only while moving faster than 0.01 and not in brick mode. Otherwise
		// bodyRotation holds.
		if (GetCurrentVelocity().magnitude > 0.01f && !IsBrick)
		{
			Vector3 currentTarget = GetBodyFocusPoint();
			Vector3 targetDir = currentTarget - transform.position;
			targetDir = targetDir.normalized;
			float targetYEuler = Quaternion.LookRotation(targetDir, Vector3.up).eulerAngles.y;
			float bodyTargetRotation = Magic(new Vector3(0, bodyRotation, 0), new Vector3(0, targetYEuler, 0)).y;
			float bodyTargetRotationSign = Mathf.Sign( bodyTargetRotation );
			float bodyTargetRotationMagnitude = Mathf.Abs(bodyTargetRotation);
			// Steps at most BodyRotationSpeed·deltaTime and never past the target. Example:
			// bodyRotation 0, target 100, speed 90, dt 0.5 gives clamp(45, -100, 100)·(+1) = 45.
			bodyRotation += Mathf.Clamp( BodyRotationSpeed*(Time.deltaTime) , -bodyTargetRotationMagnitude, bodyTargetRotationMagnitude)*bodyTargetRotationSign;
		}

		// Written every frame, so any other rotation of the root transform is overwritten here.
		transform.rotation = Quaternion.Euler(0, bodyRotation, 0);
	}
	
	
	private void UpdateMovement()
	{
		Vector2 moveDirection = GetCurrentVelocity();
		Vector2 direction = new Vector2(0f, 1f);
		Vector2 forward = new Vector2(transform.forward.x, transform.forward.z);
		
		
		// The angle between facing and velocity rotates (0,1) into a body-local direction for the
		// animator. Example: facing +z and moving +x gives angle π/2, sin -1, cos 0, so local
		// (1,0): strafing right.
		float angle = Mathf.Atan2(forward.y, forward.x) - Mathf.Atan2((moveDirection.normalized).y , (moveDirection.normalized).x);
		float sin = -Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		Vector2 localDirection = new Vector2(direction.x * cos - direction.y * sin, direction.y * cos + direction.x * sin);
		direction = localDirection.normalized;
		
		// A max speed of 0 (Standing) avoids dividing by zero and sends forward with zero speed.
		if (GetMovementMaxSpeed() == 0)
		{
			_animator.UpdateMovement(new Vector2(0f, 1f), 0, (int) MovementType);
		}
		else
		{
			_animator.UpdateMovement(new Vector2(direction.x, direction.y), moveDirection.magnitude / GetMovementMaxSpeed(), (int) MovementType);
		}
	}
	
	
	
	[Header("Sight")]
	public Transform _lookAtTarget;
	public Transform _eyes;
	public LayerMask eyesightLayerMask;
	/// <summary>
	/// Length of the sight sphere-cast. Anything beyond is never seen, even when unobstructed.
	/// </summary>
	public float sightDistance = 15.0f;
	public float SightAngle = 120.0f;
	/// <summary>
	/// Seconds of remembered sight left. It starts far negative so an enemy begins unsighted.
	/// CanSeePlayer refills it on sight and drains it otherwise.
	/// </summary>
	private float _currentCanSeeAfterGlow = -1000.5f;
	public float canSeeAfterGlowTime = 0.5f;
	public float LookSpeed = 360.0f; // Degrees / second
	public float CanSeeCacheRefreshTime = 0.25f;
	
	public bool IgnoreLookAtWeapon;

	public GameObject LookAtTargetFollower;
	
	/// <summary>
	/// Per-target sight results with the time they were computed. They are reused for
	/// CanSeeCacheRefreshTime seconds to limit sphere-casts.
	/// </summary>
	private Dictionary<Transform, CanSeeCacheData> CanSeeCache = new Dictionary<Transform, CanSeeCacheData>();
	
	public float AimHeight = 1.6f;
	public float MinimumAimDistance = 5.0f;
	public float AimSpeed = 50f;
	public bool IsAiming { get; set; }
	private Vector3 _CurrentShotSpreadOffset = Vector3.zero;
	public float Spread = 1f;
	public float stopAimingTime = 0.05f;
	
	private class CanSeeCacheData
	{
		public Transform Target;
		public bool Value = false;
		public float Time = 0f;
		
		public CanSeeCacheData(Transform target)
		{
			this.Target = target;
		}
	}
	
	private enum CanSeeCacheResult
	{
		True,
		False,
		RequiresUpdate
	}
	
	private enum KeepDistanceToPlayerOption
	{
		None,
		GoAwayFromPlayer,
		GoToPlayer,
		GoAroundPlayer
	}
	
	/// <summary>
	/// Keeps the aim at least MinimumAimDistance from a torso point AimHeight above the root.
	/// Example: a target 2 in front with the minimum 5 is pushed to 5 along the same line. Any
	/// explicit aim turns off keepAimTargetForward.
	/// </summary>
	public void SetAimTarget (Vector3 position)
	{
		if (transform == null)
		{
			return;
		}
		Vector3 torsoPosition = transform.position + new Vector3(0, AimHeight, 0);
		Vector3 diff = position - torsoPosition;
		if (diff.magnitude < MinimumAimDistance)
		{
			position = torsoPosition + diff.normalized * MinimumAimDistance;
		}
		aimTarget.position = position;
		
		keepAimTargetForward = false;
	}

	[Header("Aiming")]
	public Transform aimTarget;
	public Transform animationAimTarget;
	public bool standsStillWhileShooting;
	private Transform aimTransform;
	public AimTarget AimTargetComponent;
	protected bool keepAimTargetForward;
	/// <summary>
	/// Body part chosen by UpdateTargetReroll. SetAimTargetAtPlayer turns it into a world point.
	/// </summary>
	private AimTargetBodyPart currentlyAimedPlayersBodyPart;
	private const float rerollAimedBodyPartDelay = 1f;
	private float rerollAimedBodyPartTimer = 1f;
	protected bool usePredictiveAiming;
	
	/// <summary>
	/// Head uses the player transform, torso is 0.2 lower, and hands use the VR controller
	/// positions. With predictive aiming a gun leads by flight time. Example: 20 units away with
	/// projectileSpeed 40 is 0.5 s, so a player moving 2 units/s is led by 1. The current spread
	/// offset is added last.
	/// </summary>
	public void SetAimTargetAtPlayer()
	{
		Vector3 target = Vector3.zero;
		
		if (currentlyAimedPlayersBodyPart == AimTargetBodyPart.Head)
		{
			target = EvneTiaController.Player.position;
		}
		else if (currentlyAimedPlayersBodyPart == AimTargetBodyPart.Torso)
		{
			target = EvneTiaController.Player.position;
			target.y -= 0.2f;
		}
		else if (currentlyAimedPlayersBodyPart == AimTargetBodyPart.LeftHand)
		{
			target = VrTrackingSystem.Avatar.LeftController.transform.position;
		}
		else
		{
			target = VrTrackingSystem.Avatar.RightController.transform.position;
		}
		
		Vector3 predictedTarget = Vector3.zero;
		if (usePredictiveAiming)
		{
			Vector3 playerVelocity = MonoBehaviourSingleton<PlayerControllerBase>.Instance.GetEstimatedVelocity();
			predictedTarget = target + playerVelocity * Time.deltaTime;
			
			GunEvneTiaWeapon gunWeap = weapon as GunEvneTiaWeapon;
			if (gunWeap != null)
			{
				float projectilePathTime = (target - transform.position).magnitude / gunWeap.projectileSpeed;
				predictedTarget = target + playerVelocity * projectilePathTime;
			}
		}
		else
		{
			predictedTarget = target;
		}
		
		SetAimTarget(predictedTarget + _CurrentShotSpreadOffset);
	}
	
	public void SetAimTargetSlightlyBelowPlayer()
	{
		Vector3 target = EvneTiaController.Player.position;
		target.y -= 0.1f;
		SetAimTarget(target);
	}
	
	public void SetAimTargetForward()
	{
		SetAimTarget(transform.position + transform.forward*10f);
		keepAimTargetForward = true;
	}
	
	private void RerollShotSpreadOffset()
	{
		// New random offset inside a sphere of radius Spread, applied on the next
		// SetAimTargetAtPlayer.
		_CurrentShotSpreadOffset = Vector3.zero;
		_CurrentShotSpreadOffset += UnityEngine.Random.insideUnitSphere * Spread * (1f);
	}
	
	/// <summary>
	/// Lead time is flight time plus shootDelay. Example: 30 away at speed 60 with delay 0.1 gives
	/// 0.6 s of target motion.
	/// </summary>
	private Vector3 GetTargetPredictedPosition(Vector3 targetPosition, Vector3 targetVelocity, Vector3 shootingPosition, float projectileSpeed, float shootDelay)
	{
		float deltaTime = ((targetPosition - shootingPosition).magnitude / projectileSpeed) + shootDelay;
		Vector3 predictedPosition = targetPosition + targetVelocity * deltaTime;

		return predictedPosition;
	}
	
    public float GetAngleBetweenArmAndTarget()
    {
        return 0f;
    }
	
	float targetRerollWait;
	bool targetNeedsReroll = false;
	
	public float predictiveAimingChance = 0.5f;
	
	/// <summary>
	/// Every second the aimed body part is rerolled: head 50%, torso 25%, left hand 7.5%, right
	/// hand 17.5%. After RerollTarget it returns false for 0.05 s so GunAttack holds fire. It then
	/// rolls new spread and predictive aiming and re-aims. True means no reroll is pending.
	/// </summary>
	public bool UpdateTargetReroll()
	{
		rerollAimedBodyPartTimer -= Time.deltaTime;
		if (rerollAimedBodyPartTimer < 0.0f)
		{
			rerollAimedBodyPartTimer = rerollAimedBodyPartDelay;
			
			float random = UnityEngine.Random.value;
			
			if (random < 0.5f)
			{
				currentlyAimedPlayersBodyPart = AimTargetBodyPart.Head;
			}
			else if (random < 0.75f)
			{
				currentlyAimedPlayersBodyPart = AimTargetBodyPart.Torso;
			}
			else if (random < 0.825f)
			{
				currentlyAimedPlayersBodyPart = AimTargetBodyPart.LeftHand;
			}
			else
			{
				currentlyAimedPlayersBodyPart = AimTargetBodyPart.RightHand;
			}
		}
		
		if (targetNeedsReroll)
		{
			targetRerollWait -= Time.deltaTime;
			if (targetRerollWait < 0.0f)
			{
				RerollShotSpreadOffset();
				RefreshAimTarget();
				targetNeedsReroll = false;
				
				usePredictiveAiming = UnityEngine.Random.value < predictiveAimingChance;
			}
			return false;
		}
		return true;
	}
	
	public void RerollTarget()
	{
		targetNeedsReroll = true;
		targetRerollWait = 0.05f;
	}
	
	public void Aim()
	{
		IsAiming = true;
	}
	
	public void InstantAimAtTarget(GameObject target)
	{
		weapon.ForceMaxWeaponAlertness();
		SetAimTarget(target.transform.position);
		RotateTransformTowards(_direction, aimTarget.position, 1999f, true);
		RotateTransformTowards(Body, aimTarget.position, 1999f, true);
		RotateTransformTowards(_eyes, aimTarget.position + new Vector3(0,0,0), 1999f, false);
		_animator.ForceAimTarget(target.transform.position);
	}
	
	public void SetAimTargetAt(Vector3 position)
	{
		SetAimTarget(position);
	}
	
	public void RefreshAimTarget()
	{
		SetAimTargetAtPlayer();
	}
	
	/// <summary>
	/// Casts from the eyes to the gun muzzle against groundLayers. A blocked line clears the sight
	/// afterglow, so sight memory ends at once. Non-gun weapons always pass, but weapon must be
	/// set.
	/// </summary>
	public bool isWeaponInRightPosition()
	{
		GunEvneTiaWeapon gun = weapon.GetComponent<GunEvneTiaWeapon>();
		if (gun != null)
		{
			bool visibilityBlocked = UnityEngine.Physics.Raycast(_eyes.position, gun.bulletSpawnPoint.transform.position - _eyes.position, (gun.bulletSpawnPoint.transform.position - _eyes.position).magnitude, groundLayers);
			if (visibilityBlocked)
			{
				_currentCanSeeAfterGlow = -1f;
			}
			return !visibilityBlocked;
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Cone-limited sight. A hit refills the afterglow. A miss drains it by deltaTime on every
	/// call, so several calls in one frame drain it several times. Example: canSeeAfterGlowTime 0.5
	/// at 60 fps keeps this true about 30 single-call frames after sight is lost.
	/// </summary>
	public bool CanSeePlayer()
	{
		if (CanSeeTarget(EvneTiaController.Player, false))
		{
			_currentCanSeeAfterGlow = canSeeAfterGlowTime;
			return true;
		}
		_currentCanSeeAfterGlow -= Time.deltaTime;
		return _currentCanSeeAfterGlow > 0f;
	}
	
	/// <summary>
	/// Ignores the view cone and leaves the afterglow untouched. The cache is keyed by target only,
	/// so within CanSeeCacheRefreshTime this can return a result computed by a cone-limited call,
	/// and the reverse.
	/// </summary>
	public bool CanSeePlayer360()
	{
		if (CanSeeTarget(EvneTiaController.Player, true))
		{
			return true;
		}
		return _currentCanSeeAfterGlow > 0f;
		
	}
	
	public void ForceSeePlayer()
	{
		_currentCanSeeAfterGlow = canSeeAfterGlowTime;
	}
	
	/// <summary>
	/// A fresh check sphere-casts (radius 0.2) from the eyes toward the target. It drops the
	/// enemy's own colliders under Body and sorts the hits, since SphereCastAll returns them
	/// unordered. The nearest hit must be a collider on the target transform itself; a collider on
	/// a child does not count.
	/// </summary>
	public bool CanSeeTarget(Transform target, bool disregardSightAngle)
	{
		bool result = false;
		
		CanSeeCacheResult tempResult = CheckCanSeeCache(target);
		if (tempResult != CanSeeCacheResult.RequiresUpdate)
		{
			result = (tempResult == CanSeeCacheResult.True);
		}
		else
		{
			Vector3 direction = (target.position - _eyes.position);
			direction.Normalize();
			Ray ray = new Ray(_eyes.position, direction);
			
			List<Collider> ownColliders = new List<Collider>();
			ownColliders.AddRange(Body.GetComponentsInChildren<Collider>());
			
			RaycastHit[] allResultsArray = UnityEngine.Physics.SphereCastAll(ray, 0.2f, this.sightDistance, this.eyesightLayerMask);
			List<RaycastHit> allResults = allResultsArray.ToList();
			
			// The enemy's own body colliders would otherwise be the nearest hit and block every
			// check.
			allResults.RemoveAll(h => ownColliders.Any(col => col == h.collider));
			allResultsArray = allResults.ToArray();
			
			Array.Sort(allResultsArray, (h1, h2) => h1.distance.CompareTo(h2.distance) );
			
			if (allResultsArray.Length == 0)
			{
				result = false;
			}
			else
			{
				RaycastHit actualHit = allResultsArray[0];
						
				if (actualHit.collider != null && actualHit.collider.transform.GetInstanceID() == target.GetInstanceID())
				{
					if (!disregardSightAngle)
					{
						// A negative dot product (more than 90° off) fails before the angle test,
						// so SightAngle only narrows vision when it is below 90.
						float sightAngleCheck = Vector3.Dot(_eyes.transform.forward, direction);
						if (sightAngleCheck < 0.0f)
						{
							result = false;
						}
						else
						{
							float seeingAngle = Vector3.Angle(_eyes.transform.forward, direction);
							result = !(seeingAngle > SightAngle);
						}
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = false;
				}
			}
			UpdateCanSeeCache(target, result);
		}
		
		return result;
	}
	
	/// <summary>
	/// An unknown target gets a placeholder entry and forces a cast. Known entries older than
	/// CanSeeCacheRefreshTime, measured in time since level load, also force one.
	/// </summary>
	private CanSeeCacheResult CheckCanSeeCache(Transform target)
	{
		if (!CanSeeCache.ContainsKey(target))
		{
			CanSeeCache[target] = new CanSeeCacheData(target);
			return CanSeeCacheResult.RequiresUpdate;
		}
		CanSeeCacheData cacheData = CanSeeCache[target];
		if (Time.timeSinceLevelLoad - cacheData.Time > CanSeeCacheRefreshTime)
		{
			return CanSeeCacheResult.RequiresUpdate;
		}
		return cacheData.Value ? CanSeeCacheResult.True : CanSeeCacheResult.False;
	}
	
	private void UpdateCanSeeCache(Transform target, bool value)
	{
		CanSeeCacheData cacheData = null;
		if (!CanSeeCache.ContainsKey(target))
		{
			cacheData = new CanSeeCacheData(target);
			CanSeeCache[target] = cacheData;
		}
		else
		{
			cacheData = CanSeeCache[target];
		}
		
		cacheData.Value = value;
		cacheData.Time = Time.timeSinceLevelLoad;
	}
	
	public void StartLookingAt(Transform target)
	{
		_animator.LookAtIK.PushLookAtTarget(target);
	}
	
	public void StopLooking()
	{
		_animator.LookAtIK.StopLooking();
	}
	
	/// <summary>
	/// Flattens both directions to x/z. signedAngle is returned in radians as SHMath.SignedAngle
	/// gives it. The comparison converts to degrees, and callers use only the sign to pick a turn
	/// direction.
	/// </summary>
	public bool PlayerIsInFrontOfEnemy(float maxAngle, out float signedAngle)
	{		
		Vector3 dirToPlayer = (Player.position - transform.position);
		dirToPlayer.y = 0;
		dirToPlayer.Normalize();
		Vector3 enemyForward = transform.forward;
		enemyForward.y = 0;
		enemyForward.Normalize();
		
		bool inFront = false;
		float angle = SHMath.SignedAngle(dirToPlayer, enemyForward);
		if (Mathf.Abs(Mathf.Rad2Deg * angle) <= maxAngle)
		{
			inFront = true;
		}
		signedAngle = angle;
		return inFront;
	}
	
	[Header("Weapon Prefabs")]
	public GameObject PistolWeaponPrefab;
	public GameObject MeleeWeaponPrefab;
	public GameObject MeleeWWeaponPrefab;
	public GameObject KatanaWeaponPrefab;
	public GameObject ShotGunWeaponPrefab;
	public GameObject MachineGunWeaponPrefab;
	public GameObject CivilianWeaponPrefab;
	public GameObject UziWeaponPrefab;

	[Header("Weapon")]
	public EvneTiaWeapon weapon;
	public bool dropsEmptyWeapon;
	public float weaponSpeedMultiplier = 1f;
	
	private Pickup LastDroppedWeapon;
	public Pickup GetLastDroppedWeapon()
	{
		return LastDroppedWeapon;
	}
	
	public bool HasGunWeapon()
	{
		return weapon is GunEvneTiaWeapon;
	}
	
	/// <summary>
	/// Destroys the current weapon object. With autoPickupMelee it immediately re-arms with
	/// MeleeWeaponPrefab.
	/// </summary>
	public void RemoveWeapon(bool autoPickupMelee = false)
	{
		if (weapon != null)
		{
			Destroy(weapon.gameObject);
		}

		if (autoPickupMelee)
		{
			PickupWeapon(MeleeWeaponPrefab);
		}
	}
	
	/// <summary>
	/// Civilian weapons are never dropped, and melee weapons are not dropped but the drop event
	/// still fires. Guns are thrown toward the player with enemy colliders ignored, and emptied
	/// when dropsEmptyWeapon is set. removeFromTree is passed on as autoPickupMelee, so a true
	/// value re-arms the enemy with MeleeWeaponPrefab.
	/// </summary>
	public void DropWeapon(bool removeFromTree = true, bool stun = false, bool attachToEnemy = true, EvneTiaController controller = null)
	{
		// Any passed value is overridden here, so gun pickups always take the thrown path below.
		attachToEnemy = false;
		
		if (weapon is CivilianEvneTiaWeapon)
		{
			return;
		}
		
		if (weapon != null && !(weapon is MeleeEvneTiaWeapon))
		{
			Vector3 directionFromPlayer = Vector3.Normalize(MonoBehaviourSingleton<PlayerVR>.Instance.transform.position - transform.position);

			Collider[] enemyColliders = this.enemyBody.gameObject.GetComponentsInChildren<Collider>();
			LastDroppedWeapon = weapon.Drop(directionFromPlayer, _animator.transform.GetInstanceID(), enemyColliders, true);
			
			GunPickup gunPickup = LastDroppedWeapon.GetComponent<GunPickup>();
			if (gunPickup != null)
			{
				if (dropsEmptyWeapon)
				{
					gunPickup.ammoCount = 0;
				}
				if (attachToEnemy)
				{
					EvneTiaBodyPart part = weapon.GetComponentInParent<EvneTiaBodyPart>();
					if (part.BodyPartMeshCutter != null && part.BodyPartMeshCutter.GetComponent<SkinnedMeshRenderer>().enabled)
					{
						gunPickup.AttachToEnemy(this.weapon.transform.parent,
							weapon.transform.position, weapon.transform.rotation, stun ? 0.05f : 0.085f);
						if (stun)
						{
							gunPickup.OverrideDetachVelocity = true;
							Vector3 torque = UnityEngine.Random.onUnitSphere;
							torque.z = 0f;
							gunPickup.DetachAngularVelocityOverride = torque.normalized * 10f;
							gunPickup.DetachVelocityOverride = Body.forward;
							gunPickup.DetachVelocityOverride = new Vector3(gunPickup.DetachVelocityOverride.x, 0.75f, gunPickup.DetachVelocityOverride.z).normalized;
							gunPickup.DetachVelocityOverride *= UnityEngine.Random.Range(3.5f, 7f);
						}
					}
				}
				else
				{
					Rigidbody rigidbody = gunPickup.GetComponent<Rigidbody>();
					if (rigidbody != null)
					{
						// Throw direction: unit vector toward the player, plus 0.6 up and 0.1 of
						// random noise, renormalized and given speed 5, with a random torque for
						// tumbling.
						Vector3 velocity = MonoBehaviourSingleton<PlayerVR>.Instance.transform.position - rigidbody.transform.position;
						velocity.Normalize();
						velocity += Vector3.up * 0.6f;
						velocity += UnityEngine.Random.onUnitSphere * 0.1f;
						velocity.Normalize();
						
						rigidbody.velocity = velocity.normalized * 5.0f;
						rigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * 5000.0f, ForceMode.Force);
					}
				}
			}
			
			RemoveWeapon(removeFromTree);
		}
		
		if (onDropWeapon != null)
		{
			onDropWeapon.Invoke(LastDroppedWeapon);
		}	
	}

	public void GoldifyBullets()
	{
		foreach (Bullet bullet in GameObject.FindObjectsOfType<Bullet>())
		{
			// Swaps the material on every Bullet in the scene. Each must have a MeshRenderer.
			bullet.GetComponent<MeshRenderer>().material = MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.GoldenBulletMaterial;
		}
	}
	
	public void InstantDetachPickups()
	{
		GunPickup[] pickups = this.GetComponentsInChildren<GunPickup>();
        
		for (int i = 0; i < pickups.Length; i++)
		{
			if (pickups[i].IsAttachedToEnemy)
			{
				pickups[i].DetachFromEnemy();
			}
		}
	}
	
	/// <summary>
	/// Replaces the weapon with a new instance of the prefab, placed at the pickup's pose or the
	/// enemy's position. The knife flag is copied from a MeleePickup, Setup runs, then listeners
	/// are told. The pose is applied again afterwards because Setup and listeners may have moved
	/// it.
	/// </summary>
	public void PickupWeapon(GameObject enemyWeaponPrefab, Pickup weaponPickup = null, bool startRecording = true, bool isMelee = false)
	{
		RemoveWeapon(false);

		var newWeaponGameObject = Instantiate(enemyWeaponPrefab);

		if (weaponPickup != null)
		{
			newWeaponGameObject.transform.position = weaponPickup.transform.position;
			newWeaponGameObject.transform.rotation = weaponPickup.transform.rotation;
		}
		else
		{
			newWeaponGameObject.transform.localPosition = transform.position;
			newWeaponGameObject.transform.localRotation = Quaternion.identity;
		}
		
		weapon = newWeaponGameObject.gameObject.GetComponent<EvneTiaWeapon>();
		
		weapon.WeaponSpeedMultiplier = this.weaponSpeedMultiplier;
		
		if (isMelee && weaponPickup != null)
		{
			MeleePickup melee = weaponPickup.GetComponent<MeleePickup>();
			weapon.isKnife = melee.isKnife;
		}

            
            if (AlwaysAlert)
            {
                weapon.ForceMaxWeaponAlertness();
                SetAimTargetAtPlayer();
            }
		
		weapon.Setup(weaponPickup, this);

		if (onPickupWeapon != null)
		{
			onPickupWeapon.Invoke(weapon);
		}
		
		if (weaponPickup != null)
		{
			weapon.transform.position = weaponPickup.transform.position;
			weapon.transform.rotation = weaponPickup.transform.rotation;
		}
		else
		{
			weapon.transform.position = transform.position;
			weapon.transform.rotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Needs a GunPickup on the object. A usable pickup turns into the enemy's weapon: its object
	/// is hidden and only the Pickup component is destroyed. A destroyOnEnemyPickup pickup is
	/// destroyed outright and returns false, and an inactive one is left alone.
	/// </summary>
	public bool PickupWeaponPickup(Pickup weaponPickup)
	{
		bool pickedup = false;
		
		GunPickup gunPickup = weaponPickup.GetComponent<GunPickup>();
		
		if (gunPickup.isActiveAndEnabled && !gunPickup.destroyOnEnemyPickup)
		{
			Rigidbody rigidbody = weaponPickup.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				rigidbody.isKinematic = false;
			}
			weaponPickup.gameObject.isStatic = true;
			weaponPickup.GetComponent<GunPickup>().OnEnemyPickup();
			PickupWeapon(weaponPickup.GetComponent<GunPickup>().enemyGunPrefab, weaponPickup, true);
			weaponPickup.gameObject.SetActive(false);
			Destroy(weaponPickup);
			
			pickedup = true;
		}
		else if (gunPickup.destroyOnEnemyPickup)
		{
			Destroy(gunPickup.gameObject);
		}
		
		return pickedup;
	}
	
	protected bool chasePlayer = false;
	
	
	/// <summary>
	/// Always frees the previous reservation first. GetNearestGunPickup skips reserved pickups, so
	/// this lets the enemy's own target be found again. It reserves a melee pickup only if it is
	/// within 1.5 of path length and the player is more than 1.5 away.
	/// </summary>
	public bool WantsPickupCheckBrawler()
	{
		if (!canPickupWeapons)
		{
			gunToPickup = null;
			return false;
		}
		
		if (gunToPickup != null)
		{
			gunToPickup.GetComponent<GunPickup>().IsReserved = false;
		}
		
		float dist;
		Pickup pickup = GetNearestGunPickup(out dist, WeaponPickupMask.MeleeWeapon);
		if (pickup != null && Vector3.Distance(GetGroundPosition(EvneTiaController.Player.position), transform.position) > 1.5f && dist < 1.5f)
		{
			gunToPickup = pickup;
			gunToPickup.GetComponent<GunPickup>().IsReserved = true;
			return true;
		}
		else
		{
			gunToPickup = null;
			return false;
		}
	}
	
	/// <summary>
	/// Keeps a current target until it is used. Otherwise it takes the nearest pickup of any kind,
	/// but only if it is closer in a straight line than the player's ground point.
	/// </summary>
	public bool WantsPickupCheck()
	{
		if (!canPickupWeapons)
		{
			gunToPickup = null;
			return false;
		}

		if (gunToPickup != null && !gunToPickup.GetComponent<GunPickup>().used)
		{
			return true;
		}
		
		Pickup pickup = GetNearestGunPickup();
		if (pickup != null && Vector3.Distance(pickup.transform.position, transform.position) < Vector3.Distance(GetGroundPosition(EvneTiaController.Player.position), transform.position))
		{
			gunToPickup = pickup;
			gunToPickup.GetComponent<GunPickup>().IsReserved = true;
			return true;
		}
		else
		{
			gunToPickup = null;
			return false;
		}
	}
	
	/// <summary>
	/// Any current target is kept, whatever its kind. Only when none is held does it reserve the
	/// nearest gun.
	/// </summary>
	public bool WantsPickupGunCheck()
	{
		if (!canPickupWeapons)
		{
			gunToPickup = null;
			return false;
		}
		
		if (gunToPickup != null)
		{
			return true;
		}
		
		gunToPickup = GetNearestGunPickup(WeaponPickupMask.Gun);
		if (gunToPickup != null)
		{
			gunToPickup.GetComponent<GunPickup>().IsReserved = true;
		}
		return gunToPickup != null;
	}
	
	public bool WantsPickupMeleeWeaponCheck()
	{
		if (!canPickupWeapons)
		{
			gunToPickup = null;
			return false;
		}
		
		if (gunToPickup != null)
		{
			return true;
		}
		
		gunToPickup = GetNearestGunPickup(WeaponPickupMask.MeleeWeapon);
		if (gunToPickup != null)
		{
			gunToPickup.GetComponent<GunPickup>().IsReserved = true;
		}
		return gunToPickup != null;
	}
	
	public bool WantsPickupClosestMeleeWeaponCheck()
	{
		if (!canPickupWeapons)
		{
			gunToPickup = null;
			return false;
		}

		if (gunToPickup != null)
		{
			return true;
		}
		
		Pickup pickup = GetNearestGunPickup(WeaponPickupMask.MeleeWeapon);
		if (pickup != null && Vector3.Distance(pickup.transform.position, transform.position) < Vector3.Distance(GetGroundPosition(EvneTiaController.Player.position), transform.position))
		{
			gunToPickup = pickup;
			gunToPickup.GetComponent<GunPickup>().IsReserved = true;
			return true;
		}
		else
		{
			gunToPickup = null;
			return false;
		}
	}
	
	public enum WeaponPickupMask
	{
		All,
		MeleeWeapon,
		Gun
	}
	
	public Pickup GetNearestGunPickup(WeaponPickupMask weaponPickupMask = WeaponPickupMask.All)
	{
		float dist = 0.0f;
		return GetNearestGunPickup(out dist, weaponPickupMask);
	}
	
	/// <summary>
	/// Scans the pickups folder within 5 straight-line units. It skips unusable, reserved or
	/// inactive pickups and any moving faster than 3 (a Rigidbody is required), then filters by the
	/// SimpleMeleeWeaponPickup marker. The shortest complete path wins. distance ends as
	/// float.MaxValue when nothing qualifies.
	/// </summary>
	public Pickup GetNearestGunPickup(out float distance, WeaponPickupMask weaponPickupMask)
	{
		Pickup foundPickup = null;
		Transform pickups = Folders.Pickups;
		float minDist = float.MaxValue;
		for (int i = 0; i < pickups.childCount; i++)
		{
			Transform p = pickups.GetChild(i);
			if (Vector3.Distance(p.position, this._agent.transform.position) <= 5.0f)
			{
				GunPickup pickup = p.gameObject.GetComponent<GunPickup>();
				if (pickup != null && pickup.isActiveAndEnabled && pickup.enemyGunPrefab != null  && !pickup.used && !pickup.unpickableByEnemy && !pickup.IsReserved && p.gameObject.activeSelf)
				{
					Vector3 velocity = p.gameObject.GetComponent<Rigidbody>().velocity;
					if (velocity.magnitude > 3.0f)
					{
						continue;
					}
					
					if (weaponPickupMask == WeaponPickupMask.MeleeWeapon && p.gameObject.GetComponent<SimpleMeleeWeaponPickup>() == null)
					{
						continue;
					}
					else if (weaponPickupMask == WeaponPickupMask.Gun && p.gameObject.GetComponent<SimpleMeleeWeaponPickup>() != null)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				
				NavMeshPath path = new NavMeshPath();
				_agent.CalculatePath(p.position, path);

				bool pathValid = path.status == NavMeshPathStatus.PathComplete;
				distance = GetPathLenght(path);
				
				// An incomplete path still counts when the pickup is within 1 of a point 1 above
				// the enemy's origin. Its partial path length is used for ranking.
				if (!pathValid)
				{
					Vector3 farExtended = this.transform.position;
					farExtended.y += 1f;
					if (Vector3.Distance(farExtended, p.position) <= 1f)
					{
						pathValid = true;
					}
				}
				
				if (distance < minDist)
				{
					if (pathValid)
					{
						minDist = distance;
						foundPickup = pickup;
					}
				}
			}
		}
		
		distance = minDist;
		
		if (foundPickup != null)
		{
			return foundPickup;
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Called by the animator's pickup event. weaponPicked is what makes WeaponPickupBehaviour
	/// report Success.
	/// </summary>
	private void OnWeaponPicked()
	{
		PickupWeaponPickup(gunToPickup);
		weaponPicked = true;
	}
	
	/// <summary>
	/// IsMelee and HasMeleeWeapon test two different weapon types, and the trees branch on them
	/// separately.
	/// </summary>
	public bool IsMelee()
	{
		return weapon is MeleeEvneTiaWeapon;
	}
	
	public bool HasMeleeWeapon()
	{
		return weapon is MeleeWeaponEvneTiaWeapon;
	}
	
	public bool IsPlayerInMeleeDistance()
	{
		return GetDistanceToPlayer() < MeleeAttackDistance;
	}

	public bool IsPlayerInMeleeGunattackDistance()
	{
		Vector3 enemyPosition = transform.position;
		Vector3 playerPosition = Player.position;
		enemyPosition.y = 0;
		playerPosition.y = 0;
		float distance = Vector3.Distance(enemyPosition, playerPosition);
	
		return distance < MeleeGunAttackDistance;
	}
	
	/// <summary>
	/// Latches: once the player comes within MinimumMeleeDistanceToPlayer (3D) it stays true. Stun
	/// also sets it.
	/// </summary>
	public bool ChasePlayerCheck()
	{
		if (!chasePlayer)
		{
			chasePlayer = Vector3.Distance(transform.position, EvneTiaController.Player.position) < MinimumMeleeDistanceToPlayer;
		}
		return chasePlayer;
	}
	
	[Header("Melee Combat")]
	public float MinimumDistanceToPlayer = 10.0f;
	public float MinimumMeleeDistanceToPlayer = 3.0f;
	public float MeleeAttackDistance = 1.0f;
	public float MeleeGunAttackDistance = 1.0f;
	
	
	[Header("Weapon Picking")]
	public Pickup gunToPickup;
	private Vector3 gunToPickupPrevPosition = Vector3.zero;
	
	[Header("Awareness")]
	public bool IsAware = false;
	public bool WaitAware = false;
	private float AwarenessWaiter;
	public float AwarenessWaitTime = 0.2f;
	
	/// <summary>
	/// WaitAware makes awareness immediate. Otherwise every AwarenessWaitTime seconds a 90% roll
	/// gates a sight check. IsAware only ever turns on here. Example: with the player in view,
	/// awareness comes on the first check nine times in ten, otherwise a check later.
	/// </summary>
	public bool AwarenessCheck()
	{
		if (WaitAware)
		{
			IsAware = true;
		}
		else
		{
			AwarenessWaiter -= Time.deltaTime;
			if (AwarenessWaiter < 0.0f)
			{
				if (UnityEngine.Random.value > 0.1f)
				{
					if (CanSeePlayer())
					{
						IsAware = true;
					}
				}
				AwarenessWaiter = AwarenessWaitTime;
			}
		}
		return IsAware;
	}
	
	public bool IsAwareCheck()
	{
		return IsAware;
	}
	
	public bool ShouldCamp()
	{
		// Camps unless this is the only camper in the scene and the player is unarmed.
		bool shouldCamp = !MonoBehaviourSingleton<VRAIDirector>.Instance.OnlyCamperInScene(this) || PlayerHasWeapon();
		return shouldCamp;
	}
	
    [Header("Alertness")]
	private int AlertnessRising = 0;
	public bool AlwaysAlert = false;
	private bool guard = false;
	
	public void WeaponPrepare()
	{
		AlertnessRising = 1;
	}
	
	public void WeaponLower()
	{
		AlertnessRising = -1;
	}
	
	
	private void UpdateAlertness()
	{
		if (AlwaysAlert)
		{
			weapon.SetFullyAlerted();
		}
		if (AlertnessRising == 1)
		{
			weapon.SetWeaponAlertness(true);
		}
		else if (AlertnessRising == -1)
		{
			weapon.SetWeaponAlertness(false);
		}
		AlertnessRising = 0;
	}
	
	public void ForceMaxWeaponAlertness()
	{
		weapon.ForceMaxWeaponAlertness();
	}
	
	public void ForceMinWeaponAlertness()
	{
		weapon.ForceMinWeaponAlertness();
	}
	
	/// <summary>
	/// Hysteresis: guard turns on below guardDistance and off above 1.2 times it, holding in
	/// between. Example: with 5, it is on under 5, off over 6, unchanged at 5.5. Outside a guarding
	/// behaviour it is always off.
	/// </summary>
	private void UpdateGuard()
	{
		if (guard)
		{
			Vector3 enemyPosition = transform.position;
			Vector3 playerPosition = Player.position;
			enemyPosition.y = 0;
			playerPosition.y = 0;
			float distance = Vector3.Distance(enemyPosition, playerPosition);
		
			
			if (distance < guardDistance)
			{
				_animator.Guard = true;
			}
			else if (distance > guardDistance * 1.2f)
			{
				_animator.Guard = false;
			}
		}
		else
		{
			_animator.Guard = false;
		}
	}
	
	
	[Header("Guard")]
	public float guardDistance = 5.0f;
	
	[Header("Camping")]
	private EvneTiaCampingPoint currentCampingPoint;
	
	/// <summary>
	/// With no camping point found, the destination is left unchanged and currentCampingPoint
	/// becomes null, which the camping behaviours treat as done.
	/// </summary>
	public void CampingPointNavigation()
	{
		if (CurrentProbe != null)
		{
			CurrentProbe.IsTaken = false;
			CurrentProbe = null;
		}
		
		float dist = 0f;
		currentCampingPoint = AIEnvironment.Instance.GetClosestCampingPoint(transform.position, out dist);
		if (currentCampingPoint != null)
		{
			if (dist < 0.2f)
			{
				NavigationTarget.position = transform.position;
				_agent.SetDestination(NavigationTarget.position);
			}
			else
			{
				NavigationTarget.position = currentCampingPoint.Position;
				_agent.SetDestination(NavigationTarget.position);
			}
		}
	}
	
	
	[Header("Civilian")]
	public Material CivilianMaterial;
	public bool MakeCivilianOnStun;
	
	public void MakeCivilian()
	{
		DropWeapon(true, false, true, null);
		PickupWeapon(CivilianWeaponPrefab);
	}
    
    public bool IsCivilian()
    {
        return weapon is CivilianEvneTiaWeapon;
    }

	   

	[Header("Stun")]
	public Vector3 stunDestination;
	public bool unstunable = false;
	/// <summary>
	/// Seconds of stun left. Anything at or below 0 means not stunned, and StunnedBehaviour counts
	/// it down.
	/// </summary>
	private float StunTimer = -1999f;
	public float StunTime = 2.0f;
	public float StunWalkSpeed = 3.0f;

	/// <summary>
	/// Starts at 2 and ReduceAndGetStunHitpointCount lowers it with no floor.
	/// </summary>
	private int stunHitpointCount = 2;
	
	/// <summary>
	/// Always alerts enemies within 6 and sets the next stun animation, even for dead or unstunable
	/// enemies. A fresh stun resets the script subtree, enters brick mode toward a random point 100
	/// away, signals listeners, starts chasing and drops the weapon. A stun that is already running
	/// only refreshes StunTimer.
	/// </summary>
	public void Stun()
	{
		EvneTiaManager.CURRENT.AlertInRadius(transform.position, 6f, 0f, 0f);
		
		if (!IsDead && !unstunable)
		{
			if (!IsStunned())
			{
				ReleaseProbe();	
				SetMovement(Movement.Standing);
				// The brick state is cleared before EnableBrickMode, so the agent is enabled and
				// its desired velocity can be copied into the rigidbody.
				DisableBrickMode();
				
				ResetScriptSubTree();
				
				Vector2 random1 = UnityEngine.Random.insideUnitCircle;
				stunDestination = transform.position + new Vector3(random1.x, 0.0f, random1.y) * 100.0f;
				frozenDirection = (stunDestination - transform.position).normalized;
				
				EnableBrickMode();
				
				if (!(weapon is MeleeEvneTiaWeapon || weapon is MeleeWeaponEvneTiaWeapon))
				{
					_animator.GunfightLayerBlend.ValueScale = _animator.GunFightLayerWeight;
					_animator.GunfightLayerBlend.Play();
				}
				
				onStun.Invoke();
				
				chasePlayer = true;
				
				if (weapon is MeleeEvneTiaWeapon && MakeCivilianOnStun)
				{
					MakeCivilian();
				}
				
				DropWeapon(true, true, true);
			}
            
			StunTimer = StunTime;

			AnalProbe.ActionListBuilder.Append("s");
		}
        
        _animator.SetNextStunAnim();
	}
	
	/// <summary>
	/// Overrides the random direction. A direction pointing behind the enemy (local z &lt; 0) loses
	/// its sideways part. Example: local (1,0,-1) becomes straight back. This runs in the same call
	/// as Stun(), before StunnedBehaviour.OnEnter reads stunDestination.
	/// </summary>
	public void Stun(Vector3 direction)
	{
		Stun();
		
		stunDestination = gameObject.transform.position + direction.normalized * 100.0f;
		// InverseTransformVector turns the offset from the enemy into a local vector with scale
		// applied. The result relies only on the direction.
		Vector3 localStunDestination = gameObject.transform.InverseTransformVector(stunDestination - gameObject.transform.position);

		if (localStunDestination.z < 0.0f)
		{
			localStunDestination.x = 0.0f;
		}
		
		stunDestination = gameObject.transform.position + gameObject.transform.TransformVector(localStunDestination);
	}
	
	/// <summary>
	/// Fraction of stun left, clamped to 0–1: 1 just after a stun, 0 once over.
	/// </summary>
	private float GetStunProgress()
	{
		return Mathf.Clamp(StunTimer / StunTime, 0f, 1f);
	}
    
	public bool IsStunned ()
	{
		return StunTimer > 0.0f;
	}
	
	public void EndStun ()
	{
		StunTimer = -1f;
		DisableBrickMode();
		onStunEnd.Invoke();
	}
	
	/// <summary>
	/// IsDead is set first so any later Stun is ignored. DropWeapon gets false, so no melee is
	/// re-armed. Destroy takes effect at frame end, so the ghost spawn, camping reset, kill report
	/// and onKill below still run with valid state.
	/// </summary>
	public void Kill(Bullet bullet = null)
	{
		IsDead = true;
		
		ReleaseProbe();
		
		DisableBrickMode();
		DropWeapon(false, false, true, this);

		ReevaluateBehaviourTree();

		EvneTiaManager.CURRENT.UnregisterController(this);
		EvneTiaManager.CURRENT.AlertInRadius(this.transform.position + new Vector3(0f, 1.4f, 0f), 10f, 0.25f, 5.0f);
		
		// Stop BT
		if (_treeowner != null)
		{
			_treeowner.StopBehaviour();
			_treeowner.StopAllCoroutines();
		}
		
		UnityEngine.Object.Destroy(this.gameObject);
		Destroy(NavigationTarget.gameObject);
		
		UnityEngine.Object.Instantiate(ghostPrefab, transform.position, Quaternion.identity);
		
		if (currentCampingPoint != null)
		{
			currentCampingPoint.Checked = false;
		}

		AnalProbe.ActionListBuilder.Append("k");
		
		if (bullet != null && bullet.Weapon != null)
		{
			bullet.Weapon.ReportKill(bullet.ShotId);
		}

		if (onKill != null)
			onKill.Invoke();
	}
	
	private void DynamicCollisionWithPlayer()
	{
	}
	
	/// <summary>
	/// Only the first enemy to wake searches by tag, since Player is static.
	/// </summary>
	public void SetPlayer()
	{
		if (Player == null)
		{
			Player = GameObject.FindWithTag("Player").transform;
		}
	}
	
	/// <summary>
	/// True when the enemy is within 60° of the player's forward in 3D. Walls are not considered.
	/// </summary>
	public bool PlayerCanSeeMe ()
	{
		float angle = Vector3.Angle(MonoBehaviourSingleton<PlayerVR>.Instance.transform.forward, transform.position - MonoBehaviourSingleton<PlayerVR>.Instance.transform.position);
		return angle < 60.0f;
	}
	
	public bool PlayerHasWeapon()
	{
		bool playerHasWeapon = VrTrackingSystem.Avatar.LeftController.CurrentPickup != null || VrTrackingSystem.Avatar.RightController.CurrentPickup != null;
		return playerHasWeapon;
	}
	
	/// <summary>
	/// Same timing as AwarenessCheck but with a fixed 0.2 s wait, and the player must also hold a
	/// weapon.
	/// </summary>
	public bool PlayerIsArmedAwerenessCheck()
	{
		if (WaitAware)
		{
			IsAware = true;
		}
		else
		{
			AwarenessWaiter -= Time.deltaTime;
			if (AwarenessWaiter < 0.0f)
			{
				if (UnityEngine.Random.value > 0.1f)
				{
					if (CanSeePlayer() && PlayerHasWeapon())
					{
						IsAware = true;
					}
				}
				AwarenessWaiter = 0.2f;
			}
		}
		return IsAware;
	}
	
	public float GetDistanceToPlayer()
	{
		return Vector3.Distance(transform.position, EvneTiaController.Player.position);
	}
	
	private Vector3 HackerEuler = Vector3.zero;
	private Transform HackerLookAt;
	
	public int ReduceAndGetStunHitpointCount()
	{
		stunHitpointCount--;
		return stunHitpointCount;
	}
	
	public bool IsPlayerCamping()
	{
		return false;
	}
    
    public NodeCanvas.Status WaitForSubLevelResume()
    {
        return OmniVRSubScene.Pause ? NodeCanvas.Status.Running : NodeCanvas.Status.Success;
    }

	/// <summary>
	/// Weapon Pickup
	/// </summary>
	private bool weaponPicked = false;
	private float grabTimer = 0.0f;
	
	public bool canPickupWeapons = true;
	private bool WantsPickup = true;
	
	/// <summary>
	/// Knee
	/// </summary>
	public GameObject GoombaTakedownParticles;

	/// <summary>
	/// Melee Weapon
	/// </summary>
	public Transform _meleeWeaponSocket;
	
	/// <summary>
	/// A subclass that does not override OnRun returns Error. InvokeImplementedAction treats that
	/// as non-terminal, so the behaviour stays current.
	/// </summary>
	public abstract class Behaviour
	{
		public virtual void OnEnter(EvneTiaController controller)
		{
		}
		
		public virtual NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			return NodeCanvas.Status.Error;
		}
		
		public virtual void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
		}
		
		/// <summary>
		/// Switching types exits the old behaviour with Failure, meaning interrupted, then enters
		/// the new one. Success or Failure from OnRun exits with that status and clears
		/// CurrentBehavior, so the next call enters afresh. Example: a chase that succeeds is
		/// cleared, and the next tick's attack gets its own OnEnter. An unregistered type throws
		/// KeyNotFoundException.
		/// </summary>
		public static NodeCanvas.Status InvokeImplementedAction(Type behaviourClass, EvneTiaController controller)
		{
			if (controller.CurrentBehavior == null || controller.CurrentBehavior != behaviourClass)
			{
				if (controller.CurrentBehavior != null)
				{
					_behaviours[controller.CurrentBehavior].OnExit(controller, NodeCanvas.Status.Failure);
				}
				controller.CurrentBehavior = behaviourClass;
				_behaviours[controller.CurrentBehavior].OnEnter(controller);
			}
			
			NodeCanvas.Status status = _behaviours[controller.CurrentBehavior].OnRun(controller);
			if (status == NodeCanvas.Status.Failure || status == NodeCanvas.Status.Success)
			{
				_behaviours[controller.CurrentBehavior].OnExit(controller, status);
				controller.CurrentBehavior = null;
			}
			return status;
		}
	}
	
	/// <summary>
	/// Runs to a location from PickWorstLocation and succeeds within 2 units of it.
	/// </summary>
	public class PanicRunBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.WeaponLower();
			controller.SetBodyFocusToForward();
			controller.RandomWorstNavPointNavigation();
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			if (controller.ReachedTransform(controller.NavigationTarget))
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class HideBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			// Fires the stun listeners and crouches. OnRun never finishes, so only another branch
			// winning ends hiding.
			controller.onStun.Invoke();
			controller._animator.animator.SetBool("Crouch", true);
			controller.SetMovement(Movement.Standing);
			controller.WeaponLower();
			controller.SetBodyFocusToForward();
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			return NodeCanvas.Status.Running;
		}
	}
	
	public class StunnedBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.IsAware = true;
			// Pushes the rigidbody on this object toward stunDestination at StunWalkSpeed. It
			// relies on Stun having entered brick mode.
			controller.GetComponent<Rigidbody>().velocity = (controller.stunDestination - controller.transform.position).normalized * controller.StunWalkSpeed;
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// The grounding check can kill the enemy mid-slide if it leaves the ground.
			controller.UpdateBrickGrounding();
			controller.StunTimer -= Time.deltaTime;
			if (!controller.IsStunned())
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
		
		/// <summary>
		/// Also runs when the stun is interrupted (Failure), so brick mode and the stun always end
		/// together.
		/// </summary>
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			controller.StunTimer = -1f;
			controller.DisableBrickMode();
			controller.onStunEnd.Invoke();
		}
	}
	
	public class WanderBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Walking);
			controller.RandomNavPointNavigation();
			controller.WeaponLower();
			controller.SetBodyFocusToForward();
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// A non-zero standingTime means the enemy is pausing. The wait uses unscaled time, so
			// slow motion does not lengthen it.
			if (!controller.standingTime.Equals(0f))
			{
				controller.elapsedStandingTime += Time.unscaledDeltaTime;
				if (controller.elapsedStandingTime >= controller.standingTime)
				{
					controller.RandomNavPointNavigationForcedReroll();
					controller.elapsedStandingTime = 0f;
					controller.standingTime = 0f;
				}
			}
			else if (controller.ReachedTransform(controller.NavigationTarget))
			{
				ShouldIStayOrShouldIGoNow(controller);
			}
			else if (controller._agent.velocity.magnitude.Equals(0f))
			{
				NavMeshPath path = new NavMeshPath();
				NavMesh.CalculatePath(controller.transform.position, controller.NavigationTarget.position, NavMesh.AllAreas, path);
				if (path.status != NavMeshPathStatus.PathComplete)
				{
					ShouldIStayOrShouldIGoNow(controller);
				}
			}
			return NodeCanvas.Status.Running;
		}
		
		/// <summary>
		/// Coin flip: half the time a new random point at once, otherwise a 5–10 s pause.
		/// </summary>
		public void ShouldIStayOrShouldIGoNow(EvneTiaController controller)
		{
			if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
			{
				controller.RandomNavPointNavigationForcedReroll();
				controller.elapsedStandingTime = 0f;
				controller.standingTime = 0f;
			}
			else
			{
				controller.elapsedStandingTime = 0f;
				controller.standingTime = UnityEngine.Random.Range(5f, 10f);
			}
		}
	}
	
	public class WeaponPickupBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			if (controller.gunToPickup != null)
			{
				controller.gunToPickupPrevPosition = controller.gunToPickup.transform.position;
				controller.NavigationTarget.position = controller.gunToPickup.transform.position;
				controller._agent.SetDestination(controller.NavigationTarget.position);
				controller.SetMovement(Movement.Running);
				if (!controller.IgnoreLookAtWeapon)
				{
					controller.StartLookingAt(controller.gunToPickup.transform);
				}
				// Faces forward while more than 3 units remain, and turns its body to the pickup
				// once close.
				if (controller._agent.remainingDistance > 3f)
				{
					controller.SetBodyFocusToForward();
				}
				else
				{
					controller.SetBodyFocus(controller.gunToPickup.transform);
				}
			}
			controller.weaponPicked = false;
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			NodeCanvas.Status status = NodeCanvas.Status.Failure;
			// Fails as soon as the pickup disappears, is disabled, or can no longer be reached.
			// Failure frees the reservation and clears gunToPickup.
			if (controller.gunToPickup != null && UpdateTargetPosition(controller) && controller.gunToPickup.gameObject.activeSelf && controller.gunToPickup.GetComponent<GunPickup>().isActiveAndEnabled)
			{
				if (controller._agent.remainingDistance > 3f)
				{
					controller.SetBodyFocusToForward();
				}
				else
				{
					controller.SetBodyFocus(controller.gunToPickup.transform);
				}
				
				if (controller.weaponPicked)
				{
					controller.ReevaluateBehaviourTreeNextFrame();
					status = NodeCanvas.Status.Success;
				}
				else
				{
					Vector3 handPosition = controller.transform.position;
					handPosition.y += 1f;
					// Grab listeners fire on each tick while the pickup is within 1.25 of a point
					// 1 above the root.
					if (Vector3.Distance(handPosition, controller.gunToPickup.transform.position) < 1.25f && controller.onGrab != null)
					{
						controller.onGrab.Invoke(controller.gunToPickup.transform);
					}
					controller.grabTimer += Time.deltaTime;
					status = NodeCanvas.Status.Running;
				}
			}
			
			if (status == NodeCanvas.Status.Failure)
			{
				if (controller.gunToPickup != null)
				{
					controller.gunToPickup.GetComponent<GunPickup>().IsReserved = false;
				}
				controller.gunToPickup = null;
			}
			return status;
		}
		
		/// <summary>
		/// Fails when no NavMesh point lies within 5 of the pickup (area mask 1). When the pickup
		/// has moved it re-paths. An incomplete path also fails and asks for tree reevaluation.
		/// </summary>
		protected bool UpdateTargetPosition(EvneTiaController controller)
		{
			bool valid = true;
			NavMeshHit hit;
			if (!NavMesh.SamplePosition(controller.gunToPickup.transform.position, out hit, 5f, 1))
			{
				valid = false;
			}
			else if (controller.gunToPickupPrevPosition != controller.gunToPickup.transform.position)
			{
				NavMeshPath path = new NavMeshPath();
				NavMesh.CalculatePath(controller.transform.position, controller.gunToPickup.transform.position, NavMesh.AllAreas, path);
				if (path.status == NavMeshPathStatus.PathComplete)
				{
					controller.NavigationTarget.position = controller.gunToPickup.transform.position;
					controller._agent.SetDestination(controller.NavigationTarget.position);
					controller.gunToPickupPrevPosition = controller.gunToPickup.transform.position;
				}
				else
				{
					controller.ReevaluateBehaviourTreeNextFrame();
					valid = false;
				}
			}
			return valid;
		}
		
		/// <summary>
		/// The reservation is kept only on Success, where the pickup has been consumed. onGrabEnd
		/// is invoked on every exit.
		/// </summary>
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (status != NodeCanvas.Status.Success && controller.gunToPickup != null)
			{
				controller.gunToPickup.GetComponent<GunPickup>().IsReserved = false;
			}
			controller.grabTimer = 0f;
			controller.onGrabEnd.Invoke(null);
		}
	}
	
	/// <summary>
	/// Looks at the player within 5 units on entry, but within 3 while running. Example: entering
	/// at 4 starts looking, then stops on the first run tick. Succeeds at MeleeAttackDistance
	/// horizontally with the player within 45° of facing.
	/// </summary>
	public class MeleeChaseBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.guard = true;
			controller.GoToPlayer();
			if (controller._agent.remainingDistance > 5f)
			{
				controller.SetBodyFocusToForward();
				controller.StopLooking();
			}
			else
			{
				controller.SetBodyFocusToPlayer();
				controller.StartLookingAt(EvneTiaController.Player);
			}
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.GoToPlayer();
			if (controller._agent.remainingDistance > 3f)
			{
				controller.SetBodyFocusToForward();
				controller.StopLooking();
			}
			else
			{
				controller.SetBodyFocusToPlayer();
				controller.StartLookingAt(EvneTiaController.Player);
			}
			
			Vector3 enemyPosition = controller.transform.position;
			Vector3 playerPosition = EvneTiaController.Player.position;
			enemyPosition.y = 0;
			playerPosition.y = 0;
			float distance = Vector3.Distance(enemyPosition, playerPosition);
			float signedAngle;
			bool inFront = controller.PlayerIsInFrontOfEnemy(45f, out signedAngle);
			if (distance <= controller.MeleeAttackDistance && inFront)
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			controller.guard = false;
		}
	}
	
	public class MeleeAttackBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.SetAimTargetAtPlayer();
			controller.SetBodyFocusToPlayer();
			controller.StopLooking();
			if (!controller.IsInPunchAnim)
			{
				controller._animator.StopShooting();
				controller.weapon.ShootHappened = true;
			}
			controller.guard = true;
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			if (MainDebug.isDebugActive)
			{
				DebugText.WriteLine("controller.IsInPunchAnim " + controller.IsInPunchAnim);
			}
			
			// Measured from the weapon. Heights are dropped only when within 1 of each other, so a
			// player on a different level stays out of range.
			Vector3 weaponPosition = controller.weapon.transform.position;
			Vector3 playerPosition = EvneTiaController.Player.position;
			if (Mathf.Abs(weaponPosition.y - playerPosition.y) < 1f)
			{
				weaponPosition.y = 0;
				playerPosition.y = 0;
			}
			float distance = Vector3.Distance(weaponPosition, playerPosition);
			
			float signedAngle;
			bool inFront = controller.PlayerIsInFrontOfEnemy(45f, out signedAngle);
			if (!inFront && controller.MovementType == Movement.Standing)
			{
				if (Mathf.Sign(signedAngle) > 0f)
				{
					controller._animator.TurnLeft();
				}
				else
				{
					controller._animator.TurnRight();
				}
			}
			
			// Being out of range or not facing fails the attack, except mid-punch, where the swing
			// is allowed to finish.
			if ((distance > controller.MeleeAttackDistance || !inFront) && !controller.IsInPunchAnim)
			{
				return NodeCanvas.Status.Failure;
			}
			
			if (!controller.IsInPunchAnim && !MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsDead())
			{
				controller.weapon.ShootHappened = true;
			}
			
			controller.GoToPlayer();
			
			// Damage needs the animator's damage window, weapon-to-player distance under 0.75, and
			// a 0.2 sphere around either hand overlapping the Player layer. It kills the player.
			if (controller._animator.MeleeDamage && distance < 0.75f)
			{
				BodyPart rightHand = controller._animator.RightHand.GetComponent<BodyPart>();
				BodyPart leftHand = rightHand.oppositePart;
				bool rightHandHit = UnityEngine.Physics.OverlapSphere(rightHand.transform.position, 0.2f, LayerMask.GetMask("Player")).Length > 0;
				bool leftHandHit = UnityEngine.Physics.OverlapSphere(leftHand.transform.position, 0.2f, LayerMask.GetMask("Player")).Length > 0;
				if (rightHandHit || leftHandHit)
				{
					MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.1f);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PlayerDeathByMelee", controller.transform.position + Vector3.up * 1.6f, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 1, false, false, false, true);
					MonoBehaviourSingleton<PlayerActionsBase>.Instance.Kill(controller.transform.position + Vector3.up * 1.6f, false, false, false);
				}
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			controller.guard = false;
		}
	}
	
	public class MeleeGunAttackBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetAimTargetAtPlayer();
			controller.SetBodyFocusToPlayer();
			controller._animator.EnterMelee();
			controller.StopLooking();
			if (!controller.IsInPunchAnim)
			{
				controller.weapon.ShootHappened = true;
			}
			controller.guard = true;
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// Fails at once when the player leaves MeleeGunAttackDistance on the flat plane.
			// Attacks are triggered only while facing the player.
			if (!controller.IsPlayerInMeleeGunattackDistance())
			{
				return NodeCanvas.Status.Failure;
			}
			
			float signedAngle;
			bool inFront = controller.PlayerIsInFrontOfEnemy(45f, out signedAngle);
			if (!inFront)
			{
				if (Mathf.Sign(signedAngle) > 0f)
				{
					controller._animator.TurnLeft();
				}
				else
				{
					controller._animator.TurnRight();
				}
			}
			
			if (!controller.IsInPunchAnim && !MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsDead() && inFront)
			{
				controller.weapon.ShootHappened = true;
			}
			
			Vector3 weaponPosition = controller.weapon.transform.position;
			Vector3 playerPosition = EvneTiaController.Player.position;
			if (Mathf.Abs(weaponPosition.y - playerPosition.y) < 1f)
			{
				weaponPosition.y = 0;
				playerPosition.y = 0;
			}
			float distance = Vector3.Distance(weaponPosition, playerPosition);
			
			// Damage needs only the damage window and weapon-to-player distance under 0.5. There
			// is no hand overlap test here.
			if (controller._animator.MeleeDamage && distance < 0.5f)
			{
				MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.1f);
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PlayerDeathByMelee", controller.transform.position + Vector3.up * 1.6f, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 1, false, false, false, true);
				MonoBehaviourSingleton<PlayerActionsBase>.Instance.Kill(controller.transform.position + Vector3.up * 1.6f, false, false, false);
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			controller._animator.ExitMelee();
			controller.weapon.ResetAttackDelay();
			controller.guard = false;
		}
	}
	
	public class MeleeWeaponChaseBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.standsStillWhileShooting = false;
			controller.SetMovement(Movement.Running);
			controller.SetAimTargetAtPlayer();
			controller.SetBodyFocusToPlayer();
			controller.StartLookingAt(EvneTiaController.Player);
		}
		
		/// <summary>
		/// Never fails. Without a MeleeWeaponEvneTiaWeapon it keeps running. With one, it succeeds
		/// within the weapon's AttackDistance of the player's ground point while facing.
		/// </summary>
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.GoToPlayer();
			MeleeWeaponEvneTiaWeapon meleeWeapon = controller.weapon as MeleeWeaponEvneTiaWeapon;
			if (meleeWeapon != null)
			{
				float signedAngle;
				bool inFront = controller.PlayerIsInFrontOfEnemy(45f, out signedAngle);
				if (Vector3.Distance(controller.transform.position, controller.GetGroundPosition(EvneTiaController.Player.position)) <= meleeWeapon.AttackDistance && inFront)
				{
					return NodeCanvas.Status.Success;
				}
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class MeleeWeaponAttackBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.weapon.ShootHappened = true;
			controller.standsStillWhileShooting = false;
			controller.SetAimTargetAtPlayer();
			controller.SetBodyFocusToPlayer();
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.GoToPlayer();
			
			float signedAngle;
			bool inFront = controller.PlayerIsInFrontOfEnemy(45f, out signedAngle);
			if (!inFront && controller.MovementType == Movement.Standing)
			{
				if (Mathf.Sign(signedAngle) > 0f)
				{
					controller._animator.TurnLeft();
				}
				else
				{
					controller._animator.TurnRight();
				}
			}
			
			// The damage check below uses meleeWeapon unchecked, so this behaviour expects
			// HasMeleeWeapon to hold.
			MeleeWeaponEvneTiaWeapon meleeWeapon = controller.weapon as MeleeWeaponEvneTiaWeapon;
			if (meleeWeapon != null)
			{
				float distance = Vector3.Distance(controller.transform.position, controller.GetGroundPosition(EvneTiaController.Player.position));
				if (distance > meleeWeapon.AttackDistance || !inFront)
				{
					return NodeCanvas.Status.Failure;
				}
			}
			
			if (!controller.IsInHitAnim)
			{
				controller.weapon.ShootHappened = true;
			}
			
			// A hit kills the player, drops awareness and stands the enemy down, then asks for
			// tree reevaluation next frame.
			if (controller._animator.MeleeWeaponDamage && meleeWeapon.CheckDamage(MonoBehaviourSingleton<PlayerActionsBase>.Instance.GetComponentInChildren<CustomCollider>()))
			{
				MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction(0.1f);
				(MonoBehaviourSingleton<PlayerActionsBase>.Instance as PlayerActionsVR).Kill(controller.transform.position + Vector3.up * 1.6f, false, false, false);
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PlayerDeathByMelee", controller.transform.position + Vector3.up * 1.6f, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 1, false, false, false, true);
				controller.IsAware = false;
				controller.SetMovement(Movement.Standing);
				controller.ReevaluateBehaviourTreeNextFrame();
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class SeekBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.SetBodyFocusToPlayer();
			controller.WeaponLower();
			controller.LocationPicker.Reset();
			controller.RefreshNavigationTarget = true;
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// Searches until the player is seen in any direction (or afterglow remains).
			// stayInPlaceTime 0 forces a new pick after any frame spent standing at a found spot.
			if (!controller.CanSeePlayer360())
			{
				controller.SetAimTargetAtPlayer();
				controller.Aim();
				controller.OptimalPointNavigation(false, 0f);
				return NodeCanvas.Status.Running;
			}
			return NodeCanvas.Status.Success;
		}
	}
	
	public class KeepDistanceToPlayerBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.SetBodyFocusToPlayer();
			controller.SetAimTargetAtPlayer();
			controller.WeaponPrepare();
			controller.StartLookingAt(EvneTiaController.Player);
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			float distance = Vector3.Distance(controller.transform.position, EvneTiaController.Player.position);
			controller.UpdateCrossVec();
			// Band of ±1 around MinimumMeleeDistanceToPlayer. Example: with 3 the enemy backs off
			// under 2, closes in over 4 and circles between. It never finishes.
			if (distance < controller.MinimumMeleeDistanceToPlayer - 1f)
			{
				controller.GoAwayFromPlayer();
			}
			else if (distance > controller.MinimumMeleeDistanceToPlayer + 1f)
			{
				controller.GoToPlayer();
			}
			else
			{
				controller.GoAroundPlayer();
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class GunAttackBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetAimTargetAtPlayer();
			controller.Aim();
			controller._lookAtTarget = EvneTiaController.Player;
			controller.SetBodyFocusToPlayer();
			controller.RefreshAimTarget();
			controller.SetMovement(Movement.Running);
			controller.LocationPicker.Reset();
			controller.RefreshNavigationTarget = true;
			controller.StartLookingAt(EvneTiaController.Player);
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// Fails once 360° sight and its afterglow are gone. Weapons are raised and fired only
			// when AimTargetComponent has the target in sight.
			if (controller.CanSeePlayer360())
			{
				UpdateLocation(controller);
				if (controller.AimTargetComponent.IsTargetInSight())
				{
					controller.WeaponPrepare();
					GunAttack(controller);
				}
				else
				{
					controller.SetAimTargetAtPlayer();
					controller.WeaponLower();
				}
				return NodeCanvas.Status.Running;
			}
			return NodeCanvas.Status.Failure;
		}
		
		protected virtual void UpdateLocation(EvneTiaController controller)
		{
			controller.OptimalPointNavigation(false, 2f);
		}
		
		/// <summary>
		/// Aim is refreshed while the weapon needs more than stopAimingTime to become ready or its
		/// muzzle is blocked, so the aim holds still in the last moments before a shot. The shot
		/// needs a clear muzzle and either a burst in progress or a settled aim. It then schedules
		/// a target reroll.
		/// </summary>
		protected virtual void GunAttack(EvneTiaController controller)
		{
			if (controller.UpdateTargetReroll())
			{
				bool weaponInRightPosition = controller.isWeaponInRightPosition();
				if (controller.weapon.GetTimeToReady() > controller.stopAimingTime || !weaponInRightPosition)
				{
					controller.RefreshAimTarget();
				}
				controller.Aim();
				if (controller.weapon.IsAttackReady() && weaponInRightPosition)
				{
					if (controller.weapon.IsInMiddleOfSeries() || controller.AimTargetComponent.IsReady())
					{
						controller.weapon.Attack(controller.animationAimTarget.position);
						controller.RerollTarget();
					}
				}
			}
		}
	}
	
	public class GunChargeBehaviour : GunAttackBehaviour
	{
		protected override void UpdateLocation(EvneTiaController controller)
		{
			controller.GoToPlayer();
		}
	}
	
	/// <summary>
	/// Forces a new tactical point on entry and whenever the player comes within half of
	/// MinimumDistanceToPlayer (5 with the default 10). The flag is consumed on each update.
	/// </summary>
	public class DefensiveGunAttackBehaviour : GunAttackBehaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			base.OnEnter(controller);
			controller.forceNavPointReroll = true;
		}
		
		protected override void UpdateLocation(EvneTiaController controller)
		{
			float distance = Vector3.Distance(controller.transform.position, EvneTiaController.Player.position);
			if (distance < controller.MinimumDistanceToPlayer * 0.5f)
			{
				controller.forceNavPointReroll = true;
			}
			controller.OptimalPointNavigation(controller.MinimumDistanceToPlayer, controller.forceNavPointReroll);
			controller.forceNavPointReroll = false;
		}
	}
	
	public class WalkToCampingPointBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Walking);
			controller.CampingPointNavigation();
			controller.WeaponLower();
			controller.SetBodyFocusToForward();
			// Checked stays set after Success and is cleared only on an interrupted exit.
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = true;
			}
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			if (controller.currentCampingPoint == null || controller.ReachedCurrentNavigationTarget(0.2f))
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (status == NodeCanvas.Status.Failure && controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = false;
			}
		}
	}
	
	/// <summary>
	/// Inherits GunAttack to shoot while moving, but has its own OnEnter, so the base aim setup
	/// does not run.
	/// </summary>
	public class GoToCampingPointBehaviour : GunAttackBehaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.CampingPointNavigation();
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = true;
				controller.SetMovement(Movement.Running);
			}
			if (controller.CanSeePlayer())
			{
				controller.SetBodyFocusToPlayer();
			}
			else
			{
				controller.SetBodyFocusToForward();
			}
			controller.LocationPicker.Reset();
			controller.RefreshNavigationTarget = true;
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// Success also when no camping point exists, so the sequence moves on to standing and
			// shooting.
			if (controller.currentCampingPoint == null || controller.ReachedCurrentNavigationTarget(0.2f))
			{
				return NodeCanvas.Status.Success;
			}
			
			if (controller.CanSeePlayer())
			{
				controller.SetBodyFocusToPlayer();
				controller.SetAimTargetAtPlayer();
				if (controller.AimTargetComponent.IsTargetInSight())
				{
					controller.WeaponPrepare();
					GunAttack(controller);
				}
				else
				{
					controller.WeaponLower();
				}
			}
			else
			{
				controller.SetBodyFocusToForward();
				controller.WeaponLower();
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (status == NodeCanvas.Status.Failure && controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = false;
			}
		}
	}
	
	public class StandStillBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.WeaponLower();
			SetBodyFocus(controller);
			controller.StartLookingAt(EvneTiaController.Player);
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = true;
			}
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			SetBodyFocus(controller);
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (status == NodeCanvas.Status.Failure && controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = false;
			}
		}
		
		/// <summary>
		/// Faces the camping point's BodyFocus, or forward when no point exists.
		/// StandStillBehaviour never finishes by itself.
		/// </summary>
		protected void SetBodyFocus(EvneTiaController controller)
		{
			if (controller.currentCampingPoint != null)
			{
				controller.SetBodyFocus(controller.currentCampingPoint.BodyFocus);
			}
			else
			{
				controller.SetBodyFocusToForward();
			}
		}
	}
	
	public class StandStillGunAttackBehaviour : GunAttackBehaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetBodyFocusToPlayer();
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = true;
			}
			controller.LocationPicker.Reset();
			controller.RefreshNavigationTarget = true;
			controller.StartLookingAt(EvneTiaController.Player);
			if (controller.CurrentProbe != null)
			{
				controller.CurrentProbe.IsTaken = false;
				controller.CurrentProbe = null;
			}
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.SetAimTargetAtPlayer();
			controller.WeaponPrepare();
			controller.Aim();
			// Never fails, even without sight. It just stops firing. The camping point is
			// unchecked on every exit.
			if (controller.CanSeePlayer360() && controller.AimTargetComponent.IsTargetInSight())
			{
				GunAttack(controller);
			}
			return NodeCanvas.Status.Running;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = false;
			}
		}
	}
	
	public class StandStillGunAttackBehaviour2 : GunAttackBehaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetBodyFocusToPlayer();
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = true;
			}
			controller.LocationPicker.Reset();
			controller.RefreshNavigationTarget = true;
			controller.StartLookingAt(EvneTiaController.Player);
			NavMeshHit hit;
			// Sets the destination to a point at most 0.5 along the current path, so the enemy
			// halts just ahead.
			controller._agent.SamplePathPosition(NavMesh.AllAreas, 0.5f, out hit);
			controller._agent.SetDestination(hit.position);
			if (controller.CurrentProbe != null)
			{
				controller.CurrentProbe.IsTaken = false;
				controller.CurrentProbe = null;
			}
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.SetAimTargetAtPlayer();
			if (controller.CanSeePlayer360())
			{
				if (controller.AimTargetComponent.IsTargetInSight())
				{
					controller.WeaponPrepare();
					controller.Aim();
					GunAttack(controller);
				}
				else
				{
					controller.WeaponLower();
				}
				return NodeCanvas.Status.Running;
			}
			return NodeCanvas.Status.Failure;
		}
		
		public override void OnExit(EvneTiaController controller, NodeCanvas.Status status)
		{
			if (controller.currentCampingPoint != null)
			{
				controller.currentCampingPoint.Checked = false;
			}
		}
	}
	
	public class AimAtPlayerBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToPlayer();
			controller.StartLookingAt(EvneTiaController.Player);
		}
		
		/// <summary>
		/// AimAtPlayer, AimBelowPlayer and Aim keep returning Running, so they end only when the
		/// tree picks another branch.
		/// </summary>
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.WeaponPrepare();
			controller.weapon.SetFullyAlerted();
			controller.SetAimTargetAtPlayer();
			controller.Aim();
			return NodeCanvas.Status.Running;
		}
	}
	
	public class AimBelowPlayerBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToPlayer();
			controller.StartLookingAt(EvneTiaController.Player);
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.WeaponPrepare();
			controller.weapon.SetFullyAlerted();
			controller.SetAimTargetSlightlyBelowPlayer();
			controller.Aim();
			return NodeCanvas.Status.Running;
		}
	}
	
	public class AimBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToForward();
			controller.StartLookingAt(controller.aimTransform);
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.WeaponPrepare();
			controller.weapon.SetFullyAlerted();
			controller.SetAimTargetAt(controller.aimTransform.position);
			controller.Aim();
			return NodeCanvas.Status.Running;
		}
	}
	
	public class AimAndWaitBehaviour : AimBehaviour
	{
		/// <summary>
		/// Succeeds once the weapon is ready, the muzzle is clear and the aim has settled.
		/// </summary>
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			base.OnRun(controller);
			if (controller.weapon.IsAttackReady() && controller.isWeaponInRightPosition() && controller.AimTargetComponent.IsReady())
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class SingleShotBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToForward();
			controller.StartLookingAt(controller.aimTransform);
		}
		
		/// <summary>
		/// Finishes in one tick: it aims, writes animationAimTarget directly, forces readiness and
		/// fires once at aimTransform.
		/// </summary>
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller.WeaponPrepare();
			controller.weapon.SetFullyAlerted();
			controller.SetAimTargetAt(controller.aimTransform.position);
			controller.animationAimTarget.position = controller.aimTransform.position;
			controller.Aim();
			controller.weapon.SetAttackReady();
			controller.weapon.Attack(controller.aimTransform.position);
			return NodeCanvas.Status.Success;
		}
	}
	
	public class HackerBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToForward();
			controller._animator.animator.SetLayerWeight(7, 1f);
			controller._animator.LookAtIK.EvneTiaLookAtTarget.ImmidiateMode = true;
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			return NodeCanvas.Status.Running;
		}
		
		/// <summary>
		/// Folds an angle into -1..1 at 90° per unit, falling back toward 0 past ±90. Examples: 45
		/// → 0.5, 135 → 0.5, 180 → 0, -135 → -0.5, 270 → -1.
		/// </summary>
		public static float NormalizeAngle(float angle, bool debug = false)
		{
			angle %= 360f;
			angle = angle > 180f ? angle - 360f : angle;
			angle /= 90f;
			if (angle < -1f)
			{
				angle = angle * -1f - 1f;
				angle--;
			}
			else if (angle > 1f)
			{
				angle--;
				angle = 1f - angle;
			}
			return angle;
		}
	}
	
	public class GoToPointBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Running);
			controller.SetBodyFocusToForward();
			if (controller.IsAware)
			{
				controller.WeaponLower();
			}
			else
			{
				controller.WeaponPrepare();
			}
			if (controller.CurrentProbe != null)
			{
				controller.CurrentProbe.IsTaken = false;
				controller.CurrentProbe = null;
			}
			NavMeshHit hit;
			// Snaps the target to the nearest NavMesh point at any distance (area mask 1). Arrival
			// is judged within 0.5 horizontally.
			NavMesh.SamplePosition(controller.customNavTargetTransform.position, out hit, float.MaxValue, 1);
			controller.SetNavigationTarget(hit.position);
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			if (controller.ReachedTransform(controller.NavigationTarget, 0.5f))
			{
				return NodeCanvas.Status.Success;
			}
			return NodeCanvas.Status.Running;
		}
	}
	
	public class TurnRightBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToForward();
			if (controller.IsAware)
			{
				controller.WeaponPrepare();
			}
			else
			{
				controller.WeaponLower();
			}
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			// Sets the animator bool and succeeds on the same tick. Nothing in this behaviour
			// clears the bool.
			controller._animator.animator.SetBool("TurnRight", true);
			return NodeCanvas.Status.Success;
		}
	}
	
	public class TurnLeftBehaviour : Behaviour
	{
		public override void OnEnter(EvneTiaController controller)
		{
			controller.SetMovement(Movement.Standing);
			controller.SetBodyFocusToForward();
			if (controller.IsAware)
			{
				controller.WeaponPrepare();
			}
			else
			{
				controller.WeaponLower();
			}
			controller.StopLooking();
		}
		
		public override NodeCanvas.Status OnRun(EvneTiaController controller)
		{
			controller._animator.animator.SetBool("TurnLeft", true);
			return NodeCanvas.Status.Success;
		}
	}
	
	public class EvneTiaControllerNode : SHNodeCanvas.Node
	{
		public EvneTiaControllerNode(EvneTiaController controller, SHNodeCanvas.Leaf child) : base(child, false)
		{
			this.Controller = controller;
		}
		
		public EvneTiaController Controller { get; protected set; }
	}
	
	/// <summary>
	/// Order sets priority: stun, then an injected NodeCanvas tree, then civilian handling, then
	/// the "Archetype" placeholder that SetAIArchetype replaces. The last leaf resets the tree.
	/// </summary>
	private class CoreBT : EvneTiaControllerNode
	{
		public CoreBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new StunBT(controller),
					new SHNodeCanvas.NodeCanvasBehaviourTree(),
					new CivilianBT(controller)
				}),
				new SHNodeCanvas.Leaf(false, "Archetype"),
				new SHNodeCanvas.InvokeMethod(controller.ReevaluateBehaviourTree)
			}))
		{
		}
	}
	
	/// <summary>
	/// Three weapon-kind branches (IsMelee, HasMeleeWeapon, HasGunWeapon). Each pairs PatrolBT,
	/// gated on IsAwareCheck, with that weapon's attack subtree.
	/// </summary>
	public class EnemyOffensiveBT : EvneTiaControllerNode
	{
		public EnemyOffensiveBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new TryPickupWeaponOrMeleeAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new MeleeWeaponChaseAndAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasGunWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new GunWeaponSeekAndAttackBT(controller)
				}))
			}))
		{
		}
	}
	
	public class EnemyBrawlerBT : EvneTiaControllerNode
	{
		public EnemyBrawlerBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new BrawlerMeleeAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new MeleeWeaponChaseAndAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasGunWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new GunWeaponSeekAndAttackBT(controller)
				}))
			}))
		{
		}
	}
	
	public class EnemyDefensiveBT : EvneTiaControllerNode
	{
		public EnemyDefensiveBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new PikcupWeaponOrDefensiveMeleeAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new MeleeWeaponDefensiveBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasGunWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new DefensiveGunWeaponSeekAndAttackBT(controller)
				}))
			}))
		{
		}
	}
	
	public class EnemyCamperBT : EvneTiaControllerNode
	{
		public EnemyCamperBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new PikcupWeaponOrDefensiveMeleeAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new MeleeWeaponDefensiveBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasGunWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new SHNodeCanvas.Conditional(controller.ShouldCamp, true, new CamperGunWeaponBT(controller)),
					new CamperGunWeaponBT(controller)
				}))
			}))
		{
		}
	}
	
	/// <summary>
	/// The melee branches here gate on ChasePlayerCheck instead of awareness, so an enemy holds its
	/// camping spot until the player once came within MinimumMeleeDistanceToPlayer.
	/// </summary>
	public class EnemyCamperBrawlerBT : EvneTiaControllerNode
	{
		public EnemyCamperBrawlerBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.ChasePlayerCheck, false, new WalkToCampingPointAndStandStillBT(controller)),
					new SHNodeCanvas.Conditional(controller.WantsPickupClosestMeleeWeaponCheck, true, new SHNodeCanvas.ImplementedAction(controller.WeaponPickupAction)),
					new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.ImplementedAction(controller.MeleeChaseAction),
						new SHNodeCanvas.ImplementedAction(controller.MeleeAttackAction)
					})
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.ChasePlayerCheck, false, new WalkToCampingPointAndStandStillBT(controller)),
					new MeleeWeaponChaseAndAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasGunWeapon, true, new CamperGunWeaponBT(controller))
			}))
		{
		}
	}
	
	/// <summary>
	/// The last branch has no HasGunWeapon gate, so it serves any weapon not caught by the two
	/// melee branches.
	/// </summary>
	public class EnemyCamperOffensiveBT : EvneTiaControllerNode
	{
		public EnemyCamperOffensiveBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsMelee, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new TryPickupWeaponOrMeleeAttackBT(controller)
				})),
				new SHNodeCanvas.Conditional(controller.HasMeleeWeapon, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new PatrolBT(controller)),
					new MeleeWeaponChaseAndAttackBT(controller)
				})),
				new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.ShouldCamp, true, new CamperGunWeaponBT(controller)),
					new GunWeaponSeekAndAttackBT(controller)
				})
			}))
		{
		}
	}
	
	private class CivilianPatrolBT : EvneTiaControllerNode
	{
		public CivilianPatrolBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Conditional(controller.PlayerIsArmedAwerenessCheck, false, new SHNodeCanvas.ImplementedAction(controller.WanderAction)))
		{
		}
	}
	
	private class PanicAndHideBT : EvneTiaControllerNode
	{
		public PanicAndHideBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.ImplementedAction(controller.PanicRunAction),
				new SHNodeCanvas.ImplementedAction(controller.HideAction)
			}))
		{
		}
	}
	
	private class CivilianBT : EvneTiaControllerNode
	{
		public CivilianBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Conditional(controller.IsCivilian, true, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.IsAwareCheck, false, new CivilianPatrolBT(controller)),
				new PanicAndHideBT(controller)
			})))
		{
		}
	}
	
	private class StunBT : EvneTiaControllerNode
	{
		public StunBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Conditional(controller.IsStunned, true, new SHNodeCanvas.ImplementedAction(controller.StunnedAction)))
		{
		}
	}
	
	private class PatrolBT : EvneTiaControllerNode
	{
		public PatrolBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Conditional(controller.AwarenessCheck, false, new SHNodeCanvas.ImplementedAction(controller.WanderAction)))
		{
		}
	}
	
	private class TryPickupWeaponOrMeleeAttackBT : EvneTiaControllerNode
	{
		public TryPickupWeaponOrMeleeAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.WantsPickupCheck, true, new SHNodeCanvas.ImplementedAction(controller.WeaponPickupAction)),
				new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.ImplementedAction(controller.MeleeChaseAction),
					new SHNodeCanvas.ImplementedAction(controller.MeleeAttackAction)
				})
			}))
		{
		}
	}
	
	private class MeleeWeaponChaseAndAttackBT : EvneTiaControllerNode
	{
		public MeleeWeaponChaseAndAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.ImplementedAction(controller.MeleeWeaponChaseAction),
				new SHNodeCanvas.ImplementedAction(controller.MeleeWeaponAttackAction)
			}))
		{
		}
	}
	
	/// <summary>
	/// Seek first, then inside MeleeGunAttackDistance a melee gun attack. Outside it, a stand-still
	/// attack or, when moving is allowed, a normal gun attack against an armed player and a charge
	/// against an unarmed one.
	/// </summary>
	private class GunWeaponSeekAndAttackBT : EvneTiaControllerNode
	{
		public GunWeaponSeekAndAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.ImplementedAction(controller.SeekAction),
				new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsPlayerInMeleeGunattackDistance, false, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.Conditional(controller.StandStillWhileShooting, false, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
						{
							new SHNodeCanvas.Conditional(controller.PlayerHasWeapon, true, new SHNodeCanvas.ImplementedAction(controller.GunAttackAction)),
							new SHNodeCanvas.ImplementedAction(controller.GunChargeAction)
						})),
						new SHNodeCanvas.ImplementedAction(controller.StandStillGunAttackAction2)
					})),
					new SHNodeCanvas.ImplementedAction(controller.MeleeGunAttackAction)
				})
			}))
		{
		}
	}
	
	/// <summary>
	/// Sequencer: melee chase and attack gated on WantsPickupCheckBrawler, then the pickup action.
	/// </summary>
	private class BrawlerMeleeAttackBT : EvneTiaControllerNode
	{
		public BrawlerMeleeAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.WantsPickupCheckBrawler, false, new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.ImplementedAction(controller.MeleeChaseAction),
					new SHNodeCanvas.ImplementedAction(controller.MeleeAttackAction)
				})),
				new SHNodeCanvas.ImplementedAction(controller.WeaponPickupAction)
			}))
		{
		}
	}
	
	/// <summary>
	/// First tries a gun or melee pickup (whichever check reserves one). Otherwise it chooses
	/// between a melee chase-and-attack and keeping distance, depending on PlayerCanSeeMe.
	/// </summary>
	private class PikcupWeaponOrDefensiveMeleeAttackBT : EvneTiaControllerNode
	{
		public PikcupWeaponOrDefensiveMeleeAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.Condition(controller.WantsPickupGunCheck, true),
						new SHNodeCanvas.Condition(controller.WantsPickupMeleeWeaponCheck, true)
					}),
					new SHNodeCanvas.ImplementedAction(controller.WeaponPickupAction)
				}),
				new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.PlayerCanSeeMe, false, new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.ImplementedAction(controller.MeleeChaseAction),
						new SHNodeCanvas.ImplementedAction(controller.MeleeAttackAction)
					})),
					new SHNodeCanvas.Conditional(controller.PlayerCanSeeMe, true, new SHNodeCanvas.ImplementedAction(controller.KeepDistanceToPlayerAction))
				})
			}))
		{
		}
	}
	
	private class MeleeWeaponDefensiveBT : EvneTiaControllerNode
	{
		public MeleeWeaponDefensiveBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.PlayerCanSeeMe, true, new SHNodeCanvas.ImplementedAction(controller.KeepDistanceToPlayerAction)),
				new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.PlayerCanSeeMe, false, new SHNodeCanvas.ImplementedAction(controller.MeleeWeaponChaseAction)),
					new SHNodeCanvas.ImplementedAction(controller.MeleeWeaponAttackAction)
				})
			}))
		{
		}
	}
	
	private class DefensiveGunWeaponSeekAndAttackBT : EvneTiaControllerNode
	{
		public DefensiveGunWeaponSeekAndAttackBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.ImplementedAction(controller.SeekAction),
				new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.Conditional(controller.IsPlayerInMeleeGunattackDistance, false, new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.Conditional(controller.StandStillWhileShooting, false, new SHNodeCanvas.ImplementedAction(controller.DefensiveGunAttackAction)),
						new SHNodeCanvas.ImplementedAction(controller.StandStillGunAttackAction2)
					})),
					new SHNodeCanvas.ImplementedAction(controller.MeleeGunAttackAction)
				})
			}))
		{
		}
	}
	
	/// <summary>
	/// Before awareness the enemy walks to a camping point and stands. After it, the enemy goes to
	/// the point, then stand-shoots or melee-gun-attacks depending on distance.
	/// </summary>
	private class CamperGunWeaponBT : EvneTiaControllerNode
	{
		public CamperGunWeaponBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.Conditional(controller.AwarenessCheck, false, new WalkToCampingPointAndStandStillBT(controller)),
				new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
				{
					new SHNodeCanvas.ImplementedAction(controller.GoToCampingPointAction),
					new SHNodeCanvas.Selector(new SHNodeCanvas.Leaf[]
					{
						new SHNodeCanvas.Conditional(controller.IsPlayerInMeleeGunattackDistance, false, new SHNodeCanvas.ImplementedAction(controller.StandStillGunAttackAction)),
						new SHNodeCanvas.ImplementedAction(controller.MeleeGunAttackAction)
					})
				})
			}))
		{
		}
	}
	
	private class WalkToCampingPointAndStandStillBT : EvneTiaControllerNode
	{
		public WalkToCampingPointAndStandStillBT(EvneTiaController controller) : base(controller,
			new SHNodeCanvas.Sequencer(new SHNodeCanvas.Leaf[]
			{
				new SHNodeCanvas.ImplementedAction(controller.WalkToCampingPointAction),
				new SHNodeCanvas.ImplementedAction(controller.StandStillAction)
			}))
		{
		}
	}
}
