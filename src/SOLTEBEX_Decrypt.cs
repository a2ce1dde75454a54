/*
 * Holds static helpers that share no state. One decrypts Base64 text with AES in CBC mode into a
 * UTF-8 string, one builds random strings from selected character sets, and two convert between a
 * dictionary and "key=value&key=value" text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

internal class SOLTEBEX_Decrypt
{
    public static string decrypt(string base64_str)
    {
        // Input that is not valid Base64 throws here, before any decryption.
        byte[] data = Convert.FromBase64String(base64_str);


        string AesKey = "REPLACE_WITH_KEY";
        string AesIV = "0123456789ABCDEF";


        using RijndaelManaged rijndaelManaged = new RijndaelManaged();
        // Key and IV are the UTF-8 bytes of these strings. The IV must be 16 bytes, one AES block,
        // and the key 16, 24 or 32 bytes, or the assignment throws.
        rijndaelManaged.Key = Encoding.UTF8.GetBytes(AesKey);
        rijndaelManaged.IV = Encoding.UTF8.GetBytes(AesIV);
        rijndaelManaged.Mode = CipherMode.CBC;
        rijndaelManaged.Padding = PaddingMode.PKCS7;

        using ICryptoTransform cTransform = rijndaelManaged.CreateDecryptor();

        // Decrypts the whole buffer and strips the PKCS7 padding; data that does not unpad
        // correctly throws.
        byte[] resultArray = cTransform.TransformFinalBlock(data, 0, data.Length);

        string result = Encoding.UTF8.GetString(resultArray);
        return result;
    }

    /// <summary>
    /// 生成随机字符串
    /// </summary>
    /// <param name="length">目标字符串的长度</param>
    /// <param name="useNum">是否包含数字</param>
    /// <param name="useLow">是否包含小写字母</param>
    /// <param name="useUpp">是否包含大写字母</param>
    /// <param name="useSpe">是否包含特殊字符</param>
    /// <param name="custom">要包含的自定义字符，直接输入要包含的字符列表</param>
    /// <returns>指定长度的随机字符串</returns>
    public static string GetRandomString(int length, bool useNum = true, bool useLow = true, bool useUpp = true, bool useSpe = false, string custom = null)
    {
        byte[] b = new byte[4];
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        // `s` starts as null, so a length of 0 returns null rather than an empty string. With
        // every flag off and no custom characters, `str` has no characters and the modulo below
        // throws.
        string s = null, str = custom;
        if (useNum == true) { str += "0123456789"; }
        if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
        if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
        if (useSpe == true) { str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
        for (int i = 0; i < length; i++)
        {
            rng.GetBytes(b);
            // Four random bytes are read as a uint and reduced modulo the alphabet size. With
            // digits, lower and upper case (62 characters), the value 100 gives position 38, the
            // letter C. Repeated characters in custom are picked more often.
            int pos = (int)(BitConverter.ToUInt32(b, 0) % (uint)str.Length);
            s += str.Substring(pos, 1);
        }
        return s;
    }

    /// <summary>
    /// 按照键值对排列
    /// </summary>
    public static string ParseToString(IDictionary<string, string> parameters)
    {

        // Sorting by key makes the output independent of input order: {b=2, a=1} becomes
        // "a=1&b=2". Pairs with an empty key or value are skipped.
        IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(parameters);
        IEnumerator<KeyValuePair<string, string>> dem = sortedParams.GetEnumerator();
        var query = new StringBuilder(string.Empty);
        while (dem.MoveNext())
        {
            string key = dem.Current.Key;
            string value = dem.Current.Value;
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                query.Append(key).Append("=").Append(value).Append("&");
            }
        }
        if (query.Length == 0)
        {
            return string.Empty;
        }
        // Drops the trailing '&' left by the last appended pair.
        string content = query.ToString().Substring(0, query.Length - 1);
        return content;
    }
        
    public static Dictionary<string, string> ParseToDictionary(string parameter)
    {
        try
        {
            // A null parameter throws inside the try, so null is returned.
            string[] tmp = parameter.Split('&');
            Dictionary<string, string> dic = new Dictionary<string, string>();
            for (int i = 0; i <= tmp.Length - 1; i++)
            {
                string data = tmp[i];
                // Splits at the first '=', so the value may itself contain '='; segments without
                // '=' are ignored.
                int pos = data.IndexOf("=");
                if (pos != -1)
                {
                    string key = data.Substring(0, pos);
                    string value = data.Substring(pos + 1, data.Length - pos - 1);
                    // A repeated key makes Add throw, so "a=1&a=2" returns null rather than a
                    // partial dictionary.
                    dic.Add(key, value);
                }
            }
            return dic;
        }
        catch
        {
            return null;
        }
    }
}
