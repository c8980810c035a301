using Newtonsoft.Json;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts a value into T through JSON: a string is read as JSON text, any other object is
        /// written to JSON first, e.g. a list of tuples into a list of a class with Item1..Item3.
        /// </summary>
        public static T JSonConvert<T>(this object source)
        {
            if (source == null)
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(source as string ?? JsonConvert.SerializeObject(source));
        }
    }
}
