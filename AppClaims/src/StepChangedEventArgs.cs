namespace App.Claims;

using System;

/// <summary>
/// Arguments raised when the selected step changes.
/// </summary>
public sealed class StepChangedEventArgs : EventArgs
{
    /// <summary>
    /// Set only in the constructor, so each instance reports one fixed step to every handler.
    /// </summary>
    private readonly NetworkState selectedStep;

    /// <summary>Initializes a new instance of the <see cref="StepChangedEventArgs" /> class.</summary>
    /// <param name="selectedStep">The selected step.</param>
    public StepChangedEventArgs(NetworkState selectedStep)
    {
        this.selectedStep = selectedStep;
    }

    /// <summary>
    /// Gets the selected step.
    /// </summary>
    public NetworkState SelectedStep => this.selectedStep;
}
