/*
 * Turns API error codes into localized messages. The constructor fills a map from code to message
 * function and subscribes to UI culture changes, which rebuild the same map. GetMessage falls back
 * to a generic message for blank or unknown codes.
 */
using System;
using System.Collections.Generic;
using Infralution.Localization.Wpf;
using WeldaTix.Languages;

namespace WeldaTix.Model.Helpers.ResourceLoader
{
    public class ErrorMessageProvider : IErrorMessageProvider
    {
        /// <summary>
        /// Values are functions rather than strings, so the resource text is read each time
        /// GetMessage runs.
        /// </summary>
        private readonly Dictionary<string, Func<string>> errorMessages;

        public ErrorMessageProvider()
        {
            errorMessages = new Dictionary<string, Func<string>>();
            // The subscription is made before the first load, and it keeps this instance attached
            // to the static event.
            CultureManager.UICultureChanged += OnCultureChanged;
            ReloadResources();
        }

        private void OnCultureChanged(object sender, EventArgs e)
        {
            ReloadResources();
        }

        private void ReloadResources()
        {
            // Clearing first, then refilling, leaves exactly the listed entries after every
            // reload.
            errorMessages.Clear();

            // Keys are matched exactly and case-sensitively, including "Invalid operation." with
            // its period. Several codes share one message: TOO_MANY_ATTEMPTS and RATE_LIMIT both
            // map to MaxAttempts.
            var entries = new (string Code, Func<string> Message)[]
            {
                ("CODE_INVALID", () => Errors.CODE_INVALID),
                ("CODE_EXPIRED", () => Errors.CODE_EXPIRED),
                ("CODE_CANCELED", () => Errors.CODE_CANCELED),
                ("INVALID_EMAIL", () => Errors.INVALID_EMAIL),
                ("NOTIFICATION_FAILURE", () => Errors.NOTIFICATION_FAILURE),
                ("EMAIL_DOMAIN_NOT_ALLOWED", () => Errors.EMAIL_DOMAIN_NOT_ALLOWED),
                ("TIMEOUT", () => Errors.TIMEOUT),
                ("CONFLICT", () => Errors.CONFLICT),
                ("FORBIDDEN", () => Errors.FORBIDDEN),
                ("NETWORK_ERROR", () => Errors.NETWORK_ERROR),
                ("BAD_REQUEST", () => Errors.BAD_REQUEST),
                ("UNAUTHORIZED", () => Errors.UNAUTHORIZED),
                ("CIRCUIT_OPEN", () => Errors.CIRCUIT_OPEN),
                ("Invalid operation.", () => Errors.InvalidOeration),
                ("SERVICE_UNAVAILABLE", () => Errors.SERVICE_UNAVAILABLE),
                ("TOO_MANY_ATTEMPTS", () => Errors.MaxAttempts),
                ("RATE_LIMIT", () => Errors.MaxAttempts),
                ("RATE_LIMIT_send", () => Errors.MaxAttemptsSend),
                ("NOT_FOUND", () => Resources.CardNotFound),
                ("NOT_FOUND_verification", () => Errors.NOT_FOUND_verification),
                ("CARD_SUSPENDED", () => Resources.CardBlocked),
                ("CARD_ALREADY_ASSIGNED", () => Resources.FreemiumAlreadyActivatedDescription)
            };

            foreach (var (code, message) in entries)
            {
                // The indexer overwrites rather than throws, so a repeated code would keep its
                // last entry.
                errorMessages[code] = message;
            }
        }

        public string GetMessage(string code)
        {
            // Null, empty or whitespace codes get the generic message without a lookup.
            if (string.IsNullOrWhiteSpace(code))
                return Errors.SomethingWrongTryLater;

            // An unlisted code, for example "not_found" in lower case, also gets the generic
            // message.
            if (!errorMessages.TryGetValue(code, out var message))
                return Errors.SomethingWrongTryLater;

            // The message function runs now, so it reads the resource under the culture current at
            // this call.
            return message();
        }
    }
}
