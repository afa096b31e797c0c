using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WeldaTix.Services;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace WeldaTix.ApplicationLayer.Services.HttpService
{
    /// <summary>
    /// HTTP client that performs remote operations without retry policies.
    /// </summary>
    public class HttpServiceWithoutRetry : IRemoteClientWithoutRetry, IRemoteClient
    {
        private readonly HttpClient httpClient;
        private readonly IHttpRequestExecutor httpRequestExecutor;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpServiceWithoutRetry"/> class.
        /// </summary>
        /// <param name="factory">Factory used to create the configured <see cref="HttpClient"/>.</param>
        public HttpServiceWithoutRetry(IHttpClientFactory factory, IHttpRequestExecutor httpRequestExecutor)
        {
            // The name must match the client registered in ServiceRegistration, which has only a
            // 60 second timeout and no retry.
            httpClient = factory.CreateClient("HttpClientWithoutRetry");

            this.httpRequestExecutor = httpRequestExecutor ?? throw new ArgumentNullException(nameof(httpRequestExecutor));
        }

        /// <summary>
        /// Sends a GET request and deserializes the response to the requested type.
        /// </summary>
        /// <typeparam name="T">The expected response body type.</typeparam>
        /// <param name="uri">The endpoint URI relative to the configured API base address.</param>
        /// <returns>The deserialized response, or <see langword="null"/> when the response body is empty.</returns>
        /// <exception cref="WeldaTix.Exceptions.HttpServiceException">Thrown when the request fails or the response body cannot be deserialized.</exception>
        public Task<T> GetAsync<T>(string uri)
        {
            // The context string is also used by HttpRequestExecutor to pick special error codes,
            // so its format matters.
            return httpRequestExecutor.SendAsync<T>(
                () => httpClient.GetAsync(uri),
                $"GET {uri}");
        }

        /// <summary>
        /// Sends a POST request with an optional JSON payload.
        /// </summary>
        /// <param name="uri">The endpoint URI relative to the configured API base address.</param>
        /// <param name="content">The optional JSON payload sent to the endpoint.</param>
        /// <returns>The HTTP response returned by the remote service.</returns>
        public Task<HttpResponseMessage> PostAsync(string uri, object content = null)
        {
            return httpRequestExecutor.SendAsync(
                () => httpClient.PostAsync(uri, CreateJsonContent(content)),
                $"POST {uri}");
        }

        /// <summary>
        /// Sends a PUT request with a JSON payload.
        /// </summary>
        /// <param name="uri">The endpoint URI relative to the configured API base address.</param>
        /// <param name="content">The payload sent to the endpoint.</param>
        /// <returns>The HTTP response returned by the remote service.</returns>
        public Task<HttpResponseMessage> PutAsync(string uri, object content)
        {
            return httpRequestExecutor.SendAsync(
                () => httpClient.PutAsync(uri, CreateJsonContent(content)),
                $"PUT {uri}");
        }

        /// <summary>
        /// Serializes an object to JSON using camel case property names.
        /// </summary>
        /// <param name="content">The object to serialize.</param>
        /// <returns>The serialized object as HTTP content.</returns>
        private static StringContent? CreateJsonContent(object? content)
        {
            if (content == null)
            {
                return null;
            }

            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            string json = JsonConvert.SerializeObject(
                content,
                settings);

            return new StringContent(json, Encoding.UTF8, "application/json");
        }
    }
}
