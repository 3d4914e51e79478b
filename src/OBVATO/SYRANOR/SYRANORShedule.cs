/*
 * Four schedule choices without localized descriptions; Schedule1 is the default (0).
 */
namespace OBVATO.SYRANOR;

public enum SYRANORShedule
{
	Schedule1,
	Schedule2,
	Schedule3,
	Schedule4
}
