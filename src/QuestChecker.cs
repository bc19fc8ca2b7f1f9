/// <summary>
/// Base for quest checkers; subclasses set mCurType and implement CheckCompleteAll.
/// </summary>
public abstract class QuestChecker
{
    public abstract void CheckCompleteAll();

    public QUEST_CHECK_TYPE CurType
    {
        get
        {
            return mCurType;
        }
    }
    protected QUEST_CHECK_TYPE mCurType;

}
