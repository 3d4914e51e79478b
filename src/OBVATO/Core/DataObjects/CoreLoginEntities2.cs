/*
 * A one-member entity list; its only member, UserLogin, has value 0.
 */
namespace OBVATO.Core.DataObjects;

public enum CoreLoginEntities2
{
	UserLogin
}
