/*
 * Contract that turns an error code into a user-facing message.
 */
namespace WeldaTix.Services.FriendlyMessage;

public interface IFriendlyMessageService
{
    string GetErrorMessage(string errorCode);
}
