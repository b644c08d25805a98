/*
 * Computes the MD5 of a string's UTF-8 bytes as 32 lowercase hex characters, for either a string
 * given to the constructor or one passed straight to get.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace TallaVio.AUSTIN.Security
{
    public class cMd5
    {
        private string m_String = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="srcStr">元の文字列</param>
        public cMd5(string srcStr)
        {
            m_String = srcStr;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public cMd5()
        {
            // With this constructor the stored string stays null, so only get(string) has input to
            // hash.
            m_String = null;
        }

        /// <summary>
        /// ハッシュ値を取得
        /// </summary>
        /// <param name="srcStr">変換したいデータ</param>
        /// <returns>ハッシュ値</returns>
        public string get(string srcStr)
        {
            byte[] srcBytes = Encoding.GetEncoding("UTF-8").GetBytes(srcStr);

            // MD5CryptoServiceProviderクラスのコンストラクタで
            // MD5CryptoServicePrividerクラスの新しいインスタンスを初期化します
            byte[] targetBytes;
            using (MD5CryptoServiceProvider cryptMd5 = new MD5CryptoServiceProvider())
            {
                // BitConverter.ToString renders the 16 hash bytes as pairs such as "AB-01-...";
                // lowering the case and removing the dashes gives "ab01...", 32 characters in all.
                targetBytes = cryptMd5.ComputeHash(srcBytes);
            }

            // MD5の値（32文字を小文字の英数字）に変換します
            return BitConverter.ToString(targetBytes).ToLower().Replace("-", string.Empty);
        }

        /// <summary>
        /// ハッシュ値を取得
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public string get()
        {
            // Hashes the string given to the constructor, which is null after the parameterless
            // one.
            return this.get(m_String);
        }
    }
}
