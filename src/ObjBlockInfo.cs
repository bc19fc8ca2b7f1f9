/// <summary>
/// One block the player owns: its unique id, its shop zone and whether it is the equipped one.
/// </summary>
[System.Serializable]
public class ObjBlockInfo
{
    public int m_uniqueId;
    public int m_zoneId;
    public bool m_equip;

    public ObjBlockInfo(int uniqueId, int zoneId, bool equip)
    {
        ChangeData(uniqueId, zoneId, equip);
    }

    public void ChangeData(int uniqueId, int zoneId, bool equip)
    {
        m_uniqueId = uniqueId;
        m_zoneId = zoneId;
        m_equip = equip;
    }
}
