/*
 * Contract for fetching a card by serial number or a freemium entry by camera id, claiming a
 * freemium entry, and assigning a user to a card.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.Model.Card;

namespace WeldaTix.Services;

public interface ICardStoreService 
{
    Task<Result<CardModel>> GetBySerialNumber(Guid code );
    Task<Result<FreemiumModel>> GetByFreemiumByCameraId(string cameraId);
    Task<Result<CardModel>> ClaimFreemiumAsync(string cameraId);
    Task<Result> AssignUserToCard(Guid cardId, UserFormModel user);
}
