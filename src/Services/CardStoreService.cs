/*
 * Wraps HTTP calls to the card and freemium endpoints and turns their outcome into Result values.
 * The localized card-not-found message is cached in a field and reloaded whenever the UI culture
 * changes, so failures use the current language.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using WeldaTix.ApplicationLayer.Services.HttpService;
using WeldaTix.Services;
using WeldaTix.Model.Card;
using Infralution.Localization.Wpf;

namespace WeldaTix.Services
{
    public class CardStoreService : ICardStoreService
    {
        private string cardNotFound;

        private readonly IRemoteClient httpService;

        public CardStoreService(IRemoteClientWithRetry httpService)
        {
            this.httpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
            // Subscribing here makes the cached message follow later culture switches for the life
            // of this instance.
            CultureManager.UICultureChanged += OnLanguageChanged;

            LoadRessources();
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            LoadRessources();
        }

        private void LoadRessources()
        {
            cardNotFound = Languages.Resources.CardNotFound;
        }
        public async Task<Result<CardModel>> GetBySerialNumber(Guid serialNumber)
        {
            var cardModel = await httpService.GetAsync<CardModel>(
                $"/api/v1/cards/{serialNumber}"
            );

            // A null result from GetAsync becomes a failure carrying the cached message.
            return cardModel != null ? Result<CardModel>.Success(cardModel) : Result<CardModel>.Fail(cardNotFound);
        }

        public async Task<Result<FreemiumModel>> GetByFreemiumByCameraId(string cameraId)
        {
            var freemium = await httpService.GetAsync<FreemiumModel>("/api/v1/freemiums/" + cameraId);

            // A missing freemium reuses the card-not-found message.
            return freemium != null ? Result<FreemiumModel>.Success(freemium) : Result<FreemiumModel>.Fail(cardNotFound);
        }


        public async Task<Result> AssignUserToCard(Guid cardId, UserFormModel user)
        {
            // The current UI culture name is sent alongside the user object in the request body.
            string currentCulture = Infralution.Localization.Wpf.CultureManager.UICulture.ToString();

            await httpService.PostAsync($"/api/v1/cards/{cardId}:assign", new { user, CultureInfo = currentCulture });

            return Result.Success(); // OK even if response has no body
        }

        public async Task<Result<CardModel>> ClaimFreemiumAsync(string cameraId)
        {
            HttpResponseMessage response = await httpService.PostAsync("/api/v1/freemiums", new { cameraId });

            // Only a null response counts as a failure here; the body is deserialized whatever the
            // status code.
            if (response == null)
                return Result<CardModel>.Fail("No response from server.");

            var json = await response.Content.ReadAsStringAsync();
            // A null deserialization result, e.g. from an empty body or the JSON literal null,
            // becomes a failure.
            var cardModel = JsonConvert.DeserializeObject<CardModel>(json);

            return cardModel != null ? Result<CardModel>.Success(cardModel) : Result<CardModel>.Fail("Failed to deserialize freemium card.");
        }

    }
}
