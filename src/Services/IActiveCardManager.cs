/*
 * Contract for the card in use. It exposes the card and login state, can set, refresh, update
 * credit stats or clear the card, and raises events for updates, card changes, logout and credit
 * changes.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Services;

namespace WeldaTix.Services;

public interface IActiveCardManager
{
    
    event Action CurrentCardWasUpdated;
    event Action CurrentCardWasChanged;
    event Action CurrentCardWasLoggedOut;
    event Action CurrentCardCreditChanged;
    
    CardModel CurrentCard { get; }
    bool IsLoggedIn { get; }
    
    Task<Result> SetCardAsync(Guid serialNumber);
    Task UpdateCurrentCardAsync();

    Task UpdateCurrentCardStats(CreditInfo credit);
    Task ClearAsync();
}
