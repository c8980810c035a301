/*
 * How a service was signed: not at all, on screen, or by a stamp photo.
 */
namespace PelviDor.Mobile.Business.Entities.Operation
{
    public enum ServiceSignTypeEnum
    {
        NotSigned = 0,
        SignedOnScreen = 1,
        StampPhoto = 2,
    }
}
