/*
 * Lets callbacks register and deregister for variable changes, receiving the new value, the old
 * value and the changer; the variable can also be reset.
 */
using UnityEngine;

public delegate void OnVariableChanged(object iNewValue, object iOldValue, Object hChangedBy);

public interface IFyVariable
{
    void Register(OnVariableChanged fnChanged);

    void Deregister(OnVariableChanged fnChanged);

    void ResetVariable();
}
