/*
 * Contract for one country's identifier check, returning whether the string passes.
 */
namespace PelviDor.Mobile.Business.Logic.VatNrValidation
{
    internal abstract class NifCountryValidationBaseClass
    {
        public abstract bool Validate(string vatNumber);
    }
}
