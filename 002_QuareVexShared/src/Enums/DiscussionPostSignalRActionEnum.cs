/*
 * Lists post and reply change actions, valued 0 to 7 by position.
 */
namespace QuareVex.Shared.Enums
{
    public enum DiscussionPostSignalRActionEnum
	{
		PostCreated,
		PostUpdated,
		PostDeleted,
		ReplyCreated,
		ReplyUpdated,
		ReplyDeleted,
		PostFileAdded,
		PostFileDeleted
	}
}
