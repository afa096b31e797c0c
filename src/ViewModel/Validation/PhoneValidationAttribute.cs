/*
 * Validates a phone string with PhoneNumberValidator; a null value passes here and is left to
 * Required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using WeldaTix.Languages;
using WeldaTix.Model.Helpers.PhoneNumber;

namespace WeldaTix.ViewModel.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PhoneValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            if (value == null)
                return ValidationResult.Success; // Required attribute manages the message

            // A non-string value fails with the required-field message, not the invalid-phone one.
            if (value is not string phone)
                return new ValidationResult(Resources.RequiredField);

            if (PhoneNumberValidator.IsPhoneNumberValid(phone))
                return ValidationResult.Success;

            return new ValidationResult(Resources.InvalidPhone);
        }
    }
}
