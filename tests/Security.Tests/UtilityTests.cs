/*
 * Tests two utilities through their public results: the local password check and the unique-name
 * helpers. The password test relies on `SetHashForLocalPassword` writing the salt and hash into
 * `PasswordServiceSettings.Default`, which it then reads and overwrites. The naming test builds
 * real files in a fresh temp folder, so each expected name depends on which files already exist.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CryptSharp.Utility;
using Daltaria.Utilities;
using Services.Password;
using Xunit;

namespace Security.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void LocalPasswordIsAcceptedAndAnotherRefused()
        {
            // Must run first: it fills in the salt and hash that the checks and derivations below
            // read.
            PasswordService.SetHashForLocalPassword("Tajne hasło 1");
            Assert.True(PasswordService.ValidateLocalPassword("Tajne hasło 1"));
            Assert.False(PasswordService.ValidateLocalPassword("Tajne hasło 2"));

            // Stretched with the local count; a hash saved with the login count is still read, then
            // saved stretched.
            var settings = PasswordServiceSettings.Default;
            // Rebuilds the stored key independently, using PBKDF2 with HMAC-SHA512 keyed by the
            // UTF-8 password and the saved Base64 salt.
            byte[] Derive(int iterations, int length) => Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes("Tajne hasło 1")), Convert.FromBase64String(settings.LocalPasswordSalt), iterations, length);
            Assert.Equal(Derive(210000, 32), Convert.FromBase64String(settings.LocalPasswordHash));
            // A 10-iteration, 64-byte key stands in for an older hash, unlike the
            // 210000-iteration, 32-byte key checked above.
            settings.LocalPasswordHash = Convert.ToBase64String(Derive(10, 64));
            Assert.True(PasswordService.ValidateLocalPassword("Tajne hasło 1"));
            // Validating the older hash rewrites the stored value to the 32-byte form.
            Assert.Equal(32, Convert.FromBase64String(settings.LocalPasswordHash).Length);
        }

        [Fact]
        public void UniqueNamesCountUpFromTheBaseName()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var file = Path.Combine(dir, "a.b.txt");
            Assert.Equal(file, FilesystemUtilities.PrepareUniqueFilenameRegex(file));
            File.WriteAllText(file, "");
            File.WriteAllText(Path.Combine(dir, "a.b (1).txt"), "");
            // An existing counter is replaced rather than stacked, so "a.b (1).txt" gives "a.b
            // (2).txt", not "a.b (1) (1).txt".
            Assert.Equal(Path.Combine(dir, "a.b (2).txt"), FilesystemUtilities.PrepareUniqueFilenameRegex(Path.Combine(dir, "a.b (1).txt")));
            Assert.Equal(Path.Combine(dir, "a.b (2).txt"), FilesystemUtilities.PrepareUniqueFilenameRegex(file));
            // Directories take the same " (n)" suffix; "d" exists, so the result is "d (1)".
            Assert.Equal(Path.Combine(dir, "d (1)"), FilesystemUtilities.PrepareUniqueDirectoryNameRegex(Directory.CreateDirectory(Path.Combine(dir, "d")).FullName));

            // A name with no extension keeps its folder's dots out of the split.
            var noExtension = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "jan.z.kowalski")).FullName, "NOTATKI");
            File.WriteAllText(noExtension, "");
            Assert.Equal(noExtension + " (1)", FilesystemUtilities.PrepareUniqueFilenameRegex(noExtension));
            // The double-extension variant gives the same result when there is no extension.
            Assert.Equal(noExtension + " (1)", FilesystemUtilities.PrepareUniqueFilenameDoubleExtensionRegex(noExtension));
            Directory.Delete(dir, true);
        }
    }
}
