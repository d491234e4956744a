/*
 * Pairs a one-argument delegate with the argument to pass to it, so both travel together.
 */
using System;

public struct ParametricAction
{
    public Action<object> TheAction;
    public object Parameter;
    
    public ParametricAction(Action<object> action, object parameter)
    {
        this.TheAction = action;
        this.Parameter = parameter;
    }
}
