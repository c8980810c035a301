/*
 * Configures Json.NET serialization of place objects: properties that belong to the Java binding
 * layer (Class, Handle, the JNI and peer members), plus PhotoMetadatas and PlusCode, are dropped,
 * and every other property is forced to be written. CreateContract turns any type the default
 * resolver would write as a single string into an object contract, so its properties go through
 * the same filter.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Java.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelviDor.Mobile.Application.Droid.Views.Maps.ContractResolver
{
    /// <summary>
    /// Used to serialize the place
    /// </summary>
    public class GooglePlaceContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            foreach (var property in properties)
            {
                switch(property.PropertyName)
                {
                    case "Class":
                    case "Handle":
                    case "JniIdentityHashCode":
                    case "JniPeerMembers":
                    case "PeerReference":
                    case "PhotoMetadatas":
                    case "PlusCode":
                        property.Ignored = true;
                        break;
                    default:
                        // Clearing Ignored here also overrides a JsonIgnore attribute on the
                        // member, so only the names listed above are skipped.
                        property.Ignored = false;
                        break;
                }
            }
            return properties;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            var contract = base.CreateContract(objectType);
            if (contract is JsonStringContract)
            {
                return CreateObjectContract(objectType);
            }
            return contract;
        }
    }
}
