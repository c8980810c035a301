/*
 * Shared string constants: the key that names an anomaly setting's type, the values that key can
 * take, and a preferences key.
 */
namespace PelviDor.Mobile.Business.Logic.Common
{
    public static class BusinessConstants
    {
        /// <summary>
        /// Key under which an anomaly setting stores its type. The ANOMALY_TYPE_* constants below
        /// are its values.
        /// </summary>
        public const string ANOMALY_SETTING_TYPE_KEY = "type";
        public const string ANOMALY_TYPE_TEXT = "text";
        public const string ANOMALY_TYPE_BOOL = "bool";
        public const string ANOMALY_TYPE_PHOTOLIST = "photolist";
        public const string ANOMALY_TYPE_INT = "int";
        public const string ANOMALY_TYPE_DATE = "date";
        public const string ANOMALY_TYPE_LIST = "list";
        public const string ANOMALY_TYPE_PROOF = "proof";
        public const string ANOMALY_TYPE_BEHAVIOUR = "behaviour";
        public const string ANOMALY_TYPE_BARCODELIST = "barcodelist";
        public const string ANOMALY_TYPE_POINTLIST = "pointlist";
        /// <summary>
        /// The constant's name and its value differ. The stored value is "packagelist".
        /// </summary>
        public const string ANOMALY_TYPE_VOLUMESRECEIVED = "packagelist";
        public const string ANOMALY_TYPE_MULTISELECTLIST = "multiselectlist";
        /// <summary>
        /// A static field, not a const. nameof makes its value the string
        /// "FirebaseIdPreferencesKey".
        /// </summary>
        public static string FirebaseIdPreferencesKey = nameof(FirebaseIdPreferencesKey);
    }
}
