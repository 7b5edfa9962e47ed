/*
 * Edits one Item in a modal window. Bind copies the Item into the controls once the window loads;
 * Save_Click copies the controls back and inserts or updates through the repository, and setting
 * DialogResult closes the window. Uploaded photos are written to disk at once through FileService.
 * The handlers therefore tell apart the file the database already references (_storedPhoto) and a
 * pending upload. A pending upload is deleted when it is replaced or removed, or when the window
 * closes without a true result; the stored file is deleted only after a save that changed it.
 */
using System.IO;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Items;

public partial class ItemDialog : Window
{
    private readonly ItemRepository _repo;
    private readonly PartnerRepository _partners;
    private readonly UserContext _userCtx;
    private readonly FileService _files;
    private string? _storedPhoto;   // снимката, записана в базата: изтрива се едва след запис

    public Item Item { get; set; } = new();

    public ItemDialog(ItemRepository repo, PartnerRepository partners, UserContext userCtx, FileService files)
    {
        _repo = repo;
        _partners = partners;
        _userCtx = userCtx;
        _files = files;
        InitializeComponent();
        // Binding waits for Loaded, so a caller can assign Item after construction but before
        // showing the window.
        Loaded += (_, _) => Bind();
        Closed += (_, _) =>
        {
            // Runs on every close, including the title-bar close where DialogResult stays null;
            // only a pending upload that differs from the stored photo is deleted, so cancelling
            // never removes the file the database still points to.
            if (DialogResult != true && !string.IsNullOrEmpty(Item.PhotoPath) && Item.PhotoPath != _storedPhoto)
                _files.DeleteItemPhoto(Item.PhotoPath);
        };
    }

    private void Bind()
    {
        Title = Item.Id == 0 ? "Нов артикул" : "Редактиране на артикул";
        // Captured here rather than in the constructor because Item may be replaced between
        // construction and loading.
        _storedPhoto = Item.PhotoPath;
        var units = Enum.GetValues<MeasureUnit>().Select(u => new { Name = u.ToDisplay(), Value = u }).ToList();
        UnitCombo.ItemsSource = units;
        UnitCombo.SelectedValue = Item.Unit;
        NameBox.Text = Item.Name;
        CodeBox.Text = Item.Code;
        PackSizeBox.Text = Item.PackSize.ToString();
        DescriptionBox.Text = Item.Description;
        RefreshManufacturer();
        RefreshPhoto();
    }

    private void RefreshManufacturer()
    {
        if (Item.ManufacturerId.HasValue)
        {
            // If the partner is not found for this company, the text falls back to a dash but the
            // clear button stays visible, so the id can still be removed.
            var p = _partners.GetById(_userCtx.CompanyId, Item.ManufacturerId.Value);
            ManufacturerText.Text = p?.Name ?? "—";
            ClearManufacturerButton.Visibility = Visibility.Visible;
        }
        else { ManufacturerText.Text = "—"; ClearManufacturerButton.Visibility = Visibility.Collapsed; }
    }

    private void RefreshPhoto()
    {
        if (!string.IsNullOrEmpty(Item.PhotoPath))
        {
            var abs = _files.ToAbsolutePath(Item.PhotoPath);
            if (File.Exists(abs))
            {
                var bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                // OnLoad reads the whole file during EndInit and releases it, so the photo file
                // can later be deleted while it is shown; Freeze makes the bitmap immutable.
                bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bmp.UriSource = new Uri(abs);
                bmp.EndInit();
                bmp.Freeze();
                PhotoImage.Source = bmp;
                PhotoFileNameText.Text = _files.GetOriginalDisplayName(Item.PhotoPath);
                RemovePhotoButton.Visibility = Visibility.Visible;
                return;
            }
        }
        // Also reached when PhotoPath names a file that no longer exists; the path itself stays on
        // the Item.
        PhotoImage.Source = null;
        PhotoFileNameText.Text = "";
        RemovePhotoButton.Visibility = Visibility.Collapsed;
    }

    private void PickManufacturer_Click(object sender, RoutedEventArgs e)
    {
        var picker = App.Current.Services.GetRequiredService<Views.Partners.PartnerPickerDialog>();
        picker.Owner = this;
        if (picker.ShowDialog() == true && picker.Selected is { } p)
        {
            Item.ManufacturerId = p.Id;
            RefreshManufacturer();
        }
    }

    private void ClearManufacturer_Click(object sender, RoutedEventArgs e)
    {
        Item.ManufacturerId = null;
        RefreshManufacturer();
    }

    private async void UploadPhoto_Click(object sender, RoutedEventArgs e)
    {
        var ofd = new OpenFileDialog
        {
            Filter = "Изображения|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.webp",
            Title = "Избери снимка"
        };
        if (ofd.ShowDialog(this) != true) return;
        try
        {
            var oldPath = Item.PhotoPath;
            // The new file is saved before the old one is touched, so if saving throws, PhotoPath
            // is unchanged.
            Item.PhotoPath = await _files.SaveItemPhotoAsync(ofd.FileName);
            // Example: stored photo A, then upload B, then upload C; B is deleted here, while A is
            // kept until Save_Click.
            if (!string.IsNullOrEmpty(oldPath) && oldPath != _storedPhoto)
                _files.DeleteItemPhoto(oldPath);
            RefreshPhoto();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Грешка при качване: {ex.Message}", "Грешка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void RemovePhoto_Click(object sender, RoutedEventArgs e)
    {
        if (!string.IsNullOrEmpty(Item.PhotoPath))
        {
            // The stored photo is only unlinked here; it is deleted in Save_Click after the item
            // is written, so cancelling keeps it.
            if (Item.PhotoPath != _storedPhoto) _files.DeleteItemPhoto(Item.PhotoPath);
            Item.PhotoPath = null;
        }
        RefreshPhoto();
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(NameBox.Text)) { MessageBox.Show("Името е задължително.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
        try
        {
            Item.Name = NameBox.Text.Trim();
            Item.Code = string.IsNullOrWhiteSpace(CodeBox.Text) ? null : CodeBox.Text.Trim();
            // An empty selection falls back to Piece.
            Item.Unit = (MeasureUnit?)UnitCombo.SelectedValue ?? MeasureUnit.Piece;
            // Non-numeric, zero or negative input becomes 1, e.g. "0" or "abc" gives 1.
            Item.PackSize = int.TryParse(PackSizeBox.Text, out var ps) && ps > 0 ? ps : 1;
            Item.Description = string.IsNullOrWhiteSpace(DescriptionBox.Text) ? null : DescriptionBox.Text.Trim();

            // Insert returns the new id, which is written back so the caller gets the key of the
            // saved row.
            if (Item.Id == 0) Item.Id = _repo.Insert(Item);
            else _repo.Update(Item);
            // Runs only after the database write succeeded. Example: stored A replaced by B
            // deletes A, and a removed photo (PhotoPath null) also deletes A.
            if (!string.IsNullOrEmpty(_storedPhoto) && _storedPhoto != Item.PhotoPath) _files.DeleteItemPhoto(_storedPhoto);
            // Closes the window with a true result, so the Closed handler keeps the newly saved
            // photo.
            DialogResult = true;
        }
        catch (Exception ex) { MessageBox.Show($"Грешка: {ex.Message}", "Грешка", MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}
