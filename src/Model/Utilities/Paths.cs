/*
 * Builds the application's data directory path under the user profile at type initialization; no
 * folder is created here.
 */
using System;
using System.IO;

namespace WeldaTix.Model.Utilities
{
    public static class Paths
    {
        private static string UserProfilePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        /// <summary>
        /// Must stay above DataDirectory: static initializers run in textual order, and
        /// DataDirectory reads this field.
        /// </summary>
        private static readonly string LocalDirectory =
            Path.Combine(UserProfilePath(), "Garlevo-Qualevel", "CAmReport AI");

        public static readonly string DataDirectory =
            Path.Combine(LocalDirectory, "data");
    }
}
