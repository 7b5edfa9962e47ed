// Stand-in for the report server (see Program.cs): render sessions in memory, HTML output.
using System.Collections.Concurrent;
using System.Data;
using System.Net;
using System.Text;

namespace WPFSklad.ReportServer;

public static class ReportServerApp
{
    private record Session(string Template, DataSet Data, DateTime ExpiresAt);

    public record SessionRequest(string? Template, string? DataXml);

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var sessions = new ConcurrentDictionary<Guid, Session>();

        app.MapPost("/api/reports/sessions", (SessionRequest req, HttpRequest http) =>
        {
            if (string.IsNullOrWhiteSpace(req.Template) || string.IsNullOrWhiteSpace(req.DataXml))
                return Results.BadRequest("template and dataXml are required");
            var data = new DataSet();
            try { data.ReadXml(new StringReader(req.DataXml), XmlReadMode.ReadSchema); }
            catch (Exception ex) { return Results.BadRequest("dataXml is not a DataSet: " + ex.Message); }

            var id = Guid.NewGuid();
            var expiresAt = DateTime.UtcNow.AddMinutes(30);
            sessions[id] = new Session(req.Template, data, expiresAt);
            var renderUrl = $"{http.Scheme}://{http.Host}/api/reports/sessions/{id}/render";
            return Results.Ok(new { sessionId = id, expiresAt, renderUrl });
        });

        app.MapGet("/api/reports/sessions/{id:guid}/render", (Guid id) =>
        {
            if (!sessions.TryGetValue(id, out var s) || s.ExpiresAt < DateTime.UtcNow)
                return Results.NotFound("session not found or expired");
            return Results.Content(Render(s), "text/html; charset=utf-8");
        });

        return app;
    }

    private static string Render(Session s)
    {
        static string E(object? v) => WebUtility.HtmlEncode(Convert.ToString(v) ?? "");
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
            .Append(E(s.Template)).Append("</title></head><body><h1>").Append(E(s.Template)).Append("</h1>");
        foreach (DataTable table in s.Data.Tables)
        {
            html.Append("<h2>").Append(E(table.TableName)).Append("</h2><table border=\"1\"><tr>");
            foreach (DataColumn c in table.Columns) html.Append("<th>").Append(E(c.ColumnName)).Append("</th>");
            html.Append("</tr>");
            foreach (DataRow r in table.Rows)
            {
                html.Append("<tr>");
                foreach (var v in r.ItemArray) html.Append("<td>").Append(E(v)).Append("</td>");
                html.Append("</tr>");
            }
            html.Append("</table>");
        }
        return html.Append("</body></html>").ToString();
    }
}
