/*
 * Checks how the card manager turns the hosted API's card and freemium answers into results,
 * exceptions and status events. Before each lookup, the Api helper puts a card in a given state
 * (blocked, expired, empty or new), and CardStatusWasUpdated is counted to see which refusals
 * raise it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Services;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class CardTests
    {
        [Fact]
        public async Task VerificationDuNumeroDeCarte_TrouveeBloqueeOuInconnue()
        {
            var cards = Provider().Get<ICardStoreManager>();
            int statusEvents = 0;
            // Stays at zero for the active card and goes to one with the blocked refusal.
            cards.CardStatusWasUpdated += () => statusEvents++;

            Guid id = ActiveCard();
            Result<CardModel> found = await cards.GetCard(id);
            Assert.True(found.IsSuccess);
            Assert.Equal(id, found.Value.Id);
            Assert.Equal(CardStatus.Active, found.Value.Status);
            Assert.Equal(3, found.Value.UsesRemaining);
            Assert.Equal("Lyon", found.Value.Customer.City);
            // A successful lookup makes exactly one GET on the card's path.
            Assert.Single(Sent("GET", $"/api/v1/cards/{id}"));

            Guid blocked = ActiveCard();
            Api.SetBlocked(blocked, "Suspended");
            Result<CardModel> refused = await cards.GetCard(blocked);
            Assert.False(refused.IsSuccess);
            Assert.Equal(Resources.CardBlocked, refused.Message);
            Assert.Equal(1, statusEvents);

            // An id the API does not know throws HttpServiceException with code NOT_FOUND and the
            // CardNotFound message instead of returning a failed result.
            var unknown = await Assert.ThrowsAsync<HttpServiceException>(() => cards.GetCard(Guid.NewGuid()));
            Assert.Equal("NOT_FOUND", unknown.ErrorCode);
            Assert.Equal(Resources.CardNotFound, unknown.Message);

            // Guid.Empty is refused with InvalidSerialMsg before any request, as the empty list of
            // GETs shows.
            Result<CardModel> empty = await cards.GetCard(Guid.Empty);
            Assert.Equal(Resources.InvalidSerialMsg, empty.Message);
            Assert.Empty(Sent("GET", $"/api/v1/cards/{Guid.Empty}"));
        }

        [Fact]
        public async Task EtatDeLaCarte_BloqueeOuExpireeRefuseeVideOuNeuveAcceptee()
        {
            var cards = Provider().Get<ICardStoreManager>();
            int statusEvents = 0;
            cards.CardStatusWasUpdated += () => statusEvents++;

            Guid revoked = ActiveCard();
            Api.SetBlocked(revoked, "Revoked");
            Assert.Equal(Resources.CardBlocked, (await cards.GetCard(revoked)).Message);

            Guid expired = ActiveCard();
            // An expiry one minute in the past is enough for the card to be refused as expired.
            Api.SetExpiry(expired, DateTime.UtcNow.AddMinutes(-1));
            Assert.Equal(Resources.cardExpired, (await cards.GetCard(expired)).Message);
            // Both refusals, revoked and expired, raise a status event, so the count is two.
            Assert.Equal(2, statusEvents);

            // Having no uses left is not a refusal: the card is returned with status Empty.
            Guid empty = ActiveCard(remaining: 0);
            Result<CardModel> emptyCard = await cards.GetCard(empty);
            Assert.True(emptyCard.IsSuccess);
            Assert.Equal(CardStatus.Empty, emptyCard.Value.Status);

            Guid fresh = Guid.NewGuid();
            // A card registered with no holder and all five uses left comes back as New with a
            // null Customer, and it raises no status event.
            Api.RegisterCard(fresh, "Starter", 5, 5, DateTime.UtcNow.AddDays(30));
            Result<CardModel> newCard = await cards.GetCard(fresh);
            Assert.True(newCard.IsSuccess);
            Assert.Equal(CardStatus.New, newCard.Value.Status);
            Assert.Null(newCard.Value.Customer);
            Assert.Equal(2, statusEvents);
        }

        [Fact]
        public async Task EssaiGratuit_AccordeUneFoisPuisRefuse()
        {
            var cards = Provider().Get<ICardStoreManager>();
            // A random six-digit camera id followed by ABH, so each run claims an offer of its
            // own.
            string camera = $"{new Random().Next(1000000):D6}ABH";
            Guid trial = Guid.NewGuid();
            Api.RegisterFreemiumCard(camera, trial, 3, DateTime.UtcNow.AddDays(30));

            Result<CardModel> claimed = await cards.ClaimFreemiumAsync(camera);
            Assert.True(claimed.IsSuccess);
            Assert.Equal(trial, claimed.Value.Id);
            Assert.Equal(CardType.Freemium, claimed.Value.Type);
            Assert.Equal(CardStatus.New, claimed.Value.Status);
            // The claim's POST body holds the camera id and nothing else, compared as normalized
            // JSON text.
            Assert.Equal(new JObject { ["cameraId"] = camera }.ToString(), JObject.Parse(Sent("POST", "/api/v1/freemiums").Last().Body).ToString());

            // A second claim for the same camera fails with FreemiumAlreadyActivatedDescription,
            // yet the offer can still be read and points at the same card.
            Result<CardModel> again = await cards.ClaimFreemiumAsync(camera);
            Assert.False(again.IsSuccess);
            Assert.Equal(Resources.FreemiumAlreadyActivatedDescription, again.Message);
            Result<FreemiumModel> offer = await cards.GetFreemiumByCameraId(camera);
            Assert.Equal(trial.ToString(), offer.Value.CardId);

            // A camera id with no registered offer is refused with FORBIDDEN.
            Result<CardModel> notOffered = await cards.ClaimFreemiumAsync("654321ABH");
            Assert.False(notOffered.IsSuccess);
            Assert.Equal(Errors.FORBIDDEN, notOffered.Message);
        }
    }
}
