using UnityEngine;

public class SpawnerLight : Spawner
{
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
		defaultColor = new Color32((byte)161, (byte)161, (byte)161, (byte)105);
		labColor = new Color32((byte)0, (byte)213, byte.MaxValue, (byte)105);
		labColor = new Color32((byte)0, (byte)213, byte.MaxValue, (byte)64);
		// Only the last assignment to labColor survives; the two before it are overwritten. The
		// same holds for homeColor.
		labColor = new Color32((byte)64, (byte)224, byte.MaxValue, (byte)180);
		homeColor = new Color32((byte)129, (byte)67, (byte)0, (byte)149);
		homeColor = new Color32((byte)227, (byte)163, (byte)23, (byte)149);
		homeColor = new Color32((byte)199, (byte)174, (byte)120, (byte)60);
		homeColor = new Color32((byte)199, (byte)174, (byte)120, (byte)160);
		whiteColor = new Color32((byte)byte.MaxValue, (byte)byte.MaxValue, (byte)byte.MaxValue, (byte)120);
		redColor = new Color32((byte)159, (byte)0, (byte)0, (byte)200);
		pinkColor = new Color32((byte)159, (byte)0, (byte)148, (byte)200);
		purpleColor = new Color32((byte)111, (byte)0, (byte)159, (byte)200);
		blueColor = new Color32((byte)62, (byte)62, byte.MaxValue, (byte)200);
		cyanColor = new Color32((byte)0, (byte)113, (byte)159, (byte)200);
	}

	public override void spawn(string lightRealName)
	{
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y, -0.5f);
		GameObject gameObject = null;
		if (gc.lightingType == "Full")
		{
			gameObject = (GameObject)Object.Instantiate(gc.spawnerMain.lightReal2Prefab, position, Quaternion.Euler(0f, 0f, 0f));
		}
		else
		{
			// Any lighting type other than "Full" or "Med" returns here with no light placed, so
			// spawned stays false and the marker is not destroyed.
			if (!(gc.lightingType == "Med"))
			{
				return;
			}
			gameObject = (GameObject)Object.Instantiate(gc.spawnerMain.lightRealPrefab, position, Quaternion.Euler(0f, 0f, 0f));
		}
		LightReal component = gameObject.GetComponent<LightReal>();
		gameObject.name = lightRealName + " (" + component.lightRealID + ")";
		component.transform.parent = gc.lightsNest.transform;
		component.startingChunk = startingChunk;
		gc.lightRealsAmbientList.Add(component);
		if (gc.lightingType == "Full")
		{
			Light2D.LightSprite componentInChildren = component.GetComponentInChildren<Light2D.LightSprite>();
			if (lightSize == 0)
			{
				// A lightSize of zero or unset falls back to 2. This writes the field, so the
				// default sticks to this spawner.
				lightSize = 2;
			}
			// Scale is six times lightSize in x and y, so the default size 2 gives a 12 by 12
			// sprite. Only the Full path reads lightSize.
			componentInChildren.transform.localScale = new Vector3(lightSize * 6, lightSize * 6, 1f);
			// Names not listed here keep the prefab's own color. "ShadyInteriorLight" is handled
			// only on the Med path.
			switch (lightRealName)
			{
			case "DefaultLight":
				componentInChildren.Color = defaultColor;
				break;
			case "RedLight":
				componentInChildren.Color = redColor;
				break;
			case "WhiteLight":
				componentInChildren.Color = whiteColor;
				break;
			case "PinkLight":
				componentInChildren.Color = pinkColor;
				break;
			case "BlueLight":
				componentInChildren.Color = blueColor;
				break;
			case "PurpleLight":
				componentInChildren.Color = purpleColor;
				break;
			case "CyanLight":
				componentInChildren.Color = cyanColor;
				break;
			case "LabLight":
				componentInChildren.Color = labColor;
				break;
			case "HomeLight":
				componentInChildren.Color = homeColor;
				break;
			case "KitchenLight":
				componentInChildren.Color = whiteColor;
				break;
			case "OfficeLight":
				componentInChildren.Color = whiteColor;
				break;
			case "HospitalLight":
				componentInChildren.Color = whiteColor;
				break;
			case "BankLight":
				componentInChildren.Color = whiteColor;
				break;
			case "GraveyardLight":
				componentInChildren.Color = cyanColor;
				break;
			}
		}
		else if (gc.lightingType == "Med")
		{
			Light component2 = component.GetComponent<Light>();
			component2.range = 15f;
			// The Med light sits at z -1.5, further toward the camera than the -0.5 used when
			// placing the object.
			component2.transform.position = new Vector3(component2.transform.position.x, component2.transform.position.y, -1.5f);
			switch (lightRealName)
			{
			case "DefaultLight":
				component2.color = defaultColor;
				break;
			case "RedLight":
				component2.color = Color.red;
				break;
			case "LabLight":
				component2.color = labColor;
				break;
			case "HomeLight":
				component2.color = homeColor;
				break;
			case "ShadyInteriorLight":
				// Each ShadyInteriorLight picks one of five colors at random, so two rooms of the
				// same kind can differ.
				component2.color = gc.Choose<Color>(redColor, pinkColor, blueColor, purpleColor, cyanColor);
				break;
			}
		}
		spawned = true;
		// The marker removes itself only after a light was placed and recorded in the ambient
		// list.
		Object.Destroy(base.gameObject);
	}

	private void Update()
	{
	}
}
