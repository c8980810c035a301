/*
 * Contract for models that record the type, code and name of an operation point.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public interface IPointModel
    {
        string PointTypeOperation { get; set; }
        string PointCodeOperation { get; set; }
        string PointNameOperation { get; set; }
    }
}
