/*
 * Copies a MusicXml text asset from Resources into the persistent data folder as an .xml file,
 * then calls the stored callback within the coroutine's first step.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MusicXmlLoaderHelper : MonoBehaviour
{

    LoadDelegate delFunc;
    public delegate void LoadDelegate();

    public void LoadXml(string fileName, LoadDelegate action)
    {
        delFunc = action;
        StartCoroutine(LoadXml_LocalDevice(fileName));
    }

    public IEnumerator LoadXml_LocalDevice(string fileName)
    {
        TextAsset textBundle = (TextAsset)Resources.Load("MusicXml/" + fileName);

        // 불러온 데이터를 디바이스 지역에 저장(xml파일로)
        Directory.CreateDirectory(Application.persistentDataPath + "/MusicXml/");
        // If the asset does not exist, Resources.Load returns null, so reading bytes throws and
        // the callback never runs.
        File.WriteAllBytes(Application.persistentDataPath + "/MusicXml/" + fileName + ".xml", textBundle.bytes);

        if (delFunc != null)
            delFunc.Invoke();

        yield return null;
    }
}
