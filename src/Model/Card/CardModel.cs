/*
 * Data shapes for cards and call outcomes. CardModel is built by Newtonsoft through its
 * JsonConstructor and keeps id, serial number and type fixed after construction. It exposes credit
 * counts and formatted dates as derived read-only properties. Result and Result<T> carry success
 * or failure with an optional message, and Result<T> adds a value. PopupText holds a dialog's
 * texts, with the cancel label optional.
 */
using Newtonsoft.Json;
using WeldaTix.Model.Utilities;
using System;

namespace WeldaTix.Model.Card
{
    public class CreditModel
    {
        public int Remaining { get; set; }
        public int Total { get; set; }
    }

    public class CardModel
    {
        public Guid Id { get; }
        public string SerialNumber { get; }
        public CardType Type { get; }
        public CreditModel Credit { get; set; }
        /// <summary>
        /// Both counters read through Credit, so Credit must be non-null before either is used.
        /// </summary>
        public int UsesRemaining => Credit.Remaining;
        public int OriginalUses => Credit.Total;
        public CardStatus Status { get; set; }
        [JsonProperty("activatedAtUTC")]
        public DateTime? ActivatedAtUTC { get; set; }
        /// <summary>
        /// Formats the stored value with the current culture's "G" pattern; no UTC-to-local
        /// conversion happens here, and a null date gives an empty string.
        /// </summary>
        public string? ActivatedAtLocal => DateTimeHelper.FormatDateTime(ActivatedAtUTC);
        [JsonProperty("expiresAtUTC")]
        public DateTime? ExpiresAtUTC { get; set; }

        public string? ExpiresAtLocal => DateTimeHelper.FormatDateTime(ExpiresAtUTC);
        /// <summary>
        /// Date part only, in the current culture's short date pattern, without shifting the stored
        /// value.
        /// </summary>
        public string? ExpiresAtLocalDateOnly => DateTimeHelper.FormatDate(ExpiresAtUTC);
        [JsonProperty("customer")]
        public UserFormModel? Customer { get; set; }


        /// <summary>
        /// Newtonsoft passes JSON values to this constructor by parameter name, which is how the
        /// get-only Id, SerialNumber and Type are filled.
        /// </summary>
        [JsonConstructor]
        public CardModel(Guid id, string serialNumber, CardType type, CreditModel credit, CardStatus status, DateTime? activatedAtUTC, DateTime? expiresAtUTC, UserFormModel? customer)
        {
            Id = id;
            SerialNumber = serialNumber;
            Type = type;
            Credit = credit;
            Status = status;
            ActivatedAtUTC = activatedAtUTC;
            ExpiresAtUTC = expiresAtUTC;
            Customer = customer;
        }
        /// <summary>
        /// Dates and customer start as null.
        /// </summary>
        public CardModel(Guid id, string serialNumber, CardType type, CreditModel credit, CardStatus status) : this(id, serialNumber, type, credit, status, null, null, null)
        {
        }
    }


    public class Result
    {
        public bool IsSuccess { get; }
        public string? Message { get; }

        /// <summary>
        /// Protected, so instances come only from the factory methods or from Result&lt;T&gt;.
        /// </summary>
        protected Result(bool isSuccess, string? message = null)
        {
            IsSuccess = isSuccess;
            Message = message;
        }

        public static Result Success(string? message = null) => new(true, message);
        public static Result Fail(string message) => new(false, message);
    }

    // Résultat typé avec résultat (pour les appels comme Get)
    public class Result<T> : Result
    {
        public T? Value { get; }

        private Result(bool isSuccess, T? value = default, string? message = null)
            : base(isSuccess, message)
        {
            Value = value;
        }

        public static Result<T> Success(T value, string? message = null) => new(true, value, message);
        /// <summary>
        /// Hides the base Fail so the typed version returns Result&lt;T&gt;, with Value left at
        /// default.
        /// </summary>
        public static new Result<T> Fail(string message) => new(false, default, message);
    }

    public class PopupText
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string ConfirmBtn { get; set; }
        /// <summary>
        /// Null when the dialog has no cancel button.
        /// </summary>
        public string? CancelBtn { get; set; }

        public PopupText(string title, string message, string confirmBtn, string? cancelBtn = null)
        {
            Title = title;
            Message = message;
            ConfirmBtn = confirmBtn;
            CancelBtn = cancelBtn;
        }
    }
}
