/*
 * Holds a serialized object reference and forwards Invoke to it through the IFyInvoke interface,
 * passing along the calling component.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

//==================================================================================================================================================================================================
[Serializable]
public class FyInvokable
{
    public                             FyInvokable()    { }

    public          UnityEngine.Object m_Object;
                    /// <summary>
                    /// m_Object is typed as UnityEngine.Object and is converted to IFyInvoke on
                    /// each call.
                    /// </summary>
                    public void                 Invoke(Component hFrom = null) { IFyInvoke hInvokable = m_Object as IFyInvoke; hInvokable.OnInvoke(hFrom); }
}
