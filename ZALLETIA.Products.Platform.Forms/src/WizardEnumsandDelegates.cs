/*
 * Defines the states a progress list item can take, an option for how a status change affects
 * visibility, the event-handler delegates used by the wizard controls, and flags naming the
 * control events that should refresh a wizard.
 */
namespace ZALLETIA.Products.Platform.Forms
{
    public enum ProgressListItemStatus
    {
        Pending,
        Progressing,
        Complete,
        Tracking,
        Cancelled,
        Error,
        Undefined
    }
    public enum StatusChangeBehaviour
    {
        None,
        EnsureVisibleOnProgressing
    }

    public delegate void OnProgressChangedHandler(object sender, System.EventArgs e);
    public delegate void OnPageChangedHandler(object sender, System.EventArgs e);
    public delegate void OnTextChangedHandler(object sender, System.EventArgs e);
    public delegate void InputBoxValidatingHandler(object sender, InputBoxValidatingArgs e);

    /// <summary>
    /// Values combine bitwise, so TextChanged_SelectedIndexChanged equals 5; its name is split on
    /// '_' to recover the separate event names.
    /// </summary>
    [System.Flags]
    public enum WizardUpdateEvents
    {
        None = 0,
        TextChanged = 1,
        CheckedChanged = 2,
        SelectedIndexChanged = 4,
        TextChanged_SelectedIndexChanged = TextChanged | SelectedIndexChanged,
    }

}
