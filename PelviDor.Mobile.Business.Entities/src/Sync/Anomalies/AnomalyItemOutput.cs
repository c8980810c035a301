namespace PelviDor.Mobile.Business.Entities.Sync.Anomalies
{
    /// <summary>
    /// One value captured by an anomaly detail item: the parameter it fills, the item type
    /// (e.g. "barcodelist") and the value itself, which may be text or a list.
    /// </summary>
    public class AnomalyItemOutput
    {
        public string ParameterName { get; set; }
        public string Type { get; set; }
        public object Output { get; set; }
    }
}
