/// <summary>
/// The kind of check a QuestChecker makes.
/// </summary>
public enum QUEST_CHECK_TYPE
{
}
