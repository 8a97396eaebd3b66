/*
 * Receives an event asset together with the component that triggered it.
 */
using UnityEngine;

public interface IFyEventListener
{
    void OnEvent(FyEventAsset hAsset, Component hTriggeredBy);
}
