/*
 * Declares the three interest-match modes None, All and Any.
 */
namespace RalneRa.Data.MailChimp
{
	public enum InterestMatch
	{
		None,
		All,
		Any
	}
}
