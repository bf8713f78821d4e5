/// <summary>
/// The languages the game is played in, by the index that OptionSetting.SetLanguage and
/// GetCurLanguage use.
/// </summary>
public enum LANG
{
	ENG,
	THA
}
