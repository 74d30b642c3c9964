// Stand-in for the Anti-Cheat Toolkit's ObscuredTypes: ObscuredInt and ObscuredBool keep their value
// masked with a random key; ObscuredPrefs keeps strings masked in PlayerPrefs.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        [SerializeField] int key;
        [SerializeField] int masked;

        public ObscuredInt(int value)
        {
            key = UnityEngine.Random.rng.Next();
            masked = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.masked ^ o.key;
    }

    [Serializable]
    public struct ObscuredBool
    {
        [SerializeField] int key;
        [SerializeField] int masked;

        public ObscuredBool(bool value)
        {
            key = UnityEngine.Random.rng.Next();
            masked = (value ? 1 : 0) ^ key;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool o) => (o.masked ^ o.key) == 1;
    }

    public static class ObscuredPrefs
    {
        public static string GetString(string key, string defaultValue)
        {
            string stored = PlayerPrefs.GetString(key, null);
            return stored == null ? defaultValue : Encoding.UTF8.GetString(Mask(Convert.FromBase64String(stored), key));
        }

        public static void SetString(string key, string value) =>
            PlayerPrefs.SetString(key, Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(value), key)));

        static byte[] Mask(byte[] data, string key) =>
            data.Select((b, i) => (byte)(b ^ key[i % key.Length] ^ (i * 31))).ToArray();
    }
}
