/*
 * Builds a model of type T from a JSON text asset under Resources with LitJson, then runs its
 * Init.
 */
using UnityEngine;

namespace RalsaLio
{
    public class JsonModel : Model
    {

        public static T CreateJsonModel<T>(string jsonPath) where T : Model
        {
            string jsonStr = Resources.Load<TextAsset>(jsonPath).text;
            
            var t = LitJson.JsonMapper.ToObject<T>(jsonStr);
            t.Init();
            return t;
        }
    }
}
