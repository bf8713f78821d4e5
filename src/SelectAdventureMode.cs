/// <summary>
/// Values of GamePlay.m_nCurrentAdventureMode, which tell the adventure button which map to open.
/// </summary>
public static class SelectAdventureMode
{
	// The world map, as SceneMap sets it; SceneAreaMap sets 1 for the area map.
	public const int MODE_NORMAL = 0;
}
