namespace PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses
{
    /// <summary>
    /// Same contract as OperationsModels.IAssignVolumesModel under the name the operation models
    /// use, so a model marked with either is handed to the volume logic.
    /// </summary>
    public interface IAssignVolumesModel : PelviDor.Mobile.Business.Entities.Operation.OperationsModels.IAssignVolumesModel
    {
    }
}
