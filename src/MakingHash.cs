/*
 * Extension methods that hash a string's UTF-8 bytes with a given .NET algorithm and return the
 * digest as lowercase hex without separators. Each named wrapper creates a new algorithm instance
 * and hands it to GenerateHash.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public static class MakingHash {
    //定義した公開メソッドの説明
    //MakingHash.GenerateHashMD5(string)　このメソッドはセキュリティー強度が無いアルゴリズムです
    //MakingHash.GenerateHashSHA384(string) このメソッドはオススメアルゴリズムです
    //引数となる文字列からハッシュを生成するメソッドの汎用メソッドです
    public static string GenerateHash(this string text, HashAlgorithm hashAlgorithm) {
        // Null or empty text, or a null algorithm, returns null instead of a hash.
        if (string.IsNullOrEmpty(text) || hashAlgorithm == null) {
            return null;
        }

        byte[] textBytes = Encoding.UTF8.GetBytes(text);
        byte[] hashBytes = hashAlgorithm.ComputeHash(textBytes);

        // Releases the algorithm's resources; every wrapper passes a fresh instance.
        hashAlgorithm.Clear();

        // BitConverter gives "AB-CD" style text, which becomes "abcd". A SHA384 digest of 48 bytes
        // yields 96 characters.
        return BitConverter.ToString(hashBytes).ToLower().Replace("-", "");
    }

    //引数となる文字列からMD5を生成する汎用拡張メソッドです
    public static string GenerateHashMD5(this string text) {
        return text.GenerateHash(MD5.Create());
    }
    //引数となる文字列からSHA1を生成する汎用拡張メソッドです
    public static string GenerateHashSHA1(this string text) {
        return text.GenerateHash(SHA1.Create());
    }
    //引数となる文字列からSHA256を生成する汎用拡張メソッドです
    public static string GenerateHashSHA256(this string text) {
        return text.GenerateHash(SHA256.Create());
    }
    //引数となる文字列からSHA384を生成する汎用拡張メソッドです
    public static string GenerateHashSHA384(this string text) {
        return text.GenerateHash(SHA384.Create());
    }
    //引数となる文字列からSHA512を生成する汎用拡張メソッドです
    public static string GenerateHashSHA512(this string text) {
        return text.GenerateHash(SHA512.Create());
    }
}
