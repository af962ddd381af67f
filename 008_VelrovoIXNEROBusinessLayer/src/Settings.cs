/*
 * Serves application settings from a cached set of valid SETTING rows and writes changes back to
 * the database through SETTING's select, insert, update and delete calls. Typed getters check the
 * cache for the name, return the caller's default when it is absent, and otherwise read the
 * effective value through GetValue. The value is taken from the row's server value, then its own
 * value, then its server default. SetValue and the protected-setting helpers write rows and then
 * reload the cache. SetServerValue and ResetServerSettings write rows without reloading it, so
 * getters see their changes only after ReloadSettings.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class Settings
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds the single instance once, on first
        /// access of Instance, even when several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<Settings> instance = new Lazy<Settings>(() => new Settings());
        /// <summary>
        /// Cache of rows with VALID = 1, read by ExistsSetting and GetSetting. Every lookup goes
        /// through it, so rows written without a reload stay invisible to the getters.
        /// </summary>
        private IEnumerable<SETTING> settings;
        /// <summary>
        /// Names already written to the debug log by LogSetting, kept as passed in and not
        /// lowercased, so "Foo" and "foo" are each logged once.
        /// </summary>
        private readonly List<string> requested = [];
        private readonly object lockRequested = new object();
        /// <summary>
        /// Optional entropy passed to ProtectedData.Unprotect in GetProtectedSetting; unprotecting
        /// succeeds only with the same bytes used when the data was protected.
        /// </summary>
        private readonly byte[] additionalEntropy = [0x00, 0x00, 0x00, 0x00, 0x00, 0x00];

        private Settings()
        {
            // The cache is filled once here and is refreshed only by ReloadSettings or the insert
            // path of SetValue.
            this.settings = SETTING.SelectBy(AppDb.Instance.DB, valid: 1);
        }

        //----------------------------------------------------------------------------------------------------
        public static Settings Instance { get { return instance.Value; } }

        #region Setting as string

        //----------------------------------------------------------------------------------------------------
        public string GetString(string name, string defaultValue = null)
        {
            string ret;
            bool defaultValueUsed = false;
            // The default is used only when the name is absent and a default was given; with a
            // null default a missing name reaches GetSetting, which logs and throws
            // KeyNotFoundException.
            if (!this.ExistsSetting(name) && defaultValue != null)
            {
                ret = defaultValue;
                defaultValueUsed = true;
            }
            else
            {
                ret = this.GetValue(name);
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        #endregion

        #region Setting as number

        //----------------------------------------------------------------------------------------------------
        public int GetInt(string name, int? defaultValue = null)
        {
            int ret;
            bool defaultValueUsed = false;
            if (!this.ExistsSetting(name) && defaultValue.HasValue)
            {
                ret = defaultValue.Value;
                defaultValueUsed = true;
            }
            else
            {
                // int.Parse uses the current culture and throws on text that is not an integer; no
                // fallback to the default is applied here.
                ret = int.Parse(this.GetValue(name));
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        public double GetDouble(string name, double? defaultValue = null)
        {
            double ret;
            bool defaultValueUsed = false;
            if (!this.ExistsSetting(name) && defaultValue.HasValue)
            {
                ret = defaultValue.Value;
                defaultValueUsed = true;
            }
            else
            {
                string value = this.GetValue(name);
                // NumberStyles.Float does not allow thousands separators, so "3,5" fails the first
                // parse; the comma becomes a dot and the second parse gives 3.5.
                if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
                {
                    value = value.Replace(",", ".");
                    if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
                    {
                        // If both parses fail, the result is the default, or 0 when none was
                        // given. The flag records a default only in the first case.
                        ret = defaultValue.GetValueOrDefault();
                        defaultValueUsed = defaultValue.HasValue;
                        Platform.Logging.Log.Error($"No valid double value returning [{ret}]: setting=\"{name}\"; value={this.GetValue(name)};");
                    }
                }
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        public bool GetBool(string name, bool? defaultValue = null)
        {
            bool ret;
            bool defaultValueUsed = false;
            if (!this.ExistsSetting(name) && defaultValue.HasValue)
            {
                ret = defaultValue.Value;
                defaultValueUsed = true;
            }
            else
            {
                // Only the text "true", in any letter case, gives true; every other stored value,
                // including "1" or "yes", gives false.
                ret = (this.GetValue(name).ToLower() == "true");
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        public long GetLong(string name, long? defaultValue = null)
        {
            long ret;
            bool defaultValueUsed = false;
            if (!this.ExistsSetting(name) && defaultValue.HasValue)
            {
                // Unlike the other getters, this branch logs at Info level and leaves
                // defaultValueUsed false, so LogSetting does not mark the value as a default.
                Log.Info($"Setting [\"{name}\"] not found. Returning default value of [\"{defaultValue}\"].");
                ret = defaultValue.Value;
            }
            else
            {
                ret = long.Parse(this.GetValue(name));
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        public float GetFloat(string name, float? defaultValue = null)
        {
            float ret;
            bool defaultValueUsed = false;
            if (!this.ExistsSetting(name) && defaultValue.HasValue)
            {
                ret = defaultValue.Value;
                defaultValueUsed = true;
            }
            else
            {
                string value = this.GetValue(name);
                if (!float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
                {
                    // Same comma-to-dot retry as GetDouble, with the same fallback to the default
                    // or 0 when both parses fail.
                    value = value.Replace(",", ".");
                    if (!float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
                    {
                        ret = defaultValue.GetValueOrDefault();
                        defaultValueUsed = defaultValue.HasValue;
                        Log.Error($"No valid float value returning [{ret}]: setting=\"{name}\"; value={this.GetValue(name)};");
                    }
                }
            }
            this.LogSetting(name, ret, defaultValueUsed);
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        private void LogSetting(string name, object settingValue, bool isDefault)
        {
            // The lock keeps the list consistent when getters run on several threads at once, and
            // each name is logged only on its first request.
            lock (this.lockRequested){
                if (!this.requested.Contains(name)){
                    Log.Debug($"Requesting setting [\"{name}\"]. Value=\"{settingValue}\" {(isDefault ? "(default)" : "")}.");
                    this.requested.Add(name);
                }
            }
        }

        #endregion

        #region Method for saving new settings to database

        //----------------------------------------------------------------------------------------------------
        public void SetValue(string name, object value, bool log = true)
        {
            // Names are stored lowercased, which matches how ExistsSetting and GetSetting compare
            // against the cache.
            name = name.ToLower();
            SETTING setting = SETTING.SelectBy(AppDb.Instance.DB, name: name.ToLower()).FirstOrDefault();
            if (setting != null)
            {
                // A row is rewritten only when it is valid and its string form differs. An
                // existing row with VALID other than 1 is neither updated nor replaced by an
                // insert.
                if (setting.VALID == 1 && value.ToString() != setting.VALUE){
                    if (log){
                        Log.Debug($"Updating setting [\"{name}\"]. New value=\"{value}\";");
                    }
                    setting.VALUE = value.ToString();
                    setting.VALID = 1;
                    QueryResult res = setting.Update(AppDb.Instance.DB);
                    if (!res.Success){
                        Log.Error($"Error updating setting: name=\"{name}\"; value=\"{value.ToString()}\";", exception: res.Exception);
                    }
                }
            }
            else{
                if (log){
                    Log.Debug($"Inserting new setting [\"{name}\"]. Value=\"{value}\";");
                }
                // The new row has no server value or server default, so its own VALUE becomes the
                // effective value once it is in the cache.
                setting = new SETTING
                {
                    NAME = name,
                    VALUE = value.ToString()
                };
                QueryResult res = setting.Insert(AppDb.Instance.DB);
                if (!res.Success){
                    Log.Error($"Error inserting setting: name=\"{name}\"; value=\"{value.ToString()}\";", exception: res.Exception);
                }
                else{
                    this.settings = SETTING.SelectBy(AppDb.Instance.DB, valid: 1);
                }
            }
            // The reload runs in every branch, so a successful update becomes visible to the
            // getters at once.
            this.ReloadSettings();
        }
        #endregion

        #region Methods for saving and loading protected information in settings table

        //----------------------------------------------------------------------------------------------------
        [Obsolete("Use GetProtectedSettingSlim instead")]
        public string GetProtectedSetting(string name, string defaultValue = null)
        {
            // Absence is checked against the cache. A missing name returns the default, or throws
            // when no default was given.
            if (!this.ExistsSetting(name))
            {
                if (defaultValue != null)
                {
                    Log.Info("Protected setting [\""+name+"\"] not found. Returning default value.");
                    return defaultValue;
                }
                else
                {
                    throw new ArgumentNullException("Key " + name + " not found and no defaultValue available.");
                }
            }

            try
            {
                string protectedData = this.GetString(name, null);

#pragma warning disable CA1416
                // Expects Base64 text of bytes protected by Windows DPAPI for the current user
                // with the same entropy. CA1416 is the analyzer warning for this Windows-only API.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedData), this.additionalEntropy, DataProtectionScope.CurrentUser));
#pragma warning restore CA1416
            }
            catch (Exception ex)
            {
                if (defaultValue != null)
                {
                    Log.Error("Could not get protected setting returning default value. key=\"" + name + "\";", exception: ex);
                    return defaultValue;
                }
                else{
                    // A bare throw rethrows the original exception with its stack intact.
                    throw;
                }
            }
        }

        //----------------------------------------------------------------------------------------------------
        public string GetProtectedSettingSlim(string name, string defaultValue = null, bool base64Encoding = true)
        {
            // Same missing-name rule as GetProtectedSetting: return the default, or throw when
            // there is none.
            if (!this.ExistsSetting(name))
            {
                if (defaultValue != null)
                {
                    Log.Info("Setting [\"" + name + "\"] not found. Returning default value.");
                    return defaultValue;
                }
                else
                {
                    throw new ArgumentNullException("Key " + name + " not found and no defaultValue available.");
                }
            }

            try
            {
                string protectedData = this.GetString(name, null);
                if (base64Encoding){
                    // With base64Encoding the stored text is Base64, as written by
                    // SaveProtectedSettingSlim. Otherwise the raw text is XORed back character
                    // data by character data through CryptDecrypt.
                    return this.Decrypt(protectedData);
                }
                return this.CryptDecrypt(protectedData);
            }
            catch (Exception ex)
            {
                Log.Error("Could not get protected setting. key=" + name + ";", exception: ex);
                // Unlike GetProtectedSetting, a decoding failure never throws here and may return
                // null when no default was given.
                return defaultValue;
            }
        }
        #region Setting and loading functions

        //----------------------------------------------------------------------------------------------------
        public void SaveProtectedSettingSlim(string name, string data)
        {
            try
            {
                // Logging is turned off so the stored value does not appear in the debug log.
                // SetValue reloads the cache afterwards, so the value is readable at once.
                this.SetValue(name, this.Crypt(data), false);
            }
            catch (Exception ex)
            {
                Log.Error("Could not generate protected setting.", exception: ex);
            }
        }

        //----------------------------------------------------------------------------------------------------
        private string CryptDecrypt(string s)
        {
            // XORing with the same byte twice restores the input, so this one method both encodes
            // and decodes strings stored without Base64.
            string ret = "";
            var encodedBytes = Encoding.Unicode.GetBytes(s).ToList();
            var encrypted = new List<byte>();
            encodedBytes.ForEach(by => encrypted.Add((byte)(by ^ 0xAA)));
            Encoding.Unicode.GetChars(encrypted.ToArray()).ToList().ForEach(e => {
                ret = $"{ret}{e}";
            });
            return ret;
        }

        //----------------------------------------------------------------------------------------------------
        private string Crypt(string s)
        {
            // Example: "A" is 0x41 0x00 in UTF-16LE, which XORs to 0xEB 0xAA and is stored as the
            // Base64 text "66o=".
            var encodedBytes = Encoding.Unicode.GetBytes(s).ToList();
            var encrypted = new List<byte>();
            encodedBytes.ForEach(by => encrypted.Add((byte)(by ^ 0xAA)));
            return Convert.ToBase64String(encrypted.ToArray());
        }

        //----------------------------------------------------------------------------------------------------
        private string Decrypt(string s)
        {
            // Inverse of Crypt: it decodes the Base64, XORs each byte back, and reads the bytes as
            // UTF-16LE. Invalid Base64 throws FormatException, which GetProtectedSettingSlim
            // catches.
            var unencodedBytes = Convert.FromBase64String(s).ToList();
            var encrypted = new List<byte>();
            unencodedBytes.ForEach(by => encrypted.Add((byte)(by ^ 0xAA)));
            return Encoding.Unicode.GetString(encrypted.ToArray());
        }
        #endregion
        #endregion

        #region Private methods 
        //----------------------------------------------------------------------------------------------------
        private string GetValue(string name)
        {
            SETTING setting = this.GetSetting(name);
            // A server value overrides the setting's own value, and a server default applies only
            // when both are null.
            if (setting.SERVERVALUE != null) return setting.SERVERVALUE;
            if (setting.VALUE != null) return setting.VALUE;
            return setting.SERVERDEFAULT;
        }

        //----------------------------------------------------------------------------------------------------
        public void SetServerValue(string name, string value)
        {
            bool isDefault = false;
            // A name such as "timeoutdefault" targets the server default of "timeout". The check
            // is case-sensitive, so "TimeoutDefault" is not stripped. The 7 removed characters are
            // the length of "default".
            if (name.EndsWith("default") && name != "default")
            {
                isDefault = true;
                name = name.Substring(0, name.Length - 7);
            }
            name = name.ToLower();
            var setting = SETTING.SelectBy(AppDb.Instance.DB, name: name.ToLower()).FirstOrDefault();
            if (setting != null){
                if (isDefault){
                    setting.SERVERDEFAULT = value;
                }
                else{
                    setting.SERVERVALUE = value;
                }
                // Marking the row valid makes it eligible for the cache on the next reload, which
                // this method does not trigger itself.
                setting.VALID = 1;
                QueryResult res = setting.Update(AppDb.Instance.DB);
                if (!res.Success){
                    Log.Error($"Error updating setting [{(isDefault ? "Serverdefault" : "ServerValue")}]: name=\"{name}\"; value=\"{value.ToString()}\";", exception: res.Exception);
                }       
            }
            else{
                setting = new SETTING
                {
                    NAME = name
                };
                if (isDefault)
                {
                    setting.SERVERDEFAULT = value;
                }
                else
                {
                    setting.SERVERVALUE = value;
                }
                // A row created here has no own value, so GetValue falls back to the server
                // default when only that was set.
                setting.VALUE = null;
                QueryResult res = setting.Insert(AppDb.Instance.DB);
                if (!res.Success){
                    Log.Error($"Error inserting setting [{(isDefault ? "Serverdefault" : "ServerValue")}]: name=\"{name}\"; value=\"{value.ToString()}\";", exception: res.Exception);
                }
            }
        }

        //----------------------------------------------------------------------------------------------------
        public bool IsLockedValue(string name)
        {
            // A setting counts as locked when it has a server value, because GetValue then ignores
            // the row's own VALUE.
            return ExistsSetting(name) && GetSetting(name).SERVERVALUE != null;
        }

        //----------------------------------------------------------------------------------------------------
        public void ResetServerSettings()
        {
            var l = SETTING.SelectBy(AppDb.Instance.DB, valid: 1);
            foreach (var s in l)
            {
                s.SERVERDEFAULT = null;
                s.SERVERVALUE = null;
                // Rows with a non-blank own value are kept with their server fields cleared. Rows
                // that held only server data are deleted. Results of Update and Delete are not
                // checked, and the cache is not reloaded.
                if (!string.IsNullOrWhiteSpace(s.VALUE))
                {
                    s.Update(AppDb.Instance.DB);
                }
                else
                {
                    s.Delete(AppDb.Instance.DB);
                }
            }
        }

        //----------------------------------------------------------------------------------------------------
        public void ReloadSettings()
        {
            this.settings = SETTING.SelectBy(AppDb.Instance.DB, valid: 1);
        }

        //----------------------------------------------------------------------------------------------------
        private bool ExistsSetting(string name)
        {
            // Only valid rows in the cache are searched. The name is lowercased, while stored
            // names are compared exactly as they are.
            return this.settings.FirstOrDefault(s => s.NAME == name.ToLower()) != null;
        }

        //----------------------------------------------------------------------------------------------------
        private SETTING GetSetting(string name, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
        {
            name = name.ToLower();
            var setting = this.settings.FirstOrDefault(s => s.NAME == name);
            if (setting == null)
            {
                var exception = new KeyNotFoundException($"\"{name}\" is no known setting");
                Log.Error(caller + ": Could not read value \"" + name + "\". Setting does not exist.", exception: exception);
                // The same exception object that was logged is thrown, so callers without a
                // default see KeyNotFoundException for unknown names.
                throw exception;
            }
            return setting;
        }

        #endregion

    }
}
