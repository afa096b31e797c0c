/*
 * Sends a verification request and confirms a code through a remote client. An
 * HttpServiceException from the client becomes a failed result carrying its message, and other
 * exceptions propagate. Sending posts the request, deserializes the JSON body into a
 * VerificationResponse and returns its Id. Confirming posts the code to a path built from the
 * recipient.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using WeldaTix.ApplicationLayer.Services.HttpService;
using WeldaTix.Exceptions;
using WeldaTix.Model.Card;
using WeldaTix.Model.Verification;

namespace WeldaTix.Services.CodeVerifier;

public class EmailVerificationService : IVerificationService
{
    private readonly IRemoteClientWithRetry httpService;

    public EmailVerificationService(IRemoteClientWithRetry httpService)
    {
        // A null client is rejected at construction, so later calls can use it without checks.
        this.httpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    public async Task<Result<string>> SendVerificationAsync(VerificationRequest request)
    {
        try
        {
            return await TrySendVerificationAsync(request);
        }
        catch (HttpServiceException e)
        {
            // Only HttpServiceException is turned into a result; every other exception is
            // rethrown.
            return Result<string>.Fail(e.Message);
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    private async Task<Result<string>> TrySendVerificationAsync(VerificationRequest request)
    {
        var response = await httpService.PostAsync("/api/v1/verifications/send", request);

        var raw =  await response.Content.ReadAsStringAsync();
        var result = JsonConvert.DeserializeObject<VerificationResponse>(raw);

        return Result<string>.Success(result.Id);
    }

    public async Task<Result> VerifyAsync(string recipient, string code)
    {
        try
        {
            return await TryVerifyAsyns(recipient, code);
        }
        catch (HttpServiceException e)
        {
            return Result<string>.Fail(e.Message);
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    private async Task<Result> TryVerifyAsyns(string receiver, string code)
    {
        var request = new VerificationConfirmRequest { Code = code };
        // The recipient goes into the URL path and the code into the body. Success is returned
        // whenever the post completes without throwing.
        var response = await httpService.PostAsync($"/api/v1/verifications/{receiver}/confirm", request);
  
        return Result.Success();
    }
}
