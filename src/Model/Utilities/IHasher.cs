/*
 * Contract that hashes an input string into an output string.
 */
namespace WeldaTix.Model.Utilities;

public interface IHasher
{
    string Hash(string input);
}
