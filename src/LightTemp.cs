/*
 * Temporary light whose look is set by lightType. SetupLight plays the matching animation and
 * decides whether walls block the child LightSprite. LightFade detaches the light, fades its alpha
 * and recycles the object. Two static materials, built once from the first light's material,
 * differ only in _ObstacleMul (500 or 0). Each light's renderer is pointed at one of them a frame
 * after setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Light2D;

public class LightTemp : MonoBehaviour
{
	public GameController gc;
	public Transform tr;
	public GameObject go;
	public Agent playerAgent;
	public Agent playerAgent2;
	public Light myLight;
	public Light mySpriteLight;
	public int lightRange;
	public LightSprite fancyLight;
	public Renderer fancyLightRenderer;
	public bool wallsBlock;
	public string lightType;
	public Animator animator;
	public static Material wallCollisionMaterial;
	public static Material noWallCollisionMaterial;
	public static bool setMaterials;
	public Sprite pointLight6;
	
	private void Awake()
	{
		gc = GameController.gameController;
		go = base.gameObject;
		tr = transform;
		playerAgent = gc.playerAgent;
		playerAgent2 = gc.playerAgent2;
		myLight = GetComponent<Light>();
		animator = GetComponent<Animator>();
		// With no child LightSprite, fancyLight is null, so the following GetComponent throws. The
		// empty catch swallows it, leaving fancyLightRenderer null.
		try
		{
			fancyLight = tr.GetComponentInChildren<LightSprite>();
			fancyLightRenderer = fancyLight.GetComponent<Renderer>();
		}
		catch
		{
		}
	}
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
	}
	
	public void RecycleMe()
	{
		// Any exception from Recycle is swallowed.
		try
		{
			gameObject.Recycle();
		}
		catch
		{
		}
	}
	
	public void SetupLight()
	{
		// Reset before each setup so settings from an earlier lightType do not carry over.
		wallsBlock = false;
		if (fancyLight != null)
		{
			fancyLight.transform.localPosition = Vector3.zero;
		}
		// Lamp, Explosion and GunFlash block walls only when a LightSprite exists. BulletFire also
		// lifts the sprite 1 unit. Item and unlisted types play no animation.
		switch (lightType)
		{
		case "Item":
			break;
		case "Lamp":
			if (fancyLight != null)
			{
				wallsBlock = true;
			}
			animator.Play("Lamp");
			break;
		case "BulletNormal":
			animator.Play("Bullet");
			break;
		case "BulletShotgun":
			animator.Play("ShotgunBullet");
			break;
		case "BulletRocket":
			animator.Play("Bullet");
			break;
		case "BulletFire":
			animator.Play("FlamethrowerLight");
			if (fancyLight != null)
			{
				fancyLight.transform.localPosition = new Vector3(0f, 1f, 0f);
			}
			break;
		case "BulletGhostBlaster":
			animator.Play("GhostBlasterLight");
			break;
		case "Explosion":
			if (fancyLight != null)
			{
				wallsBlock = true;
			}
			animator.Play("Explosion");
			break;
		case "GunFlash":
			if (fancyLight != null)
			{
				wallsBlock = true;
			}
			animator.Play("GunFlash");
			break;
		case "Fire":
			animator.Play("FireStart");
			break;
		}
		// The material is swapped in a coroutine one frame later; nothing happens without a
		// LightSprite.
		if (!wallsBlock && fancyLight != null)
		{
			StartCoroutine(SetNoWallCollisions());
		}
		else if (fancyLight != null)
		{
			StartCoroutine(SetWallCollisions());
		}
		tr.localScale = Vector3.one;
	}
	
	public void StartFireAnim()
	{
		animator.Play("Fire");
	}
	
	public void LightFade()
	{
		tr.SetParent(gc.lightsNest.transform);
		animator.Stop();
		StartCoroutine(LightFade2());
	}
	
	private IEnumerator LightFade2()
	{
		// Alpha drops 0.05 per fixed update, so a full alpha of 1 needs about 20 steps before
		// recycling; fancyLight must be non-null.
		while (fancyLight.Color.a > 0f)
		{
			yield return new WaitForFixedUpdate();
			fancyLight.Color = new Color(fancyLight.Color.r, fancyLight.Color.g, fancyLight.Color.b, fancyLight.Color.a - 0.05f);
		}
		RecycleMe();
		yield break;
	}
	
	public IEnumerator SetNoWallCollisions()
	{
		yield return null;
		SetupMaterials();
		fancyLightRenderer.sharedMaterial = noWallCollisionMaterial;
		yield break;
	}
	
	public IEnumerator SetWallCollisions()
	{
		yield return null;
		SetupMaterials();
		fancyLightRenderer.sharedMaterial = wallCollisionMaterial;
		yield break;
	}
	
	public void SetupMaterials()
	{
		// The static flag makes only the first call build the materials. Renderer.material yields
		// this light's own instance, which becomes the walls-on material at 500. A clone set to 0
		// becomes the walls-off one, and every light then shares them through sharedMaterial.
		if (!setMaterials)
		{
			wallCollisionMaterial = fancyLight.GetComponent<Renderer>().material;
			wallCollisionMaterial.SetFloat("_ObstacleMul", 500f);
			noWallCollisionMaterial = Object.Instantiate<Material>(wallCollisionMaterial);
			noWallCollisionMaterial.SetFloat("_ObstacleMul", 0f);
			setMaterials = true;
		}
	}
}
