/*
 * Lists four license kinds with the fixed integer values zero to three.
 */
namespace Alchemy
{
	public enum auLicense
	{
		Search		=	0,
		Build		=	1,
		IndexStation	=	2,
		MailStore	=	3
	}
}
