// Stand-in for UnityEngine.JsonUtility: public fields to and from JSON.
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, public properties are written and read too, and private
        /// [SerializeField] fields are not.
        /// </summary>
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
    }
}
