/*
 * Lists the license kinds an Alchemy client can be loaded with.
 */
namespace Alchemy
{
	public enum auLicense
	{
		Search = 0,
		Build = 1,
		IndexStation = 2,
		MailStore = 3,
	}
}
