/*
 * Contract for running an HTTP request delegate with a context string, returning either the raw
 * response or a result of a type chosen by the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WeldaTix.ApplicationLayer.Services.HttpService
{
    public interface IHttpRequestExecutor
    {
        Task<HttpResponseMessage> SendAsync(
            Func<Task<HttpResponseMessage>> request,
            string context);
        Task<TResult> SendAsync<TResult>(
            Func<Task<HttpResponseMessage>> request,
            string context);
    }
}
