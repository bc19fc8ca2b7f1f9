using System.Collections.Generic;

/// <summary>
/// The owned blocks as they are saved (JsonUtility) locally and on the server.
/// </summary>
[System.Serializable]
public class ObjBlockInfoSave
{
    public List<ObjBlockInfo> ObjList = new List<ObjBlockInfo>();
}
