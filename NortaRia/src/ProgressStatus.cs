/*
 * Exposes progress counters of the native encryptor and decryptor as static properties, so they
 * describe library-wide state rather than one object.
 */
using FileSecurityLibrary;

namespace NortaRia
{
    public static class EncryptionProgressStatus
    {
        /// <summary>
        /// The native step count is cast to long for the managed API.
        /// </summary>
        public static long StepsToComplete
        {
            get
            {
                return (long)FileSecurityLibrary.FileEncryptor.EncryptionSteps();
            }
        }
        /// <summary>
        /// StepsCompleted against StepsToComplete gives the fraction done, e.g. 3 of 12 steps is
        /// 25%.
        /// </summary>
        public static long StepsCompleted
        {
            get
            {
                return (long)FileSecurityLibrary.FileEncryptor.EncryptionStepsDone();
            }
        }
        public static bool CanUseFields
        {
            get
            {
                return FileSecurityLibrary.FileEncryptor.CanUseFields();
            }
        }
        /// <summary>
        /// Clears the native encryption counters; the decryption class has its own separate reset.
        /// </summary>
        public static void Reset()
        {
            FileSecurityLibrary.FileEncryptor.ResetProgressIndicators();
        }
    }

    public static class DecryptionProgressStatus
    {
        public static long StepsToComplete
        {
            get
            {
                return (long)FileSecurityLibrary.FileDecryptor.DecryptionSteps();
            }
        }
        public static long StepsCompleted
        {
            get
            {
                return (long)FileSecurityLibrary.FileDecryptor.DecryptionStepsDone();
            }
        }
        public static bool CanUseFields
        {
            get
            {
                return FileSecurityLibrary.FileDecryptor.CanUseFields();
            }
        }
        public static void Reset()
        {
            FileSecurityLibrary.FileDecryptor.ResetProgressIndicators();
        }
    }
}
