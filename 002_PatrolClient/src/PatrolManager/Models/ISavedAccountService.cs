using System.Collections.Generic;

namespace PatrolManager.Models
{
    /// <summary>
    /// The accounts remembered on this computer for the login window.
    /// </summary>
    interface ISavedAccountService
    {
        List<SavedAccount> GetSavedAccounts();

        bool Save(SavedAccount user);
    }
}
