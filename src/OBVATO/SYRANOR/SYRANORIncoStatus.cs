/*
 * Values are distinct powers of two, so they can be combined bitwise; none equals 0.
 */
namespace OBVATO.SYRANOR;

public enum SYRANORIncoStatus
{
	Requested = 1,
	Completed = 2,
	Invoiced = 4
}
