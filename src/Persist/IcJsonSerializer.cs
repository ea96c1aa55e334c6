/*
 * Thin wrappers over Json.NET's JsonConvert that turn objects into JSON text and back.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BrideTia.WP7.Toolkit.Persist
{
    public static class IcJsonSerializer
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Parses the items as TModel and hands them out as TInterface.
        /// </summary>
        public static List<TInterface> DeserializeList<TModel, TInterface>(string json)
            where TModel : TInterface
        {
            // Json.NET cannot create an interface, so the items are parsed as the concrete TModel
            // and then cast. For example, DeserializeList<Note, INote> gives a List<INote> that
            // holds Note objects.
            return JsonConvert.DeserializeObject<List<TModel>>(json).Cast<TInterface>().ToList();
        }
    }
}
