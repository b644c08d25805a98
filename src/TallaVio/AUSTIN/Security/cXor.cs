/*
 * Reversibly scrambles byte arrays by XORing them, 32 bits at a time, with a repeating list of
 * uint keys. encode prepends the original length and pads the data to whole words before calling
 * process. decode runs process again, which undoes the XOR because the same key applied twice
 * restores each word, then reads the length back and cuts off the padding.
 */
using System;
using TallaVio.AUSTIN.Binary;

namespace TallaVio.AUSTIN.Security
{
    public class cXor
    {
        /// <summary>
        /// Keys are used in turn, one per 4-byte word, starting over after the last; an empty array
        /// makes process throw on the first word.
        /// </summary>
        private uint[] m_CrcKeys = null;

        public cXor(uint[] crcKeys)
        {
            m_CrcKeys = crcKeys;
        }

        public byte[] encode(byte[] bytes)
        {
            // Leaves room for the 4-byte length, the data and zero padding, rounded to whole
            // words. 5 bytes give (1 + 2) * 4 = 12, that is 4 + 5 + 3, and 8 bytes give 16, that
            // is 4 + 8 + 4.
            int writelength = ((bytes.Length / 4) + 2) * 4; //4～7バイトは含まないものとして処理

            //書き込みデータ作成
            byte[] writedata = new byte[writelength];
            Array.Clear(writedata, 0, writedata.Length);
            // BitConverter writes the count in the machine's byte order; the zeros left after the
            // data fill out the last word.
            Array.Copy(BitConverter.GetBytes(bytes.Length), 0, writedata, 0, 4); //4バイト固定
            Array.Copy(bytes, 0, writedata, 4, bytes.Length);

            //書き込みデータ変換
            return process(writedata, writelength);
        }

        public byte[] decode(byte[] bytes)
        {
            // The whole input goes through process, so its length must be a multiple of 4; the
            // size header comes out of the first word.
            byte[] buff = process(bytes, bytes.Length);

            byte[] decoded = null;
            int length = 0;

            //サイズの読み込み
            using (var bs = new cBinaryStreamer(buff))
            {
                length = bs.getInt();
                // A size below 0 or larger than the bytes after the header points to wrong keys or
                // damaged data. The 12-byte buffer from encoding 5 bytes stores 5, and 5 <= 8
                // passes.
                if (length < 0 || length > buff.Length - 4)
                {
                    throw new System.Exception("data size over! : " + length);
                }
                decoded = new byte[length];

                // Only the first length bytes after the header are copied, which drops the
                // padding.
                for (int i = 0; i < length; i++)
                {
                    decoded[i] = bs.getByte();
                }
            }

            return decoded;
        }

        /// <summary>
        /// Packs bytes into little-endian words, first byte lowest, XORs word i with key i modulo
        /// the key count, and unpacks them in the same order, so encode and decode share this one
        /// routine. The result is always length bytes long, and input that does not fit into length
        /// / 4 whole words throws.
        /// </summary>
        public byte[] process(byte[] bytes, int length)
        {
            try
            {
                int cryptkey = 0;
                //CRCキーから適応するキーをもらってくる
                uint[] encrypted = new uint[length / 4];
                int encryptedCount = 0;
                uint buff = 0;
                int shiftCount = 0;
                foreach (uint v in bytes)
                {
                    // Each byte is widened to uint and shifted into place, so bytes 01 02 03 04
                    // become the word 0x04030201.
                    buff |= v << shiftCount;
                    shiftCount += 8;
                    if (shiftCount >= 32)
                    {
                        //バッファリングが完了
                        encrypted[encryptedCount] = buff ^ m_CrcKeys[cryptkey];
                        shiftCount = 0;
                        buff = 0;

                        encryptedCount++;
                        // With three keys, words 0, 1, 2 and 3 use keys 0, 1, 2 and 0.
                        cryptkey++;
                        if (cryptkey >= m_CrcKeys.Length)
                        {
                            cryptkey = 0;
                        }
                    }

                    // A byte left over once every word is filled has no word to go into: the
                    // length is not a multiple of four.
                    if (encryptedCount >= encrypted.Length && shiftCount > 0)
                    {
                        throw new System.Exception("data size over! : " + encryptedCount);
                    }
                }

                //残ってあまりが出たら配列に詰める
                if (shiftCount > 0)
                {
                    // A final partial word keeps zeros in its upper bytes and still takes the next
                    // key in turn.
                    encrypted[encryptedCount] = buff ^ m_CrcKeys[cryptkey];
                    shiftCount = 0;
                    buff = 0;
                }

                //生に戻す
                byte[] targetBytes = new byte[length];
                Array.Clear(targetBytes, 0, targetBytes.Length);

                int count = 0;
                foreach (uint v in encrypted)
                {
                    // Unpacking mirrors the packing, lowest byte first, so a word packed from 01
                    // 02 03 04 and XORed twice with the same key comes back as 01 02 03 04.
                    targetBytes[3 + count] = (byte)((v & 0xFF000000) >> 24);
                    targetBytes[2 + count] = (byte)((v & 0x00FF0000) >> 16);
                    targetBytes[1 + count] = (byte)((v & 0x0000FF00) >> 8);
                    targetBytes[0 + count] = (byte)((v & 0x000000FF) >> 0);

                    count += 4;
                }
                return targetBytes;
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
