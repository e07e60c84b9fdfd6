/*
 * Does the Unity player's part: registers the three scenes the game loads with the objects the
 * scripts expect, loads the title, runs frames on simulated time and carries out typed commands.
 * It adds no game rules: every result comes from the game's own classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameHost
{
	static readonly Assembly s_game = typeof(StageGame).Assembly;

	// Settings the player build fixes at build time; the engine stand-in reads its own.
	public static void Setup()
	{
		string store = Environment.GetEnvironmentVariable("DW_STORE");
		AppDef.STORE_TYPE = string.IsNullOrEmpty(store) ? AppDef.EStore.GOOGLE : (AppDef.EStore)Enum.Parse(typeof(AppDef.EStore), store, true);

		SceneManager.RegisterScene("StageTitle", BuildTitle);
		SceneManager.RegisterScene("Dungeon_1", () => BuildDungeon(6f));
		SceneManager.RegisterScene("Dungeon_2", () => BuildDungeon(8f));
	}

	public static void Start()
	{
		SceneManager.LoadScene("StageTitle");
		EngineLoop.RunFrame();
	}

	#region scenes
	static void BuildTitle()
	{
		Transform ui = BuildCameras();
		AddPanel(ui, "GuiTitle");

		GameObject stage = new GameObject("StageTitle");
		stage.SetActive(false);
		StageTitle title = stage.AddComponent<StageTitle>();
		AudioSource bgm = stage.AddComponent<AudioSource>();
		SetField(title, "m_audioBgm", bgm);
		stage.SetActive(true);
	}

	// A stage with two spawn groups of four points in front of the hero's spawn point.
	static void BuildDungeon(float distance)
	{
		Transform ui = BuildCameras();
		AddPanel(ui, "GuiMenu");
		AddPanel(ui, "GuiPlayerSkill");
		AddPanel(ui, "GuiTip");
		// The popup managers keep their labels under the UI root, as the scene places them.
		foreach (Type popups in new[] { typeof(HpMgr), typeof(DamageNumberMgr), typeof(DamageCriticalMgr), typeof(DamageMissMgr) })
		{
			GameObject manager = new GameObject(popups.Name);
			manager.transform.parent = ui;
			manager.AddComponent(popups);
		}

		GameObject stage = new GameObject("StageGame");
		stage.SetActive(false);
		StageGame game = stage.AddComponent<StageGame>();

		List<GameObject> spawnList = new List<GameObject>();
		for (int group = 0; group < 2; group++)
		{
			GameObject spawn = new GameObject("Spawn" + group);
			spawn.transform.parent = stage.transform;
			spawn.transform.position = new Vector3(group * 4f - 2f, 0f, distance);
			for (int i = 0; i < 4; i++)
			{
				GameObject point = new GameObject("Point" + i);
				point.transform.parent = spawn.transform;
				point.transform.localPosition = new Vector3(i * 1.5f - 2.25f, 0f, 0f);
				point.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
			spawnList.Add(spawn);
		}
		GameObject playerSpawn = new GameObject("PlayerSpawn");
		playerSpawn.transform.parent = stage.transform;

		SetField(game, "m_spawnList", spawnList);
		SetField(game, "m_playerSpawnList", new List<Transform> { playerSpawn.transform });
		stage.SetActive(true);
	}

	static Transform BuildCameras()
	{
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.transform.position = new Vector3(0f, 10f, -8f);
		main.transform.rotation = Quaternion.Euler(50f, 0f, 0f);

		GameObject root = new GameObject("UI Root");
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = root.transform;
		camera.AddComponent<Camera>().orthographic = true;
		return camera.transform;
	}

	static void AddPanel(Transform ui, string name)
	{
		GameObject panel = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gui/" + name), ui);
		panel.name = name;
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
	#endregion

	#region commands
	// Runs one command line; false once the game has quit.
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;

		try
		{
			switch (words[0])
			{
				case "press": Press(words); break;
				case "toggle": Toggle(words); break;
				case "type": Find<UIInput>(Panel(words[1])).value = line.Trim().Split(' ', 3).ElementAtOrDefault(2) ?? string.Empty; break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
				case "pause": EngineLoop.Pause(words[1] == "on"); break;
				case "tap": Tap(float.Parse(words[1]), float.Parse(words[2])); break;
				case "wait": EngineLoop.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); return Running();
				case "show": Show(words.Length > 1 ? words[1] : null); return true;
				case "quit": EngineLoop.Quit(); return false;
				default: Console.WriteLine("? unknown command: " + words[0]); return true;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("? " + (e.InnerException ?? e).Message);
			return true;
		}

		EngineLoop.RunFrame();
		return Running();
	}

	static bool Running()
	{
		if (!Application.isQuitRequested)
			return true;
		EngineLoop.Quit();
		return false;
	}

	// tap <x> <y>: the screen is touched at that pixel for one frame.
	static void Tap(float x, float y)
	{
		Input.SetMouse(new Vector3(x, y, 0f), true);
		EngineLoop.RunFrame();
		Input.SetMouse(Input.mousePosition, false);
	}

	// press <Panel> <Method> [child name for a GameObject argument | row number]
	static void Press(string[] words)
	{
		Component panel = Panel(words[1]);
		string arg = words.Length > 3 ? words[3] : null;
		Component target = panel;
		int row = 0;
		if ((arg != null && int.TryParse(arg, out row)) || Method(panel.GetType(), words[2]) == null)
		{
			// A row: the Nth component under the panel that has the handler, hidden rows counted.
			target = panel.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c != panel && Method(c.GetType(), words[2]) != null).ElementAtOrDefault(row)
				?? throw new Exception(words[2] + ": no such button");
			arg = null;
		}

		// NGUI sends no click from a hidden or disabled button: OnButton_Up is wired to m_btnUp, else to
		// a child BtnUp; a row without one is its own button, a GameObject argument is the button pressed.
		string name = words[2].Substring(words[2].IndexOf('_') + 1);
		FieldInfo field = target.GetType().GetField("m_btn" + name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		object button = field?.GetValue(target);
		GameObject pressed = arg != null ? Child(panel, arg).gameObject
			: (button as Component)?.gameObject ?? button as GameObject
			?? target.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "Btn" + name)?.gameObject ?? target.gameObject;
		if (!pressed.activeInHierarchy)
			throw new Exception(words[2] + ": the button is hidden");
		if (button is UIButton uiButton && !uiButton.isEnabled)
			throw new Exception(words[2] + ": the button is disabled");

		MethodInfo method = Method(target.GetType(), words[2]);
		object[] args = method.GetParameters().Length == 0 ? null : new object[] { Child(panel, arg).gameObject };
		method.Invoke(target, args);
	}

	// toggle <Panel> <Handler> <ToggleName> on|off
	static void Toggle(string[] words)
	{
		Component panel = Panel(words[1]);
		UIToggle toggle = Child(panel, words[3]).GetComponent<UIToggle>();
		MethodInfo method = Method(panel.GetType(), words[2]) ?? throw new Exception(words[2] + ": no such toggle handler");
		if (!toggle.gameObject.activeInHierarchy)
			throw new Exception(words[3] + ": the toggle is hidden");
		toggle.value = words[4] == "on";
		// A toggle the view did not wire calls the handler named in the command.
		if (toggle.onChange.Count == 0)
			method.Invoke(panel, new object[] { toggle.gameObject });
	}

	// show: the open panels; show <Panel>: its active labels, fills, buttons, toggles and inputs.
	static void Show(string name)
	{
		if (name == null)
		{
			GameObject ui = GameObject.Find("UI Root/Camera");
			foreach (Transform child in ui.transform)
				if (child.gameObject.activeSelf && child.name.StartsWith("Gui"))
					Console.WriteLine("open: " + child.name);
			return;
		}

		Component panel = Panel(name);
		foreach (Component c in panel.GetComponentsInChildren<Component>())
		{
			string path = Path(panel.transform, c.transform);
			if (c is UILabel label && !string.IsNullOrEmpty(label.text))
				Console.WriteLine(path + ": " + label.text.Replace("\n", " / "));
			else if (c is UISprite sprite && sprite.fillAmount < 1f)
				Console.WriteLine(path + ": fill " + sprite.fillAmount.ToString("0.00"));
			else if (c is UIButton button && !button.isEnabled)
				Console.WriteLine(path + ": disabled");
			else if (c is UIToggle toggle)
				Console.WriteLine(path + ": " + (toggle.value ? "on" : "off"));
			else if (c is UIInput input)
				Console.WriteLine(path + ": [" + input.value + "]");
		}
	}

	static Component Panel(string name)
	{
		Type type = s_game.GetType(name) ?? throw new Exception("no panel type " + name);
		UnityEngine.Object found = UnityEngine.Object.FindObjectOfType(type);
		return found as Component ?? throw new Exception(name + " is not open");
	}

	// Only public handlers: the ones a view can wire to a button or toggle.
	static MethodInfo Method(Type type, string name)
	{
		return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public);
	}

	static Transform Child(Component panel, string name)
	{
		return panel.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name) ?? throw new Exception("no child " + name);
	}

	static T Find<T>(Component panel) where T : Component
	{
		return panel.GetComponentInChildren<T>() ?? throw new Exception("no " + typeof(T).Name);
	}

	static string Path(Transform root, Transform t)
	{
		return t == root ? root.name : Path(root, t.parent) + "/" + t.name;
	}
	#endregion
}
