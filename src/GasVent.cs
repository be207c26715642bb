/*
 * Makes a floor vent that releases gas when trapped. After the level finishes loading, the vent
 * removes itself unless its starting chunk also contains an AirConditioner or a Computer. Trap
 * marks the contents as poisoned, and Operate spawns gas carrying those contents and any stored
 * syringe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

public class GasVent : ObjectReal
{
    public List<string> contents = new List<string>();
	public bool releasedGas;
	public InvItem syringe;

	protected override void Awake()
	{
		base.Awake();

		OnFloor = true;
		interactable = false;
		bulletsCanPass = true;
		meleeCanPass = true;
		damageAccumulates = false;
		noInterest = true;
		noLight = true;
		fireProof = true;

        syringe = null;
	}

    protected override void Start()
    {
        base.Start();
        StartCoroutine(RemoveIfNoAirConditioner());
    }

    /// <summary>
    /// Waits frame by frame until gc.loadComplete, so every object is registered before the chunk
    /// is scanned.
    /// </summary>
    protected IEnumerator RemoveIfNoAirConditioner()
    {
        do
        {
            yield return null;
        } while (gc.loadComplete == false);

        bool mustRemove = true;
        for (int i = 0; i < gc.objectRealList.Count; i++)
        {
            if (gc.objectRealList[i].startingChunk == startingChunk)
            {
                if (gc.objectRealList[i].objectName == "AirConditioner" || gc.objectRealList[i].objectName == "Computer")
                {
                    mustRemove = false;
                }
            }
        }

        if (mustRemove)
        {
            // Unregisters the vent from the UID, ID and list registries before destroying its
            // GameObject, so no lookup returns a destroyed vent.
            RemoveAgentInterests();
            gc.playfieldObjectDic.Remove(UID);
            gc.objectRealDic.Remove(objectRealID);
            gc.objectRealList.Remove(this);
            Destroy(gameObject);
        }
    }

    public override void Trap(Agent myAgent)
    {
        base.Trap(myAgent);

        // Each trap appends another "Poisoned" entry, so repeated traps leave duplicates in
        // contents.
        this.contents.Add("Poisoned");
        this.releasedGas = true;
        this.Operate(myAgent);
    }

	public override void Interact(Agent agent)
	{
		base.Interact(agent);

	}

	public void Operate(Agent myAgent)
	{
        // The gas receives the vent's contents list and the triggering agent. The syringe is
        // copied onto the gas afterwards.
        Gas newGas = gc.spawnerMain.SpawnGas(this, tr.position, this.contents, myAgent);
        newGas.syringe = this.syringe;
        gc.audioHandler.Play(this, "GasSpawn");
	}
}
