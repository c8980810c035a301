/*
 * Passport identity type: any id passes validation, including an empty or null one.
 */
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignerIdTypes
{
    public class SignerIdTypePassport : SignerIdTypeBaseClass
    {
        public override DniTypeEnum IdType => DniTypeEnum.Passport;

        public override bool ValidateSignerId(string signerId)
        {
            return true;
        }
    }
}
