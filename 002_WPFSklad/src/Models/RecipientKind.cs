/*
 * Two recipient kinds, each with a display label for the UI.
 */
using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

public enum RecipientKind
{
    [Display(Name = "Партньор (ЮЛ / ФЛ)")]
    Partner = 0,

    [Display(Name = "Частно лице")]
    PrivatePerson = 1
}
