/*
 * Adds no members, so it behaves exactly like its ConfigurationModel base.
 */
using System.Linq.Expressions;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationBooleanModel : ConfigurationModel
    {
    }
}
