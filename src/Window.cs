/*
 * Breakable window set into a wall tile and linked to a WindowHelper. Once loading completes it
 * marks its tile's wallSide as "Window". A first hit below 30 damage only cracks it, with a sprite
 * swap, noises and shards. A hit of 30 or more, or a finished window-cutter operation, calls
 * SpecialWindowDestroy, which removes the wall tile, opens a door there, clears wallSide and
 * destroys the helper and the window. Cutting starts from the button menu or by combining a
 * WindowCutter, both through a 2-second Operating coroutine that ends in FinishedOperating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Window : ObjectReal
{
    public WindowHelper windowHelper;
    /// <summary>
    /// Set by the first hit under the threshold; it also lets melee pass and blocks a second crack.
    /// </summary>
    public bool broken;
    /// <summary>
    /// Chooses the broken sprite and the direction of the crack noise offset.
    /// </summary>
    public string windowHelperDir;
    public string windowType;
    public bool hitWindowOnce;
    /// <summary>
    /// Any value other than "Wood" makes the window fireproof in Start.
    /// </summary>
    public string wallMaterial;


    protected override void Awake()
    {
        base.Awake();

        bulletsCanPass = true;
        noInterest = true;
        damageAccumulates = false;
        damageThreshold = 30;
        windowType = "Normal";
        noiseHitVol = 2;
        strikeOnHit = true;
        noShadow = true;
        collidersDontDisappear = true;
    }


    protected override void Start()
    {
        base.Start();

        StartCoroutine(SetWindowAsWall());

        if (wallMaterial != "Wood")
        {
            fireProof = true;
        }

        if (direction == "E" || direction == "W")
        {
            // E and W windows use a 0.32 by 0.84 collider and a 0.4 by 1.04 hitbox instead of the
            // defaults.
            objectCollider.size = new Vector2(0.32f, 0.84f);
            objectSprite.objectHitbox.size = new Vector2(0.4f, 1.04f);
        }
    }


    public override void Interact(Agent agent)
    {
        base.Interact(agent);

        ShowObjectButtons();
    }


    public override void DetermineButtons()
    {
        base.DetermineButtons();

        // Rapping is offered only when the agent's trigger list lacks the helper's ObjectSprite
        // child.
        if (!interactingAgent.interactionHelper.TriggerList.Contains(windowHelper.tr.FindChild("ObjectSprite").gameObject))
        {
            buttons.Add("RapOnWindow");
            buttonsExtra.Add(string.Empty);
        }

        if (interactingAgent.inventory.HasItem("WindowCutter"))
        {
            buttons.Add("UseWindowCutter");
            // Each button gets a matching buttonsExtra entry: empty, or the cutter count such as "
            // (3)".
            buttonsExtra.Add(" (" + interactingAgent.inventory.FindItem("WindowCutter").invItemCount + ")");
        }
    }


    public override void PressedButton(string buttonText)
    {
        base.PressedButton(buttonText);

        switch (buttonText)
        {
            case "UseItem":
                ShowUseOn("UseItem");
                break;
            case "RapOnWindow":
                // A radius-2 noise at the helper, tagged "RapOnWindow" through type2.
                Noise interactNoise = gc.spawnerMain.SpawnNoise(windowHelper.tr.position, 2f, windowHelper, "WindowHelper");
                interactNoise.type2 = "RapOnWindow";
                gc.audioHandler.Play(interactingAgent, "RapOnWindow");
                StopInteraction();
                break;
            case "UseWindowCutter":
                StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("WindowCutter"), 2f, true, "Cutting"));
                break;
            default:
                StopInteraction();
                break;
        }
    }


    public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
    {
        if (item.invItemName == "WindowCutter")
        {
            if (combineType == "Combine")
            {
                StartCoroutine(Operating(interactingAgent, item, 2f, true, "Cutting"));
            }
            // Any WindowCutter is accepted, but only a "Combine" starts cutting.
            return true;
        }

        return false;
    }


    public override bool playerHasUsableItem(InvItem myItem)
    {
        if (myItem.invItemName == "WindowCutter")
        {
            return true;
        }

        return false;
    }


    public override void FinishedOperating()
    {
        // Only WindowCutter operations are handled; one cutter is used up before the window is
        // destroyed.
        switch (operatingItem.invItemName)
        {
            case "WindowCutter":
                lastHitByAgent = operatingAgent;
                operatingAgent.inventory.SubtractFromItemCount(operatingItem, 1);
                SpecialWindowDestroy(operatingAgent);
                gc.spawnerMain.SpawnNoise(tr.position, 0.5f, null, null, operatingAgent);
                gc.OwnCheck(operatingAgent, go, "Normal");
                operatingAgent.skillPoints.AddPoints("RemoveWindowPoints");
                StopInteraction();
                break;
        }
    }


    public IEnumerator SetWindowAsWall()
    {
        // Polls once per frame until gc.loadComplete, then writes the tile data.
        while (!gc.loadComplete)
        {
            yield return null;
        }

        TileData tile = gc.tileInfo.GetTileData(tr.position);
        tile.wallSide = "Window";
    }


    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);

        if (damageAmount >= damageThreshold)
        {
            // Shards spawn here only for an intact window; a cracked one already spawned them.
            if (!broken)
            {
                SpawnShards(damagerObject);
            }
            SpecialWindowDestroy(damagerObject);
        }
        else if (!broken)
        {
            // A weaker hit cracks an intact window once; further weak hits on a broken window do
            // nothing here.
            broken = true;
            meleeCanPass = true;
            hitWindowOnce = true;
            RemoveObjectAgent();
            StartCoroutine(JustDamaged());

            // The helper-side noise is skipped when prisonObject is nonzero.
            if (prisonObject == 0)
            {
                gc.spawnerMain.SpawnNoise(windowHelper.tr.position, 2f, windowHelper, "WindowHelper");
            }

            Vector2 notePos = Vector2.zero;
            switch (windowHelperDir)
            {
                case "N":
                    spr.SetSprite(spr.GetSpriteIdByName("WindowBroken"));
                    // Example: a window at (4, 4) facing N puts the noise at (4, 3.36); an unknown
                    // direction leaves it at Vector2.zero.
                    notePos = new Vector2(tr.position.x, tr.position.y - 0.64f);
                    break;
                case "S":
                    spr.SetSprite(spr.GetSpriteIdByName("WindowBroken"));
                    notePos = new Vector2(tr.position.x, tr.position.y + 0.64f);
                    break;
                case "E":
                    spr.SetSprite(spr.GetSpriteIdByName("WindowBrokenNS"));
                    notePos = new Vector2(tr.position.x - 0.64f, tr.position.y);
                    break;
                case "W":
                    spr.SetSprite(spr.GetSpriteIdByName("WindowBrokenNS"));
                    notePos = new Vector2(tr.position.x + 0.64f, tr.position.y);
                    break;
                default:
                    break;
            }
            objectSprite.RefreshRenderer();
            gc.spawnerMain.SpawnNoise(notePos, 1f, null, null);

            gc.audioHandler.Play(this, "WindowDamage");
            SpawnShards(damagerObject);
            // destroying stays true for one frame, until lowerHitVol clears it and drops
            // noiseHitVol from 2 to 1.
            destroying = true;
            StartCoroutine(lowerHitVol());
        }
    }


    public void SpecialWindowDestroy(PlayfieldObject damagerObject)
    {
        Door.freerAgent = lastHitByAgent;
        gc.audioHandler.Play(this, "WindowDamage");
        gc.tileInfo.DestroyWallTileAtPosition(tr.position.x, tr.position.y, true);
        gc.tileInfo.ToggleDoorAtPosition(tr.position.x, tr.position.y, true);
        TileData tile = gc.tileInfo.GetTileData(tr.position);
        // Undoes the "Window" mark written by SetWindowAsWall, since the wall tile is gone.
        tile.wallSide = string.Empty;
        windowHelper.DestroyMe();
        DestroyMe(damagerObject);
    }


    public IEnumerator lowerHitVol()
    {
        yield return null;
        noiseHitVol = 1;
        destroying = false;
    }


    /// <summary>
    /// Spawns nine wreckage pieces at the window, with sprite variants 1 to 5 then 2 to 5,
    /// reloading the sprite on the same InvItem before each spawn.
    /// </summary>
    public void SpawnShards(PlayfieldObject damagerObject)
    {
        InvItem wreckage = new InvItem();
        wreckage.invItemName = "Wreckage";
        wreckage.SetupDetails();
        wreckage.LoadItemSprite(objectName + "Wreckage1");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage2");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage3");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage4");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage5");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage2");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage3");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage4");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
        wreckage.LoadItemSprite(objectName + "Wreckage5");
        gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject);
    }
}
