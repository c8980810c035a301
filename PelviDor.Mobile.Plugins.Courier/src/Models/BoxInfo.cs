using Newtonsoft.Json;

namespace PelviDor.Mobile.Plugins.Courier.Models
{
    /// <summary>
    /// Result of a deposit or retry, deserialized from the API's snake_case JSON.
    /// </summary>
    public class BoxInfo
    {
        /// <summary>
        /// Box's number where the deposit has been saved
        /// </summary>
        [JsonProperty(PropertyName = "box_number")]
        public string BoxNumber { get; set; }
        /// <summary>
        /// Code that should be printed in the label
        /// </summary>
        [JsonProperty(PropertyName = "opening_code")]
        public string OpeningCode { get; set; }

        public BoxInfo()
        {
            
        }
    }
}
