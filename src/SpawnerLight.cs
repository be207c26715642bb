/*
 * Turns a placed light marker into a real light, based on the game's lighting mode: "Full" and
 * "Med" each instantiate a different prefab, and any other mode spawns nothing. The new light is
 * named, parented under the lights container, tagged with this spawner's starting chunk and added
 * to the ambient list. Its size and colour are then set from the light name, and the spawner marks
 * itself spawned and destroys its own object.
 */
using UnityEngine;

public class SpawnerLight : Spawner
{
	/// <summary>
	/// Scale factor for "Full" lights only; zero is treated as 2.
	/// </summary>
	public int lightSize;

	private Color32 defaultColor;

	private Color32 labColor;

	private Color32 homeColor;

	private Color32 whiteColor;

	private Color32 redColor;

	private Color32 pinkColor;

	private Color32 purpleColor;

	private Color32 blueColor;

	private Color32 cyanColor;

	protected override void Awake()
	{
		base.Awake();
		spawnerType = "Light";
		defaultColor = new Color32(161, 161, 161, 105);
		labColor = new Color32(0, 213, byte.MaxValue, 105);
		labColor = new Color32(0, 213, byte.MaxValue, 64);
		labColor = new Color32(64, 224, byte.MaxValue, 180);
		homeColor = new Color32(129, 67, 0, 149);
		homeColor = new Color32(227, 163, 23, 149);
		homeColor = new Color32(199, 174, 120, 60);
		homeColor = new Color32(199, 174, 120, 160);
		whiteColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 120);
		redColor = new Color32(159, 0, 0, 200);
		pinkColor = new Color32(159, 0, 148, 200);
		purpleColor = new Color32(111, 0, 159, 200);
		blueColor = new Color32(62, 62, byte.MaxValue, 200);
		cyanColor = new Color32(0, 113, 159, 200);
	}

	public override void spawn(string lightRealName)
	{
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y, -0.5f);
		GameObject lightObject = null;
		// An unknown mode returns before anything is created, so spawned stays false and the
		// spawner object is kept.
		if (gc.lightingType == "Full")
		{
			lightObject = (GameObject)Object.Instantiate(gc.spawnerMain.lightReal2Prefab, position, Quaternion.Euler(0f, 0f, 0f));
		}
		else
		{
			if (!(gc.lightingType == "Med"))
			{
				return;
			}
			lightObject = (GameObject)Object.Instantiate(gc.spawnerMain.lightRealPrefab, position, Quaternion.Euler(0f, 0f, 0f));
		}
		LightReal lightReal = lightObject.GetComponent<LightReal>();
		// Adding lightRealID keeps names apart when several lights share one name, e.g. "RedLight
		// (7)".
		lightObject.name = lightRealName + " (" + lightReal.lightRealID + ")";
		lightReal.transform.parent = gc.lightsNest.transform;
		lightReal.startingChunk = startingChunk;
		gc.lightRealsAmbientList.Add(lightReal);
		if (gc.lightingType == "Full")
		{
			Light2D.LightSprite lightSprite = lightReal.GetComponentInChildren<Light2D.LightSprite>();
			// Writing the default back means this field reads 2 after any "Full" spawn that
			// started at zero.
			if (lightSize == 0)
			{
				lightSize = 2;
			}
			// A size of 2 gives a sprite scale of 12 by 12.
			lightSprite.transform.localScale = new Vector3(lightSize * 6, lightSize * 6, 1f);
			// A name with no case here keeps the prefab's own sprite colour.
			switch (lightRealName)
			{
			case "DefaultLight":
				lightSprite.Color = defaultColor;
				break;
			case "RedLight":
				lightSprite.Color = redColor;
				break;
			case "WhiteLight":
				lightSprite.Color = whiteColor;
				break;
			case "PinkLight":
				lightSprite.Color = pinkColor;
				break;
			case "BlueLight":
				lightSprite.Color = blueColor;
				break;
			case "PurpleLight":
				lightSprite.Color = purpleColor;
				break;
			case "CyanLight":
				lightSprite.Color = cyanColor;
				break;
			case "LabLight":
				lightSprite.Color = labColor;
				break;
			case "HomeLight":
				lightSprite.Color = homeColor;
				break;
			case "KitchenLight":
				lightSprite.Color = whiteColor;
				break;
			case "OfficeLight":
				lightSprite.Color = whiteColor;
				break;
			case "HospitalLight":
				lightSprite.Color = whiteColor;
				break;
			case "BankLight":
				lightSprite.Color = whiteColor;
				break;
			case "GraveyardLight":
				lightSprite.Color = cyanColor;
				break;
			}
		}
		else if (gc.lightingType == "Med")
		{
			Light light = lightReal.GetComponent<Light>();
			// Medium lights ignore lightSize and use a fixed range, moved to z = -1.5, in front of
			// the -0.5 spawn position.
			light.range = 15f;
			light.transform.position = new Vector3(light.transform.position.x, light.transform.position.y, -1.5f);
			switch (lightRealName)
			{
			case "DefaultLight":
				light.color = defaultColor;
				break;
			case "RedLight":
				light.color = Color.red;
				break;
			case "LabLight":
				light.color = labColor;
				break;
			case "HomeLight":
				light.color = homeColor;
				break;
			case "ShadyInteriorLight":
				// Colour comes from gc.Choose over these five colours, so it may differ between
				// spawns.
				light.color = gc.Choose<Color>(redColor, pinkColor, blueColor, purpleColor, cyanColor);
				break;
			}
		}
		// Destroy runs after this frame, so the code above still sees this object.
		spawned = true;
		Object.Destroy(base.gameObject);
	}

	private void Update()
	{
	}
}
