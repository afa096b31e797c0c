/*
 * Customer form data with nested address and consent objects, serialized with explicit camelCase
 * JSON keys. UserFormModel's flat read-only properties read through Address and Consents, so both
 * must be set before those are used.
 */
using Newtonsoft.Json;

namespace WeldaTix.Model.Card
{
    public class AddressModel
    {
        [JsonProperty("street")]
        public string Street { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
    }

    public class ConsentsModel
    {
        [JsonProperty("privacyPolicy")]
        public bool PrivacyPolicy { get; set; }
        [JsonProperty("termsOfUse")]
        public bool TermsOfUse { get; set; }
    }

    public class UserFormModel
    {
        /// <summary>
        /// Parameters map to properties in a different order than declared: nom sets LastName,
        /// prenom FirstName, societe Company, activite Activity and telephone Phone.
        /// </summary>
        [JsonConstructor]
        public UserFormModel(string nom, string prenom, string societe, string activite, AddressModel address, string telephone, string email, ConsentsModel consents)
        {
            LastName = nom;
            FirstName = prenom;
            Company = societe;
            Activity = activite;
            Address = address;
            Phone = telephone;
            Email = email;
            Consents = consents;
        }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("company")]
        public string Company { get; set; }
        [JsonProperty("activity")]
        public string Activity { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("address")]
        public AddressModel Address { get; set; }

        [JsonProperty("consents")]
        public ConsentsModel Consents { get; set; }

        /// <summary>
        /// Each shortcut throws NullReferenceException when Address or Consents is null.
        /// </summary>
        public string Country => Address.Country;
        public string City => Address.City;
        public string Street => Address.Street;
        public string PostalCode => Address.PostalCode;
        public bool PrivacyPolicy => Consents.PrivacyPolicy;
        /// <summary>
        /// MarketingOptIn reads the TermsOfUse consent flag.
        /// </summary>
        public bool MarketingOptIn => Consents.TermsOfUse;
    }
}
