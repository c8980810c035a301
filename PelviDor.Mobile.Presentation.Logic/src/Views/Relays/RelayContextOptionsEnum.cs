/*
 * Three relay context options numbered 1 to 3; zero matches none of them.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Relays {
    public enum RelayContextOptionsEnum  {
        UsualExpressions = 1,
        ReadAll = 2,
        NewTask = 3
    }
}
