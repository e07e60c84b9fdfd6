/*
 * Stage enums: EStage picks the scene StageMgr.ChangeStage loads (the title or a dungeon), and
 * EStageMode tells StageGame whether it runs normal floors or the timed boss run.
 */
public enum EStage
{
	Title,
	Game,
}

public enum EStageMode
{
	Normal,
	Boss,
}
