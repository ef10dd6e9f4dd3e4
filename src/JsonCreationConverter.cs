/*
 * Base for Json.NET converters that choose the concrete type to build from the JSON object's own
 * contents. ReadJson loads the whole object into a JObject so the subclass's Create can inspect
 * its properties, then lets the serializer populate the returned instance from that same JObject.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InstallVerification
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// Create an instance of objectType, based properties in the JSON object
        /// </summary>
        /// <param name="objectType">type of object expected</param>
        /// <param name="jsonObject">
        /// contents of JSON object that will be deserialized
        /// </param>
        protected abstract T Create(Type objectType, JObject jsonObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            // Load JObject from stream
            JObject jsonObject = JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jsonObject);

            // Populate the object properties
            serializer.Populate(jsonObject.CreateReader(), target);

            return target;
        }


        /// <summary>
        /// Serializing through this converter always throws NotSupportedException, so it can be
        /// used only for reading.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
