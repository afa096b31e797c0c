/*
 * Contract for looking up cards, looking up and claiming freemium entries by camera id, and
 * assigning users to cards, with events for updates, status, stats and cards not found.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.Model.Card;

namespace WeldaTix.Services;

public interface ICardStoreManager 
{
    event Action CardWasUpdated;
    event Action OnCardNotFound;
    event Action CardStatusWasUpdated;
    event Action CardStatsWasUpdated;
    
    Task<Result<CardModel>> GetCard(Guid cardId);
    Task<Result<FreemiumModel>> GetFreemiumByCameraId(string cameraId);
    Task<Result<CardModel>> ClaimFreemiumAsync(string cameraId);
    Task<Result> AssignUserToCard(Guid cardId, UserFormModel user);

}
