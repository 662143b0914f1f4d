// Stands in for the B2C sign-in service, which is not rebuilt. The authority is
// https://HOST/tfp/TENANT/POLICY. authorize answers at once with a 302 to the redirect URI, carrying
// a code and the state, for the user named by login_hint (no login_hint: "user"); token redeems
// that code, checking the PKCE verifier, or a refresh token, and issues the bearer tokens that the
// hub stand-in accepts.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace HubStandIn;

static class SignIn
{
    static readonly string[] Reserved = { "openid", "profile", "offline_access" };

    public static void Map(WebApplication app)
    {
        app.MapGet("/tfp/{tenant}/{policy}/oauth2/v2.0/authorize", (HttpContext c, HubStore store) =>
        {
            var q = c.Request.Query;
            string redirect = q["redirect_uri"], clientId = q["client_id"];
            // Any tenant, policy, client ID and redirect URI are accepted here, while the sign-in
            // service refuses ones that are not registered.
            if (q["response_type"] != "code" || string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(clientId))
                return Results.BadRequest("response_type=code, client_id and redirect_uri are required");
            var user = string.IsNullOrEmpty(q["login_hint"]) ? "user" : q["login_hint"].ToString();
            var code = store.AddCode(new PendingCode(user, clientId, redirect, q["code_challenge"], q["scope"]));
            var separator = redirect.Contains('?') ? "&" : "?";
            return Results.Redirect(redirect + separator + "code=" + Uri.EscapeDataString(code) + "&state=" + Uri.EscapeDataString(q["state"].ToString()));
        });

        app.MapPost("/tfp/{tenant}/{policy}/oauth2/v2.0/token", async (HttpContext c, string tenant, string policy, HubStore store) =>
        {
            var form = await c.Request.ReadFormAsync();
            string user, scope;
            switch (form["grant_type"].ToString())
            {
                case "authorization_code":
                    var pending = store.TakeCode(form["code"]);
                    if (pending == null || pending.RedirectUri != form["redirect_uri"] || pending.ClientId != form["client_id"])
                        return Error("invalid_grant", "unknown or used code");
                    if (!string.IsNullOrEmpty(pending.CodeChallenge) && pending.CodeChallenge != Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))))
                        return Error("invalid_grant", "the code verifier does not match the challenge");
                    (user, scope) = (pending.User, pending.Scope);
                    break;
                case "refresh_token":
                    user = store.UserOfRefreshToken(form["refresh_token"]);
                    if (user == null)
                        return Error("invalid_grant", "unknown refresh token");
                    scope = form["scope"];
                    break;
                default:
                    return Error("unsupported_grant_type", "");
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var uid = store.GetUser(user).Uid;
            var utid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(tenant))).ToString();
            // This ID token is unsigned (alg none, empty signature part), while the sign-in
            // service signs its tokens; the tenant ID is a GUID made from the MD5 hash of the
            // tenant name.
            var idToken = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "none", typ = "JWT" })) + "." + Base64Url(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object>
            {
                ["iss"] = $"https://{c.Request.Host}/{utid}/v2.0/", ["sub"] = uid, ["oid"] = uid, ["tid"] = utid, ["aud"] = form["client_id"].ToString(),
                ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600, ["name"] = user, ["preferred_username"] = user, ["tfp"] = policy,
            })) + ".";
            return Results.Json(new Dictionary<string, object>
            {
                ["token_type"] = "Bearer",
                ["scope"] = string.Join(' ', (scope ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(s => !Reserved.Contains(s))),
                ["expires_in"] = 3600,
                ["ext_expires_in"] = 3600,
                ["access_token"] = store.IssueAccessToken(user),
                ["refresh_token"] = store.IssueRefreshToken(user),
                ["id_token"] = idToken,
                ["client_info"] = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { uid, utid })),
            });
        });
    }

    static IResult Error(string error, string description) =>
        Results.Json(new { error, error_description = description }, statusCode: 400);

    static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
