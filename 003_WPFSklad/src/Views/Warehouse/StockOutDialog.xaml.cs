/*
 * Dialog that records an outgoing stock movement against the lot in Lot and can also issue a
 * dispatch note PDF. Save checks the quantity against the lot's remaining stock, adds the
 * movement, and then sets the save-and-issue caption to the already-issued text. A later click
 * with that caption closes as successful without adding another movement. With issueNote, the PDF
 * is generated for the new movement id and its bytes are stored if the file exists. A failure at
 * that step only warns, and the dialog still closes as saved.
 */
using System.IO;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Warehouse;

public partial class StockOutDialog : Window
{
    public StockLotView? Lot { get; set; }

    public string ItemName { get; set; } = string.Empty;
    public MeasureUnit Unit { get; set; } = MeasureUnit.Piece;

    public StockOutDialog()
    {
        InitializeComponent();
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        _ = Save(issueNote: false);
    }

    private void SaveAndIssueButton_Click(object sender, RoutedEventArgs e)
    {
        _ = Save(issueNote: true);
    }

    private async Task Save(bool issueNote)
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

            // Validacija: ne može se izdati više nego što ima na stanju
            if (Lot is not null && (EntryWidget.Quantity <= 0 || EntryWidget.Quantity > Lot.RemainingQty))
            {
                MessageBox.Show(
                    $"Količina mora biti između 0.01 i {Lot.RemainingDisplay} (trenutno stanje).",
                    "Greška", MessageBoxButton.OK, MessageBoxImage.Warning);
                BtnSave.IsEnabled = true;
                BtnSaveAndIssue.IsEnabled = true;
                return;
            }

            var tx = new StockMovementView
            {
                GoodsReceiptId = Lot?.GoodsReceiptId ?? 0,
                PartnerId = Lot?.Source.PartnerId ?? 0,
                Quantity = EntryWidget.Quantity,
                Comment = EntryWidget.CommentText,
                CreatedAt = EntryWidget.MovementDateValue,
            };

            var repo = App.Current!.Services.GetRequiredService<StockMovementRepository>();
            var txId = repo.Add(tx);
            // The caption changes right after the movement is stored, so if the note step throws
            // and the dialog stays open, the next click closes it instead of adding a second
            // movement.
            BtnSaveAndIssue.Content = "Već izdata otpremnica";

            if (issueNote)
            {
                // When no dispatch note is found for the movement, an empty DispatchNoteView is
                // used and note.Id keeps its default value.
                var note = repo.GetDispatchNote(txId) ?? new DispatchNoteView();
                var noteUri = await DispatchNotePdfDocument.GenerateForAsync(txId);

                // Pokušaj da upišeš na bazu — priloži PDF ako postoji
                try
                {
                    // The inner try keeps a database failure here to a warning; the movement is
                    // already saved and the dialog still closes as successful.
                    if (File.Exists(noteUri.LocalPath))
                        App.Current!.Services.GetRequiredService<StockMovementRepository>()
                            .SetDispatchNoteDocument(note.Id, File.ReadAllBytes(noteUri.LocalPath));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Otpremnica nije upisana u bazu:\n{ex.Message}",
                        "Greška", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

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
