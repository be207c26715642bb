// The engine's part for the game: makes the scene's GameController, runs frames, and turns each
// command read on standard input into what the engine would deliver (placement through the game's
// spawner, key presses, clicks on shown buttons, the pointer); after each it prints what is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	static GameController gc;
	static readonly Dictionary<string, PlayfieldObject> named = new Dictionary<string, PlayfieldObject>(StringComparer.OrdinalIgnoreCase);
	static int spawned;

	static Agent Player { get { return gc.playerAgent; } }

	// "--show-fps" sets the GameController's showFPS, as a scene's field would; "--mail-server" runs
	// the feedback form's mail server stand-in beside the game, with the form's host pointed at it,
	// and prints what it received at the end.
	public static void Main(string[] args)
	{
		MailServer mail = args.Contains("--mail-server") ? new MailServer() : null;
		if (mail != null)
			Environment.SetEnvironmentVariable("STANDIN_HOST_MAP", "feedback.example=" + mail.HostPort);
		Start(args.Contains("--show-fps"));
		Console.WriteLine("The game has started.");
		Console.WriteLine(Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + string.Join(" ", words));
			if (words[0] == "quit")
				break;
			Console.WriteLine(Command(line));
		}
		if (mail != null)
			foreach (MailMessage m in mail.Received)
				Console.WriteLine("The mail server holds: \"" + m.subject + "\" from " + m.email + ": " + m.message.Replace("\n", " / "));
		Console.WriteLine("Bye.");
	}

	// As a scene holding the GameController would: the engine wakes it and runs its frames.
	public static GameController Start(bool showFPS = false)
	{
		named.Clear();
		spawned = 0;
		gc = new GameObject("GameController").AddComponent<GameController>();
		gc.showFPS = showFPS;
		Host.Step(10);
		return gc;
	}

	// One command line; gives back what it printed.
	public static string Command(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string said;
		try { said = Run(words); }
		catch (Exception e) { said = "! " + e.GetType().Name + ": " + e.Message; }
		List<string> printed = new List<string>();
		if (!string.IsNullOrEmpty(said))
			printed.Add(said);
		if (words[0] != "show" || words.Length == 1)
			printed.Add(Screen());
		return string.Join("\n", printed);
	}

	static string Arg(string[] words, int i) { return words.Length > i ? words[i] : null; }

	static int Count(string[] words, int i, int otherwise) { int n; return int.TryParse(Arg(words, i), out n) ? n : otherwise; }

	static string Run(string[] w)
	{
		if (w[0] != "wait" && w[0] != "show" && w.Length < 2)
			return "! " + w[0] + " needs a name";
		switch (w[0])
		{
			case "spawn": return Spawn(w[1], Arg(w, 2) ?? w[1]);
			case "give":
				Player.inventory.AddItemPlayerStart(w[1], Count(w, 2, 0));
				Host.Step(2);
				return null;
			case "interact": return Interact(w[1]);
			case "press": return Press(string.Join(" ", w.Skip(1)));
			case "use": return ClickSlot(w[1]);
			case "target": return w.Length < 3 ? "! target ITEM NAME" : Target(w[1], w[2]);
			case "combine": return w.Length < 3 ? "! combine ITEM ONTO" : Combine(w[1], w[2]);
			case "attack": return Attack(w[1]);
			case "key": return Key(w[1], Count(w, 2, 1));
			case "hover": return Hover(string.Join(" ", w.Skip(1)));
			case "type": return Type(w.Skip(1).ToArray());
			case "go": return Go(w);
			case "wait": Host.Step(Count(w, 1, 50)); return null;
			case "show": return w.Length > 1 ? Show(w[1]) : null;
			default: return "! unknown command " + w[0];
		}
	}

	// ----- placement -----

	// An object when the game has a class for it, an item when the game's item table knows it,
	// otherwise an agent; placed in a row to the player's right, apart enough to be reached alone.
	static string Spawn(string kind, string name)
	{
		spawned++;
		Vector3 pos = Player.tr.position + new Vector3(2.56f * spawned, 0f, 0f);
		PlayfieldObject made;
		if (SpawnerMain.ObjectScript(kind) != typeof(ObjectReal))
			made = gc.spawnerMain.SpawnObjectReal(pos, null, kind);
		else if (KnownItem(kind))
		{
			InvItem invItem = new InvItem { invItemName = kind };
			invItem.SetupDetails(false);
			invItem.invItemCount = invItem.initCount;
			made = gc.spawnerMain.SpawnItem(pos, invItem);
		}
		else
			made = gc.spawnerMain.SpawnAgent(pos, null, kind);
		if (made == null)
			return "! the spawner made no " + kind;
		named[name] = made;
		Host.Step(2);
		return "Placed " + made.GetType().Name + " " + name + ".";
	}

	// The game gives a name its item table lacks the same details as a made-up name.
	static bool KnownItem(string kind)
	{
		InvItem item = new InvItem { invItemName = kind }, none = new InvItem { invItemName = "\u0001" };
		item.SetupDetails(false);
		none.SetupDetails(false);
		return item.itemType != none.itemType || item.itemValue != none.itemValue || item.initCount != none.initCount
			|| item.stackable != none.stackable || !item.Categories.SequenceEqual(none.Categories);
	}

	public static PlayfieldObject Find(string name)
	{
		PlayfieldObject found;
		if (named.TryGetValue(name, out found) && found != null)
			return found;
		return UnityEngine.Object.FindObjectsOfType<PlayfieldObject>()
			.Where(p => string.Equals(p.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
			.OrderBy(p => Vector2.Distance(p.transform.position, Player.tr.position)).FirstOrDefault();
	}

	// Puts the player just beside the object (below it unless a side N, S, E or W is given) and lets
	// the physics see it there.
	static void WalkUpTo(PlayfieldObject target, string side = "S")
	{
		Vector3 offset;
		switch (side.ToUpperInvariant())
		{
			case "N": offset = new Vector3(0f, TileInfo.tileSize, 0f); break;
			case "E": offset = new Vector3(TileInfo.tileSize, 0f, 0f); break;
			case "W": offset = new Vector3(-TileInfo.tileSize, 0f, 0f); break;
			default: offset = new Vector3(0f, -TileInfo.tileSize, 0f); break;
		}
		MoveTo(target.transform.position + offset);
	}

	// A jump of the player: its camera snaps to it, as the game asks after a teleport.
	static void MoveTo(Vector3 pos)
	{
		Player.tr.position = pos;
		if (Player.agentCamera != null)
			Player.agentCamera.fastLerpTime = 2;
		Host.Step(2);
	}

	// The pointer over the object, as the player's camera shows it.
	static void PointAt(PlayfieldObject target)
	{
		Camera cam = Player.agentCamera != null && Player.agentCamera.actualCamera != null ? Player.agentCamera.actualCamera.ScreenCamera : null;
		if (cam != null)
			Input.SetMousePosition(cam.WorldToScreenPoint(target.transform.position));
		Host.Step(1);
	}

	static void Tap(string button, int frames = 1)
	{
		Input.SetButton(button, true);
		Host.Step(frames);
		Input.SetButton(button, false);
		Host.Step(5);
	}

	// ----- input -----

	static string Interact(string name)
	{
		PlayfieldObject target = Find(name);
		if (target == null)
			return "! nothing called " + name;
		WalkUpTo(target);
		Tap("Interact");
		return null;
	}

	// A button that PlayerControl reads, pressed for a frame or held for some.
	static string Key(string button, int frames)
	{
		Tap(button, Math.Max(1, frames));
		return null;
	}

	static string Go(string[] w)
	{
		float x, y;
		if (w.Length > 2 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y))
		{
			MoveTo(new Vector3(x, y, Player.tr.position.z));
			return null;
		}
		PlayfieldObject target = Find(w[1]);
		if (target == null)
			return "! nothing called " + w[1];
		WalkUpTo(target, Arg(w, 2) ?? "S");
		return null;
	}

	static string Attack(string name)
	{
		PlayfieldObject target = Find(name);
		if (target == null)
			return "! nothing called " + name;
		WalkUpTo(target);
		PointAt(target);
		Tap("Attack");
		Host.Step(20);
		return null;
	}

	static string Target(string itemName, string name)
	{
		PlayfieldObject target = Find(name);
		if (target == null)
			return "! nothing called " + name;
		string said = ClickSlot(itemName);
		if (said != null)
			return said;
		if (!gc.mainGUI.showingTarget)
			return "(using " + itemName + " did not start aiming)";
		PointAt(target);
		Tap("Attack");
		return null;
	}

	static InvSlot SlotOf(string itemName)
	{
		InvInterface inv = gc.mainGUI.invInterface;
		inv.RefreshSlots();
		return inv.Slots.Take(InvInterface.PlayerSlotCount)
			.FirstOrDefault(s => s.item != null && string.Equals(s.item.invItemName, itemName, StringComparison.OrdinalIgnoreCase));
	}

	// A click on the inventory slot that holds the item: the inventory's use (or equip) action.
	static string ClickSlot(string itemName)
	{
		InvSlot slot = SlotOf(itemName);
		if (slot == null)
			return "! no " + itemName + " in the inventory";
		Button button = slot.GetComponent<Button>();
		if (button == null)
			return "! the slot of " + itemName + " has no button";
		button.OnPointerClick(new PointerEventData());
		Host.Step(5);
		return null;
	}

	// Dragging one slot's item onto another's.
	static string Combine(string itemName, string ontoName)
	{
		InvSlot from = SlotOf(itemName), onto = SlotOf(ontoName);
		if (from == null || onto == null)
			return "! no " + (from == null ? itemName : ontoName) + " in the inventory";
		gc.mainGUI.invInterface.DragItem(from);
		gc.mainGUI.invInterface.DropOnSlot(onto);
		Host.Step(5);
		return null;
	}

	// A button shows its label and any detail (a count, a price) together.
	static string Label(Button b)
	{
		return string.Join(" ", b.GetComponentsInChildren<Text>().Where(Shown).Select(t => t.text));
	}

	// The shown button (clickable, unless only pointed at) whose label is (or starts with) the text.
	static Button ShownButton(string label, bool clickable = true)
	{
		List<Button> shown = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && (b.interactable || !clickable) && b.gameObject.activeInHierarchy).ToList();
		return shown.FirstOrDefault(b => string.Equals(Label(b), label, StringComparison.OrdinalIgnoreCase))
			?? shown.FirstOrDefault(b => Label(b).StartsWith(label, StringComparison.OrdinalIgnoreCase));
	}

	static string Press(string label)
	{
		Button button = ShownButton(label);
		if (button == null)
			return "! no button " + label + " is shown";
		button.OnPointerClick(new PointerEventData());
		Host.Step(5);
		return null;
	}

	// The pointer enters the button, clickable or not, or else the inventory slot of the item so named:
	// the engine tells the button and the objects above it.
	static string Hover(string label)
	{
		Button button = ShownButton(label, false);
		InvSlot slot = button == null ? SlotOf(label) : null;
		if (slot != null)
			button = slot.GetComponent<Button>();
		if (button == null)
			return "! no button " + label + " is shown";
		for (Transform t = button.transform; t != null; t = t.parent)
			foreach (IPointerEnterHandler handler in t.GetComponents<IPointerEnterHandler>())
				handler.OnPointerEnter(new PointerEventData());
		Host.Step(5);
		return null;
	}

	// Text into the named input field, else into the one that has focus: the last typed into while it
	// is shown, else the first shown, as the engine selects it.
	static InputField focused;

	static string Type(string[] w)
	{
		List<InputField> shown = UnityEngine.Object.FindObjectsOfType<InputField>().Where(f => f.enabled && f.interactable && f.gameObject.activeInHierarchy).ToList();
		InputField field = w.Length > 1 ? shown.FirstOrDefault(f => string.Equals(f.gameObject.name, w[0], StringComparison.OrdinalIgnoreCase)) : null;
		if (field != null)
			w = w.Skip(1).ToArray();
		else
			field = shown.Contains(focused) ? focused : shown.FirstOrDefault();
		if (field == null)
			return "! no input field is shown";
		focused = field;
		field.text = string.Join(" ", w);
		Host.Step(2);
		return null;
	}

	// ----- what is shown -----

	static bool Shown(Text text)
	{
		return text.enabled && !string.IsNullOrWhiteSpace(text.text);
	}

	// A canvas group at alpha 0 hides what it holds from sight (its buttons can still be clicked).
	static bool FadedOut(Text text)
	{
		for (Transform t = text.transform; t != null; t = t.parent)
		{
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha <= 0f)
				return true;
		}
		return false;
	}

	// Texts on screen, a button's texts together; the inventory slots' counts are in the last line.
	static string Screen()
	{
		List<string> lines = new List<string>();
		HashSet<Button> done = new HashSet<Button>();
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			Button button = text.GetComponentInParent<Button>();
			if (!Shown(text) || FadedOut(text) || text.GetComponentInParent<InvSlot>() != null || (button != null && !done.Add(button)))
				continue;
			TalkText talk = text.GetComponentInParent<TalkText>();
			PlayfieldObject speaker = talk != null ? talk.playfieldObject : null;
			string who = speaker == null ? string.Empty : (speaker is Agent ? ((Agent)speaker).agentRealName : speaker.name) + ": ";
			if (text.GetComponentInParent<QuestMarkerSmall>() != null)
				who = "map: ";
			lines.Add(button != null ? "  [" + Label(button) + "]"
				: "  " + who + "\"" + text.text + "\"");
		}
		Agent p = Player;
		if (p == null)
			return string.Join("\n", lines) + "\n  (no player)";
		InvDatabase inv = p.inventory;
		IEnumerable<string> items = inv.InvItemList.Where(i => !string.IsNullOrEmpty(i.invItemName) && i.invItemName != "Money")
			.Select(i => i.invItemName + (i.invItemCount != 1 ? " x" + i.invItemCount : string.Empty) + (i.equipped ? " (equipped)" : string.Empty));
		lines.Add("  Player: health " + p.health + "/" + p.healthMax + (p.dead ? " DEAD" : string.Empty)
			+ ", money $" + (inv.money != null ? inv.money.invItemCount : 0) + ", inventory: " + string.Join(", ", items));
		return string.Join("\n", lines);
	}

	static string Show(string name)
	{
		PlayfieldObject o = Find(name);
		if (o == null)
			return "! nothing called " + name;
		string s = name + " (" + o.GetType().Name + " at " + o.transform.position.x.ToString("0.00") + ", " + o.transform.position.y.ToString("0.00") + ")";
		Door door = o as Door;
		Agent agent = o as Agent;
		ObjectReal objectReal = o as ObjectReal;
		Item item = o as Item;
		if (door != null)
			s += ": open " + door.open + ", locked " + door.locked;
		if (agent != null)
			s += ": health " + agent.health + "/" + agent.healthMax + ", dead " + agent.dead
				+ (agent != Player && Player != null ? ", to the player " + agent.relationships.GetRel(Player) : string.Empty);
		if (objectReal != null)
			s += (door != null ? ", " : ": ") + "destroyed " + objectReal.destroyed + ", functional " + objectReal.functional;
		if (item != null && item.invItem != null)
			s += ": " + item.invItem.invItemName + " x" + item.invItem.invItemCount;
		if (o.interactingAgent != null)
			s += ", in use by " + o.interactingAgent.agentRealName;
		return s;
	}
}
