using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityGiftFoundation
{
    public static class StringUtils
    {
        // Lowercase hex MD5 of the UTF-8 text.
        public static string Md5Sum(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
