/*
 * Tests FileEncryptor and FileDecryptor on their own, using three RSA key pairs made once and
 * shared by all tests: alice and bob are recipients and the third is a stranger. Encrypt writes
 * random data into each test's own temp folder and encrypts it for both recipients. The tests then
 * decrypt with each key, check integrity without writing output and tamper with single bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daltaria.Utilities;
using NortaRia;
using NortaRia.Exceptions;
using NortaRia.FileMetadata;
using Xunit;

namespace Security.Tests
{
    public class CryptoTests : IDisposable
    {
        /// <summary>
        /// Making 2048-bit pairs is slow, so Lazy builds them on first use only; Item1 holds the
        /// public XML and Item2 the private.
        /// </summary>
        private static readonly Lazy<Tuple<string, string>[]> Keys = new(() => Enumerable.Range(0, 3).Select(_ =>
        {
            using var rsa = new RSACryptoServiceProvider(2048);
            return Tuple.Create(rsa.ToXmlString(false), rsa.ToXmlString(true));
        }).ToArray());

        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private static List<Tuple<byte[], string>> KeyList(string id, string key) =>
            CryptoUtilities.TransformUserIDToHashInKeysList(new List<Tuple<string, string>> { Tuple.Create(id, key) });

        /// <summary>
        /// The same file names are reused on every call, which works because each test calls this
        /// once in its own folder.
        /// </summary>
        private (string plain, string encrypted, byte[] data) Encrypt(int size)
        {
            var data = CryptoUtilities.GenerateCryptoSecureRandomBytes(size);
            string plain = Path.Combine(dir, "plain.bin"), encrypted = plain + Constants.FileExtension;
            File.WriteAllBytes(plain, data);
            var publicKeys = KeyList("alice", Keys.Value[0].Item1).Concat(KeyList("bob", Keys.Value[1].Item1)).ToList();
            FileEncryptor.EncryptFile(plain, encrypted, new Metadata { FileName = "plain.bin", FileSize = size, SharedWith = { "bob@example.pl" } }, publicKeys);
            return (plain, encrypted, data);
        }

        /// <summary>
        /// The sizes include an empty file and data larger than one mebibyte.
        /// </summary>
        [Theory]
        [InlineData(2500000)]
        [InlineData(1048576)]
        [InlineData(0)]
        public void EncryptedFileDecryptsWithEitherKeyAndChecksWithoutOutput(int size)
        {
            var (_, encrypted, data) = Encrypt(size);
            // The encrypted file is only read: another reader may hold it open.
            using var opened = new FileStream(encrypted, FileMode.Open, FileAccess.Read, FileShare.Read);
            foreach (var (id, key) in new[] { ("alice", Keys.Value[0].Item2), ("bob", Keys.Value[1].Item2) })
            {
                var output = Path.Combine(dir, id);
                var metadata = FileDecryptor.DecryptFile(encrypted, output, KeyList(id, key));
                Assert.Equal(data, File.ReadAllBytes(output));
                Assert.Equal("plain.bin", metadata.FileName);
                Assert.Equal(new[] { "bob@example.pl" }, metadata.SharedWith);
            }

            // Counting files before and after shows that CheckFileIntegrity reads the stored size
            // without writing any output.
            var files = Directory.GetFiles(dir).Length;
            Assert.Equal(size, FileDecryptor.CheckFileIntegrity(encrypted, KeyList("bob", Keys.Value[1].Item2)).FileSize);
            Assert.Equal(files, Directory.GetFiles(dir).Length);
        }

        [Fact]
        public void DecryptionRefusesStrangerKeyChangedDataWrongHeadAndUnknownVersion()
        {
            var (_, encrypted, _) = Encrypt(3000);
            var alice = KeyList("alice", Keys.Value[0].Item2);
            var output = Path.Combine(dir, "out");

            // carol's key is not among the recipients, so access is denied.
            Assert.Throws<AccessDeniedException>(() => FileDecryptor.DecryptFile(encrypted, output, KeyList("carol", Keys.Value[2].Item2)));

            void Change(long position, Type expected)
            {
                var bytes = File.ReadAllBytes(encrypted);
                var changed = Path.Combine(dir, "changed" + position);
                // Flips the lowest bit of the byte at position in a separate copy of the file.
                bytes[position] ^= 1;
                File.WriteAllBytes(changed, bytes);
                Assert.Throws(expected, () => FileDecryptor.DecryptFile(changed, output, alice));
                Assert.Throws(expected, () => FileDecryptor.CheckFileIntegrity(changed, alice));
                // A failed decryption or check leaves no output file.
                Assert.False(File.Exists(output));
            }
            // A flip near the end of the 3000-byte file fails authentication; flipping byte 0
            // breaks the header and byte 4 the version.
            Change(new FileInfo(encrypted).Length - 100, typeof(AuthenticationException));
            Change(0, typeof(ViolatedFileHeaderException));
            Change(4, typeof(InvalidFileVersionException));
        }
    }
}
