/*
 * A loadable string-keyed Credentials dictionary that adds lookup by username, an existence check,
 * asynchronous password update and reset, and a franchise's credentials. GetFrachiseCredentials
 * returns a Task despite having no Async suffix.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    public interface ICredentialsList : IAsyncLoadable, IDictionary<string, Credentials>
    {
        Credentials GetCredentials(string username);

        CredentialCheckEnum CredentialExists(Credentials credential);

        Task UpdateUserPasswordAsync(string username, string password);

        Task ResetUserPasswordAsync(string username);

        Task<List<Credentials>> GetFrachiseCredentials(string franchiseId);
    }
}
