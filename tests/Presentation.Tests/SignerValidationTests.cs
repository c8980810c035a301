/*
 * Checks when SignerPresentation accepts the signer's name and identity number, given the flags
 * passed to its constructor.
 */
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using Xunit;

namespace Presentation.Tests
{
    public class SignerValidationTests
    {
        [Fact]
        public void Name_MustBeTypedWhenManual_ElseTheDefaultNameIsEnough()
        {
            TestSetup.Reset();
            // The two signers differ only in the second argument, nameNotEditable by the parameter
            // names used further down; both start with an empty name and the same default name.
            var manual = new SignerPresentation(string.Empty, true, true, "^[A-Za-z ]+$", false, false) { DefaultName = "Ana Ruiz", ShowName = true };
            var suggested = new SignerPresentation(string.Empty, false, true, "^[A-Za-z ]+$", false, false) { DefaultName = "Ana Ruiz", ShowName = true };

            // With that flag set, the default name does not make the empty name valid; without it,
            // the default name is enough.
            Assert.False(manual.IsNameValid);
            Assert.True(suggested.IsNameValid);

            // A name that matches the letters-and-spaces pattern makes the signer valid.
            manual.Name = "Luis Gil";
            Assert.True(manual.IsNameValid);
        }

        [Fact]
        public void SignerId_MustBeTheServicePersonalId_WhenTheServiceAsksForIt()
        {
            TestSetup.Reset();
            // With validateWiServicePersonalId set, the signer's id is checked against the
            // servicePersonalId given here.
            var signer = new SignerPresentation("Ana Ruiz", false, true, ".*", false, false, validateWiServicePersonalId: true, servicePersonalId: "12345678Z")
            {
                ShowIdEdit = true
            };

            signer.SignerId = "87654321X";
            // A different id is refused; only the service's own id makes the signer valid.
            Assert.False(signer.IsSignerIdValid);

            signer.SignerId = "12345678Z";
            Assert.True(signer.IsSignerIdValid);
        }

        [Fact]
        public void SignatureTypesForm_SuggestsTheCustomerNameWithoutFillingIt()
        {
            TestSetup.Reset();
            // Setting mustSetDefaultNameAsSuggestion puts the current name into DefaultName
            // instead of Name.
            var signer = new SignerPresentation(currentName: "Ana Ruiz", nameNotEditable: false, mustSetSignerManually: true,
                                                regexToValidateName: "^[A-Za-z ]+$", mustSetDefaultNameAsSuggestion: true, showEmail: false);

            Assert.True(string.IsNullOrEmpty(signer.Name));
            Assert.Equal("Ana Ruiz", signer.DefaultName);
            // Because the name itself stays empty and must be set manually, it is not yet valid.
            Assert.False(signer.IsNameValid);
        }
    }
}
