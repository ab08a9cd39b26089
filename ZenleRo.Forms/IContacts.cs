using System.Threading.Tasks;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Platform hook that fills User.Users from the device's address book.
	/// </summary>
	public interface IContacts
	{
		Task GetContacts();
	}
}
