/*
 * Wraps the card store service, turning its replies into localized Result values and raising
 * events for the active-card layer. In GetCard, a successful fetch raises the update event and
 * then goes through a status check that raises the status event and fails for suspended, revoked
 * or expired cards. A failed fetch raises not-found. Freemium lookup, freemium claim and user
 * assignment follow the same shape, but each decides which exceptions to rethrow and which to turn
 * into failed results. Error texts are cached in fields and reloaded when the UI culture changes.
 */
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Services;
using System;
using System.Threading.Tasks;
using static WeldaTix.Languages.Resources;

namespace WeldaTix.Services
{

    public class CardStoreManager : ICardStoreManager
    {
        #region Translatable errors messages Fields
        /// <summary>
        /// Cached localized texts, set in the constructor and again on each culture change.
        /// </summary>
        string timeOut;
        string cardBlocked;
        string cardExpired;
        string circuitOpen;
        string networkError;
        string somethingWrongTryLater;
        string cameraIdRequired;
        string invalidSerialMsg;
        string cardIdRequiredToAssign;
        string freemiumAlreadyActivated;
        #endregion
        private readonly ICardStoreService storeService;

        /// <summary>
        /// The active card manager subscribes to these: stats updates drive its refresh and change
        /// event, status updates its forced logout, and not-found its clearing.
        /// </summary>
        public event Action CardWasUpdated;
        public event Action OnCardNotFound;
        public event Action CardStatsWasUpdated;
        public event Action CardStatusWasUpdated;

        public CardStoreManager(ICardStoreService storeService)
        {
            this.storeService = storeService ?? throw new ArgumentNullException(nameof(storeService));
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += OnLanguageChanged;
            LoadRessources();
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            LoadRessources();
        }

        private void LoadRessources()
        {
            timeOut = Errors.TIMEOUT;
            circuitOpen = Errors.CIRCUIT_OPEN;
            networkError = Errors.NETWORK_ERROR;
            cardExpired = Resources.cardExpired;
            cardBlocked = CardBlocked;
            somethingWrongTryLater = Errors.SomethingWrongTryLater;
            cameraIdRequired = Errors.CameraIdRequired;
            invalidSerialMsg = InvalidSerialMsg;
            cardIdRequiredToAssign = Errors.CardIdRequiredToAssign;
            freemiumAlreadyActivated = FreemiumAlreadyActivatedDescription;
        }

        /// <summary>
        /// An empty id fails without calling the service. The update event fires before the status
        /// check, so listeners are notified even when the card is then rejected. Both exception
        /// types are logged and rethrown, so network errors reach the caller.
        /// </summary>
        public async Task<Result<CardModel>> GetCard(Guid cardId)
        {
            if (cardId == Guid.Empty) { return Result<CardModel>.Fail(invalidSerialMsg); }
            try
            {
                var result = await storeService.GetBySerialNumber(cardId);
                if (result.IsSuccess)
                {
                    Console.WriteLine("Successfully retrieved card", cardId);
                    OnCardUpdate();
                    return CheckCardStatus(result);                    
                }
                else
                {
                    Console.WriteLine("Card not found or invalid.", cardId);
                    // Raising not-found lets the active card manager clear its stored card.
                    RaiseCardNotFound();
                    return Result<CardModel>.Fail(result.Message);
                }                
            }
            catch (HttpServiceException ex)
            {
                Console.WriteLine($"Error retrieving card {ex.Message}");
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected error retrieving card {ex}");
                throw;
            }
        }

        private void RaiseCardNotFound()
        {
            OnCardNotFound?.Invoke();
        }

        /// <summary>
        /// Unlike GetCard, this method turns exceptions into failed results: service errors keep
        /// their own message, and unexpected ones get the localized generic prefix. A failed lookup
        /// also raises not-found, which clears the active card.
        /// </summary>
        public async Task<Result<FreemiumModel>> GetFreemiumByCameraId(string cameraId)
        {
            try
            {
                var result = await storeService.GetByFreemiumByCameraId(cameraId);

                if (result.IsSuccess)
                {
                    Console.WriteLine("Successfully retrieved card", cameraId);
                    return Result<FreemiumModel>.Success(result.Value);
                }
                else
                {
                    Console.WriteLine("Card not found or invalid.", cameraId);
                    RaiseCardNotFound();
                    return Result<FreemiumModel>.Fail(result.Message);
                }

            }
            catch (HttpServiceException ex)
            {
                Console.WriteLine($"Error retrieving freemium card {ex}");
                return Result<FreemiumModel>.Fail(ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected error retrieving freemium card {ex}");
                return Result<FreemiumModel>.Fail($"{somethingWrongTryLater}: {ex.Message}");
            }
        }

        /// <summary>
        /// A null user throws instead of returning a failure. On success the stats event fires, and
        /// the active card manager answers it with a refresh and a change event. A
        /// notification-failure code is rethrown so the caller can handle it separately; other
        /// errors become failed results.
        /// </summary>
        public async Task<Result> AssignUserToCard(Guid cardId, UserFormModel user)
        {
            if (user == null) { throw new HttpServiceException(cardIdRequiredToAssign); }
            try
            {
                var result = await storeService.AssignUserToCard(cardId, user);

                if (result.IsSuccess)
                {
                    Console.WriteLine("Card updated successfully.", cardId);
                    OnCardStatsUpdate();
                }
                else
                {
                    Console.WriteLine("Failed to update card.", cardId);
                }
                return result;
            }
            catch (HttpServiceException ex)
            {
                if (ex.ErrorCode == "NOTIFICATION_FAILURE")
                {
                    throw;
                }
                return Result<CardModel>.Fail(ex.Message);
            }
            catch (Exception ex)
            {
                return Result.Fail($"{somethingWrongTryLater}: {ex.Message}");
            }
        }


        private void OnCardStatsUpdate() { CardStatsWasUpdated?.Invoke(); }


        private void OnCardUpdate()
        {
            CardWasUpdated?.Invoke();
        }

        private void OnCardStatusUpdate()
        {
            CardStatusWasUpdated?.Invoke();
        }

        /// <summary>
        /// A null or empty camera id throws. Any rejection from the service is reported with the
        /// localized already-activated text, not the service's message. Network errors are rethrown
        /// so callers can tell them apart from a rejection; other service errors become failures,
        /// and unexpected ones are rethrown.
        /// </summary>
        public async Task<Result<CardModel>> ClaimFreemiumAsync(string cameraId)
        {
            if (string.IsNullOrEmpty(cameraId)) { throw new HttpServiceException(cameraIdRequired); }

            try
            {
                var result = await storeService.ClaimFreemiumAsync(cameraId);

                if (result.IsSuccess)
                {
                    Console.WriteLine("Freemium card created successfully for camera", cameraId);
                    return Result<CardModel>.Success(result.Value);
                }
                else
                {
                    Console.WriteLine("Freemium request rejected for camera", cameraId);
                    return Result<CardModel>.Fail(freemiumAlreadyActivated);
                }

            }
            catch (HttpServiceException ex)
            {
                Console.WriteLine($"Error creating freemium card for camera {ex}");
                if (ex.ErrorCode == "NETWORK_ERROR")
                {
                    throw;
                }
                return Result<CardModel>.Fail(ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected error creating freemium card for camera {ex}");
                throw;
            }
        }


        /// <summary>
        /// Blocked is checked before expired. Any other status, for example Active or Empty, passes
        /// as success. Both rejections raise the status event, which makes the active card manager
        /// log out.
        /// </summary>
        private Result<CardModel> CheckCardStatus(Result<CardModel> result)
        {
            
            if (IsCardBlocked(result))
            {                    
                OnCardStatusUpdate();
                return Result<CardModel>.Fail(cardBlocked);                    
            }

            else if (IsCardExpired(result))
            {                    
                OnCardStatusUpdate();
                return Result<CardModel>.Fail(cardExpired);
            }         

            return Result<CardModel>.Success(result.Value);
        }

        private static bool IsCardExpired(Result<CardModel> result)
        {
            return result.Value.Status == CardStatus.Expired;
        }

        private static bool IsCardBlocked(Result<CardModel> result)
        {
            // Suspended and Revoked both count as blocked and share one message.
            return result.Value.Status == CardStatus.Suspended || result.Value.Status == CardStatus.Revoked;
        }
    }
}
