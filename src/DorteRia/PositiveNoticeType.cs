/*
 * Three kinds of positive notice, numbered 0, 1 and 2 in declaration order.
 */
namespace DorteRia
{
	public enum PositiveNoticeType
	{
		FACEBOOK_CONNECT,
		FORCE_UPDATE,
		NORMAL_UPDATE
	}
}
