namespace PelviDor.Mobile.Business.Entities.Operation.PointCorners
{
    /// <summary>
    /// Values are fixed integers from 1 to 3.
    /// </summary>
    public enum PointCornerStateActionEnum
    {
        Delivery = 1,
        Picking = 2, // No es posible si le asignamos un tipo de operacion, solo lo usa la accion del estado para devolver un PointCorner.GetDepositState
        PartialDelivery = 3
    }
}
