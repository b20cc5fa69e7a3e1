/*
 * Guesses a text file's encoding from its raw bytes, for callers to pass to File.ReadAllLines or
 * ReadAllText. The path overload opens the file read-only and hands the stream to the stream
 * overload. That overload reads every byte and returns UTF8 when IsUTF8Bytes accepts the bytes or
 * they start with the UTF-8 byte order mark. It then checks the two UTF-16 byte order marks, and
 * otherwise falls back to Encoding.Default.
 */
using System;
using System.IO;
using System.Text;

namespace FileEncoding
{
    public class EncodingType
    {
        public static Encoding GetType(string FILE_NAME)
        {
            using (FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read))
            {
                return GetType(fs);
            }
        }
        /// <summary>
        /// 通过给定的文件流，判断文件的编码类型
        /// </summary>
        /// <param name="fs">文件流</param>
        /// <returns>文件的编码类型</returns>
        public static System.Text.Encoding GetType(FileStream fs)
        {
            System.Text.Encoding enc = System.Text.Encoding.Default;
            BinaryReader br = new BinaryReader(fs, System.Text.Encoding.Default);
            Int32 iReadLength;
            // A stream longer than Int32.MaxValue fails this parse and leaves iReadLength at 0, so
            // no bytes are read; an empty array passes IsUTF8Bytes and the result is UTF8.
            Int32.TryParse(fs.Length.ToString(), out iReadLength);
            Byte[] bytes = br.ReadBytes(iReadLength);
            // Plain ASCII also passes IsUTF8Bytes and comes back as UTF8; the UTF-16 marks FF FE
            // and FE FF begin with lead bytes that IsUTF8Bytes rejects, which lets them reach the
            // branches below.
            if (IsUTF8Bytes(bytes) || (bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF))
            {
                enc = System.Text.Encoding.UTF8;
            }
            else if (bytes.Length > 2 && bytes[0] == 0xFE && bytes[1] == 0xFF && bytes[2] == 0x00)
            {
                enc = System.Text.Encoding.BigEndianUnicode;
            }
            else if (bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xFE)
            {
                enc = System.Text.Encoding.Unicode;
            }
            br.Close();
            return enc;
        }

        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsUTF8Bytes(byte[] data)
        {
            int charByteCounter = 1;//计算当前正分析的字符应还有的字节数
            byte curByte;//当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前 
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXx   1110XXXX
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            if (charByteCounter > 1)
            {
                Console.WriteLine("非预期的byte格式");
            }
            return true;
        }
    }
}
