/*
 * Base class for the adapter's APIs. It supplies the REST endpoint, signs private requests,
 * decides whether a response is an error and opens the public websocket connection. SignRequest
 * builds HMAC-SHA256 signature headers from the account's key, secret and passphrase, and
 * IsRequestFailed inspects the JSON code field.
 */
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Okex.Misc;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using Newtonsoft.Json.Linq;
using RalroRel;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable VariableHidesOuterVariable
// ReSharper disable NotAccessedField.Local
#pragma warning disable CS0067

namespace Ixvanix.Exchange.Okex;

public abstract class Api : ApiBase
{
    //Constants
    protected static string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_OKEX") ?? "https://www.okx.com";


    //Private
    private readonly Account _account;
    
    
    //Protected
    protected Api(ExchangeBase account) : base(account) => _account = (Account) account;
    
    
    //Property
    protected Account Account => _account;
    
    
    //Methods
    public override void SignRequest(HttpClient client)
    {
        var uri = new Uri(client.Url);
        string body = client.Method == "POST" ? client.Content : string.Empty;
        string timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        // The prehash string joins the timestamp, the method, the path with its query and the
        // body. Only POST requests contribute a body, so a GET of
        // /api/v5/public/instruments?instType=SPOT signs the timestamp, GET and that path alone.
        string preHashSignature = timestamp + client.Method + uri.PathAndQuery + body;
        string signature = CreateSignature(preHashSignature, _account.Secret);

        client.AddRequestHeader("OK-ACCESS-KEY", Account.Key);
        client.AddRequestHeader("OK-ACCESS-SIGN", signature);
        client.AddRequestHeader("OK-ACCESS-TIMESTAMP", timestamp);
        client.AddRequestHeader("OK-ACCESS-PASSPHRASE", Account.Passphrase);
    }
    
    private string CreateSignature(string message, string? secret)
    {
        // A null secret signs with an empty key. The signature is the Base64 of the HMAC-SHA256
        // digest.
        secret = secret ?? string.Empty;
        var encoding = new ASCIIEncoding();
        var keyBytes = encoding.GetBytes(secret);
        var messageBytes = encoding.GetBytes(message);
        using var cryptoProvider = new HMACSHA256(keyBytes);
        return Convert.ToBase64String(cryptoProvider.ComputeHash(messageBytes));
    }

    protected override bool IsRequestFailed(HttpClient client)
    {
        var response = JObject.Parse(client.ResponseText);
        // A response with no code field counts as a success. Otherwise any code other than "0"
        // marks a failure.
        if (!response.ContainsKey("code"))
        {
            return false;
        }
        
        return response["code"]!.ToString() != "0";
    }
    
    protected override Task OpenWebSocketConnection() => WebSocketService.Open(Account, Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_OKEX_WS") ?? "wss://ws.okx.com:8443/ws/v5/public", new(WebSocketMessageHandler.Handle) { CompressionMode = Ixvanix.Models.Enums.WebSocketCompressionMode.Standard });
}
