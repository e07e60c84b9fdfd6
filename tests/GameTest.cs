// Base of the tests: starts the game through the host's own scene setup on a fresh data folder,
// as a new process would (engine and plain singletons start empty), and captures what it prints.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "dw-test-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter m_console = Console.Out;

	protected GameTest()
	{
		Console.SetOut(Output);
		Boot();
	}

	// A new start of the game on the same data folder.
	protected void Boot(RuntimePlatform platform = RuntimePlatform.Android, AppDef.EStore store = AppDef.EStore.GOOGLE)
	{
		EngineLoop.Reset();
		foreach (Type type in typeof(StageGame).Assembly.GetTypes())
		{
			if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>))
				type.BaseType.GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		Application.persistentDataPath = DataDir;
		Application.platform = platform;
		Application.bundleIdentifier = AppDef.FREE_BUNDLE_NAME;
		Application.systemLanguage = SystemLanguage.English;
		UnityEngine.Random.InitState(1);
		Platform.FakeBilling.SetPaidForTest(false);
		AppDef.VERITY_PURCHASE = false;

		GameHost.Setup();
		AppDef.STORE_TYPE = store;
		GameHost.Start();
	}

	protected void Run(params string[] lines)
	{
		foreach (string line in lines)
			GameHost.Execute(line);
	}

	// From the title into Dungeon_1, with the first run's help closed.
	protected void EnterGame()
	{
		Run("wait 1.2", "press GuiTitle OnButton_Touch", "wait 3");
		if (SingletonUi<GuiHelp>.Instance.IsOpen())
			Run("press GuiHelp OnButton_Close");
	}

	protected static Database Db => Singleton<UserDataMgr>.Instance.m_db;

	protected static StageGame Stage => SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;

	protected static Player Hero => SingletonMono<UnitManager>.Instance.Player;

	// What the host's show command prints for a panel.
	protected string Show(string panel)
	{
		int start = Output.GetStringBuilder().Length;
		Run("show " + panel);
		return Output.ToString().Substring(start);
	}

	protected static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	public void Dispose()
	{
		Console.SetOut(m_console);
		EngineLoop.Reset();
		if (Directory.Exists(DataDir))
			Directory.Delete(DataDir, true);
	}
}
