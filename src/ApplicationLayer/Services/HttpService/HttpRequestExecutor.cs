using Newtonsoft.Json;
using Polly.Timeout;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.Services.FriendlyMessage;
using Polly.CircuitBreaker;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WeldaTix.ApplicationLayer.Services.HttpService
{
    /// <summary>
    /// Executes remote HTTP requests with centralized connectivity, response, and exception handling.
    /// </summary>
    public class HttpRequestExecutor : IHttpRequestExecutor
    {
        private readonly IFriendlyMessageService friendlyMessageService;
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestExecutor"/> class.
        /// </summary>
        /// <param name="friendlyMessageService">The service used to translate error codes into friendly messages.</param>
        public HttpRequestExecutor(IFriendlyMessageService friendlyMessageService)
        {
            this.friendlyMessageService = friendlyMessageService ?? throw new ArgumentNullException(nameof(friendlyMessageService));
        }

        /// <summary>
        /// Sends an HTTP request and returns the raw response without deserializing its content.
        /// </summary>
        /// <param name="request">A delegate that creates the HTTP request to execute.</param>
        /// <param name="context">A human-readable operation name used for logging and diagnostics.</param>
        /// <returns>The HTTP response returned by the remote service.</returns>
        public Task<HttpResponseMessage> SendAsync(Func<Task<HttpResponseMessage>> request, string context)
        {
            return SendAsync<HttpResponseMessage>(request, context);
        }

        /// <summary>
        /// Sends an HTTP request and deserializes its response to the requested result type.
        /// </summary>
        /// <typeparam name="TResult">The expected response type.</typeparam>
        /// <param name="request">A delegate that creates the HTTP request to execute.</param>
        /// <param name="context">A human-readable operation name used for logging and diagnostics.</param>
        /// <returns>The deserialized response, or the raw <see cref="HttpResponseMessage"/> when requested.</returns>
        /// <exception cref="HttpServiceException">Thrown when the request cannot complete successfully.</exception>
        public async Task<TResult> SendAsync<TResult>(Func<Task<HttpResponseMessage>> request, string context)
        {
            // The connectivity check runs before the request delegate, so an offline machine fails
            // with NETWORK_ERROR without sending anything or entering the retry policy.
            await EnsureConnectivityAsync(context);

            return await ExecuteSafeAsync(async () =>
            {
                HttpResponseMessage response = await request();
                // Server errors are mapped to friendly codes here first; EnsureSuccessStatusCode
                // after it only fires if that mapping returns for a non-success status, which it
                // never does.
                await HandleHttpErrorsAsync(response, context);
                response.EnsureSuccessStatusCode();

                // When the caller asks for the raw response it is returned as is, and its body is
                // left unread for the caller.
                if (typeof(TResult) == typeof(HttpResponseMessage))
                    return (TResult)(object)response;

                string content = await response.Content.ReadAsStringAsync();

                // An empty body deserializes to null, which callers such as AnalysisHistoryService
                // treat as a failed result rather than an exception.
                return JsonConvert.DeserializeObject<TResult>(content);
            }, context, "HTTP_ERROR");
        }

        private static async Task EnsureConnectivityAsync(string context)
        {
            if (!await InternetConnectivity.CheckInternetAvailabilityAsync())
            {
                throw new HttpServiceException(Errors.NETWORK_ERROR, context, "NETWORK_ERROR");
            }
        }

        private async Task HandleHttpErrorsAsync(HttpResponseMessage response, string context)
        {
            if (response.IsSuccessStatusCode)
                return;

            string friendlyCode;

            // 429 and 420 are both treated as rate limiting and skip reading the error body, so
            // the server's own title is never used for them.
            if ((int)response.StatusCode == 429
                || (int)response.StatusCode == 420)
            {
                string rateLimitCode = ResolveRateLimitErrorCode(context);

                throw new HttpServiceException(
                    friendlyMessageService.GetErrorMessage(rateLimitCode),
                    context,
                    rateLimitCode);
            }

            ErrorResponse errorResponse = await ReadErrorAsync(response);
            // A non-empty Title in the server's error JSON wins over the status-code mapping
            // below.
            friendlyCode = errorResponse?.Title;
            if (string.IsNullOrWhiteSpace(friendlyCode))
            {
                friendlyCode = response.StatusCode switch
                {
                    System.Net.HttpStatusCode.BadRequest => "BAD_REQUEST",
                    System.Net.HttpStatusCode.NotFound => ResolveNotFoundErrorCode(context),
                    System.Net.HttpStatusCode.Conflict => "CONFLICT",
                    System.Net.HttpStatusCode.Unauthorized => "UNAUTHORIZED",
                    System.Net.HttpStatusCode.Forbidden => "FORBIDDEN",
                    System.Net.HttpStatusCode.InternalServerError or
                    System.Net.HttpStatusCode.ServiceUnavailable => "SERVICE_UNAVAILABLE",
                    _ => $"HTTP_ERROR_{(int)response.StatusCode}"
                };
            }

            throw new HttpServiceException(friendlyMessageService.GetErrorMessage(friendlyCode), context, friendlyCode);
        }

        private string ResolveRateLimitErrorCode(string context)
        {
            // The match is on the context string built by the clients, such as "POST
            // /api/.../send", so changing that format changes which message is shown.
            return context.Contains("send") ? "RATE_LIMIT_send" : "RATE_LIMIT";
        }

        private static string ResolveNotFoundErrorCode(string context)
        {
            return context.Contains("verifications") ? "NOT_FOUND_verification" : "NOT_FOUND";
        }

        private static async Task<ErrorResponse> ReadErrorAsync(HttpResponseMessage response)
        {
            if (response.Content == null)
                return null;

            string content = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrWhiteSpace(content))
                return null;

            // Malformed error JSON throws here; ExecuteSafeAsync then reports it as UNEXPECTED
            // with the fallback code instead of the HTTP status.
            return JsonConvert.DeserializeObject<ErrorResponse>(content);
        }
        /// <summary>
        /// Executes an asynchronous operation and converts known failures into service exceptions.
        /// </summary>
        /// <typeparam name="TResult">The expected operation result type.</typeparam>
        /// <param name="operation">The operation to execute.</param>
        /// <param name="context">A human-readable operation name used for exception metadata.</param>
        /// <param name="fallbackErrorCode">The error code used when an unexpected exception occurs.</param>
        /// <returns>The result produced by the operation.</returns>
        /// <exception cref="HttpServiceException">Thrown for timeout, circuit breaker, network, HTTP, or unexpected failures.</exception>
        private async Task<TResult> ExecuteSafeAsync<TResult>(Func<Task<TResult>> operation, string context, string fallbackErrorCode)
        {
            try
            {
                return await operation();
            }
            catch (HttpServiceException)
            {
                throw;
            }
            catch (TimeoutRejectedException ex)
            {
                throw new HttpServiceException(friendlyMessageService.GetErrorMessage("TIMEOUT"), context, "TIMEOUT", ex);
            }
            catch (BrokenCircuitException ex)
            {
                throw new HttpServiceException(friendlyMessageService.GetErrorMessage("CIRCUIT_OPEN"), context, "CIRCUIT_OPEN", ex);
            }
            catch (TaskCanceledException ex)
            {
                throw new HttpServiceException(friendlyMessageService.GetErrorMessage("TIMEOUT"), context, "TIMEOUT", ex);
            }
            catch (HttpRequestException ex)
            {
                throw new HttpServiceException(friendlyMessageService.GetErrorMessage("NETWORK_ERROR"), context, "NETWORK_ERROR", ex);
            }
            catch (Exception ex)
            {
                // The message is always the UNEXPECTED text while the code is the caller's
                // fallback, here HTTP_ERROR.
                throw new HttpServiceException(friendlyMessageService.GetErrorMessage("UNEXPECTED"), context, fallbackErrorCode, ex);
            }
        }
    }
}
