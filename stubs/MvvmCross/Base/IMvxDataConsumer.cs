// Replacement for MvvmCross written for this project: something with a data context.
namespace MvvmCross.Base
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }
}
