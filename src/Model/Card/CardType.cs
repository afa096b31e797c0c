/*
 * Four card kinds, Starter, Pro, Discovery and Freemium, with default values zero to three.
 */
using WeldaTix.Model.Searchable;

namespace WeldaTix.Model.Card;

public enum CardType 
{
    Starter,
    Pro,
    Discovery,
    Freemium
}
