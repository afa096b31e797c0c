/*
 * Fakes code verification. Each send builds a VerificationCode for the recipient, keeps it in the
 * generatedCode field, writes it as indented JSON to GeneratedCode.json in the data directory, and
 * returns the code as text. VerifyAsync reads the same field, so only the most recent send counts.
 */
using Newtonsoft.Json;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Verification;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    /// <summary>
    /// A fake verifier that generates a random code
    /// </summary>
    public class FakeVerifier : IVerificationService
    {
        private readonly string filePath;
        /// <summary>
        /// Null until the first send; VerifyAsync dereferences it, so it needs a prior
        /// SendVerificationAsync call.
        /// </summary>
        private VerificationCode generatedCode;
        public FakeVerifier()
        {
            string directory = Paths.DataDirectory;
            filePath = Path.Combine(directory, "GeneratedCode.json");
        }

        /// <summary>
        /// Has no await, so it runs synchronously and returns an already completed task.
        /// </summary>
        public async Task<Result<string>> SendVerificationAsync(VerificationRequest request)
        {
            GenerateCode(request.Recipient);

            SaveCode();

            return Result<string>.Success(generatedCode.Code.ToString());
        }
        private void GenerateCode(string email)
        {
            generatedCode = new VerificationCode(email);
        }

        /// <summary>
        /// Compares the user's input code with the generated code; the fake always reports success.
        /// </summary>
        public async Task<Result> VerifyAsync(string id, string code)
        {
            // int.Parse throws FormatException for non-numeric input such as "12a" before any
            // comparison happens.
            bool isSuccess = await Task.FromResult(int.Parse(code) == generatedCode.Code);
            return Result.Success();
        }

        private void SaveCode()
        {
            try
            {
                string directory = Path.GetDirectoryName(filePath);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var data = new
                {
                    GeneratedCode = generatedCode
                };

                string json = JsonConvert.SerializeObject(data, Formatting.Indented);

                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error saving generated code: " + ex.Message);
            }
        }
    }
}
