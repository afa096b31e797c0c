namespace WeldaTix.Model.Searchable;

/// <summary>
/// An item that can be listed or searched, keyed by Code.
/// </summary>
public interface ISearchable
{
    string Value { get; }     // The value (text or enum) to display in combo or list
    string Code { get; }      // A unique key to identify this item (useful for queries)
    string Icon { get; }      // Optional icon path or resource key (URI or relative)
    /// <summary>
    /// Unlike the other members, HasIcon is settable.
    /// </summary>
    bool HasIcon { get; set; } // Whether the item has a custom icon
}
