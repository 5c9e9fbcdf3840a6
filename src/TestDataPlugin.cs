using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager
{
    /// <summary>
    /// Plugin Validator class.
    /// </summary>
    public class TestDataPlugin
    {
        #region Classes
        /// <summary>
        /// Validation request to the server.
        /// </summary>
        public class ValidationRequest
        {
            /// <summary>
            /// Gets or sets the product system name.
            /// </summary>
            public string ProductSysName { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the store URL.
            /// </summary>
            public string StoreUrl { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the serial number.
            /// </summary>
            public string SerialNumber { get; set; } = string.Empty;
        }

        /// <summary>
        /// Validation response from the server.
        /// </summary>
        public class ValidationResponse
        {
            /// <summary>
            /// Gets or sets the timestamp from the server.
            /// </summary>
            public DateTime Timestamp { get; set; }

            /// <summary>
            /// Gets or sets the signature from the server.
            /// </summary>
            public string Signature { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the public key from the server.
            /// </summary>
            public string PublicKey { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets whether validation was successful.
            /// </summary>
            public bool Success { get; set; }
        }

        /// <summary>
        /// Error response from the server.
        /// </summary>
        public class ValidationError
        {
            /// <summary>
            /// Gets or sets whether operation was successful (always false for errors).
            /// </summary>
            public bool Success { get; set; }

            /// <summary>
            /// Gets or sets the error message.
            /// </summary>
            public string Error { get; set; } = string.Empty;
        }

        /// <summary>
        /// Proof file stored locally.
        /// </summary>
        public class ProofFile
        {
            /// <summary>
            /// Gets or sets the timestamp.
            /// </summary>
            public DateTime Timestamp { get; set; }

            /// <summary>
            /// Gets or sets the signature.
            /// </summary>
            public string Signature { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the public key.
            /// </summary>
            public string PublicKey { get; set; } = string.Empty;
        }
        #endregion Classes

        #region Private fields
        private readonly string _serverBaseUrl = "https://www.vendor.example";
        private readonly string _proofFileName = "license.key";

        private readonly Nop.Core.Infrastructure.INopFileProvider _fileProvider;
        private readonly Nop.Services.Configuration.ISettingService _settingService;
        private readonly Nop.Services.Stores.IStoreService _storeService;
        private readonly Nop.Core.IWebHelper _webHelper;
        private readonly Nop.Services.Localization.ILocalizationService _localizationService;
        private readonly System.Net.Http.IHttpClientFactory _httpClientFactory;
        private readonly Nop.Services.Logging.ILogger _logger;
        private System.Collections.Generic.IList<string> _errors;

        private LicenseStatus? _licenseStatus = null;
        private string? _storeUrl = null;
        private DateTime? _trialPeriodEnd = null;

        private static LicenseStatus? _cachedLicenseStatus = null;
        private static string? _cachedStoreUrl = null;
        private static DateTime? _cachedTrialPeriodEnd = null;
        private static readonly SemaphoreSlim _cacheLock = new SemaphoreSlim(1, 1);

        private const long TRIAL_SECRET_KEY = 5726579554595806591L;
        private const int TRIAL_TOTAL_DAYS = 30;

        private System.Text.StringBuilder _debug;
        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TestDataPlugin"/> class.
        /// </summary>
        /// <param name="settingService">Setting service.</param>
        /// <param name="storeService">Store service.</param>
        /// <param name="webHelper">Web helper.</param>
        /// <param name="localizationService">Localization service.</param>
        /// <param name="fileProvider">File provider.</param>
        /// <param name="httpClientFactory">HTTP client factory.</param>
        /// <param name="logger">Logger.</param>
        public TestDataPlugin(Nop.Services.Configuration.ISettingService settingService,
            Nop.Services.Stores.IStoreService storeService,
            Nop.Core.IWebHelper webHelper,
            Nop.Services.Localization.ILocalizationService localizationService,
            Nop.Core.Infrastructure.INopFileProvider fileProvider,
            System.Net.Http.IHttpClientFactory httpClientFactory,
            Nop.Services.Logging.ILogger logger)
        {
            this._settingService = settingService;
            this._storeService = storeService;
            this._webHelper = webHelper;
            this._localizationService = localizationService;
            this._fileProvider = fileProvider;
            this._httpClientFactory = httpClientFactory;
            this._logger = logger;
            this._errors = new List<string>();
            this._debug = new System.Text.StringBuilder();
        }

        /// <summary>
        /// Parameterless constructor that resolves the dependencies from the engine context.
        /// </summary>
        [Obsolete("Use the DI constructor; kept for plugins without a NopStartup registration")]
        public TestDataPlugin()
            : this(Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Services.Configuration.ISettingService>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Services.Stores.IStoreService>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Core.IWebHelper>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Services.Localization.ILocalizationService>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<System.Net.Http.IHttpClientFactory>(),
                   Nop.Core.Infrastructure.EngineContext.Current.Resolve<Nop.Services.Logging.ILogger>())
        {
        }

        #endregion Constructors

        #region Private Methods
        // check the signature locally
        private bool VerifySignatureLocally(ProofFile proofFile, string serialnumber)
        {
            try
            {
                string timestampString = serialnumber + '|' + proofFile.Timestamp.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

                using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create())
                {
                    // import public key
                    rsa.ImportFromPem(proofFile.PublicKey.AsSpan());

                    // decode signature
                    byte[] signatureBytes = Convert.FromBase64String(proofFile.Signature);

                    // decode timestamp string
                    byte[] timestampBytes = System.Text.Encoding.UTF8.GetBytes(timestampString);

                    // check signature
                    bool isValid = rsa.VerifyData(timestampBytes, signatureBytes,
                        System.Security.Cryptography.HashAlgorithmName.SHA256,
                        System.Security.Cryptography.RSASignaturePadding.Pkcs1);

                    return isValid;
                }
            }
            catch (Exception ex)
            {
                _errors.Add("Error during signature verification: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Validates a serial number against the URLs of all stores and,
        /// if none matches, against the host of the current request.
        /// </summary>
        /// <param name="serialnumber">The serial number to be validated.</param>
        /// <returns>The updated license status of the serial number.</returns>
        private async Task<LicenseStatus> ValidateSerialNumberAsync(string serialnumber)
        {
            _debug.AppendLine("ValidateSerialNumber:");
            const string licncetypeSingle = "41";
            const string licncetypeMulti = "87";
            const short addDay = 36;
            const short subMonth = 32;
            const short subYear = 4136;
            const int yearOfLicense = 1;

            string serial = serialnumber.Trim();
            string storeUrl = "";
            string prefix = "";
            LicenseStatus licenseStatus = LicenseStatus.Unregistered;
            var stores = await _storeService.GetAllStoresAsync();

            if (serial.StartsWith("22") && serial.Length >= 12)
            {
                string licencetype = serial[10..12];

                if (licencetype.Equals(licncetypeSingle) || licencetype.Equals(licncetypeMulti))
                {
                    bool isBadDate = false;
                    int day = 0;
                    int month = 0;
                    int year = 0;

                    if (!int.TryParse(serial[2..4], out day) ||
                        !int.TryParse(serial[4..6], out month) ||
                        !int.TryParse(serial[6..10], out year))
                    {
                        _debug.AppendLine("   - wrong serial number (date 1).");
                        var message = "Wrong serial number (date 1).";
                        _errors.Add(message);
                        isBadDate = true;
                        licenseStatus = LicenseStatus.BadSerialNumber;
                    }
                    if (!isBadDate && (day == 0 || month == 0 || year == 0))
                    {
                        _debug.AppendLine("   - wrong serial number (date 2).");
                        licenseStatus = LicenseStatus.BadSerialNumber;
                        isBadDate = true;
                    }

                    if (!isBadDate)
                    {
                        day -= addDay;
                        month -= subMonth;
                        year -= subYear;

                        DateTime? purchasedate = null;
                        try
                        {
                            purchasedate = new DateTime(year, month, day);
                        }
                        catch
                        {
                            purchasedate = null;
                            _debug.AppendLine("   - wrong serial number (date 3).");
                            var message = "Wrong serial number (date 3).";
                            _errors.Add(message);
                            licenseStatus = LicenseStatus.BadSerialNumber;
                            isBadDate = true;
                        }
                        if (purchasedate == null)
                        {
                            isBadDate = true;
                        }

                        if (!isBadDate)
                        {
                            // check release date
                            DateTime expireDate = purchasedate!.Value;
                            expireDate = expireDate.AddYears(yearOfLicense);
                            if (expireDate.AddDays(2) < PluginLog.NopCommerceReleaseDate)
                            {
                                // if a serial is for an older version of the plugin
                                _debug.AppendLine("  Expired");
                                licenseStatus = LicenseStatus.Expired;
                            }
                            else
                            {
                                // multi domains license
                                if (licencetype.Equals(licncetypeMulti))
                                {
                                    _debug.AppendLine("  Multi domains");
                                    licenseStatus = LicenseStatus.Registered;
                                    Nop.Core.Domain.Stores.Store? defaultStore = stores.FirstOrDefault();
                                    if (defaultStore != null)
                                    {
                                        _debug.AppendLine("  this._storeUrl='" + defaultStore.Url + "'");
                                        if (!string.IsNullOrWhiteSpace(defaultStore.Url))
                                        {
                                            _storeUrl = defaultStore.Url;
                                            return licenseStatus;
                                        }
                                    }
                                }

                                serial = serial.Substring(12);

                                expireDate = purchasedate!.Value;
                                // check serial with expiration date
                                prefix = expireDate.ToString("ddMMyyyy", new System.Globalization.CultureInfo("en-US"));
                            }
                        }
                    }
                }
            }

            _debug.AppendLine("  try to check all stores in multistore");
            // check all stores
            foreach (var s in stores)
            {
                if (string.IsNullOrWhiteSpace(s.Url))
                {
                    continue;
                }
                _debug.AppendLine("  storeUrl=" + s.Url);
                _storeUrl = PrepareData(s.Url);
                _debug.AppendLine("     preparedUrl=" + _storeUrl + ", serial=" + serial + ", prefix=" + prefix);
                if (VernamCipherAll(_storeUrl.ToCharArray(), serial, prefix))
                {
                    _debug.AppendLine("     LicenseStatus.Registered");
                    licenseStatus = LicenseStatus.Registered;
                    _debug.AppendLine("     - registered");
                    break;
                }
                _debug.AppendLine("     - wrong serial number");
            }

            if (licenseStatus != LicenseStatus.Registered)
            {
                _debug.AppendLine("  try to get URL from the request");
                storeUrl = _webHelper.GetStoreHost(false);
                _storeUrl = PrepareData(storeUrl);
                if (VernamCipherAll(_storeUrl.ToCharArray(), serial, prefix))
                    licenseStatus = LicenseStatus.Registered;
            }

            return licenseStatus;
        }

        /// <summary>
        /// Trims the store URL.
        /// </summary>
        /// <param name="storeUrl">The store URL to be trimmed.</param>
        /// <returns>The trimmed URL.</returns>
        private string PrepareData(string storeUrl)
        {
            if (string.IsNullOrWhiteSpace(storeUrl))
                return "test.com";
            storeUrl = storeUrl.Trim().ToLower();
            if (storeUrl.StartsWith("/"))
                storeUrl = storeUrl.Substring(1);
            storeUrl = storeUrl.Replace("http://", "").Replace("https://", "");
            if (storeUrl.EndsWith("/"))
                storeUrl = storeUrl.Substring(0, storeUrl.Length - 1);
            if (storeUrl.StartsWith("www."))
                storeUrl = storeUrl[4..storeUrl.Length];
            if (storeUrl.StartsWith("dev."))
                storeUrl = storeUrl[4..storeUrl.Length];
            if (storeUrl.StartsWith("uat."))
                storeUrl = storeUrl[4..storeUrl.Length];
            if (storeUrl != "test.com" && storeUrl.StartsWith("test."))
                storeUrl = storeUrl[5..storeUrl.Length];
            if (storeUrl.StartsWith("staging."))
                storeUrl = storeUrl[8..storeUrl.Length];
            if (storeUrl.Contains(":"))
                storeUrl = storeUrl.Substring(0, storeUrl.IndexOf(":"));
            if (storeUrl.Contains("/"))
                storeUrl = storeUrl.Substring(0, storeUrl.IndexOf("/"));
            if (storeUrl.Contains("/"))
            {
                int lastSlashIndex = storeUrl.LastIndexOf('/');
                string afterSlash = storeUrl[(lastSlashIndex + 1)..];
                if (afterSlash.Length == 2)
                    storeUrl = storeUrl[..lastSlashIndex];

                if (storeUrl.EndsWith("/"))
                    storeUrl = storeUrl.Substring(0, storeUrl.Length - 1);
            }
            if (string.IsNullOrEmpty(storeUrl))
                storeUrl = "test.com";
            return storeUrl.Trim();
        }

        /// <summary>
        /// Vernam cipher.
        /// </summary>
        /// <param name="str">The message to be encrypted/decrypted.</param>
        /// <param name="key">The secret key.</param>
        /// <returns>Encrypted/decrypted message.</returns>
        private string VernamCipher(char[] str, char[] key)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string t;
            for (short i = 0; i < str.Length; i++)
            {
                if (i < key.Length)
                    t = ((str[i]) ^ (key[i])).ToString();
                else
                    t = ((str[i]) ^ 70).ToString();
                sb.Append(t.Last());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Vernam cipher all possible keys for serial number.
        /// </summary>
        /// <param name="str">The message to be encrypted/decrypted.</param>
        /// <param name="serial">The secret key.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>True if encrypted/decrypted message is equal to serial number.</returns>
        private bool VernamCipherAll(char[] str, string serial, string prefix)
        {
            if (VernamCipher(str, (prefix + PluginLog.SystemName2).ToCharArray())
                .Equals(serial, StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (VernamCipher(str, (prefix + PluginLog.SystemName2All).ToCharArray())
                .Equals(serial, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Deletes the proof file if it exists.
        /// </summary>
        private void DeleteProofFile()
        {
            _errors.Clear();
            string filePath = GetProofFilePath();

            try
            {
                if (_fileProvider.FileExists(filePath))
                    _fileProvider.DeleteFile(filePath);
            }
            catch (Exception ex)
            {
                _errors.Add("Error deleting a proof file '" + filePath + "'. " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the path to the proof file.
        /// </summary>
        private string GetProofFilePath()
        {
            return _fileProvider.MapPath(PluginLog.Folder + _proofFileName);
        }

        /// <summary>
        /// Loads a proof file from the local disk.
        /// If a proof is missing or damaged, generate a new proof from the server.
        /// </summary>
        /// <param name="serialnumber">Serial number for verification.</param>
        /// <param name="timeoutSeconds">HTTP request timeout in seconds.</param>
        /// <returns>Loaded proof file (or null).</returns>
        private async Task<(ProofFile? proofFile, bool fromFile)> LoadProofFromFileAsync(string serialnumber, int timeoutSeconds)
        {
            // check for proof file
            string proofFilePath = GetProofFilePath();
            _debug.AppendLine("LoadProofFromFil proofFilePath=" + proofFilePath);
            if (_fileProvider.FileExists(proofFilePath))
            {
                _debug.AppendLine("  File exists");
                try
                {
                    string json = await _fileProvider.ReadAllTextAsync(proofFilePath, System.Text.Encoding.UTF8);
                    return (Newtonsoft.Json.JsonConvert.DeserializeObject<ProofFile>(json), true);
                }
                catch (Exception ex)
                {
                    _debug.AppendLine("  Error: " + ex.Message);
                    _errors.Add("Error loading proof file '" + proofFilePath + "': " + ex.Message);
                }
            }

            // We don't have a proof, generate it
            _debug.AppendLine("  try to load from our site");
            try
            {
                var httpClient = _httpClientFactory.CreateClient(Nop.Core.Http.NopHttpDefaults.DefaultHttpClient);
                httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);

                var request = new ValidationRequest
                {
                    SerialNumber = serialnumber,
                    StoreUrl = _storeUrl!,
                    ProductSysName = PluginLog.SystemName2
                };

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var content = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");

                _debug.AppendLine("  POST to url='" + _serverBaseUrl + "/licenses/generateproof'");
                _debug.AppendLine("  json='" + json + "'");
                var response = await httpClient.PostAsync(_serverBaseUrl + "/licenses/generateproof", content);
                _debug.AppendLine($"  response.IsSuccessStatusCode='{response.IsSuccessStatusCode}'");
                if (!response.IsSuccessStatusCode)
                {
                    string errorContent = await response.Content.ReadAsStringAsync();
                    _debug.AppendLine("  errorContent='" + errorContent + "'");
                    ValidationError errorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ValidationError>(errorContent);
                    _errors.Add($"Error loading proof. Server request failed: {response.StatusCode}, {errorResponse?.Error}");
                    return (null, false);
                }

                string responseJson = await response.Content.ReadAsStringAsync();
                _debug.AppendLine("  responseJson='" + responseJson + "'");
                ValidationResponse validationResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ValidationResponse>(responseJson);
                if (validationResponse?.Success != true)
                {
                    _debug.AppendLine("  server doesn't validate the license");
                    _errors.Add("Error loading proof. Server returned unsuccessful response. " + responseJson);
                    return (null, false);
                }

                var proofFile = new ProofFile
                {
                    Signature = validationResponse.Signature,
                    PublicKey = validationResponse.PublicKey,
                    Timestamp = validationResponse.Timestamp
                };

                string proofJson = Newtonsoft.Json.JsonConvert.SerializeObject(proofFile, Newtonsoft.Json.Formatting.Indented);
                await _fileProvider.WriteAllTextAsync(proofFilePath, proofJson, System.Text.Encoding.UTF8);
                _debug.AppendLine("  proof file='" + proofJson + "'");
                return (proofFile, false);
            }
            catch (Exception ex)
            {
                _debug.AppendLine("Error loading proof. " + ex.Message);
                _errors.Add("Error generating proof. " + ex.Message);
                return (null, false);
            }
        }

        /// <summary>
        /// Encode trial start date to hide it from customer's eyes.
        /// </summary>
        /// <param name="date">Date to be encoded.</param>
        /// <returns>Encoded date as a constructed string.</returns>
        private string EncodeTrialDate(DateTime date)
        {
            long ticks = date.Ticks;
            long encodedTicks = ticks ^ TRIAL_SECRET_KEY;
            byte[] bytes = BitConverter.GetBytes(encodedTicks);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Decode trial start date from hidded string.
        /// </summary>
        /// <param name="encodedValue">Encoded date as a constructed string.</param>
        /// <returns>Decoded date.</returns>
        private DateTime? DecodeTrialDate(string encodedValue)
        {
            if (string.IsNullOrEmpty(encodedValue))
                return null;
            try
            {
                byte[] bytes = Convert.FromBase64String(encodedValue);
                long encodedTicks = BitConverter.ToInt64(bytes, 0);
                long ticks = encodedTicks ^ TRIAL_SECRET_KEY;
                return new DateTime(ticks);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the trial key used for settings.
        /// </summary>
        private string GetTrialKey()
        {
            return PluginLog.SystemName3.Replace(".SerialNumber", ".TrialHash");
        }

        /// <summary>
        /// Validate trial period.
        /// </summary>
        private async Task ValidateTrialPeriodAsync()
        {
            string trialKey = GetTrialKey();
            string? trialStartDateUtcStr = await _settingService.GetSettingByKeyAsync<string>(trialKey, null, 0, false);
            DateTime? trialStartDateUtc = DecodeTrialDate(trialStartDateUtcStr!);
            if (trialStartDateUtc == null)
            {
                trialStartDateUtc = DateTime.UtcNow;
                string encodedDate = EncodeTrialDate(trialStartDateUtc.Value);
                await _settingService.SetSettingAsync(trialKey, encodedDate);
            }

            double trialDays = (DateTime.UtcNow - trialStartDateUtc.Value).TotalDays;
            _trialPeriodEnd = trialStartDateUtc.Value.AddDays(TRIAL_TOTAL_DAYS);
            if (trialDays > TRIAL_TOTAL_DAYS)
            {
                _licenseStatus = LicenseStatus.TrialExpired;
            }
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Gets the license status of the plugin.
        /// </summary>
        /// <returns>The license status of the plugin.</returns>
        public async Task<LicenseStatus> GetLicenseStatusAsync()
        {
            if (_licenseStatus.HasValue)
                return _licenseStatus.Value;

            LicenseStatus? cachedStatus = _cachedLicenseStatus;
            if (cachedStatus.HasValue)
            {
                _licenseStatus = cachedStatus;
                _storeUrl = _cachedStoreUrl;
                _trialPeriodEnd = _cachedTrialPeriodEnd;
                return cachedStatus.Value;
            }

            await _cacheLock.WaitAsync();
            try
            {
                // double-check: another thread may have populated the cache
                // while we were waiting for the lock
                cachedStatus = _cachedLicenseStatus;
                if (cachedStatus.HasValue)
                {
                    _licenseStatus = cachedStatus;
                    _storeUrl = _cachedStoreUrl;
                    _trialPeriodEnd = _cachedTrialPeriodEnd;
                    return cachedStatus.Value;
                }

                await DoRefreshCoreAsync();
            }
            finally
            {
                _cacheLock.Release();
            }

            return _licenseStatus!.Value;
        }

        /// <summary>
        /// Gets the store URL.
        /// </summary>
        /// <returns>The store URL as a string.</returns>
        public async Task<string?> GetStoreUrlAsync()
        {
            if (!string.IsNullOrWhiteSpace(_storeUrl))
                return _storeUrl;

            string? cachedUrl = _cachedStoreUrl;
            if (cachedUrl != null)
            {
                _storeUrl = cachedUrl;
                _licenseStatus = _cachedLicenseStatus;
                _trialPeriodEnd = _cachedTrialPeriodEnd;
                return cachedUrl;
            }

            await _cacheLock.WaitAsync();
            try
            {
                // double-check: another thread may have populated the cache
                // while we were waiting for the lock
                cachedUrl = _cachedStoreUrl;
                if (cachedUrl != null)
                {
                    _storeUrl = cachedUrl;
                    _licenseStatus = _cachedLicenseStatus;
                    _trialPeriodEnd = _cachedTrialPeriodEnd;
                    return cachedUrl;
                }

                await DoRefreshCoreAsync();
            }
            finally
            {
                _cacheLock.Release();
            }

            return _storeUrl;
        }

        /// <summary>
        /// Check if there are errors during license operations.
        /// </summary>
        /// <returns>True if there is an error(s), false if there is nothing to report.</returns>
        public bool HasErrors()
        {
            return _errors.Any();
        }

        /// <summary>
        /// Gets any error while registering plugin.
        /// </summary>
        /// <returns>A list of errors.</returns>
        public IList<string> GetErrors()
        {
            return _errors;
        }

        /// <summary>
        /// Gets debug messages.
        /// </summary>
        /// <returns>A list of debug messages.</returns>
        public string GetDebug()
        {
            return _debug.ToString();
        }

        /// <summary>
        /// Gets the trial period end date.
        /// </summary>
        /// <returns>The trial period end date as a string (or empty string if not in trial).</returns>
        public string GetTrialPeriodEnd()
        {
            if (!_trialPeriodEnd.HasValue)
                return string.Empty;

            return _trialPeriodEnd.Value.ToString("yyyy-MM-dd");
        }

        private async Task DoRefreshCoreAsync(bool adminInitiated = false)
        {
            bool refreshFailed = false;
            _debug = new System.Text.StringBuilder();

            _licenseStatus = LicenseStatus.Unregistered;
            _trialPeriodEnd = null;
            _storeUrl = "test.com";
            _errors.Clear();

            try
            {
                // Load the serial number
                string serialnumber =
                    await _settingService.GetSettingByKeyAsync<string>(PluginLog.SystemName3,
                                                                 "");
                _debug.AppendLine("RefreshRegister serialnumber=" + serialnumber);

                // The serial number is missing, check the number of days that the plugin has been used.
                if (string.IsNullOrWhiteSpace(serialnumber))
                {
                    await ValidateTrialPeriodAsync();
                    return;
                }
                serialnumber = serialnumber.Trim();

                // Validate the serial number
                _licenseStatus = await ValidateSerialNumberAsync(serialnumber);
                _debug.AppendLine("after ValidateSerialNumber");
                _debug.AppendLine("   - licenseStatus=" + _licenseStatus.ToString());
                _debug.AppendLine("   - storeUrl='" + _storeUrl + "'");

                if (_licenseStatus != LicenseStatus.Registered)
                {
                    // The plugin is being used locally;
                    // The plugin can be used locally without purchasing the plugin
                    if (_storeUrl.StartsWith("localhost"))
                    {
                        _licenseStatus = LicenseStatus.Development;
                        _debug.AppendLine("Development mode");
                        return;
                    }
                }

                // The number is invalid, check the number of days that the plugin has been used.
                if (_licenseStatus != LicenseStatus.Registered)
                {
                    await ValidateTrialPeriodAsync();
                    return;
                }

                // verification
                _debug.AppendLine("before LoadProofFromFile");
                int httpTimeoutSeconds = adminInitiated ? 15 : 5;
                var (proofFile, proofFromFile) = await LoadProofFromFileAsync(serialnumber, httpTimeoutSeconds);

                if (proofFile == null)
                {
                    _debug.AppendLine("proofFile == null");
                    _licenseStatus = LicenseStatus.BadProof;
                    await ValidateTrialPeriodAsync();
                    return;
                }

                bool isValid = VerifySignatureLocally(proofFile, serialnumber);
                _debug.AppendLine($"isValid = {isValid}");

                if (!isValid)
                {
                    if (proofFromFile || adminInitiated)
                    {
                        // remove old proof file
                        _debug.AppendLine("try to remove the old proof file");
                        DeleteProofFile();

                        // try to get a new proof file
                        (proofFile, proofFromFile) = await LoadProofFromFileAsync(serialnumber, httpTimeoutSeconds);
                        if (proofFile == null)
                        {
                            _debug.AppendLine("proofFile == null");
                            _licenseStatus = LicenseStatus.BadProof;
                            await ValidateTrialPeriodAsync();
                            return;
                        }

                        // verification again
                        isValid = VerifySignatureLocally(proofFile, serialnumber);
                        _debug.AppendLine($"isValid = {isValid}");
                    }

                    if (!isValid)
                    {
                        _licenseStatus = LicenseStatus.BadProof;
                        await ValidateTrialPeriodAsync();
                        _errors.Add("Error. Proof file is invalid");
                        return;
                    }
                }

                _licenseStatus = LicenseStatus.Registered;
                _debug.AppendLine("final " + _licenseStatus.ToString());
            }
            catch
            {
                refreshFailed = true;
                throw;
            }
            finally
            {
                if (!refreshFailed)
                {
                    // Populate cache only on success — failed refreshes must not
                    // wipe out previously-valid values set by other threads.
                    _cachedLicenseStatus = _licenseStatus;
                    _cachedStoreUrl = _storeUrl;
                    _cachedTrialPeriodEnd = _trialPeriodEnd;

                    if (_licenseStatus == LicenseStatus.Expired || _licenseStatus == LicenseStatus.TrialExpired)
                    {
                        try
                        {
                            await _logger.WarningAsync("The plugin '" + PluginLog.SystemName + "' was expired.");
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs an online verification that the plugin is registered.
        /// </summary>
        public async Task RefreshRegisterAsync()
        {
            await _cacheLock.WaitAsync();
            try
            {
                await DoRefreshCoreAsync(adminInitiated: true);
            }
            finally
            {
                _cacheLock.Release();
            }
        }

        /// <summary>
        /// Get a message about license status.
        /// </summary>
        /// <returns>Text describing the current status of the license.</returns>
        public async Task<string> GetMessageAboutLicenceAsync()
        {
            LicenseStatus licenseStatus = await GetLicenseStatusAsync();
            switch (licenseStatus)
            {
                case LicenseStatus.Registered:
                    return "";
                case LicenseStatus.Expired:
                    return await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.IsExpired");
                case LicenseStatus.Unregistered:
                    return await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.IsNoRegisted");
                case LicenseStatus.TrialExpired:
                    return "Error. Trial period was expired. Please purchase the plugin or contact our support team at support@vendor.example for assistance.";
                case LicenseStatus.BadSerialNumber:
                    return "Invalid serial number. Please verify it on the plugin's configuration page.";
                case LicenseStatus.BadProof:
                    return "Error. Bad license key file. Open the plugin configure page and reload it.";
                case LicenseStatus.Development:
                    return "The plugin is currently running in development mode (localhost).";
                case LicenseStatus.ContactToSupport:
                    return "Please contact our support team at support@vendor.example for assistance.";
                default:
                    return "Error. Unknow error. Please contact our support team at support@vendor.example for assistance.";
            }
        }

        /// <summary>
        /// Renews the trial period for the plugin.
        /// </summary>
        /// <returns>True if renewal was successful, false otherwise.</returns>
        public async Task<bool> RenewTrialPeriodAsync()
        {
            _debug = new System.Text.StringBuilder();

            _errors.Clear();

            try
            {
                // Get store URL
                var stores = await _storeService.GetAllStoresAsync();
                var store = stores.FirstOrDefault();
                string storeUrl = store?.Url ?? "";
                storeUrl = PrepareData(storeUrl);
                _debug.AppendLine("RenewTrialPeriodAsync storeUrl='" + storeUrl + "'");

                // Get current trial start date
                string trialKey = GetTrialKey();
                var trialStartDateUtcStr = await _settingService.GetSettingByKeyAsync<string>(trialKey, null);
                _debug.AppendLine("  trialKey='" + trialKey + "', trialStartDateUtcStr='" + trialStartDateUtcStr + "'");

                // Send request to server
                var httpClient = _httpClientFactory.CreateClient(Nop.Core.Http.NopHttpDefaults.DefaultHttpClient);
                httpClient.Timeout = TimeSpan.FromSeconds(15);

                var request = new RenewTrialRequest
                {
                    ProductSysName = PluginLog.SystemName2,
                    StoreUrl = storeUrl,
                    TrialStartEncoded = trialStartDateUtcStr ?? ""
                };

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var content = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");

                _debug.AppendLine("  POST to url='" + _serverBaseUrl + "/licenses/renewtrial'");
                _debug.AppendLine("  json='" + json + "'");
                var response = await httpClient.PostAsync(_serverBaseUrl + "/licenses/renewtrial", content);
                _debug.AppendLine($"  response.IsSuccessStatusCode='{response.IsSuccessStatusCode}'");

                if (!response.IsSuccessStatusCode)
                {
                    string errorContent = await response.Content.ReadAsStringAsync();
                    _debug.AppendLine("  errorContent='" + errorContent + "'");
                    var errorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<RenewTrialResponse>(errorContent);
                    _errors.Add($"Error renewing trial: {response.StatusCode}, {errorResponse?.Error}");
                    return false;
                }

                string responseJson = await response.Content.ReadAsStringAsync();
                _debug.AppendLine("  responseJson='" + responseJson + "'");
                var renewResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<RenewTrialResponse>(responseJson);

                if (renewResponse?.Success != true)
                {
                    _debug.AppendLine("  server returned unsuccessful response");
                    _errors.Add("Error renewing trial: " + (renewResponse?.Error ?? responseJson));
                    return false;
                }

                // Update local trial period if server returned a new value
                if (!string.IsNullOrEmpty(renewResponse.TrialStartEncoded))
                {
                    await _settingService.SetSettingAsync(trialKey, renewResponse.TrialStartEncoded);
                    _debug.AppendLine("  updated trial setting with new value");
                }

                // Reset the license status so it is recalculated on the next request
                _licenseStatus = null;
                _cachedLicenseStatus = null;
                _cachedStoreUrl = null;
                _cachedTrialPeriodEnd = null;
                _debug.AppendLine("  RenewTrialPeriodAsync completed successfully");

                return true;
            }
            catch (Exception ex)
            {
                _errors.Add("Error renewing trial: " + ex.Message);
                _debug.AppendLine("  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes a message to the application log about the current license status.
        /// </summary>
        public async Task WriteToLogAsync()
        {
            string message = await GetMessageAboutLicenceAsync();
            await _logger.WarningAsync(message);
        }
        #endregion Public Methods

        /// <summary>
        /// Request to renew trial period.
        /// </summary>
        public class RenewTrialRequest
        {
            /// <summary>
            /// Gets or sets the product system name.
            /// </summary>
            public string ProductSysName { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the store URL.
            /// </summary>
            public string StoreUrl { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the trial start date encoded.
            /// </summary>
            public string TrialStartEncoded { get; set; } = string.Empty;
        }

        /// <summary>
        /// Response for renew trial request.
        /// </summary>
        public class RenewTrialResponse
        {
            /// <summary>
            /// Gets or sets whether operation was successful.
            /// </summary>
            public bool Success { get; set; }

            /// <summary>
            /// Gets or sets the error message.
            /// </summary>
            public string Error { get; set; } = string.Empty;

            /// <summary>
            /// Gets or sets the new trial start date encoded.
            /// </summary>
            public string TrialStartEncoded { get; set; } = string.Empty;
        }
    }
}
