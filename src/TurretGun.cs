/*
 * Fires pooled bullets on a timer, grouping shots into series separated by a longer pause. Each
 * shot is a burst of one or more bullets, and before each bullet the gun re-aims at the target
 * with fresh random spread. If a Turret base is assigned, it is yawed to follow the aim. Nothing
 * advances while the sub-scene is paused.
 */
using UnityEngine;

public class TurretGun : MonoBehaviour
{
	public Turret Turret;
	public Transform Muzzle;
	public GameObject BulletPrefab;

	public float AttackDelay = 0.2f;
	public float SeriesDelay = 0.0f;
	public float BulletSpeed = 36f;
	public Transform Target;
	public Transform TargetDebug;
	public Vector3 Spread = Vector3.zero;
	public int BulletsInSeries = 1;
	public int BulletsInBurst = 1;
	public Vector3 BurstSpread = Vector3.zero;
	public Vector3 TargetOffset = Vector3.zero;
    public Vector3 TargetDirection = Vector3.forward;
    protected float attackTimer;
	protected float seriesTimer;
	protected int bulletInSeries = 0;

	public TurretGun()
	{}

	public void Update()
	{
		if (OmniVRSubScene.Pause)
		{
			return;
		}
		seriesTimer -= Time.deltaTime;
		seriesTimer = seriesTimer < 0 ? 0 : seriesTimer;
		attackTimer -= Time.deltaTime;
		attackTimer = attackTimer < 0 ? 0 : attackTimer;
		// Both timers must reach zero. With AttackDelay 0.2, BulletsInSeries 3 and SeriesDelay 1,
		// three shots fire 0.2 s apart and the fourth comes 1 s after the third.
		if (seriesTimer == 0 && attackTimer == 0)
		{
			SpawnBullets();
			attackTimer = AttackDelay;
			bulletInSeries++;
			if (bulletInSeries >= BulletsInSeries)
			{
				seriesTimer = SeriesDelay;
				bulletInSeries = 0;
			}
		}
	}

	protected void UpdateRotation()
	{
		if (Target != null)
		{
			Vector3 offset = Vector3.zero;
			offset += Target.transform.forward * TargetOffset.z;
			// The offset is measured along the target's own axes. Spread adds up to plus or minus
			// its value on each call, and BurstSpread is added only when a burst has more than one
			// bullet.
			offset += Target.transform.up * (TargetOffset.y + Spread.y * Random.Range(-1f, 1f) + (BulletsInBurst <= 1 ? 0 : 1f) * (BurstSpread.y * Random.Range(-1f, 1f)));
			offset += Target.transform.right * (TargetOffset.x + Spread.x * Random.Range(-1f, 1f) + (BulletsInBurst <= 1 ? 0 : 1f) * (BurstSpread.x * Random.Range(-1f, 1f)));

			// TargetDebug must be assigned whenever Target is set, because it is written on every
			// aim.
			TargetDebug.position = Target.position + offset;

			transform.rotation = Quaternion.LookRotation((Target.position + offset - transform.position).normalized);
		}
		else
		{
		    transform.rotation = Quaternion.LookRotation(TargetDirection);
        }
		if (Turret != null)
		{
			Quaternion rotation = transform.rotation;
			// The base takes only the yaw. The gun's full rotation is saved first and written
			// back, so it keeps its pitch even if turning the base moves it.
			Turret.transform.rotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
			transform.rotation = rotation;
		}
	}

	public void SpawnBullets()
	{
		for (int i = 0; i < BulletsInBurst; i++)
		{
			// Aiming inside the loop gives every bullet in a burst its own random offset.
			UpdateRotation();
			// Unlike the trail classes, this path has no fallback when no pooler exists.
			GameObject newBullet = PoolerScript.Instance.GetObject(BulletPrefab);
			Bullet bullet = newBullet.GetComponent<Bullet>();
			// Burst bullets spawn one unit ahead of the muzzle along its forward axis.
			bullet.transform.position = BulletsInBurst <= 1 ? Muzzle.position : Muzzle.position + Muzzle.forward;
			bullet.transform.rotation = Muzzle.rotation;
			bullet.LaunchInDirectionWithSpeed(Muzzle.forward, BulletSpeed);
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.customCollider.RegisterBody(newBullet);
            newBullet.SetActive(true);
			bullet.GetComponent<Rigidbody>().freezeRotation = true;
			bullet.GetComponent<Collider>().enabled = true;
		}
	}
}
