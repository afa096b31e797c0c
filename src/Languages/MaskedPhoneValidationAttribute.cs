/*
 * Validates a masked phone field. An empty value is rejected as required. Otherwise, when the
 * object's PhoneEdited flag is true the unmasked RealPhone is checked, and when it is false the
 * masked value itself is checked.
 */
using System;
using WeldaTix.Model.Helpers.PhoneNumber;
using System.ComponentModel.DataAnnotations;

namespace WeldaTix.Languages;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class MaskedPhoneValidationAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        var instance = validationContext.ObjectInstance;

        // Both properties are read by reflection from the validated object. If a property is
        // absent, the defaults false and an empty string apply, so only the masked value is
        // checked.
        var phoneEdited = (bool)(instance.GetType().GetProperty("PhoneEdited")?.GetValue(instance) ?? false);
        var realPhone = (string)(instance.GetType().GetProperty("RealPhone")?.GetValue(instance) ?? "");
        var maskedPhone = value as string;

        if (string.IsNullOrEmpty(maskedPhone))
            return new ValidationResult(Languages.Resources.RequiredField);

        if ((phoneEdited && PhoneNumberValidator.IsPhoneNumberValid(realPhone))
            || (!phoneEdited && PhoneNumberValidator.IsMaskedPhoneNumberValid(maskedPhone)))
        {
            return ValidationResult.Success;
        }

        return new ValidationResult(Languages.Resources.InvalidPhone);
    }

}
