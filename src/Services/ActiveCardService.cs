/*
 * Persists the active card to one encrypted JSON file per API environment and reads it back. The
 * file sits in the app data directory and is named from the lowercased environment name, so
 * environment "Prod" gives data-prod.json. Saving and clearing both serialize, encrypt with
 * CryptoHelper and overwrite the whole file. Loading reverses these steps.
 */
using Newtonsoft.Json;
using WeldaTix.Model.Card;
using WeldaTix.Services.ApiEnvironment;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    public class ActiveCardService : IActiveCardService
    {
        private readonly string filePath;

        public ActiveCardService(IApiEnvironmentManager apiEnvironmentManager)
        {
            string env = apiEnvironmentManager.Current.EnvironmentName.ToLower();

            string fileName = $"data-{env}.json";
            string dataDirectory = Model.Utilities.Paths.DataDirectory;

            filePath = Path.Combine(dataDirectory, fileName);
        }

        /// <summary>
        /// Errors are logged and rethrown so the caller sees them. The work runs synchronously
        /// despite the async signature.
        /// </summary>
        public async Task SaveCurrentCardAsync(CardModel card)
        {
            try
            {
                EnsureDirectoryExists();

                var json = JsonConvert.SerializeObject(card, Formatting.Indented);
                var dataToSave = CryptoHelper.Encrypt(json);
                File.WriteAllText(filePath, dataToSave);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error saving active card: {ex.Message}");
                throw;
            }
        }

        private void EnsureDirectoryExists()
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Clearing writes an encrypted JSON empty string instead of deleting the file. A later
        /// load therefore decodes this content rather than taking the missing-file branch.
        /// </summary>
        public async Task ClearCurrentCardAsync()
        {
            try
            {
                EnsureDirectoryExists();

                var json = JsonConvert.SerializeObject(string.Empty);
                var dataToSave = CryptoHelper.Encrypt(json);
                File.WriteAllText(filePath, dataToSave);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error clearing active card: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// A missing file and any read, decrypt or parse failure all return null, which callers
        /// treat as no active card.
        /// </summary>
        public CardModel LoadCurrentCard()
        {
            if (!File.Exists(filePath))
                return null;

            try
            {
                var json = File.ReadAllText(filePath);
                var decryptedJson = CryptoHelper.Decrypt(json);
                return JsonConvert.DeserializeObject<CardModel>(decryptedJson);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error loading active card: {ex.Message}");
                return null;
            }
        }
    }
}
