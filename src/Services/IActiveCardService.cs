/*
 * Contract for loading, saving and clearing the stored current card.
 */
using System.Threading.Tasks;
using WeldaTix.Model.Card;

namespace WeldaTix.Services;

public interface IActiveCardService
{
    CardModel LoadCurrentCard();
    Task SaveCurrentCardAsync(CardModel card);
    Task ClearCurrentCardAsync();
}
