/*
 * Contract with one member that returns license text as an HTML string.
 */
namespace ZenleRo.Forms
{
    public interface ILicenses
    {
        string Html();
    }
}
