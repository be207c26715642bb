using UnityEngine;
using System.Collections;

/// <summary>
/// A wall-mounted security emitter that throws a laser beam (a Laser object) across the room in
/// its facing direction, up to the first wall. Agents who cross the beam trip it (see Laser). It
/// is switched by computers and switches through LaserOn, LaserOff and ToggleLaser.
/// </summary>
public class LaserEmitter : ObjectReal
{
	public bool emittingLaser;
	public Laser laser;
	public float maxBeamLength = 20f;

	protected override void Awake()
	{
		base.Awake();
		objectName = "LaserEmitter";
		attachedToWall = true;
		faceAwayFromWalls = true;
		interactable = false;
		hackable = true;
		electronic = true;
		damageThreshold = 15;
		emittingLaser = true;
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(FindTraps());
	}

	Vector2 FacingDirection()
	{
		switch (direction)
		{
		case "N": return Vector2.down;
		case "S": return Vector2.up;
		case "E": return Vector2.left;
		case "W": return Vector2.right;
		default: return tr.rotation * Vector3.right;
		}
	}

	/// <summary>
	/// Builds the beam once the level is in place, so the wall it ends on exists.
	/// </summary>
	public void SetupAfterLoadComplete()
	{
		if (laser == null)
		{
			GameObject laserObject = new GameObject("Laser");
			laserObject.tag = "ObjectReal";
			laserObject.transform.SetParent(tr);
			laserObject.transform.position = tr.position;
			BoxCollider2D beamCollider = laserObject.AddComponent<BoxCollider2D>();
			beamCollider.isTrigger = true;
			laser = laserObject.AddComponent<Laser>();
			laser.emitter = this;
			laser.objectName = "Laser";
			laser.owner = owner;
			laser.startingChunk = startingChunk;
			laser.startingSector = startingSector;
			laser.extraVar = extraVar;
		}
		PlaceBeam();
		laser.gameObject.SetActive(emittingLaser && functional);
	}

	public void PlaceBeam()
	{
		Vector2 dir = FacingDirection();
		Vector2 start = (Vector2)tr.position + dir * 0.16f;
		float length = maxBeamLength;
		RaycastHit2D[] hits = Physics2D.RaycastAll(start, dir, maxBeamLength);
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider != null && hits[i].collider.CompareTag("Wall") && hits[i].distance < length)
				length = hits[i].distance;
		}
		laser.transform.position = new Vector3(start.x + dir.x * length / 2f, start.y + dir.y * length / 2f, tr.position.z);
		BoxCollider2D beamCollider = laser.GetComponent<BoxCollider2D>();
		beamCollider.size = Mathf.Abs(dir.x) > Mathf.Abs(dir.y) ? new Vector2(length, 0.16f) : new Vector2(0.16f, length);
	}

	public void LaserOn()
	{
		if (destroyed || destroying)
			return;
		emittingLaser = true;
		functional = true;
		if (laser == null)
			SetupAfterLoadComplete();
		else
			laser.gameObject.SetActive(true);
		gc.audioHandler.Play(this, "LaserOn");
	}

	public void LaserOff()
	{
		emittingLaser = false;
		if (laser != null)
			laser.gameObject.SetActive(false);
		gc.audioHandler.Play(this, "LaserOff");
	}

	public void ToggleLaser()
	{
		if (emittingLaser)
			LaserOff();
		else
			LaserOn();
	}

	public override void Trap(Agent myAgent)
	{
		base.Trap(myAgent);
		LaserOn();
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
			DestroyMe(damagerObject);
	}

	public override void DestroyMe3()
	{
		base.DestroyMe3();
		emittingLaser = false;
		functional = false;
		if (laser != null)
			laser.gameObject.SetActive(false);
	}
}
