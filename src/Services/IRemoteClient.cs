/*
 * Contract for a remote GET that returns a typed result, and for POST or PUT calls that return the
 * raw response; POST content defaults to null.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace WeldaTix.Services;

public interface IRemoteClient
{
    Task<T> GetAsync<T>(string uri);

    Task<HttpResponseMessage> PostAsync(string uri, object content = null);
    
    Task<HttpResponseMessage> PutAsync(string uri, object content);
    
}
