/*
 * Provider kinds whose numeric values are the character codes of R, A and F.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public enum ProviderTypeEnum
    {
        AutonomousRed = 'R',
        ForeignRed = 'A',
        Franchise = 'F',
    }
}
