// Replacement for MvvmCross written for this project: the text/JSON serializer contracts.
using System;
using System.IO;
using Newtonsoft.Json;

namespace MvvmCross.Base
{
    public interface IMvxTextSerializer
    {
        T DeserializeObject<T>(string inputText);

        string SerializeObject(object toSerialise);

        object DeserializeObject(Type type, string inputText);
    }

    public interface IMvxJsonConverter : IMvxTextSerializer
    {
        void Initialize(JsonSerializerSettings settings);

        T DeserializeObject<T>(Stream stream);
    }
}
