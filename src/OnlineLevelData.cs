/// <summary>
/// One map of the online map list, as GameData reads it.
/// </summary>
public class OnlineLevelData
{
	// Reachable is the older screens' name for a map one may play.
	public enum LevelDataState { Buy, Coming, Free, Owned, Reachable = Owned }

	public string Name;
	public string Scene;
	public string URLMap;
	public string URLTexture;
	public int Version;
	public string Price;
	public LevelDataState State;
}
