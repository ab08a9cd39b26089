/*
 * Contract for saving, reading back and deleting one user name and password pair.
 */
namespace ZenleRo.Forms
{
    public interface ICredentialsService
    {
        string UserName { get; }
        string Password { get; }

        void SaveCredentials(string userName, string password);
        void DeleteCredentials();
    }
}
