// Replacement for MvvmCross written for this project (plugin MvvmCross.Plugin.PhoneCall): the
// contract; the platform half dials.
namespace MvvmCross.Plugin.PhoneCall
{
    public interface IMvxPhoneCallTask
    {
        void MakePhoneCall(string name, string number);
    }
}
