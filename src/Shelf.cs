/*
 * A shelf that can be broken and picked up, and that reshapes its collider to join shelves
 * standing one 0.64 tile above or below it. Start calls SetShelfSprite. When a shelf is destroyed,
 * DestroyMe3 calls it again on the neighbours that remain. East- or west-facing shelves also wait
 * 0.1 seconds, then mirror their sprite and shadows if their tile carries a wall material.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InControl;

public class Shelf : ObjectReal
{
    protected override void Awake()
    {
        base.Awake();
        colliderSize = "Wide";
        faceAwayFromWalls = true;
        shiftTowardWallsExclusive = true;
        interactable = false;
        blocksView = true;
        observeDistance = 0.8f;
        noLight = true;
        shiftAmountEW = 0.32f;
        shiftAmountN = 0.48f;
        shiftAmountS = 0.12f;
        damageThreshold = 15;
        pickUppable = true;
        customShadow = true;
    }

    protected override void Start()
    {
        base.Start();
        SetShelfSprite();
    }

    public override void DamagedObject (PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject (damagerObject, damageAmount);
        // A single hit of at least damageThreshold (15) destroys the shelf; smaller hits only
        // reach base.DamagedObject.
        if(damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

    public void SetShelfSprite()
    {
        // Only east/west shelves get the collider that depends on neighbours; any other direction
        // just takes the ShelfEW sprite and keeps its collider.
        if(direction == "E" || direction == "W")
        {

            spr.SetSprite(spr.GetSpriteIdByName("ShelfNS"));

            // The branches fit the collider to the neighbours present. With shelves above and
            // below, it spans the full 0.64. With only one above, offset 0.12 and height 0.4 cover
            // y -0.08 to 0.32, reaching the top edge. With only one below, -0.13 and 0.38 cover
            // -0.32 to 0.06. Alone, it is a 0.16 strip at 0.04. The hitbox stays 0.64 tall in
            // every case.
            if(gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y + 0.64f), "ObjectReal", "Shelf"))
            {
                if (gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y - 0.64f), "ObjectReal", "Shelf"))
                {
                    objectCollider.offset = new Vector2(0, 0);
                    objectCollider.size = new Vector2(0.24f, 0.64f);
                    objectSprite.objectHitbox.size = new Vector2(0.24f, 0.64f);
                }
                else
                {
                    objectCollider.offset = new Vector2(0, 0.12f);
                    objectCollider.size = new Vector2(0.24f, 0.4f);
                    objectSprite.objectHitbox.size = new Vector2(0.24f, 0.64f);
                }

                
             }
             else if (gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y - 0.64f), "ObjectReal", "Shelf"))
             {
                    objectCollider.offset = new Vector2(0, -0.13f);
                    objectCollider.size = new Vector2(0.24f, 0.38f);
                    objectSprite.objectHitbox.size = new Vector2(0.24f, 0.64f);
             }
             else
             {
                objectCollider.offset = new Vector2(0, 0.04f);
                objectCollider.size = new Vector2(0.24f, 0.16f);
                objectSprite.objectHitbox.size = new Vector2(0.24f, 0.64f);
             }

            StartCoroutine(ReverseDirection());
        }
        else
        {
            spr.SetSprite(spr.GetSpriteIdByName("ShelfEW"));
        }

        objectSprite.RefreshRenderer();
    }

    IEnumerator ReverseDirection()
    {
        yield return new WaitForSeconds(0.1f);
        int xPosition = 0;
        int yPosition = 0;
        gc.tileInfo.tilemapWalls.GetTileAtPosition(new Vector2(transform.position.x, transform.position.y), out xPosition, out yPosition);
        // A non-empty wall material on this shelf's tile mirrors the sprite on x. Each shadow that
        // exists is mirrored too and moved to (-0.04, 0.04) to match.
        if (gc.tileInfo.tileArray[xPosition, yPosition].wallMaterial != string.Empty)
        {
            objectSprite.tr.localScale = new Vector3(-1, 1, 1);

            if (objectShadow != null)
            {
                objectShadow.transform.localScale = new Vector3(-1, 1, 1);
                objectShadow.transform.localPosition = new Vector3(-0.04f, 0.04f, 0);
            }
            if (objectShadowCustom != null)
            {
                objectShadowCustom.transform.localScale = new Vector3(-1, 1, 1);
                objectShadowCustom.transform.localPosition = new Vector3(-0.04f, 0.04f, 0);
            }
        }
    }

    public override void DestroyMe3()
    {
        // Each neighbouring shelf recomputes its collider, because its current shape was fitted
        // while this shelf was in place.
        GameObject shelfAbove = gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y + 0.64f), "ObjectReal", "Shelf");
        if (shelfAbove)
        {
            shelfAbove.GetComponent<Shelf>().SetShelfSprite();
        }

        GameObject shelfBelow = gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y - 0.64f), "ObjectReal", "Shelf");
        if (shelfBelow)
        {
            shelfBelow.GetComponent<Shelf>().SetShelfSprite();
        }
    }
}
