/*
 * Stores a FyJSONObject as a pretty-printed .json file named by m_FileName under
 * Application.persistentDataPath, which derived assets write and read through the protected
 * methods. ReadData returns an empty Object when the file is missing and records in HasSaveData
 * whether the file existed, so HasSaveData reflects only the last read.
 */
using System.IO;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSerializationAsset", menuName = "Fantastic, yes/Serialization/Serialization Asset", order = 1020)]
public class FySerializationAsset : ScriptableObject
{
    public string m_FileName;

    bool m_HasSaveData;

    #region PROPERTIES

    public bool HasSaveData { get { return m_HasSaveData; } }

    #endregion

    #region METHODS_PRIVATE

    private string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, m_FileName + ".json");
    }

    #endregion

    #region METHODS_PROTECTED

    protected void WriteData(FyJSONObject data)
    {
        File.WriteAllText(GetPath(), data.Serialize(true));
    }

    protected FyJSONObject ReadData()
    {
        FyJSONObject jsonObject = new FyJSONObject();
        string path = GetPath();
        if (File.Exists(path))
        {
            // The whole file goes through Deserialize, and text that matches no JSON form comes
            // back as a Null node rather than an error.
            jsonObject = FyJSONObject.Deserialize(File.ReadAllText(path));

            m_HasSaveData = true;
        }
        else
        {
            m_HasSaveData = false;
        }
        return jsonObject;
    }

    #endregion

    #region METHODS_PUBLIC

    public void ClearData()
    {
        string path = GetPath();
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    #endregion
}
