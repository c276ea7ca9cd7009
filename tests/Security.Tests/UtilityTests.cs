using System.IO;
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
            PasswordService.SetHashForLocalPassword("Tajne hasło 1");
            Assert.True(PasswordService.ValidateLocalPassword("Tajne hasło 1"));
            Assert.False(PasswordService.ValidateLocalPassword("Tajne hasło 2"));
        }

        [Fact]
        public void UniqueNamesCountUpFromTheBaseName()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var file = Path.Combine(dir, "a.b.txt");
            Assert.Equal(file, FilesystemUtilities.PrepareUniqueFilenameRegex(file));
            File.WriteAllText(file, "");
            File.WriteAllText(Path.Combine(dir, "a.b (1).txt"), "");
            Assert.Equal(Path.Combine(dir, "a.b (2).txt"), FilesystemUtilities.PrepareUniqueFilenameRegex(Path.Combine(dir, "a.b (1).txt")));
            Assert.Equal(Path.Combine(dir, "a.b (2).txt"), FilesystemUtilities.PrepareUniqueFilenameRegex(file));
            Assert.Equal(Path.Combine(dir, "d (1)"), FilesystemUtilities.PrepareUniqueDirectoryNameRegex(Directory.CreateDirectory(Path.Combine(dir, "d")).FullName));
            Directory.Delete(dir, true);
        }
    }
}
