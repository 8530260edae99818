// Stands in for the SelnoRix web platform server: its accounts (from users.json) and what it keeps in memory.
namespace SelnoRixServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using SelnoRix.WebPlatform.Services.Contracts.Devices;
    using SelnoRix.WebPlatform.Services.Contracts.Registration;
    using Newtonsoft.Json;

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

    public class UserEntry
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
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
    /// The server's in-memory state; a test reads it from the app's services.
    /// </summary>
    public class ServerState
    {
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
