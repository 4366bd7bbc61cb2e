using System;
using System.Security;
using Microsoft.Win32;
#pragma warning disable 1591

namespace DorsaBex.IMan
{
    public class ConfigurationManager
    {
        /*** PUBLIC STATIC DEFAULT VALUES ***/
        public const string DefaultPrefixPath = "DorsaBex";
        /// <summary>
        /// Writing under the local machine hive usually needs administrative rights; without them,
        /// OpenConfigRoot throws instead of each Set returning false.
        /// </summary>
        public static RegistryKey DefaultRoot = Registry.LocalMachine;

        /*** PUBLIC INSTANCE VALUES ***/
        public string ApplicationName;
        public readonly bool WriteDefaults = true;

        /*** PRIVATE VALUES ***/
        private RegistryKey config_root = null; //load configuration root on demand

        /*** PUBLIC METHODS ***/

        public ConfigurationManager(string app_name)
        {
            // A null name would make the subkey path end in a bare separator, so it is refused up
            // front.
            if (app_name == null)
                throw new ArgumentNullException("Configuration must be under key name after application");
            ApplicationName = app_name;
        }


        /* SET unsigned and signed integer value to HKLM/DorsaBex/app/path. */
        public bool Set(string path, int value)
        {
            // This runs outside the try, so a failure to open or create the root propagates to the
            // caller rather than returning false.
            OpenConfigRoot();
            try
            {
                config_root.SetValue(path, value, RegistryValueKind.DWord);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool Set(string path, uint value)
        {
            OpenConfigRoot();
            try
            {
                // The registry stores a DWORD as a signed int, so the bits are reinterpreted
                // unchecked; 4294967295 is written as -1 and read back by Get(path, uint) as
                // 4294967295 again.
                config_root.SetValue(path, unchecked((int)value), RegistryValueKind.DWord); //no uint overload
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool Set(string path, byte value)
        {
            OpenConfigRoot();
            try
            {
                config_root.SetValue(path, value, RegistryValueKind.DWord); //no byte overload
            }
            catch
            {
                return false;
            }
            return true;
        }
        /* SET boolean value to HKLM/DorsaBex/app/path */
        public bool Set(string path, bool value)
        {
            OpenConfigRoot();
            try
            {
                config_root.SetValue(path, value, RegistryValueKind.DWord); //no boolean overload
            }
            catch
            {
                return false;
            }
            return true;
        }
        /* SET string value to HKLM/DorsaBex/app/path */
        public bool Set(string path, string value)
        {
            // RegistryKey.SetValue throws on a null value; refusing here keeps null from ever
            // being stored and reports it as a failed write.
            if (value == null) return false; //we want explicit setting, but this is best option as Set throws exception
            OpenConfigRoot();
            try
            {
                config_root.SetValue(path, value, RegistryValueKind.String);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /* SET unsigned byte array (BLOB) to HKLM/DorsaBex/app/path */
        public bool Set(string path, byte[] value)
        {
            // An empty array is refused, so a stored blob is always at least one byte long.
            if (value == null || value.Length < 1) return false;
            OpenConfigRoot();
            try
            {
                config_root.SetValue(path, value, RegistryValueKind.Binary);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /* GET unsigned and signed integer from HKLM/DorsaBex/app/path. */
        public int Get(string path, int default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                // GetValueKind throws when the value is missing, which the catch turns into the
                // default, so a missing value and a wrong type behave the same.
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.DWord) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                return (int)value;
            }
            catch
            {
                return default_value;
            }
        }
        public uint Get (string path, uint default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.DWord) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                // A DWORD comes back boxed as int, so it must be unboxed to int before converting;
                // unboxing straight to uint would throw and fall to the default.
                return (uint)(int)value;
            }
            catch
            {
                return default_value;
            }
        }
        public byte Get (string path, byte default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.DWord) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                // Only the low 8 bits are kept, so a stored 300 reads back as 44.
                return (byte)(int)value;
            }
            catch
            {
                return default_value;
            }
        }
        /* GET boolean value (stored as DWord) from HKLM/DorsaBex/app/path */
        public bool Get (string path, bool default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.DWord) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                // Any positive DWORD reads as true, while zero and values at or above 0x80000000
                // (negative as int) read as false.
                return ((int)value>0);
            }
            catch
            {
                return default_value;
            }
        }
        /* GET string value from HKLM/DorsaBex/app/path */
        public string Get(string path, string default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.String) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                return (string)value;
            }
            catch
            {
                return default_value;
            }
        }
        /* GET unsigned byte array (BLOB) from HKLM/DorsaBex/app/path */
        public byte[] Get(string path, byte[] default_value)
        {
            OpenConfigRoot();
            Object value = default_value;
            try
            {
                RegistryValueKind rvk = config_root.GetValueKind(path);
                if (rvk != RegistryValueKind.Binary) //different type, set to default
                    return default_value;
                value = config_root.GetValue(path, default_value);
                return (byte[])value;
            }
            catch
            {
                return default_value;
            }
        }
        /* REMOVE a value in HKLM under DorsaBex/app to delete dead configuration */
        public bool Remove(string path)
        {
            OpenConfigRoot();
            try
            {
                // This deletes the value written by Set; with false, a missing value is not an
                // error, so true is also returned when nothing was there.
                config_root.DeleteValue(path,false);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /**** PRIVATE METHODS ***/

        private void OpenConfigRoot()
        {
            // The key is opened once and reused by every call on this instance until
            // CloseConfigRoot clears it.
            if (config_root != null) return;

            //read configuration under DorsaBex/app
            config_root = DefaultRoot.OpenSubKey(DefaultPrefixPath+@"\"+ApplicationName, true);
            //create configuration root if it does not exist already
            if (config_root == null)
            {
                // CreateSubKey opens the vendor key if it already exists, so this step only
                // creates it when missing before the application subkey is added beneath it.
                config_root = DefaultRoot.CreateSubKey(DefaultPrefixPath);
                if (config_root == null)
                    throw new Exception("Cannot create DefaultPrefixPath registry key: "+DefaultPrefixPath);
                config_root = config_root.CreateSubKey(ApplicationName);
                if (config_root == null)
                    throw new Exception("Cannot create application registry key: "+ApplicationName);
            }
        }

        private void CloseConfigRoot()
        {
            if (config_root == null) return;
            config_root.Close();
            // Clearing the field makes the next Set, Get or Remove reopen the key.
            config_root = null; //clear this config
        }
    }

   
}
