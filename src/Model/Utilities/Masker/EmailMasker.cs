using System;
using System.Linq;

namespace WeldaTix.Model.Utilities.Masker
{
    public static class EmailMasker
    {
        public static string Mask(string email)
        {
            if (string.IsNullOrEmpty(email))
                return email;

            // Split email into local part and domain
            string[] parts = email.ToLower().Split('@');
            if (parts.Length != 2)
                return email; // Invalid email format, return as-is
                
            string localPart = parts[0];
            string domainPart = parts[1];

            // Mask the local part (everything but first character)
            string maskedLocal = localPart.Length > 1 
                ? localPart[0] + new string('•', localPart.Length - 1)
                : "•";  // If only one char, this one will be masked

            // Split domain into name and extension
            string[] domainSegments = domainPart.Split('.');
            if (domainSegments.Length < 2)
                return maskedLocal + "@" + domainPart; // Invalid domain format, return with masked local part only
                
            string domainName = domainSegments[0];
            string domainExtension = string.Join(".", domainSegments.Skip(1));

            // Mask domain name (everything but first character)
            string maskedDomainName = domainName.Length > 1
                ? domainName[0] + new string('•', domainName.Length - 1)
                : "•"; // Same for domain if only one character

            return $"{maskedLocal}@{maskedDomainName}.{domainExtension}";
        }
    }
}
