/*
 * Contract that turns a base64 string into a hash string.
 */
using WeldaTix.Model.Utilities;

namespace WeldaTix.Model.Utilities;

public interface IBase64HashService
{
    string HashBase64(string base64);
}
