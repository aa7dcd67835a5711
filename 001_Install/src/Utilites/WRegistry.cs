/*
 * Wraps a RegistryKey so callers can chain a hive open with subkey opens. The hive opens in the
 * 64-bit view on a 64-bit OS and in the 32-bit view otherwise, so paths are not redirected by the
 * 32-bit view there. Each open returns a new wrapper, and OpenKey can wrap null when the subkey is
 * missing, which callers test through Registry.
 */
using Microsoft.Win32;
using System;

namespace Install.Utilites
{
    class WRegistry
    {
        public RegistryKey Registry { get; private set; }

        private WRegistry(RegistryHive hive)
        {
            Registry = RegistryKey.OpenBaseKey(hive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        private WRegistry(RegistryKey registryKey)
        {
            this.Registry = registryKey;
        }

        public static WRegistry Open(RegistryHive hive)
        {
            return new WRegistry(hive);
        }

        public WRegistry OpenKey(string key)
        {
            // Opens the subkey writable; a missing subkey gives a wrapper whose Registry is null
            // rather than an exception.
            return new WRegistry(Registry.OpenSubKey(key, true));
        }

        public WRegistry OpenOrCreateKey(string key)
        {
            // Tries a writable open first and creates the subkey only when it is missing, so
            // existing values survive.
            RegistryKey registryKey = Registry.OpenSubKey(key, true);
            if (registryKey == null)
            {
                registryKey = Registry.CreateSubKey(key);
            }

            return new WRegistry(registryKey);
        }

        public void SetValue(string name, object value)
        {
            Registry.SetValue(name, value);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            Registry.SetValue(name, value, valueKind);
        }

        public void DeleteSubKeyTree(string name)
        {
            Registry.DeleteSubKeyTree(name);
        }

        public void DeleteValue(string name)
        {
            Registry.DeleteValue(name);
        }
    }
}
