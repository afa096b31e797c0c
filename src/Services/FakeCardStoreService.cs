/*
 * Implements the card store service over a local JSON file, reading the whole card list on every
 * call and writing it back after each change. Operations load the list with ReadCards, find a card
 * by id and save with WriteCards. A read error yields an empty list, so a broken file looks like a
 * store with no cards. Write errors are only logged. Freemium lookup by camera is not supported
 * and throws.
 */
using Newtonsoft.Json;
using WeldaTix.Exceptions;
using WeldaTix.Model.Card;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    public class FakeCardStoreService : ICardStoreService
    {
        private readonly string jsonPath;

        public FakeCardStoreService()
        {
            // The default path is relative to the working directory, and construction fails at
            // once if the file is missing.
            jsonPath = Path.Combine("Data", "CardsData.json");

            if (!File.Exists(jsonPath))
            {
                throw new FileNotFoundException($"JSON data file not found at {jsonPath}");
            }

        }

        public FakeCardStoreService(string jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                throw new FileNotFoundException($"JSON data file not found at {jsonPath}");
            }
            this.jsonPath = jsonPath;
        }

        /// <summary>
        /// An unknown id, or an unreadable file, gives a failure result.
        /// </summary>
        public async Task<Result<CardModel>> GetBySerialNumber(Guid serialNumber)
        {
            var cards = ReadCards();
            var card = cards.FirstOrDefault(c => c.Id == serialNumber);

            return card != null ? Result<CardModel>.Success(card) : Result<CardModel>.Fail("Failed to deserialize card data.");
        }

        /// <summary>
        /// Replaces the customer on the matching card and rewrites the file. An unknown id fails
        /// without writing.
        /// </summary>
        public async Task<Result> AssignUserToCard(Guid cardId, UserFormModel user)
        {
            var cards = ReadCards();
            int index = cards.FindIndex(c => c.Id == cardId);


            if (index >= 0)
            {
                CardModel cardModel = cards[index];
                cardModel.Customer = user;
                cards[index] = cardModel;
                WriteCards(cards);
                return Result.Success("Card updated successfully.");
            }
            return Result.Fail("Failed to update card.");
        }

        public async Task<Result> CheckCardExists(Guid serialNumber)
        {
            var cards = ReadCards();
            return cards.Any(c => c.Id == serialNumber) ? Result.Success("Card exists.") : Result.Fail("Card does not exist.");
        }

        public async Task<Result> CheckCardHasUser(Guid serialNumber)
        {
            var cards = ReadCards();
            var card = cards.FirstOrDefault(c => c.Id == serialNumber);
            return card?.Customer != null ? Result.Success("Card is associated with a user.") : Result.Fail("Card has no user assigned.");
        }

        /// <summary>
        /// Match returns true for any existing card, so success means the card exists, not that a
        /// use was taken. The guard and the empty check read UsesRemaining while the decrement goes
        /// to Credit.Remaining. A card with no uses left is not changed.
        /// </summary>
        public async Task<Result> DeductOneUse(Guid serialNumber)
        {
            var cards = ReadCards();
            var optional = Maybe<CardModel>.From(cards.FirstOrDefault(c => c.Id == serialNumber));

            return optional.Match(
                    card =>
                    {
                        if (card.UsesRemaining > 0)
                        {
                            card.Credit.Remaining--;
                            if (card.UsesRemaining == 0) 
                            { 
                                card.Status = CardStatus.Empty;
                                WriteCards(cards);
                            }
                            WriteCards(cards);
                        }
                        return true;
                    },
                    none: () => false)
                ? Result.Success("Usage deducted successfully.")
                : Result.Fail("Card does not exist.");
        }

        private List<CardModel> ReadCards()
        {
            try
            {
                var json = File.ReadAllText(jsonPath);
                // A file whose JSON is null also becomes an empty list.
                return JsonConvert.DeserializeObject<List<CardModel>>(json) ?? new List<CardModel>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reading cards: {ex.Message}");
                return new List<CardModel>();
            }
        }

        private void WriteCards(List<CardModel> cards)
        {
            try
            {
                var json = JsonConvert.SerializeObject(cards, Formatting.Indented);
                File.WriteAllText(jsonPath, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error writing cards: {ex.Message}");
            }
        }

        /// <summary>
        /// Each call appends a new Starter card with 5 of 5 credits and a fresh Guid. The camera id
        /// is not used, so repeated claims add more cards.
        /// </summary>
        public async Task<Result<CardModel>> ClaimFreemiumAsync(string cameraId)
        {
            try
            {
                var cards = ReadCards();
                var frees = new CreditModel() { Remaining = 5, Total = 5};
                var fakeCard = new CardModel(Guid.NewGuid(), DateTime.Now.ToString(), CardType.Starter, frees, CardStatus.Active);
                cards.Add(fakeCard);
                WriteCards(cards);

                return Result<CardModel>.Success(fakeCard);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Result<CardModel>.Fail(ex.Message);
            }
        }

        Task<Result<FreemiumModel>> ICardStoreService.GetByFreemiumByCameraId(string cameraId)
        {
            throw new NotSupportedException();
        }
    }
}
