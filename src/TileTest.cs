using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
public class TileObj : MonoBehaviour
{
}

public class TileTest : MonoBehaviour
{
    public Vector2 scrollPosition = Vector2.zero;

    //미리 셋팅한 맵 로드 프리셋
    Dictionary<int, List<QuestMapPresetData>> dicQuestPreset = new Dictionary<int, List<QuestMapPresetData>>();

    void Awake()
    {
        GameSceneChanger.CurUISceneState = CheckUISceneState.EDITOR;
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);

        SingletonGameObject<TileMgr>.Instance.SetEditMode();
        SingletonGameObject<TileMgr>.Instance.LoadQuestMapPresetScript();

        tileInfoScript = Resources.Load<TileInfo>("Data/TileInfo");
    }

    // Update is called once per frame
    void Update()
    {

        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.EDITOR);
        SingletonGameObject<TileMgr>.Instance.SetDragableObjects();
    }

    private void SaveLocal()
    {
        SingletonTemplate<SaveTileScene>.Instance.SaveEditTileAll(SingletonGameObject<TileMgr>.Instance.DicObjects);
    }

    private void LoadLocal()
    {
        SingletonGameObject<TileMgr>.Instance.LoadObjFromEditMode();
    }

    void LoadPreset()
    {
        SingletonGameObject<TileMgr>.Instance.RemoveAllObject();
        var mapPreset = Resources.Load<MapPreset>("Data/MapPreset");
        for (int i = 0; i < mapPreset.dataArray.Length; i++)
        {
            GameObject obj = SingletonGameObject<TileMgr>.Instance.AddObject(mapPreset.dataArray[i].Uid, mapPreset.dataArray[i].Id, new Vector2(mapPreset.dataArray[i].Position_x, mapPreset.dataArray[i].Position_y), null, 1, mapPreset.dataArray[i].Zone_id, 1);
            SingletonGameObject<TileMgr>.Instance.DicObjects.Add(mapPreset.dataArray[i].Uid, obj.GetComponent<ObjectOnTile>());
        }
    }

    void LoadQuestMapPresetScript(int zoneId)
    {
        SingletonGameObject<TileMgr>.Instance.RemoveAllObject();
        var mapPreset = Resources.Load<QuestMapPreset>("Data/QuestMapPreset");
        dicQuestPreset.Clear();
        SingletonGameObject<TileMgr>.Instance.DicObjects.Clear();
        for (int i = 0; i < mapPreset.dataArray.Length; i++)
        {
            if (mapPreset.dataArray[i].Zone_id == zoneId)
            {
                GameObject obj = SingletonGameObject<TileMgr>.Instance.AddQuestObject(mapPreset.dataArray[i].Uid, mapPreset.dataArray[i].Id, new Vector2(mapPreset.dataArray[i].Position_x, mapPreset.dataArray[i].Position_y), null, 1);
                UnityUtil.SetLayerRecursively(obj, (int)LAYER.ALL_CAMERA);
                if (obj.GetComponent<ObjectOnTile>() != null)
                {
                    SingletonGameObject<TileMgr>.Instance.DicObjects.Add(mapPreset.dataArray[i].Uid, obj.GetComponent<ObjectOnTile>());
                }
            }
        }
    }

    TileInfo tileInfoScript;
    void OnGUI()
    {
        GUILayout.BeginVertical();

        if (GUILayout.Button("print tile"))
        {
            Dictionary<int, ObjectOnTile> dicObjects = SingletonGameObject<TileMgr>.Instance.DicObjects;
            string printText = string.Empty;

            printText += "uid : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                printText += tileObj.Value.GetItemUId.ToString() + "\n";
            }

            printText += "zone id : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                printText += tileObj.Value.GetItemZoneId.ToString() + "\n";
            }

            printText += "id : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                printText += tileObj.Value.GetItemId.ToString() + "\n";
            }

            printText += "x : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                printText += tileObj.Value.GetOnTileWorldIndex.x.ToString() + "\n";
            }

            printText += "y : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                printText += tileObj.Value.GetOnTileWorldIndex.y.ToString() + "\n";
            }
            Debug.Log(printText);
        }

        if (GUILayout.Button("save tile"))
        {
            SaveLocal();
        }

        if (GUILayout.Button("load tile"))
        {
            LoadLocal();
        }

        if (GUILayout.Button("remove tile"))
        {
            SingletonGameObject<TileMgr>.Instance.RemoveAllObject();
        }

        if (GUILayout.Button("open tiles"))
        {
            openTiles = !openTiles;
        }

        if (openTiles && tileInfoScript != null)
        {
            tileListScrollPos = GUILayout.BeginScrollView(tileListScrollPos);
            for (int i = 0; i < tileInfoScript.dataArray.Length; ++i)
            {
                if(GUILayout.Button(tileInfoScript.dataArray[i].Name))
                {
                    Vector2 pos = SingletonGameObject<TileMgr>.Instance.GetEmptyPosition();
                    GameObject newObject = SingletonGameObject<TileMgr>.Instance.MakeObjectToPos(tileInfoScript.dataArray[i].Id, pos);
                    newObject.GetComponent<BoxCollider>().enabled = true;
                    UnityUtil.SetLayerRecursively(newObject, (int)LAYER.ALL_CAMERA);
                }
            }
            GUILayout.EndScrollView();
        }

        if (GUILayout.Button("open exist tiles"))
        {
            openExistTiles = !openExistTiles;
        }

        if (openExistTiles)
        {
            Dictionary<int, ObjectOnTile> dicObjects = SingletonGameObject<TileMgr>.Instance.DicObjects;
            tileListScrollPos = GUILayout.BeginScrollView(tileListScrollPos);
            foreach (var existTile in dicObjects.Values)
            {
                if (existTile != null)
                {
                    if (GUILayout.Button("delete : " + existTile.transform.name))
                    {
                        existTile.ClearConnectTile();
                        int id = 0;
                        int.TryParse(existTile.name, out id);
                        if (id != 0)
                        {
                            dicObjects.Remove(int.Parse(existTile.name));
                        }
                        else
                        {
                            dicObjects.Remove(existTile.GetItemUId);
                        }
                        Destroy(existTile.gameObject);
                        break;
                    }
                }
            }
            GUILayout.EndScrollView();
        }

        if (GUILayout.Button("load road preset tile"))
        {
            LoadPreset();
        }

        if (GUILayout.Button("load quest preset tile 1"))
        {
            LoadQuestMapPresetScript(1);
        }

        if (GUILayout.Button("load quest preset tile 2"))
        {
            LoadQuestMapPresetScript(2);
        }

        if (GUILayout.Button("load quest preset tile 4"))
        {
            LoadQuestMapPresetScript(4);
        }

        if (GUILayout.Button("off tile map"))
        {
            SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        }

        if (GUILayout.Button("clear all"))
        {
            foreach (var tile in SingletonGameObject<TileMgr>.Instance.DicObjects.Values)
            {
                Destroy(tile.gameObject);
            }
            SingletonGameObject<TileMgr>.Instance.DicObjects.Clear();
        }

        if (GUILayout.Button("print chile x,y"))
        {
            Dictionary<int, ObjectOnTile> dicObjects = SingletonGameObject<TileMgr>.Instance.DicObjects;
            string printText = string.Empty;
            printText += "id : \n";
            foreach (KeyValuePair<int, ObjectOnTile> tileObj in dicObjects)
            {
                if (tileObj.Value != null && tileObj.Value.transform != null)
                {
                    printText += tileObj.Value.GetItemId.ToString() + " ";
                    Transform targetTr = tileObj.Value.transform;
                    if (targetTr.childCount > 0)
                    {
                        printText += targetTr.GetChild(0).localPosition.x.ToString() + " ";
                        printText += targetTr.GetChild(0).localPosition.z.ToString() + "\n";
                    }
                    else
                    {
                        printText += "error\n";
                    }
                }
            }
            Debug.Log(printText);
        }

        GUILayout.EndVertical();
    }
    private Vector2 tileListScrollPos;
    private bool openTiles;
    private bool openExistTiles;
}
#endif
