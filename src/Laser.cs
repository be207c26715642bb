using UnityEngine;

/// <summary>
/// The beam of a LaserEmitter. An agent crossing it trips it: an alarm sounds where the agent is
/// (owners come to look) and the traps linked to the emitter fire. Agents with IgnoreLasers,
/// ghosts and the emitter's own object agents pass freely. One trip a second at most.
/// </summary>
public class Laser : ObjectReal
{
	public LaserEmitter emitter;
	public float tripCooldown;

	protected override void Awake()
	{
		base.Awake();
		objectName = "Laser";
		OnFloor = true;
		interactable = false;
		mouseable = false;
		bulletsCanPass = true;
		meleeCanPass = true;
		noInterest = true;
		noShadow = true;
		noLight = true;
		notRealObject = true;
		cantBeDestroyed = true;
		noWreckage = true;
	}

	protected override void Start()
	{
		base.Start();
		objectName = "Laser";
	}

	void Update()
	{
		if (tripCooldown > 0f)
			tripCooldown -= Time.deltaTime;
	}

	public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
	{
		base.ObjectCollide(collidingObject, isTrigger);
		if (collidingObject != null && collidingObject.CompareTag("Agent"))
			TripLaser((Agent)collidingObject);
	}

	public void TripLaser(Collider2D agentCollider)
	{
		if (agentCollider == null)
			return;
		TripLaser(agentCollider.GetComponentInParent<Agent>());
	}

	public void TripLaser(Agent tripper)
	{
		if (tripper == null || tripCooldown > 0f || !gameObject.activeInHierarchy)
			return;
		if (emitter != null && (!emitter.emittingLaser || !emitter.functional || emitter.destroyed))
			return;
		if (tripper.dead || tripper.ghost || tripper.objectAgent)
			return;
		if (tripper.statusEffects != null && tripper.statusEffects.hasTrait("IgnoreLasers"))
			return;
		tripCooldown = 1f;
		PlayfieldObject source = emitter != null ? (PlayfieldObject)emitter : this;
		gc.audioHandler.Play(source, "LaserTrip");
		gc.spawnerMain.SpawnNoise(tripper.tr.position, 4f, source, "Alarm", tripper);
		if (emitter != null)
			emitter.TrapOperate(tripper);
	}
}
