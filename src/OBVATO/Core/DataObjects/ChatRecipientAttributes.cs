/*
 * Attribute keys of a chat recipient, numbered 0 to 3 in declaration order.
 */
namespace OBVATO.Core.DataObjects;

public enum ChatRecipientAttributes
{
	ChatMessageId,
	ToId,
	ReadOn,
	IsNotified,
}
