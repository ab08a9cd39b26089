/*
 * Builds User.Users from the device address book, with one entry for each distinct phone number.
 */
using Android.App;
using MoreLinq;
using ZenleRo.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Contacts;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.Interfaces.Contacts))]

namespace ZenleRo.Droid.Interfaces
{
    public class Contacts : IContacts
    {
        public async Task GetContacts()
        {
            List<User> users = new List<User>();
            // Only contacts that have a phone are kept, sorted by first name. Contacts whose first
            // number matches once spaces are removed collapse to the earliest contact in that
            // order.
            foreach (var contact in new AddressBook(Application.Context).ToList().Where(c => c.Phones.Count() > 0).OrderBy(c => c.FirstName).DistinctBy(c => c.Phones.First()?.Number.Replace(" ", "")))
            {
                var phoneNumbers = contact.Phones.DistinctBy(p => p.Number.Replace(" ", ""));

                foreach (var phone in phoneNumbers)
                {
                    // Spaces are dropped and "+49" becomes "0", so "+49 151 234" and "0151234"
                    // count as the same number.
                    if (users.Any(c => c.PhoneNumber.Replace("+49", "0").Replace(" ", "") == phone.Number.Replace("+49", "0").Replace(" ", "")))
                        continue;

                    users.Add(new User()
                    {
                        DisplayName = contact.DisplayName + (contact.Phones.Count() > 1 ? "(" + phone.Label + ")" : ""),
                        PhoneNumber = phone.Number,
                    });
                }
            }

            User.Users = users;
        }
    }
}
