/*
 * VAT validation countries; Any is 0, so default(CountriesEnum) is Any.
 */
namespace PelviDor.Mobile.Business.Logic.VatNrValidation
{
    public enum CountriesEnum
    {
        Any,
        Portugal,
        Spain,
    }
}
