using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Data.Sqlite;
using WPFSklad.Data;

namespace WPFSklad.Services;

/// <summary>
/// Снимки на артикулите: папка "photos" до базата данни, с умалено копие (thumbs) за списъците.
/// В базата се пази относителният път, напр. "photos/3f2a…_mlyako.jpg".
/// </summary>
public class FileService
{
    private const string PhotosFolder = "photos";
    private const int ThumbWidth = 96;

    private static string DataDir =>
        Path.GetDirectoryName(Path.GetFullPath(new SqliteConnectionStringBuilder(AppDbContext.ConnectionString).DataSource))!;

    /// <summary>Копира файла в папката за снимки, записва умалено копие и връща относителния път.</summary>
    public async Task<string> SaveItemPhotoAsync(string sourceFile)
    {
        var fileName = Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(sourceFile);
        var relative = PhotosFolder + "/" + fileName;
        var abs = ToAbsolutePath(relative);
        Directory.CreateDirectory(Path.GetDirectoryName(abs)!);
        await using (var src = File.OpenRead(sourceFile))
        await using (var dst = File.Create(abs))
            await src.CopyToAsync(dst);

        var bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.CacheOption = BitmapCacheOption.OnLoad;
        bmp.DecodePixelWidth = ThumbWidth;
        bmp.UriSource = new Uri(abs);
        bmp.EndInit();
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bmp));
        var thumb = ToThumbAbsolutePath(relative);
        Directory.CreateDirectory(Path.GetDirectoryName(thumb)!);
        using (var t = File.Create(thumb)) encoder.Save(t);
        return relative;
    }

    public void DeleteItemPhoto(string relativePath)
    {
        foreach (var f in new[] { ToAbsolutePath(relativePath), ToThumbAbsolutePath(relativePath) })
            if (File.Exists(f)) File.Delete(f);
    }

    public string ToAbsolutePath(string relativePath) => Path.Combine(DataDir, relativePath);

    /// <summary>Пълен път до умаленото копие; "" ако артикулът няма снимка.</summary>
    public string ToThumbAbsolutePath(string? relativePath) =>
        string.IsNullOrEmpty(relativePath) ? ""
            : Path.Combine(DataDir, PhotosFolder, "thumbs", Path.GetFileNameWithoutExtension(relativePath) + ".png");

    /// <summary>Първоначалното име на файла (без добавения уникален префикс).</summary>
    public string GetOriginalDisplayName(string relativePath)
    {
        var name = Path.GetFileName(relativePath);
        var sep = name.IndexOf('_');
        return sep >= 0 ? name[(sep + 1)..] : name;
    }
}
