/*
 * Accepts an identifier if any country validator accepts it. Iteration order cannot change the
 * result, since the first true returns at once and false needs every validator to reject. A null
 * id throws, because both validators dereference it.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.VatNrValidation
{
    public class PersonalIdValidation
    {
        Dictionary<CountriesEnum, NifCountryValidationBaseClass> _countries = new Dictionary<CountriesEnum, NifCountryValidationBaseClass>()
        {
            { CountriesEnum.Portugal, new PortugalNifValidation() },
            { CountriesEnum.Spain, new SpainNifValidation() },
        };
        
        public bool Validate(string id)
        {
            foreach (var item in _countries)
            {
                if (item.Value.Validate(id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
