/*
 * An empty parameter type, so navigating with it carries no data beyond its type.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class AboutParameters
    {
    }
}
