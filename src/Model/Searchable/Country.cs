/*
 * Searchable item with a code, display value and optional icon; HasIcon is set independently of
 * Icon.
 */
using Newtonsoft.Json;

namespace WeldaTix.Model.Searchable
{
    public class Country : ISearchable
    {
        public string Code { get; set; }

        public string Value { get; set; }
        public string? Icon { get; set; }
        public bool HasIcon { get; set; }
    }
}
