/*
 * Receives an invocation together with the component it came from.
 */
using UnityEngine;

public interface IFyInvoke
{
    void OnInvoke(Component hFrom);
}
