/*
 * Three brush kinds, Green, Blue and Yellow, with default values zero to two.
 */
using WeldaTix.Model.Searchable;

namespace WeldaTix.Model.Card;

public enum BrushType 
{ 
    Green,
    Blue,
    Yellow
}
