using System.Data;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Serialization;
using System.Xml;

namespace WPFSklad.Services;

/// <summary>
/// Uploads a DataSet to the report server's render-session endpoint and returns
/// the render URL ready to load into a WebView2. The DataSet is serialised to XML
/// and sent inside a JSON request together with the template file name.
/// </summary>
public class ReportServerClient
{
    private readonly HttpClient _http;

    public ReportServerClient(HttpClient http, Microsoft.Extensions.Configuration.IConfiguration cfg)
    {
        _http = http;
        // A missing key fails construction, before any request is made.
        var baseUrl = cfg["ReportServer:BaseUrl"]
                      ?? throw new InvalidOperationException("Missing ReportServer:BaseUrl in appsettings");
        // Forces exactly one trailing slash so the relative "api/reports/sessions" is appended to
        // any base path instead of replacing its last segment.
        _http.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/");
    }

    /// <summary>
    /// Serialises <paramref name="data"/> to XML and POSTs it to the report server.
    /// Returns the absolute render URL the caller should feed into WebView2.Source.
    /// </summary>
    public async Task<Uri> CreateSessionAsync(string templateFileName, DataSet data, CancellationToken ct = default)
    {
        var sb = new StringBuilder();
        using (var writer = XmlWriter.Create(sb, new XmlWriterSettings
        {
            Indent = false,
            Encoding = Encoding.UTF8,
            OmitXmlDeclaration = false,
        }))
        {
            // Writes every table of the DataSet together with its inline schema.
            data.WriteXml(writer, XmlWriteMode.WriteSchema);
        }

        var payload = new ReportSessionRequest
        {
            Template = templateFileName,
            DataXml = sb.ToString(),
        };

        using var resp = await _http.PostAsJsonAsync("api/reports/sessions", payload, ct);
        if (!resp.IsSuccessStatusCode)
        {
            // The server's response body goes into the exception message so the caller can show
            // why the request was refused.
            var body = await resp.Content.ReadAsStringAsync(ct);
            throw new InvalidOperationException($"Report server отказа заявката ({(int)resp.StatusCode}): {body}");
        }

        // A JSON null body is turned into an exception rather than returning a null URL.
        var result = await resp.Content.ReadFromJsonAsync<ReportSessionResponse>(cancellationToken: ct)
                     ?? throw new InvalidOperationException("Празен отговор от report server");
        // RenderUrl must be absolute; this Uri constructor throws on a relative or empty string.
        return new Uri(result.RenderUrl);
    }

    private class ReportSessionRequest
    {
        /// <summary>
        /// These property names are the wire contract with the report server and must match it
        /// exactly.
        /// </summary>
        [JsonPropertyName("template")] public string Template { get; set; } = "";
        [JsonPropertyName("dataXml")] public string DataXml { get; set; } = "";
    }

    private class ReportSessionResponse
    {
        [JsonPropertyName("sessionId")] public Guid SessionId { get; set; }
        [JsonPropertyName("expiresAt")] public DateTime ExpiresAt { get; set; }
        [JsonPropertyName("renderUrl")] public string RenderUrl { get; set; } = "";
    }
}
