// Stand-in for BestHTTP.Extensions: the MD5 string helper.
using System;
using System.Security.Cryptography;
using System.Text;

namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        public static string CalculateMD5Hash(this string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    }
}
