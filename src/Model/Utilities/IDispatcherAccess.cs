/*
 * Contract for running an action through a dispatcher and refreshing the UI.
 */
using System;

namespace WeldaTix.Model.Utilities;

public interface IDispatcherAccess
{
    void Invoke(Action action);
    void RefreshUI();
}
