// Stand-in for the report server that WPFSklad's ReportServerClient calls. In real life that is a
// FastReport renderer (not rebuilt here). This one takes a template name and a DataSet as XML with its
// schema, keeps the session in memory and renders every table of the DataSet as a plain HTML page.
// Start: dotnet run --project stubs/ReportServer --urls http://127.0.0.1:5080
WPFSklad.ReportServer.ReportServerApp.Build(args).Run();
