using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        // The method that is going to be defined by subclasses
        protected abstract T Create(Type objectType, JObject jObject);

        // Determine if the Json object can be converted. Simple and with limitations
        public override bool CanConvert(Type objectType)
        {
            // Matches T and any subclass, so the derived item types are read through this
            // converter too.
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Read-only: with CanWrite false, the serializer writes these objects normally and
        /// WriteJson is not used.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        // The method that reads the Json file
        public override object ReadJson(JsonReader reader,
                                        Type objectType,
                                        object existingValue,
                                        JsonSerializer serializer)
        {
            // Load JObject from stream
            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jObject);

            // Populate the object properties
            serializer.Populate(jObject.CreateReader(), target);

            // The object built by Create has already been filled from the same JObject, so its
            // properties come from the JSON.
            return target;
        }

        public override void WriteJson(JsonWriter writer,
                                       object value,
                                       JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
