/*
 * Three feedback kinds, Retained, Adjusted and Contested, with default values zero to two.
 */
using WeldaTix.Model.Searchable;

namespace WeldaTix.Model.Card;

public enum FeedbackKind 
{        
    Retained,       
    Adjusted,       
    Contested
}
