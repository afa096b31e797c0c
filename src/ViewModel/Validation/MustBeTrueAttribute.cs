/*
 * Valid only for a boxed true; false, null and non-bool values fail.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace WeldaTix.ViewModel.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MustBeTrueAttribute : ValidationAttribute
    {
        public override bool IsValid(object? value)
            => value is bool b && b;
    }
}
