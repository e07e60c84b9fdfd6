// The start: the title, the touch, the fade and loading bar into Dungeon_1, and the first fight.
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TitleLeadsIntoTheDungeonWhereMonstersDie()
	{
		Run("wait 1.2");
		Assert.Contains("LabelTouch: Touch to start", Show("GuiTitle"));

		Run("press GuiTitle OnButton_Touch", "wait 3");
		Assert.Equal("Dungeon_1", SingletonMono<StageMgr>.Instance.GetActiveSceneName());
		Assert.True(SingletonUi<GuiHelp>.Instance.IsOpen());
		Assert.Contains("m_labelFloor: 1F", Show("GuiMenu"));

		Run("press GuiHelp OnButton_Close", "toggle GuiMenu OnToggle_AutoAttack BtnAutoAttack on", "wait 30");
		Assert.True(Db.dungeonData.killMonster > 0 || Db.dungeonData.floor > 1);
		Assert.True(Singleton<UserDataMgr>.Instance.Gold > 0);
	}
}
