using LitJson;
using RalsaLio;
using UnityEngine;

/// <summary>
/// The level table: Resources/Model/level_db, a JSON array with one GuanjiaModel record per
/// level, level 1 first.
/// </summary>
public class LevelDB : Singleton<LevelDB>
{
    private const string LEVEL_DB_PATH = "Model/level_db";

    public int GetRecordCount()
    {
        return LoadTable().Count;
    }

    /// <summary>
    /// Maps only the requested record, so just one GuanjiaModel is built (each Model registers
    /// itself). The model is new on every call and not yet Init'ed, so a retried level starts
    /// fresh.
    /// </summary>
    public GuanjiaModel GetRecord(int index)
    {
        return JsonMapper.ToObject<GuanjiaModel>(LoadTable()[index].ToJson());
    }

    private JsonData LoadTable()
    {
        return JsonMapper.ToObject(Resources.Load<TextAsset>(LEVEL_DB_PATH).text);
    }
}
