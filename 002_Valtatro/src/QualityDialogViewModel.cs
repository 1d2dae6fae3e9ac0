/*
 * Builds the quality dialog's Root data context from the dialog model.
 */
using Dialogs.Quality;

public class QualityDialogViewModel : AlertDialogViewModel
{
    protected override void CreateContext()
    {
        context = new Root(Model);
    }
}
