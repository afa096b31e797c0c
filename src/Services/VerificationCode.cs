/*
 * Generates a six-digit code tied to an email address and validates input against that email and a
 * ten-minute window measured in UTC.
 */
using System;
using System.Security.Cryptography;

namespace WeldaTix.Services
{
    public class VerificationCode
    {
        readonly TimeSpan validityDuration = TimeSpan.FromMinutes(10);
        private readonly int generatedCode;
        private readonly DateTime createdAt;

        public string Email { get; }

        public int Code => generatedCode;
        public DateTime CreatedAt => createdAt;
        public TimeSpan ValidityDuration => validityDuration;
        public bool IsExpired => (DateTime.UtcNow - createdAt) > validityDuration;

        public VerificationCode(string email)
        {
            Email = email ?? throw new ArgumentNullException(nameof(email));
            generatedCode = GenerateCode();
            createdAt = DateTime.UtcNow;
        }

        /// <summary>
        /// Draws 4 random bytes as an unsigned int and maps it into 100000 to 999998: value %
        /// 899999 lies in 0 to 899998, then 100000 is added. A value of 5 gives 100005.
        /// </summary>
        private int GenerateCode()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                rng.GetBytes(bytes);
                uint value = BitConverter.ToUInt32(bytes, 0);
                return 100000 + (int)(value % 899999);
            }
        }

        /// <summary>
        /// All three conditions must hold. The email comparison is exact and case-sensitive, and
        /// expiry is judged at the time of the call.
        /// </summary>
        public bool Validate(string email, int inputCode)
        {
            return !IsExpired && inputCode == generatedCode && email == Email;
        }
    }
}
