// The in-memory data of the hub stand-in: users (made on first sign-in), the tokens that the
// sign-in stand-in issued, and each user's content, keywords, collections, collection sets, share
// keys, agreement and speech-to-text usage. Callers lock the store around each request.
using System.Security.Cryptography;

namespace HubStandIn;

public record PendingCode(string User, string ClientId, string RedirectUri, string CodeChallenge, string Scope);

public class HubStore
{
    readonly Dictionary<string, User> _users = new();
    readonly Dictionary<string, PendingCode> _codes = new();
    readonly Dictionary<string, string> _accessTokens = new();
    readonly Dictionary<string, string> _refreshTokens = new();
    public readonly Dictionary<string, ShareKey> ShareKeys = new();
    int _lastId;

    public int NextId() => ++_lastId;

    public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    public User GetUser(string name)
    {
        lock (_users)
        {
            if (!_users.TryGetValue(name, out var user))
                _users[name] = user = new User { Name = name, Id = _users.Count + 1, Uid = Guid.NewGuid().ToString() };
            return user;
        }
    }

    public string AddCode(PendingCode code)
    {
        var secret = NewSecret();
        lock (_codes) _codes[secret] = code;
        return secret;
    }

    public PendingCode TakeCode(string code)
    {
        lock (_codes) return code != null && _codes.Remove(code, out var pending) ? pending : null;
    }

    public string IssueAccessToken(string user) => Issue(_accessTokens, user);

    public string IssueRefreshToken(string user) => Issue(_refreshTokens, user);

    static string Issue(Dictionary<string, string> tokens, string user)
    {
        var token = NewSecret();
        lock (tokens) tokens[token] = user;
        return token;
    }

    /// <summary>
    /// Refuses the user's refresh tokens from now on, as the sign-in service does once a sign-in is
    /// revoked.
    /// </summary>
    public void RevokeRefreshTokens(string user)
    {
        lock (_refreshTokens)
            foreach (var token in _refreshTokens.Where(t => t.Value == user).Select(t => t.Key).ToList())
                _refreshTokens.Remove(token);
    }

    public string UserOfRefreshToken(string token)
    {
        lock (_refreshTokens) return token != null && _refreshTokens.TryGetValue(token, out var user) ? user : null;
    }

    /// <summary>
    /// The user of a bearer token ("Bearer x" or the bare token), null for one this stand-in did
    /// not issue.
    /// </summary>
    public User UserOfAccessToken(string token)
    {
        token = token?.StartsWith("Bearer ") == true ? token.Substring(7) : token;
        string name;
        lock (_accessTokens)
            if (string.IsNullOrEmpty(token) || !_accessTokens.TryGetValue(token, out name))
                return null;
        return GetUser(name);
    }
}

public class User
{
    public string Name;
    public int Id;
    public string Uid;
    public readonly Plan Plan = new();
    public readonly Dictionary<int, Content> Contents = new();
    public readonly Dictionary<int, Keyword> Keywords = new();
    public readonly Dictionary<int, Collection> Collections = new();
    public readonly Dictionary<int, CollectionSet> CollectionSets = new();
    public Agreement Agreement;
    public long SttBytes;
}

/// <summary>
/// The plan every user of the stand-in has, and the limitations that follow from it.
/// </summary>
public class Plan
{
    public int Id = 1;
    public string Name = "Free";
    public int ContentCategory = 1; // Media
    public int SpaceGB = 2;
    public int SttMaxSecond = 10;
    public int TtsMaxCharacter = 5000;
    public int StockMaxDownload = 10;
    public int StockMaxResolution = 1080;
}

public class Content
{
    public int Id;
    public string Name, MimeType;
    public int Type;
    public long DeclaredLength;
    public MemoryStream Data = new();
    public bool Finalized;
    public DateTime Creation, Session, Upload, Import, ContentSync, DataSync;
    public readonly List<KeyValuePair<string, string>> MetaData = new();
    public readonly HashSet<int> Keywords = new();
    public byte[] Thumb;
    public string ThumbVersion;
}

public record Keyword(int Id, string Name);

public record Entry(int ContentId, string NameAlias, double ClipStart, double ClipEnd);

/// <summary>
/// What collections and collection sets have alike.
/// </summary>
public abstract class Folder
{
    public int Id;
    public string Name;
    public DateTime Created, Changed;
}

public class Collection : Folder
{
    public readonly List<Entry> Entries = new();
}

public class CollectionSet : Folder
{
    public readonly List<int> Collections = new();
    public readonly List<int> ChildSets = new();
}

public record ShareKey(User User, int ContentId, DateTime? Expires);

public record Agreement(string Id, bool Confirmed, string AgreementTextId, DateTime Created);
