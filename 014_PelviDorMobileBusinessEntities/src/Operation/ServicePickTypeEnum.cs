namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are 1, 2, 3 and 6, so values 4 and 5 are not members.
    /// </summary>
    public enum ServicePickTypeEnum
    {
        BarcodeRead = 1,

        // El codigo se ha escrito a mano
        UserTyped = 2,

        // El codigo se ha recogido de la lista
        FromList = 3,

        // importado de mapas
        FromMaps = 6
    }
}
