/*
 * Base for the signer identity document types: each names its document kind, derives a display
 * text and an id from it, and checks an entered id.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignerIdTypes
{
    public abstract class SignerIdTypeBaseClass
    {
        public string Description => IdType.GetStringVal();
        public string Id => IdType.ToString();

        public abstract DniTypeEnum IdType { get; }
        public abstract bool ValidateSignerId(string signerId);
    }
}
