/*
 * Maps error codes to messages through the injected provider, using the code UNEXPECTED when the
 * given code is null, empty or whitespace.
 */
using System;
using WeldaTix.Model.Helpers.ResourceLoader;

namespace WeldaTix.Services.FriendlyMessage;

public class FriendlyMessageService : IFriendlyMessageService
{
    private readonly ErrorMessageProvider errorMessageProvider;
    public FriendlyMessageService(ErrorMessageProvider loader)
    {
        errorMessageProvider = loader ?? throw new ArgumentNullException(nameof(loader));
    }
    public string GetErrorMessage(string errorCode)
    {
        // For example, a code of only spaces looks up UNEXPECTED; any other code is passed on
        // unchanged.
        if (string.IsNullOrWhiteSpace(errorCode))
            return errorMessageProvider.GetMessage("UNEXPECTED");

        return errorMessageProvider.GetMessage(errorCode);
    }
}
