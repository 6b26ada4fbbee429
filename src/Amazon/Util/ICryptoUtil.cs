using System.IO;
using System.Security.Cryptography;
using Amazon.Runtime;

namespace Amazon.Util
{
    /// <summary>
    /// Hash and HMAC helpers. The two HMACSign overloads differ only in whether the data arrives as
    /// a string or as bytes.
    /// </summary>
    public interface ICryptoUtil
    {
        /// <summary>
        /// Computes in a thread safe manner the supplied hash and returns
        /// the HMAC using the specifying key.
        /// </summary>
        string HMACSign(string data, string key, SigningAlgorithm algorithmName);

        /// <summary>
        /// Computes in a thread safe manner the supplied hash and returns
        /// the HMAC using the specifying key.
        /// </summary>
        string HMACSign(byte[] data, string key, SigningAlgorithm algorithmName);

        /// <summary>
        /// Each hash has a byte-array overload and a stream overload, and both return the raw
        /// digest bytes rather than a string.
        /// </summary>
        byte[] ComputeSHA256Hash(byte[] data);
        byte[] ComputeSHA256Hash(Stream steam);
        /// <summary>
        /// MD5 digests take the same two input forms and also return raw bytes.
        /// </summary>
        byte[] ComputeMD5Hash(byte[] data);
        byte[] ComputeMD5Hash(Stream steam);

        /// <summary>
        /// Computes the HMAC of the specified data and key
        /// </summary>
        /// <param name="data">The data to compute the HMAC for</param>
        /// <param name="key">The HMAC shared secret</param>
        /// <param name="algorithmName">Hash algorithm to use in the HMAC</param>
        /// <returns>The HMAC</returns>
        byte[] HMACSignBinary(byte[] data, byte[] key, SigningAlgorithm algorithmName);
    }
}
