/*
 * Contract with one member that reports a testing flag as a bool.
 */
namespace ZenleRo.Forms
{
	public interface ITesting
	{
		bool IsTesting();
    }
}
