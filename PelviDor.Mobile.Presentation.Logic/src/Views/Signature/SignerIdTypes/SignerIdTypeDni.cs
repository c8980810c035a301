/*
 * DNI identity type. It either requires the id to equal a given personal id or, when that is off,
 * checks the id's format with PersonalIdValidation.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.VatNrValidation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignerIdTypes
{
    public class SignerIdTypeDni : SignerIdTypeBaseClass
    {
        string _servicePersonalId;

        public bool ValidateWiServicePersonalId { get; set; }
        public override DniTypeEnum IdType => DniTypeEnum.Dni;
        protected PersonalIdValidation SignerIdValidator { get; private set; }

        public SignerIdTypeDni(bool validateWiCustomerPersonalId, string customerPersonalId)
        {
            ValidateWiServicePersonalId = validateWiCustomerPersonalId;
            _servicePersonalId = customerPersonalId;
            SignerIdValidator = new PersonalIdValidation();
        }

        /// <summary>
        /// With the flag on, only an exact, case-sensitive match with the stored id passes, and the
        /// format check is skipped.
        /// </summary>
        public override bool ValidateSignerId(string signerId)
        {
            if (ValidateWiServicePersonalId)
                return signerId == _servicePersonalId;

            return SignerIdValidator.Validate(signerId);
        }
    }
}
