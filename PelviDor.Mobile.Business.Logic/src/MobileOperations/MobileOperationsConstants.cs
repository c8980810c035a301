/*
 * Holds string constants for mobile operations: all-lowercase keys that name operation parameters,
 * and one-letter service type codes. Because they are const, each value is copied into calling
 * assemblies at compile time. Changing one means rebuilding every project that uses it, or the old
 * value stays in use there.
 */
namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public static class MobileOperationsConstants
    {
        public const string PICK_TYPE = "picktype";
        public const string SERVICE_FRANCHISE = "servicefranchise";
        public const string SERVICE_TYPE = "servicetype";
        public const string STATE = "state";
        public const string SERVICE_NUMBER = "servicenumber";
        public const string ETA = "eta";
        public const string HOURTYPE = "hourtype";
        public const string G3CODE = "g3code";
        public const string VERSION = "version";
        public const string MEMORY = "memory";
        public const string CONFIGURATION = "config";
        /// <summary>
        /// Unlike the other keys, this value is camel case, and CONFIGURATION's value is the
        /// shorter config, so neither can be rebuilt from its constant name.
        /// </summary>
        public const string NEW_VALUE = "newValue";
        public const string API = "api";
        public const string MODEL = "model";
        public const string ARCHITECTURE = "architecture";
        public const string USERNAME = "username";
        public const string FULLSYNC = "fullsync";
        public const string GUID = "guid";
        public const string MESSENGER = "messenger";
        public const string MESSAGEID = "messageid";
        public const string READ_DATE = "readdate";
        public const string MESSAGE_TEXT = "messagetext";
        public const string SEND_TO_EVERYONE = "sendtoeveryone";
        public const string RECORDUID = "recorduid";
        public const string CREATION_DATE = "creationdate";
        public const string TASKID = "taskid";
        public const string OPERDATE = "operdate";
        public const string SOURCE = "source";
        public const string SUBJECT = "subject";
        public const string MESSAGE = "message";
        public const string NOTES = "notes";
        public const string RECIPIENTE = "recipient";
        public const string DATE = "date";
        public const string DUE_DATE = "duedate";
        public const string SERVICE_DATE = "servicedate";
        public const string PICKED_RETURN = "pickedreturn";
        public const string DELETE_DATE = "deletedate";
        public const string PARENT_SERVICE_NUMBER = "parentservicenumber";         
        public const string USER = "user";
        public const string FRANCHISE = "franchise";

        /// <summary>
        /// Unlike the lowercase key SERVICE_TYPE above, these four are single uppercase letters
        /// used as values, and each is distinct from the others.
        /// </summary>
        public const string SERVICE_TYPE_DELIVERY = "E";
        public const string SERVICE_TYPE_PICKING = "R";
        public const string SERVICE_TYPE_PLATFORM = "P";
        public const string SERVICE_TYPE_REFUSED = "X";
    }
}
