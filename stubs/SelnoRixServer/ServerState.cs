// Stands in for the SelnoRix web platform server: its accounts and the platform's data for each (from users.json), and what it keeps in memory.
namespace SelnoRixServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using SelnoRix.WebPlatform.Services.Contracts.Accounts;
    using SelnoRix.WebPlatform.Services.Contracts.Contacts;
    using SelnoRix.WebPlatform.Services.Contracts.Devices;
    using SelnoRix.WebPlatform.Services.Contracts.FileRelay;
    using SelnoRix.WebPlatform.Services.Contracts.Licenses;
    using SelnoRix.WebPlatform.Services.Contracts.Registration;
    using SelnoRix.WebPlatform.Services.Contracts.ThirdParty;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The users file: token lifetimes, users with their passwords, and the consumer key pairs.
    /// </summary>
    public class UsersFile
    {
        public int AccessTokenSeconds { get; set; } = 3600;
        public int RefreshTokenSeconds { get; set; } = 1209600;
        public List<UserEntry> Users { get; set; } = new List<UserEntry>();
        public List<ClientEntry> Clients { get; set; } = new List<ClientEntry>();

        public static UsersFile Load(string path)
        {
            return JsonConvert.DeserializeObject<UsersFile>(File.ReadAllText(path));
        }
    }

    /// <summary>
    /// A user, and what the platform owns for the user: the account, partners, organizations,
    /// allowed file types, the products and fields that transfers return (any JSON with a
    /// "uniqueId"), SMS maintenance status, and the licences of the user's test agent accounts.
    /// </summary>
    public class UserEntry
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string AccountName { get; set; }
        public AllowedFileTypesContract AllowedFileTypes { get; set; }
        public List<ContactContract> Partners { get; set; } = new List<ContactContract>();
        public List<JohnDeereOrganizationContract> JohnDeereOrganizations { get; set; } = new List<JohnDeereOrganizationContract>();
        public List<JObject> Products { get; set; } = new List<JObject>();
        public List<JObject> Fields { get; set; } = new List<JObject>();
        public List<SmsMaintenanceStatusContract> SmsMaintenanceStatus { get; set; } = new List<SmsMaintenanceStatusContract>();
        public Dictionary<int, List<TestAgentLicenseContract>> TestAgentLicenses { get; set; } = new Dictionary<int, List<TestAgentLicenseContract>>();
    }

    public class ClientEntry
    {
        public string Name { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
    }

    /// <summary>
    /// What a token, an authorization code or a portal session stands for.
    /// </summary>
    public class Grant
    {
        public UserEntry User { get; set; }
        public ClientEntry Client { get; set; }
        public DateTime ExpiresUtc { get; set; }
        public bool IsValid => DateTime.UtcNow < ExpiresUtc;
    }

    public class Registration
    {
        public string UserName { get; set; }
        public SelnoRixMobileRegistrationContract Device { get; set; }
        public DateTime RegisteredUtc { get; set; }
        public MobileHeartbeatContract LastHeartbeat { get; set; }
    }

    /// <summary>
    /// A file in one of the user's file areas (FileRelay, CloudSync, DisplaySync).
    /// </summary>
    public class StoredFile
    {
        public Guid Id { get; set; }
        public string Area { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
        public FileInformationContract Info { get; set; }
    }

    /// <summary>
    /// A resumable upload between BeginUpload and FinalizeUpload: its blocks by offset.
    /// </summary>
    public class PendingUpload
    {
        public string UserName { get; set; }
        public string Area { get; set; }
        public ResumeFileUploadContract Contract { get; set; }
        public ConcurrentDictionary<long, byte[]> Blocks { get; } = new ConcurrentDictionary<long, byte[]>();
    }

    /// <summary>
    /// What the server keeps for one user: files and test agent accounts' licences (starting from
    /// the users file).
    /// </summary>
    public class UserData
    {
        public UserData(UserEntry user)
        {
            Licenses = new ConcurrentDictionary<int, List<TestAgentLicenseContract>>(user.TestAgentLicenses.ToDictionary(a => a.Key, a => a.Value.ToList()));
        }

        public ConcurrentDictionary<Guid, StoredFile> Files { get; } = new ConcurrentDictionary<Guid, StoredFile>();
        public ConcurrentDictionary<int, List<TestAgentLicenseContract>> Licenses { get; }
    }

    /// <summary>
    /// The server's in-memory state; a test reads it from the app's services.
    /// </summary>
    public class ServerState
    {
        private long m_LastRoleEventId;

        public ServerState(UsersFile users)
        {
            Users = users;
        }

        public UsersFile Users { get; }
        public ConcurrentDictionary<string, Grant> AccessTokens { get; } = new ConcurrentDictionary<string, Grant>();
        public ConcurrentDictionary<string, Grant> RefreshTokens { get; } = new ConcurrentDictionary<string, Grant>();
        public ConcurrentDictionary<string, Grant> AuthorizationCodes { get; } = new ConcurrentDictionary<string, Grant>();
        public ConcurrentDictionary<string, Grant> Sessions { get; } = new ConcurrentDictionary<string, Grant>();
        public ConcurrentDictionary<string, DateTime> FormTokens { get; } = new ConcurrentDictionary<string, DateTime>();
        public ConcurrentDictionary<Guid, Registration> Registrations { get; } = new ConcurrentDictionary<Guid, Registration>();
        public ConcurrentQueue<MobileHeartbeatContract> Heartbeats { get; } = new ConcurrentQueue<MobileHeartbeatContract>();
        public ConcurrentDictionary<string, UserData> UserData { get; } = new ConcurrentDictionary<string, UserData>();
        public ConcurrentDictionary<string, PendingUpload> Uploads { get; } = new ConcurrentDictionary<string, PendingUpload>();

        public UserData For(UserEntry user)
        {
            return UserData.GetOrAdd(user.UserName, _ => new UserData(user));
        }

        public long NextRoleEventId()
        {
            return Interlocked.Increment(ref m_LastRoleEventId);
        }

        /// <summary>
        /// The client whose pair the Basic header carries (base64 of ASCII "public:private"), or null.
        /// </summary>
        public ClientEntry FindClient(string authorizationHeader)
        {
            if (authorizationHeader == null || !authorizationHeader.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string pair;
            try
            {
                pair = Encoding.ASCII.GetString(Convert.FromBase64String(authorizationHeader.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }

            var colon = pair.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }

            var publicKey = pair.Substring(0, colon);
            var privateKey = pair.Substring(colon + 1);
            return Users.Clients.FirstOrDefault(c => c.PublicKey == publicKey && c.PrivateKey == privateKey);
        }

        public UserEntry FindUser(string userName, string password)
        {
            return Users.Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        }

        /// <summary>
        /// Stores a new random token for the grant in the given table and returns it.
        /// </summary>
        public static string Issue(ConcurrentDictionary<string, Grant> table, UserEntry user, ClientEntry client, int seconds)
        {
            var token = NewToken();
            table[token] = new Grant { User = user, Client = client, ExpiresUtc = DateTime.UtcNow.AddSeconds(seconds) };
            return token;
        }

        public static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        }

        /// <summary>The user's devices that have sent a heartbeat.</summary>
        public List<Registration> ActiveDevices(string userName)
        {
            return Registrations.Values.Where(r => r.UserName == userName && r.LastHeartbeat != null).ToList();
        }

        /// <summary>
        /// The app's heartbeat carries no UniqueId, only the device fields it registered with: a
        /// given UniqueId is matched, otherwise the user's latest registration with the same fields.
        /// </summary>
        public Registration FindRegistration(string userName, MobileHeartbeatContract heartbeat)
        {
            return Registrations.Values
                .Where(r => r.UserName == userName)
                .Where(r => heartbeat.UniqueId != Guid.Empty
                    ? r.Device.UniqueId == heartbeat.UniqueId
                    : r.Device.Name == heartbeat.Name
                      && r.Device.MobileVersion == heartbeat.MobileVersion
                      && r.Device.DeviceManufacturer == heartbeat.DeviceManufacturer
                      && r.Device.DeviceModel == heartbeat.DeviceModel
                      && r.Device.DeviceVersion == heartbeat.DeviceVersion)
                .OrderByDescending(r => r.RegisteredUtc)
                .FirstOrDefault();
        }
    }
}
