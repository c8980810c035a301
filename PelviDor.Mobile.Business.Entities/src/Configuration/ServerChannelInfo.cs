/*
 * Pairs a server channel type and description with its URL, API key and the Firebase application
 * ID, API key, database URL and storage bucket.
 */
namespace PelviDor.Mobile.Business.Entities.Configuration
{
    public class ServerChannelInfo
    {
        public ServerChannelTypeEnum Id { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public string ApiKey { get; set; }
        public string FirebaseApplicationId { get; set; }
        public string FirebaseApiKey { get; set; }
        public string FirebaseDatabaseUrl { get; set; }
        public string FirebaseStorageBucket { get; set; }
    }
}
