// Replacement for MvvmCross written for this project (plugin MvvmCross.Plugin.Json): JSON through
// Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using MvvmCross.Base;
using Newtonsoft.Json;

namespace MvvmCross.Plugin.Json
{
    /// <summary>
    /// Enums are written by name (the first declared for the value) and read from a name or a number.
    /// </summary>
    public class MvxEnumJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return Enum.Parse(objectType, reader.Value.ToString(), true);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The name declared first for the value: an alias declared after it is the same member.
            var field = Array.Find(value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static), f => value.Equals(f.GetValue(null)));
            serializer.Serialize(writer, field?.Name ?? value.ToString());
        }
    }

    public class MvxJsonConverter : IMvxJsonConverter
    {
        private static readonly JsonSerializerSettings DefaultSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            Converters = new List<JsonConverter> { new MvxEnumJsonConverter() },
            DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        private JsonSerializerSettings _settings;

        public MvxJsonConverter()
        {
            _settings = DefaultSettings;
        }

        public void Initialize(JsonSerializerSettings settings)
        {
            _settings = settings ?? DefaultSettings;
        }

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText, _settings);
        }

        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise, Formatting.None, _settings);
        }

        public object DeserializeObject(Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type, _settings);
        }

        public T DeserializeObject<T>(Stream stream)
        {
            var serializer = JsonSerializer.Create(_settings);
            using (var streamReader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                return serializer.Deserialize<T>(jsonReader);
            }
        }
    }

    /// <summary>
    /// The plugin registers <see cref="MvxJsonConverter"/> as the JSON converter and text
    /// serializer.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
            Mvx.IoCProvider.RegisterType<IMvxTextSerializer, MvxJsonConverter>();
        }
    }
}
