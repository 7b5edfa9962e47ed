/*
 * Dialog that records a goods receipt from EntryWidget's fields and closes with a true result once
 * it is saved. Both buttons run the same Save, which disables them during the work and re-enables
 * them only on failure. With issueReceipt true, a document is generated first and its local path
 * replaces ReceiptDocumentPath before the record is added.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Services;

namespace WPFSklad.Views.Warehouse;

public partial class StockEntryDialog : Window
{
    public StockEntryDialog()
    {
        InitializeComponent();
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        // Save is started without awaiting it; its own catch handles failures, so nothing escapes
        // the discarded task.
        _ = Save(issueReceipt: false);
    }

    private void SaveAndIssueButton_Click(object sender, RoutedEventArgs e)
    {
        _ = Save(issueReceipt: true);
    }

    private async Task Save(bool issueReceipt)
    {
        BtnSave.IsEnabled = false;
        BtnSaveAndIssue.IsEnabled = false;
        try
        {
            if (BtnSaveAndIssue.Content.ToString() == "Već izdata otpremnica")
            {
                DialogResult = true;
                return;
            }

            // Missing item or partner selections become id 0 rather than null.
            var entry = new GoodsReceiptView
            {
                ItemId = EntryWidget.SelectedItemId ?? 0,
                PartnerId = EntryWidget.SelectedPartnerId ?? 0,
                LotNumber = EntryWidget.LotNumberText,
                UnitPrice = EntryWidget.UnitPrice,
                ItemsPerPack = EntryWidget.ItemsPerPack,
                PacksCount = EntryWidget.PacksCount,
                ExpiryDate = EntryWidget.ExpiryDateValue,
                Comment = EntryWidget.CommentText,
                ReceiptDocumentPath = EntryWidget.ReceiptDocumentPath,
                CreatedAt = EntryWidget.EntryDateValue,
            };

            if (issueReceipt)
            {
                // Izdaj dokument ulaza i priloži putanju uz zapis
                var documentUri = await DispatchNotePdfDocument.GenerateForAsync(entry);
                // The generated document's local file path overwrites any path the widget
                // supplied.
                entry.ReceiptDocumentPath = documentUri.LocalPath;
            }

            var repo = App.Current!.Services.GetRequiredService<GoodsReceiptRepository>();
            repo.Add(entry);

            // Setting DialogResult closes the modal dialog; on failure it stays open with the
            // buttons re-enabled for another try.
            DialogResult = true;
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Greška pri spremanju:\n{ex.Message}", "Greška",
                MessageBoxButton.OK, MessageBoxImage.Error);
            BtnSave.IsEnabled = true;
            BtnSaveAndIssue.IsEnabled = true;
        }
    }
}
