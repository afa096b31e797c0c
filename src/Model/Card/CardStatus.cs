/*
 * Six card states, New through Expired plus Empty, with default values zero to five.
 */
using WeldaTix.Model.Searchable;

namespace WeldaTix.Model.Card;

public enum CardStatus 
{    
    New,        
    Active,     
    Suspended,  
    Revoked,    
    Expired,
    Empty
}
