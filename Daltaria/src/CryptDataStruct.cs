/*
 * Plain data holder: a Strong flag, salt, IV, iteration count and ciphertext, with no behavior of
 * its own.
 */
namespace Daltaria
{
    internal class CryptDataStruct
    {
        public bool Strong { get; set; }
        public byte[] Salt { get; set; }
        public byte[] IV { get; set; }
        public int Iterations { get; set; }
        public byte[] CipherText { get; set; }
    }
}
