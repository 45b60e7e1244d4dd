/// <summary>
/// A mission players vote for. GameMan.RunMission calls EnterMission once, UpdateMission every
/// frame while it is the current mission, and ExitMission once currentMission has been cleared.
/// It runs on the server and on every client sent StartMission, so each method checks its side.
/// </summary>
public abstract class Mission {
	public byte index;
	public string name;

	protected GameMan gameMan;

	protected Mission(GameMan gameMan, byte index, string name) {
		this.gameMan = gameMan;
		this.index = index;
		this.name = name;
	}

	public abstract void EnterMission();
	public abstract void UpdateMission();
	public abstract void ExitMission();
}
