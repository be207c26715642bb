using UnityEngine;
using System.Collections;

/// <summary>
/// Turns and moves the object it sits on (an agent, a bullet, an item, a held-weapon container).
/// Agents and the melee container face transform.right (a z angle of 0 faces east); bullets, thrown
/// items, the gun container and the aim target face transform.up (0 faces north), so the pointer and
/// "Offset" turns give them the angle less 90 and they move along Flight. Angles grow counterclockwise.
/// Knockbacks push the rigidbody, and the push dies away over a few fixed steps.
/// </summary>
public class Movement : MonoBehaviour
{
	GameController gc;
	public Transform tr;
	public Rigidbody2D rb;
	public Agent agent;
	public PlayfieldObject playfieldObject;

	// A knockback of force F gives a speed of F * knockBackScale.
	public float knockBackScale = 0.05f;
	public float knockBackDamping = 0.85f;
	public float knockBackTime;

	public float throwSpeed = 12f;
	public float throwTimeLeft;
	public Vector2 throwVelocity;

	public float aimTargetDistance = 8f;
	public float aimTargetAngle = 20f;

	void Awake()
	{
		gc = GameController.gameController;
		tr = transform;
		rb = GetComponent<Rigidbody2D>();
		agent = GetComponent<Agent>();
		playfieldObject = GetComponent<PlayfieldObject>();
	}

	void Start()
	{
		if (rb == null)
			rb = GetComponent<Rigidbody2D>();
		if (agent == null)
			agent = GetComponent<Agent>();
		if (playfieldObject == null)
			playfieldObject = GetComponent<PlayfieldObject>();
	}

	void FixedUpdate()
	{
		if (rb == null)
			return;
		if (knockBackTime > 0f)
		{
			knockBackTime -= Time.fixedDeltaTime;
			rb.velocity *= knockBackDamping;
			if (knockBackTime <= 0f)
				rb.velocity = Vector2.zero;
		}
		if (throwTimeLeft > 0f)
		{
			throwTimeLeft -= Time.fixedDeltaTime;
			// Kept at full speed against the body's drag until the distance is covered.
			if (throwTimeLeft <= 0f)
				rb.velocity = Vector2.zero;
			else
				rb.velocity = throwVelocity * (1f + Time.fixedDeltaTime * rb.drag);
		}
	}

	static Transform RootOf(Transform t)
	{
		while (t.parent != null)
			t = t.parent;
		return t;
	}

	static bool IsUnder(Transform t, Transform ancestor)
	{
		for (; t != null; t = t.parent)
		{
			if (t == ancestor)
				return true;
		}
		return false;
	}

	//----- Angles -----

	public static float AngleOf(Vector2 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}

	Vector2 Forward(Quaternion rotation)
	{
		return rotation * Vector3.right;
	}

	Vector2 Flight(Quaternion rotation)
	{
		return rotation * Vector3.up;
	}

	/// <summary>
	/// "E", "NE", "N", "NW", "W", "SW", "S" or "SE" for a z angle.
	/// </summary>
	public string FindAngle8Dir(float angle)
	{
		float a = Mathf.Repeat(angle, 360f);
		int sector = (int)Mathf.Repeat(Mathf.Floor((a + 22.5f) / 45f), 8f);
		switch (sector)
		{
		case 0: return "E";
		case 1: return "NE";
		case 2: return "N";
		case 3: return "NW";
		case 4: return "W";
		case 5: return "SW";
		case 6: return "S";
		default: return "SE";
		}
	}

	//----- Turning -----

	/// <summary>
	/// Turns the body; an agent also takes the matching 8-way direction.
	/// </summary>
	public void RotateToAngle(float angle)
	{
		tr.rotation = Quaternion.Euler(0f, 0f, angle);
		if (agent != null)
			agent.playerDir = FindAngle8Dir(angle);
	}

	public void RotateToAngleTransform(float angle)
	{
		tr.rotation = Quaternion.Euler(0f, 0f, angle);
	}

	public void RotateToPosition(Vector3 position, float offset = 0f)
	{
		Vector2 direction = position - tr.position;
		if (direction.sqrMagnitude < 0.000001f)
			return;
		RotateToAngleTransform(AngleOf(direction) + offset);
	}

	public void RotateToObject(GameObject target)
	{
		if (target == null)
			return;
		RotateToPosition(target.transform.position);
	}

	/// <summary>
	/// Turns a bullet or thrown item (transform.up forward) toward target, the angle measured from
	/// the holder (the root object) so a held container off the body's centre points as the body would.
	/// </summary>
	public void RotateToObjectOffset(GameObject target)
	{
		if (target == null)
			return;
		Vector2 direction = target.transform.position - RootOf(tr).position;
		if (direction.sqrMagnitude < 0.000001f)
			direction = target.transform.position - tr.position;
		if (direction.sqrMagnitude < 0.000001f)
			return;
		RotateToAngleTransform(AngleOf(direction) - 90f);
	}

	public Vector3 MouseWorldPosition(ActualCamera actualCamera)
	{
		Vector3 mousePos = Input.mousePosition;
		if (actualCamera != null && actualCamera.ScreenCamera != null)
			mousePos = actualCamera.ScreenCamera.ScreenToWorldPoint(mousePos);
		mousePos.z = tr.position.z;
		return mousePos;
	}

	public void RotateToMouse(ActualCamera actualCamera)
	{
		RotateToPosition(MouseWorldPosition(actualCamera), -90f);
	}

	// The holder turns to the pointer first, so that turning the body to the swing afterwards (as an
	// attack or a throw does) leaves the held container aimed.
	public void RotateToMouseOffset(ActualCamera actualCamera)
	{
		Transform holder = RootOf(tr);
		Vector2 direction = MouseWorldPosition(actualCamera) - holder.position;
		if (direction.sqrMagnitude < 0.000001f)
			return;
		holder.rotation = Quaternion.Euler(0f, 0f, AngleOf(direction));
		RotateToAngleTransform(AngleOf(direction));
	}

	public float GetDistanceMouse(GameObject fromObject, ActualCamera actualCamera)
	{
		Vector3 from = fromObject != null ? fromObject.transform.position : tr.position;
		return Vector2.Distance(from, MouseWorldPosition(actualCamera));
	}

	/// <summary>
	/// Points a newly fired bullet at the aim target.
	/// </summary>
	public void AutoAim(Agent shooter, PlayfieldObject target, Bullet bullet)
	{
		if (target == null)
			return;
		Transform bulletTr = bullet != null ? bullet.transform : tr;
		Vector2 direction = target.transform.position - bulletTr.position;
		if (direction.sqrMagnitude < 0.000001f && shooter != null)
			direction = target.transform.position - shooter.transform.position;
		if (direction.sqrMagnitude < 0.000001f)
			return;
		bulletTr.rotation = Quaternion.Euler(0f, 0f, AngleOf(direction) - 90f);
	}

	/// <summary>
	/// The nearest living, non-allied agent in front (within aimTargetAngle of the facing and
	/// aimTargetDistance), or null.
	/// </summary>
	public PlayfieldObject FindAimTarget()
	{
		if (gc == null || gc.agentList == null)
			return null;
		Agent best = null;
		float bestDist = aimTargetDistance;
		Vector2 facing = Forward(tr.rotation);
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent other = gc.agentList[i];
			// An object's stand-in agent (a camera's, a turret's) is not aimed at.
			if (other == null || other == agent || other.dead || other.ghost || other.invisible || other.objectAgent)
				continue;
			if (agent != null && agent.relationships != null)
			{
				string rel = agent.relationships.GetRel(other);
				if (rel == "Aligned" || rel == "LightAligned" || rel == "Submissive")
					continue;
			}
			Vector2 toOther = other.transform.position - tr.position;
			float dist = toOther.magnitude;
			if (dist > bestDist || Vector2.Angle(facing, toOther) > aimTargetAngle)
				continue;
			if (!HasLOSPosition(other.transform.position, other.gameObject))
				continue;
			best = other;
			bestDist = dist;
		}
		return best;
	}

	//----- Line of sight -----

	/// <summary>
	/// Whether nothing that blocks sight (walls, view-blocking objects) lies between this object
	/// and position.
	/// </summary>
	public bool HasLOSPosition(Vector3 position, GameObject targetObject)
	{
		Vector2 from = tr.position;
		Vector2 direction = (Vector2)position - from;
		float distance = direction.magnitude;
		if (distance < 0.0001f)
			return true;
		RaycastHit2D[] hits = Physics2D.RaycastAll(from, direction / distance, distance);
		for (int i = 0; i < hits.Length; i++)
		{
			Collider2D col = hits[i].collider;
			if (col == null || col.gameObject == gameObject || col.gameObject == targetObject)
				continue;
			if (targetObject != null && IsUnder(col.transform, targetObject.transform))
				continue;
			if (IsUnder(col.transform, tr))
				continue;
			if (col.CompareTag("Wall"))
				return false;
			PlayfieldObject blocker = col.GetComponent<PlayfieldObject>();
			if (blocker == null && col.transform.parent != null)
				blocker = col.transform.parent.GetComponent<PlayfieldObject>();
			if (blocker != null && blocker.blocksView)
				return false;
		}
		return true;
	}

	public bool HasLOSObjectNormal(Agent otherAgent)
	{
		if (otherAgent == null)
			return false;
		return HasLOSPosition(otherAgent.transform.position, otherAgent.gameObject);
	}

	/// <summary>
	/// Whether this agent can see otherAgent in front of it; false when otherAgent is behind
	/// (more than 90 degrees off the facing) or out of sight.
	/// </summary>
	public bool HasLOSObjectBehind(Agent otherAgent)
	{
		if (otherAgent == null)
			return false;
		Vector2 toOther = otherAgent.transform.position - tr.position;
		if (toOther.sqrMagnitude > 0.000001f && Vector2.Angle(Forward(tr.rotation), toOther) > 90f)
			return false;
		return HasLOSObjectNormal(otherAgent);
	}

	//----- Moving -----

	public void MoveForwardTransform(float distance)
	{
		tr.position += (Vector3)(Flight(tr.rotation) * distance);
	}

	public void MoveForwardAtSpeed(float speed)
	{
		if (rb != null)
			rb.velocity = Flight(tr.rotation) * speed;
		else
			MoveForwardTransform(speed * Time.deltaTime);
	}

	/// <summary>
	/// Sends the object flying forward for distance units.
	/// </summary>
	public void Throw(float distance)
	{
		if (rb == null)
		{
			MoveForwardTransform(distance);
			return;
		}
		knockBackTime = 0f;
		throwVelocity = Flight(tr.rotation) * throwSpeed;
		rb.velocity = throwVelocity * (1f + Time.fixedDeltaTime * rb.drag);
		throwTimeLeft = Mathf.Max(0.02f, distance / throwSpeed);
	}

	public void PathStop()
	{
		if (rb != null)
			rb.velocity = Vector2.zero;
		if (agent != null)
			agent.walking = false;
	}

	public void StopChargingForward()
	{
		if (agent != null)
			agent.chargingForward = false;
		if (rb != null)
			rb.velocity = Vector2.zero;
		knockBackTime = 0f;
	}

	//----- Knockback -----

	void Push(Vector2 direction, float force, PlayfieldObject cause)
	{
		if (rb == null || rb.isKinematic)
			return;
		if (direction.sqrMagnitude < 0.000001f)
			direction = -Forward(tr.rotation);
		if (agent != null)
		{
			if (agent.statusEffects != null)
			{
				if (agent.statusEffects.hasTrait("KnockbackLess"))
					force *= 0.5f;
				if (agent.statusEffects.hasTrait("KnockbackMore"))
					force *= 1.5f;
			}
			if (cause != null)
				agent.knockedByObject = cause;
		}
		throwTimeLeft = 0f;
		rb.velocity += direction.normalized * force * knockBackScale;
		knockBackTime = 0.3f;
	}

	/// <summary>
	/// Pushes away from source; a source at this object's own place pushes backward.
	/// </summary>
	public void KnockBack(GameObject source, float force)
	{
		KnockBack(source, force, InteractionHelper.OwnerOf(source));
	}

	public void KnockBack(GameObject source, float force, PlayfieldObject cause)
	{
		Vector2 direction = source != null ? (Vector2)(tr.position - source.transform.position) : Vector2.zero;
		Push(direction, force, cause);
	}

	/// <summary>
	/// Pushes along the bullet's flight. stopFirst cancels the current motion before the push.
	/// </summary>
	public void KnockBackBullet(GameObject bulletObject, float force, bool stopFirst, Bullet bullet)
	{
		Quaternion rotation = bulletObject != null ? bulletObject.transform.rotation : Quaternion.Inverse(tr.rotation);
		KnockBackBullet(rotation, force, stopFirst, bullet);
	}

	public void KnockBackBullet(Quaternion bulletRotation, float force, bool stopFirst, Bullet bullet)
	{
		if (stopFirst && rb != null)
			rb.velocity = Vector2.zero;
		Push(Flight(bulletRotation), force, bullet);
	}

	/// <summary>
	/// The rebound of a charging agent off something solid, away from source.
	/// </summary>
	public void KnockBackCharge(GameObject source, float force, PlayfieldObject cause)
	{
		if (rb != null)
			rb.velocity = Vector2.zero;
		KnockBack(source, force, cause);
	}

	public void KnockBackRocket(Vector3 fromPosition, float force, Explosion explosion)
	{
		Push(tr.position - fromPosition, force, explosion);
	}

	/// <summary>
	/// A lunge along rotation. replaceVelocity starts it from standstill.
	/// </summary>
	public void KnockForward(Quaternion rotation, float force, bool replaceVelocity)
	{
		if (replaceVelocity && rb != null)
			rb.velocity = Vector2.zero;
		Push(Forward(rotation), force, null);
	}
}
