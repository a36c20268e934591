/*
 * Two mutable value types each pair plain data with a callback: one holds a treatment, a chosen
 * action name and an optional callback, and the other holds a back-stack flag and a callback that
 * takes a bool.
 */
#nullable enable
using System;

namespace App.Claims;

/// <summary>
/// As a struct, this is copied on assignment, so setting a property on a copy leaves the original
/// unchanged.
/// </summary>
public struct EditActionState
{
    private TreatmentItem3 treatment;
    private string? selectedAction;
    private Action? showAddEdit;

    public TreatmentItem3 Treatment
    {
        readonly get => this.treatment;
        set => this.treatment = value;
    }

    public string? SelectedAction
    {
        readonly get => this.selectedAction;
        set => this.selectedAction = value;
    }

    public Action? ShowAddEdit
    {
        readonly get => this.showAddEdit;
        set => this.showAddEdit = value;
    }
}

public struct BackStackState
{
    private bool hasBackStack;
    /// <summary>
    /// The bool argument is supplied by whoever invokes the callback.
    /// </summary>
    private Action<bool> proceedToNext;

    public bool HasBackStack
    {
        readonly get => this.hasBackStack;
        set => this.hasBackStack = value;
    }

    public Action<bool> ProceedToNext
    {
        readonly get => this.proceedToNext;
        set => this.proceedToNext = value;
    }
}
